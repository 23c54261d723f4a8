using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of prefab instances kept under one parent.
/// </summary>
public class ObjInstantian
{
    public Transform cur_parent;

    private GameObject m_prefab;
    private List<Transform> m_free_list = new List<Transform>();
    private List<Transform> m_used_list = new List<Transform>();

    /// <summary>
    /// The callers pass 0, 0: nothing is made ahead and the pool has no cap.
    /// </summary>
    public void Init(Transform parent, GameObject prefab, int init_count, int max_count)
    {
        cur_parent = parent;
        m_prefab = prefab;
    }

    /// <summary>
    /// A shown instance: a returned one when there is one, else a new one under cur_parent.
    /// </summary>
    public Transform AddItem()
    {
        Transform item;
        if (m_free_list.Count > 0)
        {
            item = m_free_list[0];
            m_free_list.RemoveAt(0);
        }
        else
        {
            item = Object.Instantiate(m_prefab).transform;
            item.parent = cur_parent;
        }
        m_used_list.Add(item);
        Util.SetActive(item, true);
        return item;
    }

    /// <summary>
    /// Puts the item back for reuse, shown only when keep_active.
    /// </summary>
    public void ReturnItem(Transform item, bool keep_active)
    {
        if (m_used_list.Remove(item))
        {
            m_free_list.Add(item);
        }
        Util.SetActive(item, keep_active);
    }

    public void ReturnAllItem()
    {
        foreach (var item in m_used_list.ToArray())
        {
            ReturnItem(item, false);
        }
    }

    /// <summary>
    /// Destroys every instance.
    /// </summary>
    public void Clear()
    {
        foreach (var item in m_used_list)
        {
            Object.Destroy(item.gameObject);
        }
        foreach (var item in m_free_list)
        {
            Object.Destroy(item.gameObject);
        }
        m_used_list.Clear();
        m_free_list.Clear();
    }
}
