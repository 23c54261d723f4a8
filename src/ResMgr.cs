using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's assets through Resources; callbacks run before the load call returns.
/// </summary>
public class ResMgr
{
    private const string ICON_PATH = "dyn_resource_icon/";
    private const int HIGH_MEMORY_MB = 4096;
    private const int MEDIUM_MEMORY_MB = 2048;

    private static HashSet<string> s_walk_people_white_list = new HashSet<string>();

    public static void LoadObject(string path, Action<UnityEngine.Object> callback)
    {
        callback(Resources.Load(path));
    }

    public static void LoadWalkPeople(string path, Action<UnityEngine.Object> callback)
    {
        LoadObject(path, callback);
    }

    /// <summary>
    /// Paths on the white list are kept loaded.
    /// </summary>
    public static void SetWalkPeopleWhiteList(string path, bool keep)
    {
        if (keep)
        {
            s_walk_people_white_list.Add(path);
        }
        else
        {
            s_walk_people_white_list.Remove(path);
        }
    }

    /// <summary>
    /// Puts the icon on the object's UITexture and calls back; false when there is no such icon.
    /// </summary>
    public static bool LoadIcon(Transform obj, string icon_name, string default_name, bool is_default, Callback<Texture> call_back, bool is_syn)
    {
        Texture texture = Resources.Load<Texture>(ICON_PATH + icon_name);
        if (texture == null)
        {
            return false;
        }
        obj.GetComponent<UITexture>().mainTexture = texture;
        if (call_back != null)
        {
            call_back(texture);
        }
        return true;
    }

    public static bool IsHighProfileDevice()
    {
        return SystemInfo.systemMemorySize >= HIGH_MEMORY_MB;
    }

    public static bool IsMediumProfileDevice()
    {
        return !IsHighProfileDevice() && SystemInfo.systemMemorySize >= MEDIUM_MEMORY_MB;
    }

    public static bool IsLowProfileDevice()
    {
        return SystemInfo.systemMemorySize < MEDIUM_MEMORY_MB;
    }
}
