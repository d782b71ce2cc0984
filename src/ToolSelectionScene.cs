using UnityEngine;

/// <summary>
/// Keeps one food category open at a time in the feeding scene.
/// </summary>
public class ToolSelectionScene : MonoBehaviour
{
    EatingItems selectedItem;

    public void SelectedItem(EatingItems item)
    {
        if (selectedItem && selectedItem != item)
        {
            selectedItem.HideSubItems();
        }
        selectedItem = item;
    }
}
