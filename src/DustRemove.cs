using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sits beside the forest's cleaning cloth Item. While canDrag, each drag frame fills the cleaning
/// bar and letting go pauses the dust fade.
/// </summary>
public class DustRemove : MonoBehaviour, IDragHandler, IPointerUpHandler
{
    public ForestSceneScript forestScene;

    [HideInInspector]
    public bool canDrag;

    public void OnDrag(PointerEventData eventData)
    {
        if (canDrag)
        {
            forestScene.LoadingBar();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (canDrag)
        {
            forestScene.OnPointerUp();
        }
    }
}
