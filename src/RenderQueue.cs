/*
 * At Start, every material render queue on this object and all its descendants is raised by num,
 * by default 15.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RenderQueue : MonoBehaviour {

	public int num = 15;
	// Use this for initialization
	void Start () {
		EnumRender (this.gameObject);
	}

	void EnumRender(GameObject go){
			Renderer render = go.transform.GetComponent<Renderer>();
			// Objects without a Renderer are skipped, but their children are still visited.
			if (render != null)
				render.material.renderQueue += num;

			for (int i = 0; i < go.transform.childCount; ++i)
			{
				EnumRender (go.transform.GetChild (i).gameObject);
			}
	}
}
