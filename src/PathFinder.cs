/*
 * Chooses walking routes over precomputed point-to-point paths for one scene, where each path is a
 * list of 1-based point indices. GetPathList filters the paths leaving a point by train-area
 * crossing, enabled buildings, the previous endpoint and occupancy, then picks one at random and
 * returns its world positions. It also records which path each instance holds, so other walkers
 * avoid that route while it is held. Clear drops all occupancy records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathFinder
{
    public enum EnumArea{
        Left,
        Right,
    }

    public List<Vector3> point_pos;
    public Dictionary<int,List<int>> point_idx_2_path_idx;
    public List<List<int>> path_list;
    /// <summary>
    /// Maps a building point index to whether it may be a destination. SetAvailableBuildingList
    /// rewrites these flags.
    /// </summary>
    public Dictionary<int,bool> building_point_idx;
    public Dictionary<int,int> build_pos_id_to_point_idx;
    /// <summary>
    /// Maps an instance id to the path it holds, and occupy_path_idx_set mirrors those values for
    /// quick lookup.
    /// </summary>
    private Dictionary<int,int> instance_id_2_path_idx = new Dictionary<int, int>();
    private HashSet<int> occupy_path_idx_set = new HashSet<int>();

    public void Clear(){
        instance_id_2_path_idx.Clear();
        occupy_path_idx_set.Clear();
    }

    public void RemoveObjOccupyPath(int instanceId)
    {
        if (instance_id_2_path_idx.ContainsKey(instanceId))
        {
            int idx = instance_id_2_path_idx[instanceId];
            occupy_path_idx_set.Remove(idx);
            instance_id_2_path_idx.Remove(instanceId);
        }
    }

    public void SetObjOccupyPath(int instanceId, int path_idx)
    {
        // Add throws if the instance already holds a path, so callers must release it first, as
        // GetPathList does.
        instance_id_2_path_idx.Add(instanceId, path_idx);
        occupy_path_idx_set.Add(path_idx);
    }

    public void SetAvailableBuildingList(List<int> build_pos_list){
        // The keys are copied first, because a dictionary cannot be written to while its keys are
        // being enumerated.
        List<int> keys = new List<int>(building_point_idx.Keys);
        for(int i=0;i< keys.Count; i++){
            building_point_idx[keys[i]] = false;
        }

        // Unknown build ids, and ids whose point is not a building, are ignored.
        for(int i=0;i<build_pos_list.Count;i++){
            if(build_pos_id_to_point_idx.ContainsKey(build_pos_list[i])){
                int point_idx = build_pos_id_to_point_idx[build_pos_list[i]];
                if(building_point_idx.ContainsKey(point_idx)){                    
                    building_point_idx[point_idx]= true;
                }                
            }
        }
    }

    public EnumArea JudgeArea(int pointIdx)
    {
        // Uses fixed index ranges: 5 or 22 gives Left, while 12, 21 or 0 gives Right.
        if ((pointIdx > 0 && pointIdx <= 10)
            || (pointIdx >= 16 && pointIdx <= 20)
            || pointIdx == 22
            || (pointIdx >= 24 && pointIdx <= 41))
        {
            return EnumArea.Left;
        }
        return EnumArea.Right;
    }

    public List<Vector3> GetPathList(int instanceId, int currentIdx, int lastIdx, bool find_build_point, out bool find_build_point_success, out int newLastIdx){
        RemoveObjOccupyPath(instanceId);
        find_build_point_success = false;
        // A point without paths yields an empty route and a last index of 1.
        if (!point_idx_2_path_idx.ContainsKey(currentIdx))
        {
            newLastIdx = 1;
            return new List<Vector3>();
        }
        List<int> path_idx_list = point_idx_2_path_idx[currentIdx];
        if (path_idx_list.Count == 0)
        {
            newLastIdx = 1;
            return new List<Vector3>();
        }
        int cur_path_idx = 0;
        List<int> building_list = new List<int>(); // 建筑路线集合
        List<int> available_paths = new List<int>(); // 可用路径集合
        List<int> trainMatch = new List<int>(); //若开启火车区域占用算法,需要对火车路线计算,出现这些路径切换地点会加入此表
        // path_idx_list为path_list.index 索引集合(包括重复)
        for (int i = 0; i < path_idx_list.Count; i++)
        {
            int path_idx = path_idx_list[i]; // path_list 的真实索引
            List<int> list = path_list[path_idx];
            // 获取路径终点,尝试规避火车
            int path_endpoint_index = list[list.Count - 1];
            if (!MainCityPeopleManager.s_can_cross_train)
            {
                // 计算当前点相对于中心区域点是左还是右侧区域,不可用的路径点暂存trainMatch集合
                bool crossTrainArea = false;
                for (int j = 0; j < list.Count; j++)
                {
                    int pointIndex = list[j];
                    if (JudgeArea(currentIdx) != JudgeArea(pointIndex))
                    {
                        crossTrainArea = true;
                        break;
                    }
                }
                if (crossTrainArea)
                {
                    trainMatch.Add(path_idx);
                    continue;
                }
            }

            // 获取可用路线
            // 路线点为建筑物
            if (building_point_idx.ContainsKey(path_endpoint_index) && building_point_idx[path_endpoint_index])
            {
                building_list.Add(path_idx);
            } 
            // 排除 最近过的点 和 已被占据的路线
            else if (path_endpoint_index != lastIdx && !occupy_path_idx_set.Contains(path_idx))
            {
                available_paths.Add(path_idx);
            }
        }

        if (find_build_point && building_list.Count > 0)
        {
            find_build_point_success = true;
            cur_path_idx = building_list[UnityEngine.Random.Range(0, building_list.Count)];
        }
        else if (available_paths.Count > 0)
        {
            // Example: at point 3 with lastIdx 7, a path ending at 7 and an occupied path are
            // skipped, leaving only the third path to pick.
            cur_path_idx = available_paths[UnityEngine.Random.Range(0, available_paths.Count)];
        }
        else
        {
            // 如果可用路径集合为空,就随机在path_idx_list中选择点,避免持续占用路线
            int loopCount = 0;
            cur_path_idx = path_idx_list[UnityEngine.Random.Range(0, path_idx_list.Count)];
            // Draws again while the pick crosses the train area, giving up after about 31 draws.
            // When crossing is allowed, trainMatch is empty and the first draw stands.
            while (trainMatch.Contains(cur_path_idx))
            {
                ++loopCount;
                cur_path_idx = path_idx_list[UnityEngine.Random.Range(0, path_idx_list.Count)];
                if (loopCount > 30)
                {
                    // 兜底逻辑,若一直随机不到可用点,就取最靠前的一个值
                    cur_path_idx = path_idx_list[0];
                    break;
                }
            }
        }

        // 将cur_path_idx 对应的List<int>转为 List<Vector3> 返回
        List<int> shortest_path_idx = path_list[cur_path_idx];
        List<Vector3> shortest_path = new List<Vector3>();
        for (int i = 0; i < shortest_path_idx.Count; i++)
        {
            // Path entries are 1-based, so point index 1 maps to point_pos[0].
            shortest_path.Add(point_pos[shortest_path_idx[i] - 1]);
        }
        newLastIdx = shortest_path_idx[shortest_path_idx.Count - 1];
        // The chosen path stays occupied until this instance asks for a new route or Clear runs.
        SetObjOccupyPath(instanceId, cur_path_idx);
        return shortest_path;
    }
}
