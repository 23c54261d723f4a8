using System;
using UnityEngine;

using UnityEngine.EventSystems;




    
public class OnDragHandle : UnityEngine.EventSystems.UIBehaviour, IDragHandler
{
    static Action<string, Transform, Vector2> onDragCallback = null;

    public static void SetDragCallback(Action<string, Transform, Vector2> callback)
    {
        onDragCallback = callback;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Name is the raycast hit's, empty off every target; transform is this handler's.
        GameObject hit = eventData.pointerCurrentRaycast.gameObject;
        if (onDragCallback != null)
            onDragCallback(hit != null ? hit.name : string.Empty, transform, eventData.position);
    }
}
