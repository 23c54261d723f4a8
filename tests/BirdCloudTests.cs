/*
 * Drives the two pooled bird-and-cloud controllers: one places items on the ground plane in x and
 * z, the other on the map plane in x and y. The helpers count a parent's active children, call
 * GenerateItem until an item shows, move every child to one spot, and fly a controller for two
 * minutes while tracking each child's position and active flag. A child that turns inactive counts
 * as returned to the pool, so childCount tells how many items were ever made.
 */
using System;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

public class BirdCloudTests
{
    static readonly Vector2 area = new Vector2(200, 100);

    // CheckInArea of each controller: the area widened by 10, its depth scaled by 1.414 on the ground.
    static bool OnGround(Vector3 c, Vector3 p)
    {
        // Worked for area (200, 100): x must lie within 100 + 10 = 110 of the centre, and z within
        // 100 * 1.414 / 2 + 10, about 80.7.
        return p.x > c.x - 110 && p.x < c.x + 110 && p.z > c.z - 100 * 1.414f / 2 - 10 && p.z < c.z + 100 * 1.414f / 2 + 10;
    }

    static bool OnMap(Vector3 c, Vector3 p)
    {
        // On the map the depth is y and is not scaled: y must lie within 100 / 2 + 10 = 60 of the
        // centre, and x within 110 as on the ground.
        return p.x > c.x - 110 && p.x < c.x + 110 && p.y > c.y - 60 && p.y < c.y + 60;
    }

