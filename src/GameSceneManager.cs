using UnityEngine;

/// <summary>
/// Base of the care scenes. Items report to it as they are picked up, let go of and touch a
/// target; each scene decides what that means.
/// </summary>
public abstract class GameSceneManager : MonoBehaviour
{
    public Sfx sfx;

    /// <summary>
    /// The item in the player's hand, set by the scene's SetSelectedItem.
    /// </summary>
    [HideInInspector]
    public Item selectedItem;

    public abstract void SetSelectedItem(Item item);

    public abstract void ItemReleased(Item item);

    public abstract void ItemOnTriggerEnter(GameObject collidingItem);
}
