using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags the decoration piece placed last; DecorationItem sets selectedItem as it places one.
/// </summary>
public class PanningTools : MonoBehaviour, IDragHandler
{
    [HideInInspector]
    public Transform selectedItem;

    public void OnDrag(PointerEventData eventData)
    {
        if (selectedItem)
        {
            selectedItem.position = eventData.position;
        }
    }
}
