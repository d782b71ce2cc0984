/*
 * Runs the feeding scene. It plays a sound when an item is picked up or dropped, and it locks
 * dragging once the held item touches a trigger. AppleFeed then animates the trunk and ears, flies
 * the held item to a fixed point and shrinks it away. After a delay it resets and hides that item,
 * and on the third feed it reveals the next button. The item to feed comes from selectedItem, so
 * SetSelectedItem must run before AppleFeed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EatingSceneScript : GameSceneManager
{
    [Header("Sound")]
    public AudioClip itemPick;
    public AudioClip itemDrop;
    public AudioClip eatSound;

    [Header("Elephant")]
    public GameObject head;
    public GameObject leftEar;
    public GameObject rightEar;
    public Transform itemParent;
    public GameObject trunk;
    public GameObject nextButton;
  
    /// <summary>
    /// Counts finished feeds. It goes up only inside the delayed callback, so feeds still animating
    /// are not yet counted.
    /// </summary>
    int count = 0;

    // Start is called before the first frame update
    void Start()
    {
        MoveHead();
        Debug.Log("显示插屏广告");
    }

    public override void SetSelectedItem(Item item)
    {
        selectedItem = item;
        sfx.PlaySoundEffect(itemPick);
        return;
    }

    public override void ItemReleased(Item item)
    {

        sfx.PlaySoundEffect(itemDrop);
        return;
    }

    public override void ItemOnTriggerEnter(GameObject collidingItem)
    {
        // Stops the player from dragging the item away again while it is being fed.
        selectedItem.EnableDrag(false);
    }

    public void AppleFeed(GameObject apple)
    {
        Item fed = selectedItem;
        selectedItem.transform.SetParent(itemParent);
        LeanTween.rotate(trunk, new Vector3(0, 0, 6), 0.15f);
        LeanTween.rotate(leftEar, new Vector3(0, -30, 0), 0.15f).setLoopPingPong(3);
        LeanTween.rotate(rightEar, new Vector3(0, -30, 0), 0.15f).setLoopPingPong(3);
       
        sfx.PlaySoundEffect(eatSound);

        // The steps run one after another: a 0.15 s move, then a 0.55 s shrink, then a 1.05 s
        // wait, so the callback fires 1.75 s after the feed starts.
        LTSeq seq = LeanTween.sequence();
        seq.append(LeanTween.move(selectedItem.GetComponent<RectTransform>(), new Vector2(64, 17), 0.15f));
        seq.append(LeanTween.scale(selectedItem.gameObject, Vector3.zero, 0.55f));
        seq.append(1.05f);
        seq.append(() =>
        {
            count++;

            // Resets the item fed here, even if another one has been picked up since; it may be
            // gone by the time the delayed callback runs.
            if (fed != null)
            {
                fed.Reset();
                fed.EnableDrag(true);
                fed.transform.localScale = new Vector3(1, 1, 1);
                fed.gameObject.SetActive(false);
            }

            LeanTween.rotate(trunk, new Vector3(0, 0, 0), 0.05f);

            // Feeds are counted from 1, so count > 2 is first true on the third finished feed.
            if (count > 2 && nextButton != null )
            {
                nextButton.SetActive(true);
            }
        });
    }

    public void MoveHead()
    {
        LeanTween.moveLocalY(head, 136, 0.55f).setLoopPingPong(-1).setEaseLinear();
        LeanTween.moveLocalY(leftEar, 136, 0.55f).setLoopPingPong(-1).setEaseLinear();
        LeanTween.moveLocalY(rightEar, 136, 0.55f).setLoopPingPong(-1).setEaseLinear();
    }

    public void NextButtonClicked()
    {
        // Unity finishes the scene load at the end of the frame, so the PlayerPrefs writes below
        // still happen before the scene changes.
        SceneManager.LoadScene("LoadingScene");
        PlayerPrefs.SetString("NextScene", "DressUpScene");       
        PlayerPrefs.SetInt("Circus", 1);
    }
}
