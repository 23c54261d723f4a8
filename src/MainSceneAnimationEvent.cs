/*
 * Forwards an animation event to Lua and, if one is registered, to a static C# callback, each
 * carrying the event id and the fixed name "cg_animation".
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class MainSceneAnimationEvent : MonoBehaviour
{
    private Animator animator;

    public static void SetAnimCallback(Action<string, string, string> func)
    {
        AnimAction = func;
    }

    //播放动画事件触发
    public void TriggerEvent(string event_id)
    {
        string city_name = "MainCity";
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        string action = MsgHelper.Action(city_name, "action_anim_event");
        // Removes every bracketed segment, so "a[x]b" becomes "ab".
        action = Regex.Replace(action, @"\[[^\]]*\]", string.Empty);
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("event_id", event_id);
        j.AddField("event_name", "cg_animation");
        MsgManager.BroadcastToLua(action, j.ToString());
        if (AnimAction != null)
        {
            AnimAction(action, event_id, "cg_animation");
        }
    }

    /// <summary>
    /// Shared by all instances; while null, only Lua receives events.
    /// </summary>
    private static Action<string, string, string> AnimAction = null;
}
