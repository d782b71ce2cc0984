using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tool or food that the player drags onto the elephant. The scene binds onTrigger to the tool's
/// handler, and onTriggerStay to the handlers that work a little on every frame of rubbing.
/// </summary>
public class Item : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public GameSceneManager gameSceneManager;
    public bool canDrag;
    public UnityEvent<GameObject> onTrigger = new UnityEvent<GameObject>();
    public UnityEvent<GameObject> onTriggerStay = new UnityEvent<GameObject>();

    Transform startParent;
    int startSiblingIndex;
    Vector3 startPosition;
    Sprite originalSprite;

    void Start()
    {
        startParent = transform.parent;
        startSiblingIndex = transform.GetSiblingIndex();
        startPosition = transform.localPosition;

        if (GetComponent<Image>())
        {
            originalSprite = GetComponent<Image>().sprite;
        }
    }

    public void EnableDrag(bool enable)
    {
        canDrag = enable;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (canDrag)
        {
            gameSceneManager.SetSelectedItem(this);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (canDrag)
        {
            transform.position = eventData.position;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // An item locked by its target stays where the scene's handler puts it.
        if (canDrag)
        {
            Reset();
            gameSceneManager.ItemReleased(this);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // The scene sees the target first, so it can lock the item before the handler runs.
        gameSceneManager.ItemOnTriggerEnter(collision.gameObject);
        onTrigger.Invoke(collision.gameObject);
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        onTriggerStay.Invoke(collision.gameObject);
    }

    /// <summary>
    /// Puts the item back at once where it was at Start: under the same parent, at the same
    /// sibling place and local position.
    /// </summary>
    public void Reset()
    {
        transform.SetParent(startParent, false);
        transform.SetSiblingIndex(startSiblingIndex);
        transform.localPosition = startPosition;
    }

    public void ResetOriginalSprite()
    {
        GetComponent<Image>().sprite = originalSprite;
    }

    public void DoAnimate(bool animate)
    {
        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().enabled = animate;
        }
    }
}
