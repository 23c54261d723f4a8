/*
 * Broadcasts one Lua message for each main-city animation that finishes (near-to-far, far-to-near,
 * time-age), always with the payload "nothing", and can strip the Animator from its own object.
 */
using FairyGUI;
using UnityEngine;

public class MainCityAnimatorCtl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void NearToFarOver()
    {
        MsgManager.BroadcastToLua("MainCity:action_near_to_far_over", "nothing");
    }

    public void FarToNearOver()
    {
        MsgManager.BroadcastToLua("MainCity:action_far_to_near_over", "nothing");
    }

    public void TimeAgeOVer()
    {
        MsgManager.BroadcastToLua("MainCity:action_time_age_over", "nothing");
    }

    /// <summary>
    /// Only an Animator on this object itself is removed, not one on a child; if there is none,
    /// nothing happens.
    /// </summary>
    public void DestroyAnimator()
    {
        var animator = transform.GetComponent<Animator>();
        if (animator != null)
            Destroy(animator);
    }
}
