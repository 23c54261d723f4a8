/*
 * Keeps a per-scene pool of instantiated walker models and tracks which ones are handed out.
 * UpdateResource grows a scene's pool, GetModel hands out the first free item, which the caller
 * then marks used, and ReuseModelItem frees it again. DeActiveUnUsedItem parks free models out of
 * view, and UnLoad destroys every model and empties the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a spawned model with the config it was drawn from, so the walker's speed and sound come
/// from that config.
/// </summary>
public class MainCityPeopleModelItem
{
    public GameObject modelObj;
    public ModelConfig modelConfig;

    public MainCityPeopleModelItem(ModelConfig modelConfig, GameObject modelObj)
    {
        this.modelConfig = modelConfig;
        this.modelObj = modelObj;
    }

    /// <summary>
    /// Set by SetScenePeople when a walker takes the model, and cleared by ReuseModelItem.
    /// </summary>
    private bool m_used = false;
    public bool Used
    {
        get
        {
            return m_used;
        }

        set
        {
            m_used = value;
        }
    }
}

public class MainCityPeopleResourceManager
{
    public List<ModelConfig> modelConfigList;
    public Transform model_root;
    /// <summary>
    /// Maps a scene id to its pooled models. An item's position in its list also appears in the
    /// model's name.
    /// </summary>
    private Dictionary<int, List<MainCityPeopleModelItem>> peopleModelResourceMap = new Dictionary<int, List<MainCityPeopleModelItem>>();
    public Dictionary<string, GameObject> characterNamePrefabMap = new Dictionary<string, GameObject>();

    public void UpdateResource(int scene_id, int people_num)
    {
        if (!peopleModelResourceMap.ContainsKey(scene_id))
        {
            peopleModelResourceMap.Add(scene_id, new List<MainCityPeopleModelItem>());
        }
        List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
        if (list.Count < people_num)
        {
            // Builds three more than the shortfall: with 4 models and 6 people, 5 new ones are
            // made, 9 in all. A pool that is already large enough is left as it is and never
            // shrunk.
            int itemCount = people_num - list.Count + 3;
            for (int i = 0; i < itemCount; i++)
            {
                ModelConfig config = modelConfigList[UnityEngine.Random.Range(0, modelConfigList.Count)];
                List<string> keys = config.model_list;
                string key = keys[UnityEngine.Random.Range(0, keys.Count)];
                // The chosen name must belong to a loaded prefab, or the lookup throws.
                GameObject prefab = characterNamePrefabMap[key];
                GameObject walk_people = UnityEngine.Object.Instantiate<GameObject>(prefab);
                // Prefabs need a BoxCollider, which is set here as a trigger.
                walk_people.GetComponent<BoxCollider>().isTrigger = true;
                Transform model_trans = walk_people.transform;
                List<object> param_list = new List<object>();
                param_list.Add(scene_id);
                param_list.Add(list.Count);
                // The name suffix is built from the scene id and the new item's index in the list.
                // action_click finds walkers by this name.
                model_trans.name = prefab.name + Util.AddParamList(param_list);

                model_trans.parent = model_root;
                LYUI.SetLayer(8, model_trans, null);
                // New models wait far below the scene until a walker takes them.
                model_trans.position = new Vector3(0, -50000, 0);
                model_trans.localScale = new Vector3(1.15f, 1.15f, 1.15f);
                list.Add(new MainCityPeopleModelItem(config, walk_people));
            }
        }
    }

    public void ReuseModelItem(int scene_id, GameObject modelObj)
    {
        if (peopleModelResourceMap.ContainsKey(scene_id))
        {
            List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
            for (int i = 0; i < list.Count; i++)
            {
                // Matches by object reference, so an unknown object changes nothing. The model
                // stays where it is until DeActiveUnUsedItem moves it.
                if (list[i].modelObj == modelObj)
                {
                    list[i].Used = false;
                    break;
                }
            }
        }
    }

    public int GetUsedItemCount(int scene_id)
    {
        int usedCount = 0;
        if (peopleModelResourceMap.ContainsKey(scene_id))
        {
            List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Used)
                {
                    usedCount += 1;
                }
            }
        }
        return usedCount;
    }

    public void DeActiveUnUsedItem(int scene_id)
    {
        if (peopleModelResourceMap.ContainsKey(scene_id))
        {
            List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].Used)
                {
                    list[i].modelObj.transform.position = new Vector3(0, -50000, 0);
                }
            }
        }
    }

    public MainCityPeopleModelItem GetModel(int scene_id)
    {
        // Throws if UpdateResource has never run for this scene.
        List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].Used)
            {
                return list[i];
            }
        }
        Debug.LogError("non obj " + list.Count);
        return null;
    }

    public void UnLoad()
    {
        foreach (int scene_id in peopleModelResourceMap.Keys)
        {
            List<MainCityPeopleModelItem> list = peopleModelResourceMap[scene_id];
            for (int i = 0; i < list.Count; i++)
            {
                // Unity defers the actual destruction until after the current frame's update, but
                // the items are dropped from the pool at once.
                UnityEngine.Object.Destroy(list[i].modelObj);
            }
            list.Clear();
        }
        peopleModelResourceMap.Clear();
    }

    public Dictionary<int, List<MainCityPeopleModelItem>> GetSceneIdModelsDict()
    {
        // Returns the live dictionary, so callers see the pool itself and can change it.
        return peopleModelResourceMap;
    }
}
