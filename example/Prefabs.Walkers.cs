/*
 * Registers two walker prefabs that share one clip set and have a collider each, and builds the
 * main-city object whose model_root holds the walkers.
 */
using System.Collections.Generic;
using UnityEngine;

// The walker prefabs and the main-city object of the town walkers.
public static partial class Prefabs
{
    public static readonly string[] walker_names = { "townsman", "townswoman" };

    public static void RegisterWalkers()
    {
        // Three single clips plus three per pose number from 1 to 5 make 18 clips; each walker
        // gets its own array holding the same clip objects.
        List<AnimationClip> clips = new List<AnimationClip>();
        clips.Add(new AnimationClip { name = "Show", length = 1f });
        clips.Add(new AnimationClip { name = "Disappear", length = 1f });
        clips.Add(new AnimationClip { name = "Feedback", length = 1.5f });
        for (int i = 1; i <= 5; i++)
        {
            clips.Add(new AnimationClip { name = "Walk_" + i, length = 1f });
            clips.Add(new AnimationClip { name = "Idle_" + i, length = 1f });
            clips.Add(new AnimationClip { name = "Sign_" + i, length = 2f });
        }
        foreach (string name in walker_names)
        {
            GameObject walker = new GameObject(name);
            Animator animator = walker.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray() };
            walker.AddComponent<BoxCollider>();
            Resources.Register("UI/Scene/MainCity/WalkPeople/" + name, walker);
        }
    }

    /// <summary>
    /// The child names model_root and nav_point_root are found by name, as Program does with Find,
    /// so renaming them breaks that lookup.
    /// </summary>
    public static GameObject BuildMainCity()
    {
        GameObject main_city = new GameObject("main_city");
        new GameObject("model_root").transform.parent = main_city.transform;
        new GameObject("nav_point_root").transform.parent = main_city.transform;
        main_city.AddComponent<MainCityPeopleManager>();
        return main_city;
    }
}
