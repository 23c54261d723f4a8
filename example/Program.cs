/*
 * Sets the data path, starts the server, creates the Lua state and registers every prefab before
 * any object that loads them is built. It then builds the main city, sends it the scene info, and
 * sets up a bird controller on a map object and a cloud controller on a ground object. For 60
 * seconds it steps the engine one second at a time, asks both controllers for a new item each
 * second, and prints the walkers and the active flyers every tenth second.
 */
using System;
using System.Collections;
using System.IO;
using LuaInterface;
using UnityEngine;

// The start: it does the engine's part. It builds what the main city's scene would hold, sends the scene
// info as the game's Lua side would, runs about a minute of game time and prints what happened.
public static class Program
{
    public static void Main()
    {
        // This is set first so any later setup that reads the persistent data path sees the temp
        // folder.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "city_start");
        Prefabs.StartGameServer();
        LuaState lua = Prefabs.CreateLuaState();
        Prefabs.RegisterWalkers();
        Prefabs.RegisterBirdsAndClouds();
        Prefabs.RegisterButtonAnimator();
        ConfigUtil.Init();

        GameObject main_city = Prefabs.BuildMainCity();
        MsgManager.Broadcast("MainCityPeople:action_scene_info", new Hashtable { { "str", "{\"scene_id\":1,\"people_num\":3,\"build_pos_list\":[101,102]}" } });

        GameObject map = new GameObject("map");
        CloudBirdAniControlNew map_birds = map.AddComponent<CloudBirdAniControlNew>();
        map_birds.InitCtl(map.transform, new Vector2(200, 100), 0, 5, 6, 3, 1);
        GameObject ground = new GameObject("ground");
        CloudBirdAniControl ground_clouds = ground.AddComponent<CloudBirdAniControl>();
        ground_clouds.InitCtl(ground.transform, new Vector2(200, 100), 1, 4, 6, 3, 1);

        for (int second = 1; second <= 60; second++)
        {
            map_birds.GenerateItem(Vector3.zero);
            ground_clouds.GenerateItem(Vector3.zero);
            Engine.Run(1);
            // Reports print only at 10, 20, 30, 40, 50 and 60 seconds, six in all.
            if (second % 10 != 0) continue;
            Console.WriteLine("== " + second + " s of game time");
            Transform model_root = main_city.transform.Find("model_root");
            for (int i = 0; i < model_root.childCount; i++)
            {
                Transform walker = model_root.GetChild(i);
                MainCityPeopleCtl ctl = walker.GetComponent<MainCityPeopleCtl>();
                // A walker whose MainCityPeopleCtl is missing or disabled is shown as parked.
                Console.WriteLine("walker " + walker.name + " at " + walker.localPosition + " playing " + walker.GetComponent<Animator>().state + (ctl != null && ctl.enabled ? "" : " (parked)"));
            }
            PrintFlying("bird", map.transform);
            PrintFlying("cloud", ground.transform);
        }
    }

    /// <summary>
    /// Only active children are listed, so hidden items are left out.
    /// </summary>
    static void PrintFlying(string kind, Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform item = parent.GetChild(i);
            if (item.gameObject.activeSelf) Console.WriteLine(kind + " " + item.name + " flying at " + item.localPosition);
        }
    }
}
