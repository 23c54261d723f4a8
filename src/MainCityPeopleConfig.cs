/*
 * Holds the walker settings that MainCityPeopleManager deserializes with JsonUtility, so field
 * names must match the JSON keys. Paths refer to points by index, and the PathFinder built from a
 * SceneConfig reads path entries as 1-based positions in vertex_list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelConfig
{
    public int id;
    public List<string> model_list = new List<string>();
    public float speed_lower_limit = 0;
    public float speed_upper_limit = 0;
    public string sound_name;

    public float speed
    {
        get
        {
            // Each read draws a new value, inclusive at both ends for floats. SetScenePeople reads
            // it once per walker, so limits 1 and 3 give that walker a fixed speed anywhere from 1
            // to 3.
            return Random.Range(speed_lower_limit, speed_upper_limit);
        }
    }
}

[System.Serializable]
public class SceneConfig
{
    public int id;
    public List<BuildPosId> build_pos_point_idx;
    public List<Vector3> vertex_list;
    public List<PeoplePathEdge> edge_list;
    public List<PeoplePath> total_path_list;
    public List<PointPathList> point_idx_path_idx_list;
}

[System.Serializable]
public class PeoplePath
{
    public List<int> path;
}

[System.Serializable]
public class PointPathList
{
    /// <summary>
    /// Maps a point index to indices into total_path_list, which are the candidate routes from that
    /// point.
    /// </summary>
    public int point_idx;
    public List<int> path_idx_list;
}

[System.Serializable]
public class PeoplePathEdge
{
    //from
    public int from;
    //to
    public int to;
}

[System.Serializable]
public class BuildPosId
{
    public int build_id;
    public int point_idx;
}

[System.Serializable]
public class MainCityPeopleConfig
{
    //模型配置
    public List<ModelConfig> walk_people;
    //场景配置
    public List<SceneConfig> scene;

    public float walk_time_lower_limit;

    public float walk_time_upper_limit;

    public float stay_time_lower_limit;
    public float stay_time_upper_limit;

    public float stay_time_after_sign_action_lower_limit;
    public float stay_time_after_sign_action_upper_limit;

    public int round_upper_limit;
    public int round_lower_limit;

    public int sign_action_lower_limit;
    public int sign_action_upper_limit;
}
