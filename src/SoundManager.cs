using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Plays the game's sounds by name; what was played is kept in played.
    /// </summary>
    public class SoundManager
    {
        public static List<string> played = new List<string>();

        public static void Play(string name, bool is_effect, bool is_loop, int channel)
        {
            played.Add(name);
            Debug.Log("[sound] " + name);
        }
    }
}
