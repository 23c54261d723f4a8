/*
 * Builds the button animator object with an idle clip and a 0.3-second button_animation_on clip,
 * and registers it under prefab/ui/button_animator for Resources loads.
 */
using UnityEngine;

// The button animator prefab that ButtonAnimator loads.
public static partial class Prefabs
{
    public static void RegisterButtonAnimator()
    {
        GameObject button_animator = new GameObject("button_animator");
        button_animator.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "idle", length = 1f }, new AnimationClip { name = "button_animation_on", length = 0.3f } }
        };
        Resources.Register("prefab/ui/button_animator", button_animator);
    }
}
