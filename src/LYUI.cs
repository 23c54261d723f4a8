using UnityEngine;

public class LYUI
{
    /// <summary>
    /// Puts the whole tree on the layer, leaving out the ignore subtree.
    /// </summary>
    public static void SetLayer(int layer, Transform trans, Transform ignore = null)
    {
        if (trans == ignore)
        {
            return;
        }
        trans.gameObject.layer = layer;
        for (int i = 0; i < trans.childCount; i++)
        {
            SetLayer(layer, trans.GetChild(i), ignore);
        }
    }

    public static void SetSortOrder(Transform trans, int order)
    {
        Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingOrder = order;
        }
    }

    /// <summary>
    /// The first descendant with this name, or null.
    /// </summary>
    public static Transform GetTrans(Transform trans, string name)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            Transform found = child.name == name ? child : GetTrans(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
