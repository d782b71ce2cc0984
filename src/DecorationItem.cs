/*
 * Drives one category button of a dress-up picker that shares a single thumbnail grid with other
 * categories. Clicking fills the grid with thumbnails from Resources and wires each one to
 * ApplyItem with its 1-based number. The grid's name records which itemCode filled it, so the grid
 * is rebuilt only when that changes. ApplyItem loads the matching full image and either swaps it
 * onto respectiveItem or adds a named clone beside it. Clones are kept in subItemsList so an undo
 * can remove the newest one. Each apply plays a sound, may start particles, and may hand the clone
 * to panningTools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DecorationItem : MonoBehaviour
{
    public string itemName;
    public int itemCode;
    public int subItemsCount;
    public bool isReplaceable;
    public bool isOptional;
    public bool canUndo;
    public bool allowMultiple;
    public string folderName;
    public string resourcesPath;
    [HideInInspector]
    public int selectedSubItemNum;
    public float thumbnailsSpace = 9f;

    public GameObject subItemsBar;
    public Transform subItemsGrid;
    public GameObject gridElement;
    public GameObject respectiveItem;
    public bool showOnStart;
    private Sfx sfx;
    public AudioClip itemSound;
    public ParticleSystem ps;
    public UnityEvent additionalEvent = new UnityEvent();

    /// <summary>
    /// ItemClicked reads this together with the bar's x position to choose between hiding,
    /// reshowing and showing.
    /// </summary>
    private bool isShowingSubItems = false;
    private bool isSideBarMoving = false;


    public PanningTools panningTools;

    /// <summary>
    /// Clones added by ApplyItem, in creation order, so an undo removes the newest one.
    /// </summary>
    private List<GameObject> subItemsList = new List<GameObject>();
    private int soundCount = 0;
    private AudioClip undoSound;
    /// <summary>
    /// Grid position captured in Start and restored on each rebuild, so every new list starts from
    /// the grid's initial position.
    /// </summary>
    private Vector2 subItemsGridPos;
    private AudioClip clickSound;

    private void Start()
    {
        // Needs a scene object named Sfx that carries an Sfx component.
        sfx = GameObject.Find("Sfx").GetComponent<Sfx>();
        GetComponent<Button>().onClick.AddListener(() => ShowSubItems());
        // Captured before the optional ShowSubItems call below, because that call restores this
        // position.
        subItemsGridPos = subItemsGrid.GetComponent<RectTransform>().anchoredPosition;
        if (showOnStart) ShowSubItems();
        // ShowSubItems sets the flag to true when it rebuilds; this line makes the flag match
        // showOnStart either way.
        isShowingSubItems = showOnStart;
        undoSound = Resources.Load<AudioClip>("Sounds/undo");
        clickSound = Resources.Load<AudioClip>("Sounds/itempick");
    }

    public void ApplyItem(int num)
    {
        Debug.Log("ApplyItem");
        selectedSubItemNum = num;
        // With isOptional or canUndo set, thumbnail 1 acts as the undo or empty slot: it plays the
        // undo sound and no particles. Every other number plays itemSound with particles.
        if (isOptional || canUndo)
        {
            if (num == 1)
            {
                sfx.PlaySoundEffect(undoSound);
            }
            else
            {
                sfx.PlaySoundEffect(itemSound);
                ps.Play();
            }
        }
        else
        {
            sfx.PlaySoundEffect(itemSound);
            ps.Play();
        }
        

        if (isReplaceable)
        {
            // resourcesPath and folderName are joined with no separator, so 'Items/' + 'Hats' +
            // '/Images/' + 3 gives 'Items/Hats/Images/3'. The file name is the thumbnail number.
            Sprite sprite = Resources.Load<Sprite>(resourcesPath + folderName + "/Images/" + num);
            respectiveItem.GetComponent<Image>().sprite = sprite;
            respectiveItem.SetActive(true);
        }
        else
        {
            Transform parentTransform = respectiveItem.transform.parent;

            // Undo removes only the newest clone. With an empty list nothing is removed, though
            // additionalEvent still fires below.
            if (num == 1 && canUndo)
            {
                if (subItemsList.Count > 0)
                {
                    GameObject obj = subItemsList[subItemsList.Count - 1];
                    subItemsList.Remove(obj);
                    Destroy(obj);
                }
            }
            else
            {
                // Without allowMultiple, an earlier clone of the same number is destroyed before a
                // new one is added, so each number appears at most once. Different numbers still
                // stack.
                if (!allowMultiple && parentTransform.Find(num + "-" + itemName))
                {
                    subItemsList.Remove(parentTransform.Find(num + "-" + itemName).gameObject);
                    Destroy(parentTransform.Find(num + "-" + itemName).gameObject);
                }

                GameObject child = Instantiate(respectiveItem);
                // The clone is parented without keeping world position, then given the template's
                // world position. This places it exactly over respectiveItem whatever the parent's
                // transform is.
                child.transform.SetParent(parentTransform, false);
                child.name = num + "-" + itemName;
                child.transform.position = respectiveItem.transform.position;
                child.SetActive(true);
                Sprite sprite = Resources.Load<Sprite>(resourcesPath + folderName + "/Images/" + num);
                child.GetComponent<Image>().sprite = sprite;
                child.GetComponent<Image>().SetNativeSize();
                subItemsList.Add(child);

                if (panningTools)
                {
                    // The newest clone becomes the item panningTools works on. ShowSubItems hides
                    // the tool again on the next rebuild.
                    panningTools.selectedItem = child.transform;
                    panningTools.gameObject.SetActive(true);
                }
            }
        }
        // Fires after every apply, including undo and replaceable swaps.
        additionalEvent.Invoke();
    }

    /// <summary>
    /// Uses the bar's x position and the grid name (the code of the category that filled it) to
    /// decide between hiding, hiding then reshowing after 0.5 s, or showing directly. Clicks are
    /// ignored while isSideBarMoving is set, which HideSubItems does for as long as its tween runs.
    /// </summary>
    public void ItemClicked()
    {
        Debug.Log("ItemClicked");
        if (!isSideBarMoving)
        {
            float sideBarPos = subItemsBar.GetComponent<RectTransform>().anchoredPosition.x;

            if (sideBarPos < 0 && isShowingSubItems && subItemsGrid.name.Equals(itemCode.ToString()))
            {
                isShowingSubItems = false;
                HideSubItems();
            }
            else if ((sideBarPos < 0 && !isShowingSubItems) || (sideBarPos < 0 && isShowingSubItems && !subItemsGrid.name.Equals(itemCode.ToString())))
            {
                isShowingSubItems = false;
                HideSubItems();
                // The 0.5 s delay outlasts the 0.4 s hide tween, so the rebuilt list appears only
                // after the bar has finished hiding.
                Invoke("ShowSubItems", 0.5f);
            }
            else
            {
                isShowingSubItems = true;
                ShowSubItems();
            }
        }
    }

    private void ShowSubItems()
    {
        Debug.Log("ShowSubItems");
        // Rebuilds only when the grid is empty or another category filled it; the grid is named
        // after the itemCode that filled it, so clicking the same category twice does not
        // recreate thumbnails.
        if (subItemsGrid.childCount <= 0 || !subItemsGrid.name.Equals(itemCode.ToString()))
        {
            subItemsGrid.name = itemCode.ToString();
            sfx.PlayButtonSound();

            isShowingSubItems = true;

            if (panningTools)
            {
                panningTools.gameObject.SetActive(false);
            }

            subItemsGrid.GetComponent<RectTransform>().anchoredPosition = subItemsGridPos;
            // Spacing goes on whichever layout group the grid has, so the grid must carry a
            // horizontal or a vertical one.
            if (subItemsGrid.GetComponent<HorizontalLayoutGroup>())
            {
                subItemsGrid.GetComponent<HorizontalLayoutGroup>().spacing = thumbnailsSpace;
            }
            else
            {
                subItemsGrid.GetComponent<VerticalLayoutGroup>().spacing = thumbnailsSpace;
            }

            foreach (Transform child in subItemsGrid)
            {
                // Destroy takes effect at the end of the frame, so the old thumbnails are gone
                // before the new ones render.
                Destroy(child.gameObject);
            }

            float height = 0;

            for (int i = 1; i <= subItemsCount; i++)
            {
                GameObject child = Instantiate(gridElement);
                child.transform.SetParent(subItemsGrid, false);
                child.SetActive(true);
                // Thumbnails are named 1 to subItemsCount;
                // DressUpSceneScript.HideCorrespondingItem looks up a child by such a name.
                child.name = i.ToString();
                Sprite sprite = Resources.Load<Sprite>(resourcesPath + folderName + "/Thumbs/" + i);
                child.GetComponent<Image>().sprite = sprite;
                child.GetComponent<Image>().SetNativeSize();
                // Copies i because a C# for loop shares one variable across iterations. Without
                // the copy, every button would call ApplyItem(subItemsCount + 1).
                int num = i;
                child.GetComponent<Button>().onClick.AddListener(() => ApplyItem(num));
                // Adds each thumbnail's height plus one spacing. With 4 thumbnails 100 tall and
                // spacing 9, the loop gives 436 and the padding below adds 27, for a grid height
                // of 463.
                height += child.GetComponent<RectTransform>().rect.height + thumbnailsSpace;
            }

            height += (thumbnailsSpace * 3f);
            // Only the height changes; the grid keeps its width.
            subItemsGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(subItemsGrid.GetComponent<RectTransform>().sizeDelta.x, height);
        }
    }

    public void HideSubItems()
    {
        // Sets isSideBarMoving while the tween runs; it clears when the tween finishes, which
        // re-enables ItemClicked.
        isSideBarMoving = true;
        LeanTween.moveLocalY(subItemsBar, -130, 0.4f).setEaseInBack().setOnComplete(delegate () { isSideBarMoving = false; });
    }
}
