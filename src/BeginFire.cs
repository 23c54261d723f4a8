/*
 * Fire(1) activates the gbname object and Fire(0) deactivates it, while any other value leaves it
 * unchanged.
 */
using UnityEngine;

public class BeginFire : MonoBehaviour {
     GameObject gb;
     public GameObject gbname;

	// Use this for initialization
	void Start () {
	
	}

	void Fire(int beginfire){
		if (beginfire == 1) {
			gb = gbname;
			gb.active = true;
		}
		if(beginfire == 0){
			gb = gbname;
			gb.active = false;
		}
	}
}
