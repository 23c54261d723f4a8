using UnityEngine;

// The bird and cloud roots and the map bird variants that the bird and cloud controllers load.
public static partial class Prefabs
{
    public static void RegisterBirdsAndClouds()
    {
        Resources.Register("animation/BirdRoot", BirdOrCloudRoot("BirdRoot", "MapBird").AddComponent<BirdAnim>().gameObject);
        Resources.Register("animation/BirdRootNew", BirdOrCloudRoot("BirdRootNew", "MapBird").AddComponent<BirdAnimNew>().gameObject);
        Resources.Register("animation/CloudRoot", BirdOrCloudRoot("CloudRoot", "CloudSpriteRender").AddComponent<CloudAni>().gameObject);
        Resources.Register("animation/CloudRootNew", BirdOrCloudRoot("CloudRootNew", "CloudSpriteRender").AddComponent<CloudAniNew>().gameObject);
        foreach (string name in new[] { "MapBirdNew", "MapBirdNew1" })
        {
            GameObject bird = new GameObject(name);
            bird.AddComponent<SpriteRenderer>();
            Resources.Register("animation/" + name, bird);
        }
    }

    // A root with one child holding a SpriteRenderer.
    private static GameObject BirdOrCloudRoot(string name, string child_name)
    {
        GameObject root = new GameObject(name);
        GameObject child = new GameObject(child_name);
        child.AddComponent<SpriteRenderer>();
        child.transform.parent = root.transform;
        return root;
    }
}
