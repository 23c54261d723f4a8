/*
 * Spawns the wandering townspeople of each main-city scene and keeps them moving. Awake loads the
 * config and walker prefabs, then builds the shared model pool and one PathFinder per scene id.
 * Scene-info messages set a scene's head count and open buildings, and SetScenePeople takes pooled
 * models, attaches a MainCityPeopleCtl to each and starts it on a path. When a walker ends an
 * action, a delayed coroutine either reroutes it or returns it to the pool. The uninit message
 * drops listeners and models but keeps the counts, so OnEnable can rebuild the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TinyJSON;
using UnityEngine;


public class MainCityPeopleManager : MonoBehaviour
{
    private const string JSON_EDGE_NAME = "edge";
    private const string JSON_VERTEX_NAME = "vertex";

    private List<GameObject> m_prefab_list = new List<GameObject>();
    private Transform m_model_root;
    private Transform m_nav_point_root;

    private MainCityPeopleConfig m_mainCityPeopleConfig;
    /// <summary>
    /// Read by PathFinder.GetPathList, where false makes it skip paths that leave the current
    /// point's area. It is static, so one flag is shared by every manager and path finder.
    /// </summary>
    public static bool s_can_cross_train = true;
    private MainCityPeopleResourceManager m_peopleResourceManager;
    private Dictionary<string, GameObject> characterNamePrefabMap = new Dictionary<string, GameObject>();
    private Dictionary<int, List<int>> scene2BuildPosMap = new Dictionary<int, List<int>>();
    private Dictionary<int, int> scene2PeopleNum = new Dictionary<int, int>();
    /// <summary>
    /// Head counts saved by action_uninit so that OnEnable can recreate that many pooled models per
    /// scene.
    /// </summary>
    private Dictionary<int, int> oldScene2PeopleNum = new Dictionary<int, int>();
    private Dictionary<int, PathFinder> scene2PathFinder = new Dictionary<int, PathFinder>();

    void Awake()
    {
        ReadConfig2();
        int walk_people_count = m_mainCityPeopleConfig.walk_people.Count;
        for (int i = 0; i < walk_people_count; i++)
        {
            ModelConfig item = m_mainCityPeopleConfig.walk_people[i];
            string prefab_path = "UI/Scene/MainCity/WalkPeople/" + item.model_list[0];
            ResMgr.LoadWalkPeople(prefab_path, (obj) =>
            {
                GameObject prefab = (GameObject)obj;
                m_prefab_list.Add(prefab);
                ResMgr.SetWalkPeopleWhiteList(prefab_path, true);
            });
        }
        // Prefab names become the keys the resource manager looks up from ModelConfig.model_list.
        // A duplicate name makes Add throw.
        for (int i = 0; i < m_prefab_list.Count; i++)
        {
            characterNamePrefabMap.Add(m_prefab_list[i].name, m_prefab_list[i]);
        }
        m_peopleResourceManager = new MainCityPeopleResourceManager();
        m_peopleResourceManager.characterNamePrefabMap = characterNamePrefabMap;
        m_model_root = transform.Find("model_root");
        m_peopleResourceManager.model_root = m_model_root;
        m_nav_point_root = transform.Find("nav_point_root");

        s_can_cross_train = true;
        // InitPathFinder needs both the config and m_peopleResourceManager, so it must run after
        // both are set.
        InitPathFinder();
    }

    void OnEnable()
    {
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "action_click"), action_click);
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "action_scene_info"), action_scene_info);
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "action_train"), action_train);
        MsgManager.AddListener(MsgHelper.Action("MainCityPeople", "main_city_uninit"), action_uninit);
        // Recreates the pool for each scene counted before the last uninit, because UnLoad
        // destroyed those models. The walkers themselves come back only with the next scene-info
        // message.
        foreach (var scene_id in oldScene2PeopleNum.Keys)
        {
            m_peopleResourceManager.UpdateResource(scene_id, oldScene2PeopleNum[scene_id]);
        }
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Listeners are removed here rather than in OnDisable, so they stay registered while the
    /// object is disabled, until this message arrives.
    /// </summary>
    public void action_uninit(Hashtable msg_param)
    {
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "action_click"), action_click);
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "action_scene_info"), action_scene_info);
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "action_train"), action_train);
        MsgManager.RemoveListener(MsgHelper.Action("MainCityPeople", "main_city_uninit"), action_uninit);

        m_peopleResourceManager.UnLoad();
        scene2BuildPosMap.Clear();
        oldScene2PeopleNum.Clear();
        // Snapshots the current head counts before clearing them. SetScenePeople then sees an old
        // count of 0 and spawns the full number again.
        foreach (var scene_id in scene2PeopleNum.Keys)
        {
            oldScene2PeopleNum.Add(scene_id, scene2PeopleNum[scene_id]);
        }
        // Frees every recorded path occupancy, since the walkers that held those paths are gone.
        foreach (var scene_id in scene2PathFinder.Keys)
        {
            scene2PathFinder[scene_id].Clear();
        }
        scene2PeopleNum.Clear();
    }

    private void action_scene_info(Hashtable msg_param)
    {
        string json_str = (string)msg_param["str"];
        JSONObject json_obj = new JSONObject(json_str);
        int scene_id = json_obj.GetField("scene_id").AsInt();
        int people_num = json_obj.GetField("people_num").AsInt();
        var build_pos_list_tmp = json_obj.GetField("build_pos_list").AsArray();
        List<int> build_pos_list = new List<int>();
        for (int i = 0; i < build_pos_list_tmp.Count; i++)
        {
            // Each array entry is parsed from its string form, and non-integer text makes
            // int.Parse throw.
            int val = int.Parse(build_pos_list_tmp[i].ToString());
            build_pos_list.Add(val);
        }
        SetScenePeople(scene_id, people_num, build_pos_list);
    }

    private void action_click(Hashtable msg_param)
    {
        string click_name = (string)msg_param["str"];
        // Finds the walker by its GameObject name, which the resource manager builds from the
        // prefab name plus a suffix.
        Transform model_trans = m_model_root.Find(click_name);
        if (model_trans)
        {
            MainCityPeopleCtl ctl = model_trans.GetComponent<MainCityPeopleCtl>();
            if (ctl)
            {
                ctl.ClickAction();
            }
        }
    }

    private void action_train(Hashtable msg_param)
    {
        string train_mode = (string)msg_param["str"];
        // Any mode text containing 'forbid' stops walkers from crossing between areas. Any other
        // text allows it.
        s_can_cross_train = train_mode.Contains("forbid") ? false : true;
    }

    private void SetScenePeople(int scene_id, int people_num, List<int> build_pos_list)
    {
        // Throws KeyNotFoundException for a scene id that is absent from the config.
        PathFinder pathFinder = scene2PathFinder[scene_id];
        // Grows the pool before any model is taken, so GetModel finds a list for this scene.
        m_peopleResourceManager.UpdateResource(scene_id, people_num);
        if (scene2BuildPosMap.ContainsKey(scene_id))
        {
            // The same list object is stored here and pruned below, so HandleEndActionCoroutine
            // also draws from the pruned list.
            scene2BuildPosMap[scene_id] = build_pos_list;
        }
        else
        {
            scene2BuildPosMap.Add(scene_id, build_pos_list);
        }
        int oldPeopleNum = 0;
        if (scene2PeopleNum.ContainsKey(scene_id))
        {
            oldPeopleNum = scene2PeopleNum[scene_id];
        }

        pathFinder.SetAvailableBuildingList(build_pos_list);
        scene2PeopleNum[scene_id] = people_num;
        // Only the increase is spawned. Going from 4 to 6 people adds 2 walkers, while a drop adds
        // none and the surplus leaves later in HandleEndActionCoroutine.
        for (int i = 0; i < people_num - oldPeopleNum; i++)
        {
            MainCityPeopleModelItem item = m_peopleResourceManager.GetModel(scene_id);
            // GetModel returns null once every pooled model is in use.
            if (item == null)
            {
                break;
            }
            item.Used = true;
            MainCityPeopleCtl ctl = item.modelObj.AddComponent<MainCityPeopleCtl>();
            ctl.scene_id = scene_id;
            ctl.modelTrans = item.modelObj.transform;
            ctl.speed = item.modelConfig.speed;
            ctl.sound_name = item.modelConfig.sound_name;
            ctl.pathFinder = pathFinder;
            // Drops build ids the path finder has no point for, iterating backwards so that
            // RemoveAt does not skip entries.
            for (int j = build_pos_list.Count - 1; j >= 0; j--)
            {
                if (!ctl.pathFinder.build_pos_id_to_point_idx.ContainsKey(build_pos_list[j]))
                {
                    build_pos_list.RemoveAt(j);
                }
            }
            // Used when no known build id remains.
            int buildPosId = 101;
            if (build_pos_list.Count != 0)
            {
                buildPosId = build_pos_list[UnityEngine.Random.Range(0, build_pos_list.Count)];
            }
            UpdateSinglePeople(ctl, buildPosId);
            // Each finished action leads to HandleEndActionDealy, which either reroutes or
            // releases the walker.
            ctl.SetEndListener(HandleEndActionDealy);
        }
        // Unused models are parked far below the scene, out of view.
        m_peopleResourceManager.DeActiveUnUsedItem(scene_id);
    }

    /// <summary>
    /// Draws fresh timings and a first route for a walker, then starts it walking from the
    /// building's point.
    /// </summary>
    private void UpdateSinglePeople(MainCityPeopleCtl ctl, int build_pos_id)
    {
        // Point 1 is the start when the build id has no mapped point.
        int build_pos_point_idx = 1;
        if (ctl.pathFinder.build_pos_id_to_point_idx.ContainsKey(build_pos_id))
        {
            build_pos_point_idx = ctl.pathFinder.build_pos_id_to_point_idx[build_pos_id];
        }
        ctl.walk_time_limit = UnityEngine.Random.Range(m_mainCityPeopleConfig.walk_time_lower_limit, m_mainCityPeopleConfig.walk_time_upper_limit);
        ctl.stay_time_after_sign_action = UnityEngine.Random.Range(m_mainCityPeopleConfig.stay_time_after_sign_action_lower_limit, m_mainCityPeopleConfig.stay_time_after_sign_action_upper_limit);
        ctl.stay_time = UnityEngine.Random.Range(m_mainCityPeopleConfig.stay_time_lower_limit, m_mainCityPeopleConfig.stay_time_upper_limit);
        // The integer Random.Range excludes its maximum, hence the +1: limits 2 and 4 give 2, 3 or
        // 4 rounds. The float ranges above are inclusive.
        ctl.round = UnityEngine.Random.Range(m_mainCityPeopleConfig.round_lower_limit, m_mainCityPeopleConfig.round_upper_limit + 1);
        ctl.sign_action_count = UnityEngine.Random.Range(m_mainCityPeopleConfig.sign_action_lower_limit, m_mainCityPeopleConfig.sign_action_upper_limit + 1);
        int newLastIdx;
        bool find_build_point_success;
        // A lastIdx of -1 excludes no endpoint, and false skips the building preference. This call
        // also replaces whatever path this walker held before.
        ctl.navPointList = ctl.pathFinder.GetPathList(
            ctl.GetInstanceID(), build_pos_point_idx, -1, false, out find_build_point_success, out newLastIdx
            ).ToArray();
        ctl.path_end_point_idx = newLastIdx;
        ctl.last_path_start_point_idx = build_pos_point_idx;
        ctl.Relocate(0);
        ctl.Walk();
        ctl.enabled = true;
    }

    private void HandleEndActionDealy(int scene_id, MainCityPeopleCtl ctl)
    {
        StartCoroutine(HandleEndActionCoroutine(scene_id, ctl));
    }

    private IEnumerator HandleEndActionCoroutine(int scene_id, MainCityPeopleCtl ctl)
    {
        // Uses the integer overload, so the wait is a whole number of seconds from 5 to 9.
        yield return new WaitForSeconds(UnityEngine.Random.Range(5, 10));
        // action_uninit destroyed the walker while the coroutine was waiting.
        if (!ctl)
        {
            yield break;
        }
        List<int> build_pos_list = scene2BuildPosMap[scene_id];
        int build_pos_id = 101;
        if (build_pos_list.Count != 0)
        {
            build_pos_id = build_pos_list[UnityEngine.Random.Range(0, build_pos_list.Count)];
        }
        int peopleNum;
        // A scene cleared by uninit counts as 0 people, so its walkers are all released.
        bool success = scene2PeopleNum.TryGetValue(scene_id, out peopleNum);
        if (!success)
        {
            peopleNum = 0;
        }
        // More models in use than the scene's count means this walker is surplus, so it is marked
        // unused instead of rerouted. With 4 wanted and 6 in use, walkers are released until 4
        // remain in use.
        if (peopleNum < m_peopleResourceManager.GetUsedItemCount(scene_id))
        {
            m_peopleResourceManager.ReuseModelItem(scene_id, ctl.modelTrans.gameObject);
        }
        else
        {
            UpdateSinglePeople(ctl, build_pos_id);
        }
    }

    private void ReadConfig2()
    {
        // Deserializes the config text with JsonUtility into m_mainCityPeopleConfig, which Awake
        // and InitPathFinder read.
        ResMgr.LoadObject("ui/scene/maincity/config", text_asset =>
        {
            TextAsset ta = (TextAsset)text_asset;
            m_mainCityPeopleConfig = JsonUtility.FromJson<MainCityPeopleConfig>(ta.text);
        });
    }

    private void InitPathFinder()
    {
        // Hands the model configs to the pool, so UpdateResource can pick a random model type.
        m_peopleResourceManager.modelConfigList = m_mainCityPeopleConfig.walk_people;
        for (int i = 0; i < m_mainCityPeopleConfig.scene.Count; i++)
        {
            // Scene ids must be unique, or Add throws.
            scene2PathFinder.Add(m_mainCityPeopleConfig.scene[i].id, GeneratePathFinder(m_mainCityPeopleConfig.scene[i]));
        }
    }

    /// <summary>
    /// Copies a SceneConfig into a PathFinder's lookup tables. The inner path lists and path-index
    /// lists are shared with the config, not copied.
    /// </summary>
    private PathFinder GeneratePathFinder(SceneConfig sceneConfig)
    {
        PathFinder pathFinder = new PathFinder();
        // set point_pos
        List<Vector3> pointPosList = new List<Vector3>();
        for (int i = 0; i < sceneConfig.vertex_list.Count; i++)
        {
            Vector3 pointPos = sceneConfig.vertex_list[i];
            pointPosList.Add(pointPos);
        }
        pathFinder.point_pos = pointPosList;

        // set build point pos
        Dictionary<int, int> buildId2PointIdxMap = new Dictionary<int, int>();
        // Every building point starts out enabled until SetAvailableBuildingList runs. A build_id
        // or point_idx listed twice makes Add throw.
        Dictionary<int, bool> buildingPointSet = new Dictionary<int, bool>();
        for (int i = 0; i < sceneConfig.build_pos_point_idx.Count; i++)
        {
            buildId2PointIdxMap.Add(sceneConfig.build_pos_point_idx[i].build_id, sceneConfig.build_pos_point_idx[i].point_idx);
            buildingPointSet.Add(sceneConfig.build_pos_point_idx[i].point_idx, true);
        }
        pathFinder.build_pos_id_to_point_idx = buildId2PointIdxMap;
        pathFinder.building_point_idx = buildingPointSet;

        Dictionary<int, List<int>> point_idx_2_path_idx = new Dictionary<int, List<int>>();
        List<List<int>> path_list = new List<List<int>>();
        for (int i = 0; i < sceneConfig.total_path_list.Count; i++)
        {
            path_list.Add(sceneConfig.total_path_list[i].path);
        }
        for (int i = 0; i < sceneConfig.point_idx_path_idx_list.Count; i++)
        {
            PointPathList p = sceneConfig.point_idx_path_idx_list[i];
            // A point_idx listed twice makes Add throw.
            point_idx_2_path_idx.Add(p.point_idx, p.path_idx_list);
        }

        pathFinder.path_list = path_list;
        pathFinder.point_idx_2_path_idx = point_idx_2_path_idx;

        return pathFinder;
    }

    private void GenerateModel2()
    {
    }

    /// <summary>
    /// A null array counts as empty. Lengths 2 and 3 give a 5-element array, with b's items
    /// starting at index 2.
    /// </summary>
    private T[] ConcatArray<T>(T[] a, T[] b)
    {
        int a_length = a == null ? 0 : a.Length;
        int b_length = b == null ? 0 : b.Length;
        T[] result = new T[a_length + b_length];
        for (int i = 0; i < a_length; i++)
        {
            result[i] = a[i];
        }
        for (int i = a_length; i < a_length + b_length; i++)
        {
            result[i] = b[i - a_length];
        }
        return result;
    }

    /// <summary>
    /// Returns a new array in reverse order, or null for null input. The input itself is left
    /// unchanged.
    /// </summary>
    private T[] ReverseArray<T>(T[] a)
    {
        if (a != null)
        {
            T[] result = new T[a.Length];
            for (int i = a.Length - 1; i >= 0; i--)
            {
                result[a.Length - 1 - i] = a[i];
            }
            return result;
        }
        return null;
    }
}
