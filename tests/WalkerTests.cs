/*
 * Tests drive the main-city walker system through broadcast messages and a stepped engine, and
 * also test PathFinder route choice on small hand-built graphs. The first two tests build the
 * city, send scene info carrying a walker count, step frames and inspect the children of
 * model_root. In those tests, a y position below -1000 marks a parked, pooled model. The remaining
 * tests fill PathFinder's fields directly through Finder and call GetPathList repeatedly,
 * comparing sets of endpoints because the choice is random. Tests that toggle the static
 * MainCityPeopleManager.s_can_cross_train put it back afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WalkerTests
{
    /// <summary>
    /// Sends scene 1 as a JSON string under the "str" key, with the given walker count and build
    /// positions 101 and 102.
    /// </summary>
    static void SceneInfo(int people_num)
    {
        MsgManager.Broadcast("MainCityPeople:action_scene_info", new Hashtable { { "str",
            "{\"scene_id\":1,\"people_num\":" + people_num + ",\"build_pos_list\":[101,102]}" } });
    }

    /// <summary>
    /// Pooled models are moved far below the scene, so a y below -1000 tells a parked model from a
    /// visible one.
    /// </summary>
    static bool Parked(Transform t)
    {
        return t.localPosition.y < -1000;
    }

    [Fact]
    public void Walkers_spawn_walk_the_config_paths_and_return_to_the_pool()
    {
        Engine.Reset();
        // A fixed seed makes the random route choices, and so which children move, repeat on every
        // run.
        Random.InitState(7);
        Prefabs.RegisterWalkers();
        Transform root = Prefabs.BuildMainCity().transform.Find("model_root");
        SceneConfig scene = JsonUtility.FromJson<MainCityPeopleConfig>(
            Resources.Load<TextAsset>("ui/scene/maincity/config").text).scene[0];
        // Config paths hold 1-based vertex ids, so each consecutive pair becomes a segment from
        // vertex_list[id - 1]; path [3,5,8] gives segments 3-5 and 5-8.
        List<Vector3[]> segments = new List<Vector3[]>();
        foreach (PeoplePath p in scene.total_path_list)
        {
            for (int i = 1; i < p.path.Count; i++)
            {
                segments.Add(new[] { scene.vertex_list[p.path[i - 1] - 1], scene.vertex_list[p.path[i] - 1] });
            }
        }

        SceneInfo(2);
        Assert.Equal(5, root.childCount); // two walkers and three spares
        List<Vector3> start = new List<Vector3>();
        for (int i = 0; i < 5; i++)
        {
            start.Add(root.GetChild(i).localPosition);
        }
        HashSet<int> moved = new HashSet<int>();
        bool[] off = new bool[5];
        // 600 frames of 0.05 seconds is 30 seconds of simulated walking.
        for (int frame = 0; frame < 600; frame++)
        {
            Engine.Frame(0.05f);
            for (int i = 0; i < 5; i++)
            {
                Vector3 p = root.GetChild(i).localPosition;
                if (Parked(root.GetChild(i)))
                {
                    // A parked model clears its flag, so going back to the pool never counts as
                    // leaving the paths.
                    off[i] = false;
                    continue;
                }
                // A walker at home steps one frame toward its home path's second point before it is parked.
                Assert.False(off[i], "off the paths");
                // P lies on segment AB when |AP|+|PB| exceeds |AB| by under 0.1; for A=(0,0,0),
                // B=(4,0,0), P=(2,0.1,0) the excess is about 0.005. The flag is only asserted on
                // the next frame, which gives the one-frame grace.
                off[i] = !segments.Exists(s => Vector3.Distance(s[0], p) + Vector3.Distance(p, s[1]) - Vector3.Distance(s[0], s[1]) < 0.1f);
                // Only children more than 1 unit from their first position count as moved, so the
                // three spares must never qualify.
                if (Vector3.Distance(p, start[i]) > 1)
                {
                    moved.Add(i);
                }
            }
        }
        Assert.Equal(2, moved.Count);

        // A count of zero sends every walker home, and all five must be parked within the RunUntil
        // limit of 20.
        SceneInfo(0);
        Assert.True(Engine.RunUntil(() =>
        {
            for (int i = 0; i < 5; i++)
            {
                if (!Parked(root.GetChild(i))) return false;
            }
            return true;
        }, 20));
        Engine.Run(10);
        SceneInfo(5); // every model is back in the pool, so all five walk and none is made
        Assert.Equal(5, root.childCount);
        for (int i = 0; i < 5; i++)
        {
            Assert.False(Parked(root.GetChild(i)));
        }
        MsgManager.Broadcast("MainCityPeople:main_city_uninit", new Hashtable());
    }

    [Fact]
    public void A_walker_ends_its_round_in_the_disappear_pose_and_an_uninit_in_its_pause_is_quiet()
    {
        Engine.Reset();
        Prefabs.RegisterWalkers();
        Transform root = Prefabs.BuildMainCity().transform.Find("model_root");
        SceneInfo(1);
        MainCityPeopleCtl ctl = root.GetChild(0).GetComponent<MainCityPeopleCtl>();
        // Waits until the only walker's controller is disabled, then checks that it is parked and
        // left in the Disappear animator state.
        Assert.True(Engine.RunUntil(() => !ctl.enabled, 20));
        Assert.True(Parked(ctl.transform));
        Assert.Equal("Disappear", ctl.GetComponent<Animator>().state);

        // Console output is captured while the uninit runs, so any text containing "Exception"
        // fails the test; the finally restores the real writer even if a call throws.
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try
        {
            MsgManager.Broadcast("MainCityPeople:main_city_uninit", new Hashtable());
            Engine.Run(10);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
    }

    // A graph of points 1..15 (1-10 left of the train line, 11-15 right); each path starts at its first point.
    static PathFinder Finder(params int[][] paths)
    {
        // Point i sits at (i,0,0) in slot i-1, and each path is listed under its first point, so
        // paths {5,6} and {5,11} are entries 0 and 1 under key 5.
        PathFinder f = new PathFinder();
        f.point_pos = new List<Vector3>();
        for (int i = 1; i <= 15; i++)
        {
            f.point_pos.Add(new Vector3(i, 0, 0));
        }
        f.path_list = new List<List<int>>();
        f.point_idx_2_path_idx = new Dictionary<int, List<int>>();
        for (int i = 0; i < paths.Length; i++)
        {
            f.path_list.Add(new List<int>(paths[i]));
            if (!f.point_idx_2_path_idx.ContainsKey(paths[i][0]))
            {
                f.point_idx_2_path_idx[paths[i][0]] = new List<int>();
            }
            f.point_idx_2_path_idx[paths[i][0]].Add(i);
        }
        // Point 1 is the only building point; build position 101 maps to it, and 102 maps to point
        // 9, which is not one.
        f.building_point_idx = new Dictionary<int, bool> { { 1, true } };
        f.build_pos_id_to_point_idx = new Dictionary<int, int> { { 101, 1 }, { 102, 9 } };
        return f;
    }

    // Endpoints reached by 30 calls of one walker from a point.
    static HashSet<int> Ends(PathFinder f, int from, int last, bool find_build = false)
    {
        HashSet<int> ends = new HashSet<int>();
        // GetPathList chooses at random, so 30 calls by walker 1 collect the set of endpoints it
        // can reach.
        for (int i = 0; i < 30; i++)
        {
            bool success;
            int end;
            f.GetPathList(1, from, last, find_build, out success, out end);
            ends.Add(end);
        }
        return ends;
    }

    [Fact]
    public void Train_forbid_keeps_new_routes_on_their_own_side()
    {
        // From 5, path 5-11 ends across the line and 5-12-7 passes through 12, so only 6 stays.
        // From 11, path 11-4 ends on the left, leaving 12.
        PathFinder f = Finder(new[] { 5, 6 }, new[] { 5, 11 }, new[] { 5, 12, 7 }, new[] { 11, 12 }, new[] { 11, 4 });
        try
        {
            MainCityPeopleManager.s_can_cross_train = false;
            Assert.Equal(new HashSet<int> { 6 }, Ends(f, 5, -1));
            Assert.Equal(new HashSet<int> { 12 }, Ends(f, 11, -1));
            MainCityPeopleManager.s_can_cross_train = true;
            Assert.Equal(new HashSet<int> { 6, 11, 7 }, Ends(f, 5, -1));
        }
        finally
        {
            // The flag is static, so it is restored for the other tests even when an assert fails.
            MainCityPeopleManager.s_can_cross_train = true;
        }
    }

    [Fact]
    public void A_path_held_by_a_walker_or_ending_where_the_last_one_began_is_skipped()
    {
        PathFinder f = Finder(new[] { 3, 4 }, new[] { 3, 5 });
        for (int i = 0; i < 20; i++)
        {
            // Clear drops the paths held in the last round, so each round starts with none taken.
            f.Clear();
            bool success;
            int first, second;
            f.GetPathList(100, 3, -1, false, out success, out first);
            f.GetPathList(200, 3, -1, false, out success, out second);
            Assert.NotEqual(first, second);
        }
        f.Clear();
        // With 4 as the last start point, path 3-4 is ruled out and only 3-5 is left.
        Assert.Equal(new HashSet<int> { 5 }, Ends(f, 3, 4));
    }

    [Fact]
    public void Open_building_endpoints_are_taken_only_on_the_way_home()
    {
        PathFinder f = Finder(new[] { 4, 1 }, new[] { 4, 7 });
        f.SetAvailableBuildingList(new List<int> { 101 });
        bool success;
        int end;
        // With find_build set and 101 open, the route goes to point 1 and returns the point
        // positions in path order.
        List<Vector3> route = f.GetPathList(1, 4, -1, true, out success, out end);
        Assert.True(success);
        Assert.Equal(1, end);
        Assert.Equal(new List<Vector3> { new Vector3(4, 0, 0), new Vector3(1, 0, 0) }, route);
        // Without find_build, the open building endpoint 1 is left out.
        Assert.Equal(new HashSet<int> { 7 }, Ends(f, 4, -1));

        // 102 maps to point 9, which is not a building point, and 555 has no mapping, so no
        // building is open. The way home fails, and point 1 becomes an ordinary endpoint again.
        f.SetAvailableBuildingList(new List<int> { 102, 555 });
        f.GetPathList(1, 4, -1, true, out success, out end);
        Assert.False(success);
        Assert.Equal(new HashSet<int> { 1, 7 }, Ends(f, 4, -1));
    }

    [Fact]
    public void With_no_usable_path_a_random_one_is_taken_and_a_point_without_paths_gives_none()
    {
        PathFinder f = Finder(new[] { 2, 3 }, new[] { 5, 11 }, new[] { 5, 12 });
        bool success;
        int end;
        f.GetPathList(100, 2, -1, false, out success, out end);
        f.GetPathList(200, 2, 3, false, out success, out end);
        Assert.Equal(3, end); // held by 100 and ending at the last start, still taken

        MainCityPeopleManager.s_can_cross_train = false;
        f.GetPathList(300, 5, -1, false, out success, out end);
        MainCityPeopleManager.s_can_cross_train = true;
        Assert.Equal(11, end); // every path crosses the line: the first one after the retries

        // Point 8 starts no path, so the route comes back empty.
        Assert.Empty(f.GetPathList(400, 8, -1, false, out success, out end));
        Assert.Equal(1, end);
    }
}