    static T Ctl<T>(out Transform parent) where T : Component
    {
        // The items parent is a separate object; the controller sits on its own object named after
        // its type.
        parent = new GameObject("items").transform;
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static int Shown(Transform parent, Func<Vector3, bool> in_area)
    {
        int n = 0;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);
            // Only active children that pass the area test are counted; passing p => true counts
            // every shown item.
            if (t.gameObject.activeSelf && in_area(t.localPosition))
            {
                n++;
            }
        }
        return n;
    }

    // Keeps calling until the call shows an item, and gives it.
    static Transform First(Transform parent, Action generate)
    {
        while (Shown(parent, p => true) == 0)
        {
            generate();
        }
        // The loop above guarantees at least one active child, so this unbounded search always
        // returns.
        for (int i = 0; ; i++)
        {
            if (parent.GetChild(i).gameObject.activeSelf)
            {
                return parent.GetChild(i);
            }
        }
    }

    static void Place(Transform parent, Vector3 pos)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).localPosition = pos;
        }
    }

    // Two minutes of game time with a call every second, under max_count 4 and area_max_count 2.
    static void Fly(Transform parent, Action generate, Func<Vector3, bool> in_area)
    {
        // Four slots are enough because childCount is asserted never to exceed max_count 4.
        Vector3[] last = new Vector3[4];
        bool[] shown = new bool[4];
        bool moved = false, returned = false, capped = false;
        for (int second = 0; second < 120; second++)
        {
            int before = Shown(parent, p => true);
            int inside = Shown(parent, in_area);
            generate();
            // With area_max_count 2 items already inside, the call must not show any new item.
            // Reaching this branch also proves the cap was hit at least once.
            if (inside >= 2)
            {
                capped = true;
                Assert.Equal(before, Shown(parent, p => true));
            }
            Assert.True(parent.childCount <= 4);
            // Twenty frames of 0.05 make up the one second between calls.
            for (int frame = 0; frame < 20; frame++)
            {
                Engine.Frame(0.05f);
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform t = parent.GetChild(i);
                    // moved needs a child shown on consecutive frames at two different positions.
                    // returned needs a shown child that went inactive.
                    moved |= shown[i] && t.gameObject.activeSelf && t.localPosition != last[i];
                    returned |= shown[i] && !t.gameObject.activeSelf;
                    shown[i] = t.gameObject.activeSelf;
                    last[i] = t.localPosition;
                }
            }
        }
        Assert.True(moved && returned && capped);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Ground_birds_and_clouds_fly_under_both_caps_and_go_back_to_the_pool(int type)
    {
        Engine.Reset();
        // A fixed seed keeps the random spawns the same on every run.
        Random.InitState(11);
        Prefabs.RegisterBirdsAndClouds();
        Vector3 center = new Vector3(50, 0, -20);
        CloudBirdAniControl ctl = Ctl<CloudBirdAniControl>(out Transform parent);
        // The last two arguments are max_count 4 and area_max_count 2, which are the limits Fly
        // relies on.
        ctl.InitCtl(parent, area, type, 10, 4, 2);
        Fly(parent, () => ctl.GenerateItem(center), p => OnGround(center, p));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Map_birds_and_clouds_fly_under_both_caps_and_go_back_to_the_pool(int type)
    {
        Engine.Reset();
        Random.InitState(11);
        Prefabs.RegisterBirdsAndClouds();
        Vector3 center = new Vector3(50, -20, 0);
        CloudBirdAniControlNew ctl = Ctl<CloudBirdAniControlNew>(out Transform parent);
        ctl.InitCtl(parent, area, type, 10, 4, 2);
        Fly(parent, () => ctl.GenerateItem(center), p => OnMap(center, p));
    }

    [Fact]
    public void Nothing_is_added_under_max_count_0_or_while_the_area_holds_area_max_count()
    {
        Engine.Reset();
        Prefabs.RegisterBirdsAndClouds();
        CloudBirdAniControl none = Ctl<CloudBirdAniControl>(out Transform none_parent);
        none.InitCtl(none_parent, area, 0, 10, 0);
        CloudBirdAniControlNew ctl = Ctl<CloudBirdAniControlNew>(out Transform parent);
        ctl.InitCtl(parent, area, 1, 10, 10, 1);
        First(parent, () => ctl.GenerateItem(Vector3.zero));
        int count = parent.childCount;
        // Every child is moved to the centre, so the area holds at least area_max_count 1 and
        // further calls must add nothing.
        Place(parent, Vector3.zero);
        for (int i = 0; i < 20; i++)
        {
            none.GenerateItem(Vector3.zero);
            ctl.GenerateItem(Vector3.zero);
        }
        // none was built with max_count 0, so it never made a child.
        Assert.Equal(0, none_parent.childCount);
        Assert.Equal(count, parent.childCount);

        // y 500 is far beyond the map limit of 60, so the area is empty and generation resumes.
        Place(parent, new Vector3(0, 500, 0));
        for (int i = 0; i < 20; i++)
        {
            ctl.GenerateItem(Vector3.zero);
        }
        Assert.True(parent.childCount > count);
    }

    [Fact]
    public void A_ground_bird_heads_into_the_area_and_DestoryItem_extends_inside_and_returns_outside()
    {
        Engine.Reset();
        Random.InitState(5);
        Prefabs.RegisterBirdsAndClouds();
        CloudBirdAniControl ground = Ctl<CloudBirdAniControl>(out Transform ground_parent);
        ground.InitCtl(ground_parent, area, 0, 10);
        CloudBirdAniControlNew map = Ctl<CloudBirdAniControlNew>(out Transform map_parent);
        map.InitCtl(map_parent, area, 0, 10, 1);
        Transform bird = First(ground_parent, () => ground.GenerateItem(Vector3.zero));
        Transform map_bird = First(map_parent, () => map.GenerateItem(Vector3.zero));
        Vector3 spawn = bird.localPosition;
        // Worked: 110 is 100 + 10 on x, and 80 is just under the 80.7 limit on z, so the bird
        // spawns outside the ground area.
        Assert.True(Math.Abs(spawn.x) >= 110 || Math.Abs(spawn.z) >= 80); // 10 past an edge
        Engine.Run(2f);
        // After two seconds of flight the bird is inside the area.
        Assert.True(OnGround(Vector3.zero, bird.localPosition));

        // Depth 75 is inside on the ground (1.414 scale) and outside on the map.
        bird.localPosition = new Vector3(0, 0, 75);
        ground.DestoryItem(bird);
        map_bird.localPosition = new Vector3(0, 75, 0);
        map.DestoryItem(map_bird);
        Engine.Frame(0.05f);
        // In one frame the ground bird stays active and moves away from depth 75, while the map
        // bird goes inactive.
        Assert.True(bird.gameObject.activeSelf);
        Assert.True(Vector3.Distance(bird.localPosition, new Vector3(0, 0, 75)) > 0.5f);
        Assert.False(map_bird.gameObject.activeSelf);
        // The next item shown is the same object and no second child is made, so it was reused
        // from the pool.
        Assert.Same(map_bird, First(map_parent, () => map.GenerateItem(Vector3.zero)));
        Assert.Equal(1, map_parent.childCount);
    }
}
