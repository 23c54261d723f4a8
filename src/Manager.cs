using UnityEngine;

/// <summary>
/// Holds the lasting manager object that the game's helper behaviours (IOSPurchaseHelper) live on.
/// </summary>
public class Manager
{
    static GameObject m_manager_obj;

    public static GameObject GetManagerObj()
    {
        if (m_manager_obj == null)
        {
            m_manager_obj = new GameObject("Manager");
        }
        return m_manager_obj;
    }
}
