/*
 * Spawns and recycles either birds or clouds, chosen by type in InitCtl, around a moving centre on
 * the x/z plane. InitCtl loads the root prefab into an ObjInstantian pool. Each GenerateItem call
 * adds up to two items, capped both by a total and by the count inside the area box, and starts
 * each one moving. Items report back through DestoryItem when a tween leg ends: those still inside
 * the box get another leg, and the others go back to the pool and leave m_trans_list. Close and
 * Clear act on the pool, and Clear also empties the tracked list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudBirdAniControl : MonoBehaviour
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
    /// Active items in spawn order; both caps in GenerateItem and the area count read this list.
    /// </summary>
    private List<Transform> m_trans_list = new List<Transform>();


    private string m_asset_path = "animation/";
    /// <summary>
    /// Margin added to each half-extent of the area box. It equals the 10-unit spawn offset the
    /// items use.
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
        // Type 0 means birds and 1 means clouds; GenerateItem and DestoryItem use the same values
        // to pick the component.
        switch (type)
        {
            case 0:
                res_info = "BirdRoot";
                break;
            case 1:
                res_info = "CloudRoot";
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
        // The stored centre moves with each call, so CheckInArea uses the latest centre, as do
        // items spawned from here.
        m_center_pos = center_pos;
        // The int Range excludes 3, so each call adds 0, 1 or 2 items.
        var create_num = Random.Range(0, 3);
        for (var i = 0; i < create_num; i++)
        {
            if (m_trans_list.Count >= m_max_count)
            {
                return;
            }
            // Checked before each add. Items spawn exactly on the box edge, and CheckInArea's
            // strict comparisons count them as outside, so new items count only once they have
            // moved inside.
            if (CaculateBirdNumInArea() >= m_area_max_count)
            {
                return;
            }

            var item_obj = m_instant.AddItem();

            m_trans_list.Add(item_obj);

            if (m_type == 0)
            {
                var bird = item_obj.GetComponent<BirdAnim>();
                bird.Init(this, m_area, m_size, m_move_speed);
                bird.BirdRandomMove(m_center_pos);
            }
            else if (m_type == 1)
            {
                CloudAni cloud = item_obj.GetComponent<CloudAni>();
                cloud.Init(this, m_area, m_size, m_move_speed);
                cloud.CloudRandomMove(m_center_pos);
            }
        }
        // Pooled children that are not in the active list are deactivated.
        for (int j = 0; j < m_instant.cur_parent.childCount; j++)
        {
            Transform item = m_instant.cur_parent.GetChild(j);
            if (!m_trans_list.Contains(item))
            {
                Util.SetActive(item, false);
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
        // The box is the area plus m_extra_area on each side, with the z half-extent scaled by
        // 1.414 to match cloud spawning. Example: with centre (0, 0, 0) and area (100, 60), x must
        // lie strictly between -60 and 60 and z strictly between -52.42 and 52.42.
        if (cur_pos.x > m_center_pos.x - m_area.x / 2 - m_extra_area && cur_pos.x < m_center_pos.x + m_area.x / 2 + m_extra_area &&
            cur_pos.z > m_center_pos.z - m_area.y * 1.414f / 2 - m_extra_area && cur_pos.z < m_center_pos.z + m_area.y * 1.414f / 2 + m_extra_area)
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
        // Called when an item's tween leg finishes; the item's end position decides the outcome.
        var isInArea = CheckInArea(trans.localPosition);
        if (isInArea)
        {
            if (m_type == 0)
            {
                var bird = trans.GetComponent<BirdAnim>();
                bird.ExtendMoveTime();
            }
            else if (m_type == 1)
            {
                var cloud = trans.GetComponent<CloudAni>();
                cloud.ExtendMoveTime();
            }
        }
        else
        {
            // Outside the box, the item goes back to the pool and leaves the list, which frees
            // room for GenerateItem.
            m_instant.ReturnItem(trans, false);
            m_trans_list.Remove(trans);
        }
    }
}
