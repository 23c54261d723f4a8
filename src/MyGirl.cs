using UnityEngine;
using System.Collections;
using Spine.Unity;

public class MyGirl : MonoBehaviour {

    // Spine animation name Strings
    [SpineAnimation("","")]
    public string Idle_01 = "Idle_01";
    [SpineAnimation("","")]
    public string Idle_1 = "dle_1";
    [SpineAnimation("","")]
    public string gIdle_2 = "gIdle_2";

	// Spine Events
	[SpineEvent("","")]
	public string footstepEvent = "footstep";
    public AudioSource footstepAudioSource;

    SkeletonAnimation skeletonAnimation;
    Animator myAnimator;
    // Use this for initialization
    void Start () {
        myAnimator = GetComponent<Animator>();

		StartCoroutine(GunGrabRoutine());
    }

	/// <summary>
	/// Pitch lands between 0.3 and 0.7, so each step sounds slightly different.
	/// </summary>
	void footstep () {
		footstepAudioSource.pitch = 0.5f + Random.Range(-0.2f, 0.2f);
		footstepAudioSource.Play();
	}

	// Idle animation coroutine. Notice that this method returns an IEnumerator and contains a yield statement.
	IEnumerator GunGrabRoutine () {
		// Never ends; it alternates the two triggers, waiting 0.5 to 3 seconds before each.
		while (true) {
			yield return new WaitForSeconds(Random.Range(0.5f, 3f));
            // Literal trigger names; editing the string fields above leaves them unchanged.
            myAnimator.SetTrigger("Idle_01");
            yield return new WaitForSeconds(Random.Range(0.5f, 3f));
            myAnimator.SetTrigger("dle_1");
        }
    }
}
