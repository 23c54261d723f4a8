/*
 * Each LateUpdate, a change in the UITexture color is recorded and then reapplied after a
 * transparent black step.
 */
using UnityEngine;

public class ColorWatcher : MonoBehaviour {

	Color lastColor;
	protected UITexture img;
	void Start () {
		img = GetComponent<UITexture> ();
		lastColor = img.color;
	}

	void LateUpdate () {
		if (img.color != lastColor) {
			lastColor = img.color;

			img.color = new Color (0, 0, 0, 0);
			
			img.color = new Color (lastColor.r, lastColor.g, lastColor.b, lastColor.a);
		}
	}
}
