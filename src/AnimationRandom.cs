/*
 * On every enable, gives each child Animator, inactive ones included, a random 0 to 1 Offset
 * float.
 */
using UnityEngine;

public class AnimationRandom : MonoBehaviour {

	void OnEnable(){
		Animator[] anims = this.GetComponentsInChildren<Animator> (true);
		foreach(Animator anim in anims){
			anim.SetFloat("Offset", Random.Range(0.0f,1.0f));
		}
	}
}
