/*
 * Runs a spa mini-game in which the player drags care tools onto an elephant. SetSelectedItem
 * records the tool being held and ItemOnTriggerEnter records what it last touched; a per-tool
 * handler then plays sounds and tweens while the blocker object is shown. Each handler ends in the
 * same completion routine: reset the tool, play the complete sound, scale its Tick up, hide the
 * blocker, cancel every LeanTween tween and straighten the trunk. Most handlers then call
 * EnableNext, which makes the next entry of ing draggable, so tools become usable in array order;
 * Perfume shows the next button instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SpaSceneTwoScript : GameSceneManager
{
    #region Variables

    // Water
    [Header("Water")]
    public RectTransform waterParticles;

    // Nail
    [Header("Nail")]
    public GameObject nailCutting;
    public GameObject tick, particle, nailIcon;

    // Sound
    [Header("Sound")]
    public AudioClip itemCome;
    public AudioClip itemPick, itemDrop, spraySound, lotionSound, hairDryerSound, nailCutSound, trimmerSound, towelSound, completeSound;
    public Transform trunk;

    // Others
    [Header("Others")]
    public GameObject[] ing;
    public Transform menu, lotionTile;
    public GameObject blocker, lotionHelp, nextButton;
    public ParticleSystem ps;
    public Transform hair;
    public RectTransform lotionMask;

    /// <summary>
    /// Holds the looping sound of the tool currently in use, so each handler and ItemReleased can
    /// stop it before a new one starts.
    /// </summary>
    private AudioSource audioSource;
    /// <summary>
    /// nailCount counts finished nail cuts; itemSelectNum is the index in ing of the tool most
    /// recently made draggable.
    /// </summary>
    private int nailCount, dropCount, itemSelectNum, hairCount;
    /// <summary>
    /// The last object a tool touched, stored three times so each handler reads its own field.
    /// </summary>
    private GameObject nailColl, dropColl, hairColl;
    /// <summary>
    /// Gate the self-rescheduling HairCounts and DryerChange polls; once set false they are never
    /// set true again, so each poll runs to completion only once per scene.
    /// </summary>
    private bool isCount = true;
    private bool isDryer = true;

    #endregion

    #region Unity Functions

    /// <summary>
    /// Only the staggered menu entrance runs here; tools are made draggable by other code and by
    /// EnableNext.
    /// </summary>
    private void Start()
    {
        ButtonPopUp();
    }

    #endregion

    #region Spa Two Functions

    /// <summary>
    /// Every handler below acts on selectedItem, so it must be set before a tool's drop is handled.
    /// </summary>
    public override void SetSelectedItem(Item item)
    {
        selectedItem = item;
        sfx.PlaySoundEffect(itemPick);
    }

    /// <summary>
    /// Undoes per-tool effects when the tool is let go: stops its looped sound, lets input through
    /// again, stops the trimmer animation and clears the dryer's mirroring.
    /// </summary>
    public override void ItemReleased(Item item)
    {
        sfx.PlaySoundEffect(itemDrop);

        if (audioSource && audioSource.isPlaying)
            audioSource.Stop();

        blocker.SetActive(false);

        if (selectedItem.name.Equals("Trimmer"))
            selectedItem.GetComponent<Animator>().enabled = false;

        if (selectedItem.name.Equals("Hair Dryer"))
            selectedItem.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// All three fields get the same object; which one counts depends only on which handler runs
    /// next.
    /// </summary>
    public override void ItemOnTriggerEnter(GameObject collidingItem)
    {
        nailColl = collidingItem;
        dropColl = collidingItem;
        hairColl = collidingItem;
    }

    /// <summary>
    /// One wipe with the towel: the touched object fades out and is destroyed, and the task is
    /// complete once waterParticles has no children left.
    /// </summary>
    public void Towel(GameObject towel)
    {
        // The argument is replaced by the last touched object, so the passed value is not used.
        towel = dropColl;

        if (audioSource)
            audioSource.Stop();

        audioSource = sfx.PlaySoundEffect(towelSound, true);

        var seq = LeanTween.sequence(true);

        blocker.SetActive(true);

        // Fade over 0.35 s, then destroy; the tool's collider stays off between the two steps so
        // no second wipe starts on the same object.
        seq.append(LeanTween.alpha(towel.GetComponent<RectTransform>(), 0f, 0.35f));

        seq.append(() => {
            Destroy(towel);
            selectedItem.transform.GetComponent<BoxCollider2D>().enabled = false;
        });

        GetComponent<Elephant>().EyeCloseAnimation();
        // The 0.45 s wait lets the end-of-frame Destroy take effect, so the childCount check below
        // sees the removed object.
        seq.append(0.45f);
        seq.append(() =>
        {
            selectedItem.transform.GetComponent<BoxCollider2D>().enabled = true;

            // With objects still left, only the collider comes back on and the blocker stays
            // active until the tool is released.
            if (waterParticles.childCount == 0)
            {
                selectedItem.EnableDrag(false);
                selectedItem.Reset();
                audioSource.Stop();
                sfx.PlaySoundEffect(completeSound);
                ps.Play();
                GetComponent<Elephant>().EyeOpenAnimation();
                GetComponent<Elephant>().ElephantNormal();

                if (selectedItem.transform.parent.Find("Particles") != null)
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

                LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, 0.35f).setOnComplete(() =>
                {
                    if (selectedItem.transform.parent.Find("Particles") != null)
                        selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);

                    blocker.SetActive(false);
                    EnableNext();
                    // cancelAll stops every LeanTween tween in the scene, including any still
                    // running on other objects.
                    LeanTween.cancelAll();
                    trunk.localEulerAngles = Vector3.zero;
                });
            }
        });
    }

    /// <summary>
    /// Runs the dryer for a fixed 8 s, whatever the player does meanwhile, then completes the task.
    /// </summary>
    public void HairDryer(GameObject hair)
    {
        GetComponent<Elephant>().EyeCloseAnimation();
        blocker.SetActive(true);

        var seq = LeanTween.sequence(true);

        seq.append(() =>
        {
            if (audioSource)
                audioSource.Stop();

            audioSource = sfx.PlaySoundEffect(hairDryerSound, true);
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Play();
        });

        // Called directly rather than in the sequence, so mirroring starts at once and keeps
        // polling until isDryer is cleared.
        DryerChange();
        seq.append(8.0f);
        seq.append(() =>
        {
            selectedItem.EnableDrag(false);
            selectedItem.Reset();
            isDryer = false;
            audioSource.Stop();
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Stop();
            sfx.PlaySoundEffect(completeSound);
            ps.Play();
            GetComponent<Elephant>().EyeOpenAnimation();

            if (selectedItem.transform.parent.Find("Particles") != null)
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

            LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, 0.35f).setOnComplete(() =>
            {
                if (selectedItem.transform.parent.Find("Particles") != null)
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);

                blocker.SetActive(false);

                EnableNext();
                LeanTween.cancelAll();
                trunk.localEulerAngles = Vector3.zero;
            });
        });
    }

    /// <summary>
    /// Every 0.05 s, mirrors the dryer and all hair children to face each other based on the
    /// dryer's side: x &lt; 0 gives dryer (1,1,1) and hair (-1,1,1), x &gt; 0 the reverse; at x
    /// exactly 0 neither branch runs and the last scale stays.
    /// </summary>
    void DryerChange()
    {
        if (selectedItem.transform.localPosition.x < 0)
        {
            selectedItem.transform.localScale = new Vector3(1f, 1f, 1f);

            for (int i = 0; i < hair.childCount; i++)
            {
                hair.GetChild(i).localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        if (selectedItem.transform.localPosition.x > 0)
        {
            selectedItem.transform.localScale = new Vector3(-1f, 1f, 1f);

            for (int i = 0; i < hair.childCount; i++)
            {
                hair.GetChild(i).localScale = new Vector3(1f, 1f, 1f);
            }
        }
        if (isDryer == true)
        {
            Invoke("DryerChange", 0.05f);
        }
    }

    /// <summary>
    /// Each touch of a hair piece by the trimmer sends that piece down and destroys it; the task
    /// ends when hair has no children.
    /// </summary>
    public void TrimHair(GameObject trimmer)
    {
        // As in Towel, the argument is replaced by the last touched object.
        trimmer = hairColl;

        selectedItem.transform.GetComponent<BoxCollider2D>().enabled = false;

        GetComponent<Elephant>().EyeCloseAnimation();
        blocker.SetActive(true);

        var seq = LeanTween.sequence(true);

        seq.append(() => {

            if (audioSource)
                audioSource.Stop();

            audioSource = sfx.PlaySoundEffect(trimmerSound, true);

            // The int overload is used, so the angle is a whole number from 15 to 74.
            float randomAngle = Random.Range(15, 75);
            selectedItem.transform.GetComponent<Animator>().enabled = true;
            // The tool's collider comes back only when the piece has fallen 0.75 s later, which
            // keeps one cut per piece.
            LeanTween.moveLocalY(trimmer, -600f, 0.75f).setEaseInOutSine().setOnComplete(() => {
                selectedItem.transform.GetComponent<BoxCollider2D>().enabled = true;
                Destroy(trimmer);
            });

            trimmer.transform.eulerAngles = new Vector3(0f, 0f, randomAngle);

            // Polls every 0.35 s until hair has no children. isCount ends the polling, and each cut
            // restarts the one polling chain rather than starting another.
            CancelInvoke("HairCounts");
            HairCounts();
        });
    }

    /// <summary>
    /// Checks every 0.35 s whether all hair is gone; because Destroy is deferred, the count drops
    /// on a later check than the cut itself.
    /// </summary>
    void HairCounts()
    {
         if (hair.childCount < 1)
         {
             isCount = false;

            selectedItem.transform.GetComponent<Animator>().enabled = false;

            selectedItem.EnableDrag(false);
            selectedItem.Reset();
            audioSource.Stop();
            sfx.PlaySoundEffect(completeSound, 0.15f);
            ps.Play();
            GetComponent<Elephant>().EyeOpenAnimation();

            if (selectedItem.transform.parent.Find("Particles") != null)
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

            LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, 0.35f).setOnComplete(() => {

                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                blocker.SetActive(false);
                EnableNext();
                LeanTween.cancelAll();
                trunk.localEulerAngles = Vector3.zero;
            });         
         }
        // isCount was cleared above on completion, so no further check is scheduled after that.
        if (isCount == true)
        {
            Invoke("HairCounts", 0.35f);
        }
    }

    /// <summary>
    /// Two sprays of 1.3 s and 2.1 s with a 1.1 s pause, then completion, about 4.5 s in all; it
    /// shows nextButton and does not call EnableNext.
    /// </summary>
    public void Perfume(GameObject perfume)
    {
        selectedItem.EnableDrag(false);
        blocker.SetActive(true);
        // The tool snaps to a fixed local spot so the spray plays from the same place each time.
        selectedItem.transform.localPosition = new Vector2(95f, 13f);

        var seq = LeanTween.sequence(true);

        seq.append(() =>
        {
            sfx.PlaySoundEffect(spraySound);
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Play();
        });

        seq.append(1.3f);
        seq.append(() =>
        {
            sfx.StopSoundEffect();
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Stop();
        });

        seq.append(1.10f);
        seq.append(() =>
        {
            sfx.PlaySoundEffect(spraySound);
            selectedItem.transform.Find("Particles").GetComponent<ParticleSystem>().Play();
        });

        seq.append(2.1f);
        seq.append(() =>
        {
            GetComponent<Elephant>().ElephantHappy();
            GetComponent<Elephant>().TrunkAnimation();
            selectedItem.EnableDrag(false);
            selectedItem.Reset();
            sfx.StopSoundEffect();
            sfx.PlaySoundEffect(completeSound, 0.15f);
            ps.Play();
            nextButton.SetActive(true);

            if (selectedItem.transform.parent.Find("Particles") != null)
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

            LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, 0.35f).setOnComplete(() =>
            {
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                blocker.SetActive(false);
                LeanTween.cancelAll();
                trunk.localEulerAngles = Vector3.zero;
            });
        });
    }

    /// <summary>
    /// The lotion drop animates on the tool while the lotion tile fades to full alpha over 1.5 s;
    /// completion is tied to that fade, not to the drops.
    /// </summary>
    public void Lotion(GameObject lotion)
    {
        selectedItem.EnableDrag(false);
        blocker.SetActive(true);
        selectedItem.transform.localPosition = new Vector2(4f, 84f);

        sfx.PlaySoundEffect(lotionSound);

        var drop = selectedItem.transform.Find("Drop");

        // Drop grows from 0.15 s to 1.15 s; Drop2 takes its place from 0.75 s on.
        drop.DOScale(Vector3.one, 1f).SetDelay(0.15f);

        var drop2 = selectedItem.transform.Find("Drop2");

        drop2.DOScale(new Vector3(1f, 0f, 0f), 1f).SetDelay(0.75f).OnStart(() =>
        {
            drop.gameObject.SetActive(false);
            drop2.gameObject.SetActive(true);
        });

        lotionTile.GetComponent<Image>().DOFade(1f, 1.5f).OnComplete(() =>
        {
            selectedItem.Reset();
            sfx.StopSoundEffect();
            sfx.PlaySoundEffect(completeSound, 0.25f);
            ps.Play();

            // Moves the help hint into view once lotion is applied; OnDrag hides it again.
            LeanTween.moveLocalY(lotionHelp, -29f, 0.45f);

            if (selectedItem.transform.parent.Find("Particles") != null)
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);

            LeanTween.scale(selectedItem.transform.parent.Find("Tick").gameObject, Vector3.one, 0.35f).setOnComplete(() =>
            {
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                blocker.SetActive(false);
                EnableNext();
                LeanTween.cancelAll();
                trunk.localEulerAngles = Vector3.zero;
            });
        });
    }

    /// <summary>
    /// Each cut lines the cutter up with one nail, cuts it and removes it; the tenth cut completes
    /// the task.
    /// </summary>
    public void CutNail(GameObject nail)
    {
        nail = nailColl;
        // Reparenting under Nails puts the cutter and nail in the same local space, so copying the
        // nail's local x aligns them.
        selectedItem.transform.SetParent(nailCutting.transform.Find("Nails"));
        selectedItem.EnableDrag(false);
        selectedItem.transform.localPosition = new Vector2(nail.transform.localPosition.x, selectedItem.transform.localPosition.y);

        var seq = LeanTween.sequence(true);

        // Both colliders stay off during the cut so the same nail cannot start a second cut; the
        // nail's is never turned back on.
        selectedItem.transform.GetComponent<BoxCollider2D>().enabled = false;
        nail.GetComponent<BoxCollider2D>().enabled = false;
        {
            seq.append(() =>
            {
                audioSource = sfx.PlaySoundEffect(nailCutSound, true);
                // Three ping-pong loops of 0.1 s shake the handle within the 0.5 s wait that
                // follows.
                LeanTween.rotate(selectedItem.transform.Find("Handle").gameObject, new Vector3(0f, 0f, 6f), 0.10f).setLoopPingPong(3);
            }); ;
            seq.append(0.5f);
            seq.append(() =>
            {
                nailCount++;
                audioSource.Stop();
                selectedItem.Reset();
                selectedItem.EnableDrag(true);
                LeanTween.moveLocalY(nail, -264f, 0.25f).setOnComplete(() =>
                {
                    nail.SetActive(false);
                });

                selectedItem.transform.GetComponent<BoxCollider2D>().enabled = true;

                // nailCount runs 1, 2 ... so this first holds on the tenth cut.
                if (nailCount > 9)
                {
                    selectedItem.EnableDrag(false);
                    selectedItem.Reset();
                    sfx.PlaySoundEffect(completeSound);
                    ps.Play();
                    // The panel hides after 0.45 s while the shared tick and particle fields play
                    // instead of a parent Tick.
                    LeanTween.delayedCall(0.45f, () =>
                    {
                        nailCutting.SetActive(false);
                    });
                    
                    particle.SetActive(true);
                    LeanTween.scale(tick, Vector3.one, 0.65f).setOnComplete(() =>
                    {
                        particle.SetActive(false);
                        EnableNext();
                        LeanTween.cancelAll();
                        trunk.localEulerAngles = Vector3.zero;
                    });
                }
            });
        }
    }

    /// <summary>
    /// Opens the nail panel only if the icon is draggable, then locks and resets the icon so it
    /// cannot open again.
    /// </summary>
    public void OnNailCutterIconDown()
    {
        LeanTween.sequence(true).append(() =>
        {
            if (nailIcon.GetComponent<Item>().canDrag)
            {
                nailCutting.SetActive(true);
                nailIcon.GetComponent<Item>().EnableDrag(false);
                nailIcon.GetComponent<Item>().Reset();
            }
        });
    }

    // Helper
    public void OnDrag()
    {
        // Per call the tile loses and the mask gains alpha of deltaTime, for example about 0.017
        // at 60 frames per second.
        lotionTile.GetComponent<Image>().color = new Color(lotionTile.GetComponent<Image>().color.r,
            lotionTile.GetComponent<Image>().color.g, lotionTile.GetComponent<Image>().color.b, lotionTile.GetComponent<Image>().color.a - 1f * Time.deltaTime);

        lotionMask.GetComponent<Image>().color = new Color(lotionMask.GetComponent<Image>().color.r,
            lotionMask.GetComponent<Image>().color.g, lotionMask.GetComponent<Image>().color.b, lotionMask.GetComponent<Image>().color.a + 1f * Time.deltaTime);

        // Each call schedules its own fade of the mask to zero one second later, so a long drag
        // queues many overlapping fades.
        LeanTween.delayedCall(1.0f, () =>
        {
            LeanTween.alpha(lotionMask, 0f, 0.25f).setEaseLinear();
        });

        lotionHelp.SetActive(false);
    }

    /// <summary>
    /// Slides each menu child to y = -14 with delays 0.15, 0.30, 0.45 s and so on, each playing
    /// itemCome as it lands.
    /// </summary>
    void ButtonPopUp()
    {
        float popDelay = 0.15f;
        for (int i = 0; i < menu.childCount; i++)
        {
            LeanTween.moveLocalY(menu.GetChild(i).gameObject, -14f, 0.75f).setDelay(popDelay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemCome);
            });

            popDelay += 0.15f;
        }
    }

    /// <summary>
    /// The index rises even when it is past the end of ing, so extra calls change nothing.
    /// </summary>
    public void EnableNext()
    {
        itemSelectNum++;

        if (itemSelectNum < ing.Length)
            ing[itemSelectNum].GetComponent<Item>().EnableDrag(true);
    }

    /// <summary>
    /// LoadScene takes effect on a later frame, so the preferences written after it are already set
    /// when LoadingScene starts.
    /// </summary>
    public void LoadNextScene()
    {
        SceneManager.LoadScene("LoadingScene");
        PlayerPrefs.SetString("NextScene", "SelectionScene");
        PlayerPrefs.SetInt("Circus", 1);
    }

    #endregion
}
