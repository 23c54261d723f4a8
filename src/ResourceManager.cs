using UnityEngine;

/// <summary>
/// Loads assets by their Resources path.
/// </summary>
public static class ResourceManager
{
    public static Object Load(string path)
    {
        return Resources.Load(path);
    }

    /// <summary>
    /// An instance of the asset at path, or null when there is none.
    /// </summary>
    public static GameObject LoadInstantiate(string path)
    {
        GameObject res = Resources.Load(path) as GameObject;
        if (res == null)
        {
            return null;
        }
        return Object.Instantiate(res);
    }
}
