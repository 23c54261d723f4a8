/*
 * Spawns and recycles birds or clouds on the x/y plane, using BirdAnimNew and CloudAniNew. InitCtl
 * loads BirdRootNew or CloudRootNew into the pool. GenerateItem adds up to two items per call,
 * under a total cap and an in-area cap, and each item starts its own tween. DestoryItem is the
 * items' callback when a leg ends: it extends the leg for items still inside the box and returns
 * the rest to the pool. GenerateItem here does not deactivate untracked pooled children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudBirdAniControlNew : MonoBehaviour
{
    private int m_max_count;
    private int m_area_max_count;


    private int m_type;
    private float m_size;

    private Vector2 m_area;
    private Vector3 m_center_pos;
    private int m_move_speed;

    private ObjInstantian m_instant = new ObjInstantian();
    /// <summary>
    /// Active items; the total cap, the in-area count and returns all go through this list.
    /// </summary>
    private List<Transform> m_trans_list = new List<Transform>();


    private string m_asset_path = "animation/";
    /// <summary>
    /// Box margin on each side, equal to the 10-unit spawn offset of the items.
    /// </summary>
    private int m_extra_area = 10;



    /// <summary>
    /// 设置参数
    /// </summary>
    /// <param name="area">试图投影大小</param>
    /// <param name="type">类型</param>
    /// <param name="max_count">最大数量 </param>
    /// <param name="area_max_count">投影内最大数量 </param>
    public void InitCtl(Transform parent, Vector2 area, int type, int move_speed, int max_count = 10, int area_max_count = 3, float size = 1)
    {
        m_max_count = max_count;
        m_area_max_count = area_max_count;
        m_area = area;
        m_type = type;
        m_size = size;
        m_move_speed = move_speed;

        var res_info = string.Empty;
        // Type 0 means birds and 1 means clouds; the same values pick the component in
        // GenerateItem and DestoryItem.
        switch (type)
        {
            case 0:
                res_info = "BirdRootNew";
                break;
            case 1:
                res_info = "CloudRootNew";
                break;
        }
        GameObject res = (GameObject)ResourceManager.Load(m_asset_path + res_info);
        m_instant.Init(parent, res, 0, 0);
    }

    public void Close()
    {
        m_instant.ReturnAllItem();
    }

    public void Clear()
    {
        m_instant.Clear();
        m_trans_list.Clear();
    }

    /// <summary>
    /// 生成Item
    /// </summary>
    public void GenerateItem(Vector3 center_pos)
    {
        // Each call moves the centre, and CheckInArea and new spawns follow it.
        m_center_pos = center_pos;
        // The int Range excludes 3, so each call adds 0, 1 or 2 items.
        var create_num = Random.Range(0, 3);
        for (var i = 0; i < create_num; i++)
        {
            if (m_trans_list.Count >= m_max_count)
            {
                return;
            }
            // Only items inside the box count here. Fresh spawns sit exactly on the edge and are
            // counted as outside until they move in.
            if (CaculateBirdNumInArea() >= m_area_max_count)
            {
                return;
            }

            var item_obj = m_instant.AddItem();

            m_trans_list.Add(item_obj);

            if (m_type == 0)
            {
                var bird = item_obj.GetComponent<BirdAnimNew>();
                bird.Init(this, m_area, m_size, m_move_speed);
                bird.BirdRandomMove(m_center_pos);
            }
            else if (m_type == 1)
            {
                CloudAniNew cloud = item_obj.GetComponent<CloudAniNew>();
                cloud.Init(this, m_area, m_size, m_move_speed);
                cloud.CloudRandomMove(m_center_pos);
            }
        }
    }

    /// <summary>
    /// 计算区域内数量
    /// </summary>
    /// <returns>The cloud number in area.</returns>
    private int CaculateBirdNumInArea()
    {
        int _size = 0;
        foreach (var trans in m_trans_list)
        {
            if (CheckInArea(trans.localPosition))
            {
                _size++;
            }
        }
        return _size;
    }

    /// <summary>
    /// 检查某个物体在区域内
    /// </summary>
    /// <returns><c>true</c>, if in area was checked, <c>false</c> otherwise.</returns>
    /// <param name="cur_pos">Current position.</param>
    private bool CheckInArea(Vector3 cur_pos)
    {
        var isInArea = false;
        // Example: with centre (0, 0) and area (100, 60), an item is inside only when -60 < x < 60
        // and -40 < y < 40. A bird spawned at y = 40 counts as outside.
        if (cur_pos.x > m_center_pos.x - m_area.x / 2 - m_extra_area && cur_pos.x < m_center_pos.x + m_area.x / 2 + m_extra_area &&
            cur_pos.y > m_center_pos.y - m_area.y / 2 - m_extra_area && cur_pos.y < m_center_pos.y + m_area.y / 2 + m_extra_area)
        {
            isInArea = true;
        }
        return isInArea;
    }

    /// <summary>
    ///销毁item 
    /// </summary>
    /// <param name="trans">Trans.</param>
    public void DestoryItem(Transform trans)
    {
        // Called when an item's tween leg ends; the item's end position decides between another
        // leg and a return.
        var isInArea = CheckInArea(trans.localPosition);
        if (isInArea)
        {
            if (m_type == 0)
            {
                var bird = trans.GetComponent<BirdAnimNew>();
                bird.ExtendMoveTime();
            }
            else if (m_type == 1)
            {
                var cloud = trans.GetComponent<CloudAniNew>();
                cloud.ExtendMoveTime();
            }
        }
        else
        {
            // Returned items leave the list, which frees room for GenerateItem.
            m_instant.ReturnItem(trans, false);
            m_trans_list.Remove(trans);
        }
    }
}
