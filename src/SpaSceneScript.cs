/*
 * Runs an elephant bath mini-game. Start opens a curtain; the tap fills the tub, pops up the menu
 * items and keeps spawning rising bubbles. The handlers named after each tool (soap, sponge,
 * shampoo, shower, toy icons) play that tool's effect on the elephant. The steps pass progress to
 * each other through the PlayerPrefs keys "Soap", "Sponge" and "Shampoo", so what a shower does
 * depends on which steps ran before it. EnableNext unlocks dragging for the ing items one at a
 * time. While an effect plays, blocker is shown and a single looping sound is held in audioSource.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpaSceneScript : GameSceneManager
{
    [Header("Water Stream")]
    public RectTransform waterStream;
    public Sprite[] waterStreamSprites;
    public GameObject waterBackTile;
    public GameObject waterFrontTile;
    public GameObject tap;
    public GameObject nextButton;

    [Header("Sounds")]
    public AudioClip itemPick;
    public AudioClip itemDrop;
    public AudioClip itemCome;
    public AudioClip elephant;
    public AudioClip showerSound;
    public AudioClip soapSound;
    public AudioClip foamSound;
    public AudioClip waterPourSound;
    public AudioClip trunkSound;
    public AudioClip toySound;
    public AudioClip itemComplete;
    public AudioClip curtainSound;
    public AudioClip popSound;

    [Header("Foam")]
    public GameObject foam;
    public Transform foamParent;

    [Header("Shower")]
    public Transform soapFoam;
    public GameObject spongeHelp;

    [Header("Sponge")]
    public RectTransform[] dusts;

    [Header("Shampoo")]
    public Transform shampooParent;

    [Header("Icon")]
    public Transform iconified;
    public GameObject iconGrid;
    public GameObject mainGrid;
    public GameObject mainIcon;

    [Header("Curtain")]
    public GameObject left;
    public RectTransform right;

    [Header("Bubbles")]
    public GameObject bubbles;
    public GameObject bubblesTwo;
    public GameObject burst;
    public GameObject burstTwo;

    [Header("Other")]
    public Transform menu;
    public GameObject help;
    public Transform bubbleParent;
    public GameObject ripple;
    public GameObject blocker;
    public GameObject soapHelp;
    public ParticleSystem ps;
    public GameObject[] ing;

    /// <summary>
    /// Holds the looping clip returned by sfx. Each handler stops the previous clip before storing
    /// a new one, and ItemReleased stops it 0.35s after a drop.
    /// </summary>
    AudioSource audioSource;

    /// <summary>
    /// ItemOnTriggerEnter sets soapCol, dustCol and shampoCol to the same object. Soap, Sponge and
    /// Shampoo read them in place of their own argument.
    /// </summary>
    GameObject soapCol;
    GameObject dustCol;
    GameObject foamImage;
    GameObject bubblesImage;
    GameObject bubblesTwoImage;
    GameObject shampoCol;

    /// <summary>
    /// soapCount counts Soap calls for the soap step. iconCount counts finished Icon calls, and the
    /// third one completes the icon step.
    /// </summary>
    int soapCount = 0;
    int showerCount = 0;
    int iconCount = 0;
    /// <summary>
    /// Index into ing of the item most recently unlocked. It starts at 0, so the first EnableNext
    /// unlocks ing[1].
    /// </summary>
    int itemSelectNum = 0;
    bool spongeCompleted = false;
    bool isShower = true;

    void Start()
    {
        // These start as the prefab references. BubblesMoves later overwrites the bubble fields
        // with live clones.
        foamImage = foam;
        bubblesImage = bubbles;
        bubblesTwoImage = bubblesTwo;
        CurtainAnimation();
        sfx.PlaySoundEffect(curtainSound, .5f);
    }

    public override void SetSelectedItem(Item item)
    {
        selectedItem = item;
        sfx.PlaySoundEffect(itemPick);
    }

    public override void ItemReleased(Item item)
    {
        sfx.PlaySoundEffect(itemDrop);

        // After 0.35s the looping sound stops and the blocker hides, ending any effect still
        // playing from this drag.
        LeanTween.delayedCall(.35f, () =>
        {
            audioSource.Stop();
            blocker.SetActive(false);
        });

        // Shower turns off its own collider while it sprays. Releasing it stops the spray and
        // restores the collider so it can trigger again.
        if (selectedItem.name.Equals("Shower"))
        {
            selectedItem.transform.Find("WaterShower").GetComponent<ParticleSystem>().Stop();
            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
        }
        transform.GetComponent<Elephant>().EyeOpenAnimation();
    }

    public override void ItemOnTriggerEnter(GameObject collidingItem)
    {
        soapCol = collidingItem;
        dustCol = collidingItem;
        shampoCol = collidingItem;
    }

    public void Soap(GameObject soap)
    {
        soap = soapCol;
        ripple.SetActive(true);
        transform.GetComponent<Elephant>().EyeCloseAnimation();
        if (audioSource)
        {
            audioSource.Stop();
        }
        audioSource = sfx.PlaySoundEffect(soapSound, true);
        blocker.SetActive(true);
        // Soap=1 tells a later Shower that there is foam to wash off. Sponge=0 keeps that shower
        // from playing the sponge completion.
        PlayerPrefs.SetInt("Soap", 1);
        PlayerPrefs.SetInt("Sponge", 0);
        soapCount++;
        // Each call fades the touched object to full alpha and full scale, so foam patches appear
        // one by one as the soap is rubbed.
        LeanTween.alpha(soap.GetComponent<RectTransform>(), 1, .75f).setEaseInOutSine();
        LeanTween.scale(soap, Vector3.one, .85f);
        // The step completes on the 46th trigger call only; a later call completes nothing.
        if (soapCount == 46)
        {
            transform.GetComponent<Elephant>().EyeOpenAnimation();
            selectedItem.EnableDrag(false);
            // Dragging is locked, then re-enabled 1s later. At that point every running LeanTween
            // tween is cancelled, not only this step's tweens.
            LeanTween.delayedCall(1f, () =>
            {
                selectedItem.EnableDrag(true);
                LeanTween.cancelAll();
            });
            selectedItem.Reset();
            audioSource.Stop();
            // 0.65s after the completion effects, the blocker hides and the next item unlocks.
            LTSeq seq = LeanTween.sequence(true);
            soapHelp.SetActive(true);
            sfx.PlaySoundEffect(itemComplete);
            ps.Play();
            seq.append(.65f);
            seq.append(() =>
            {
                blocker.SetActive(false);
                EnableNext();
            });
        }
    }

    public void Sponge(GameObject sponge)
    {
        if (!spongeCompleted)
        {
            // Runs at most once: the flag is set on the first call, so a second trigger within
            // the 5.2s starts no other sequence.
            spongeCompleted = true;
            sponge = dustCol;
            blocker.SetActive(true);
            PlayerPrefs.SetInt("Sponge", 1);
            transform.GetComponent<Elephant>().EyeCloseAnimation();
            if (audioSource)
            {
                audioSource.Stop();
            }
            audioSource = sfx.PlaySoundEffect(foamSound, true);
            LTSeq seq = LeanTween.sequence(true);
            seq.append(() =>
            {
                // Shampoo stores 2 and Shower resets the key to 1. Foam therefore appears here
                // only if shampoo was applied since the last shower; an unset key reads as 0.
                if (PlayerPrefs.GetInt("Shampoo") > 1)
                {
                    for (int i = 0; i < soapFoam.childCount; i++)
                    {
                        soapFoam.GetChild(i).GetComponent<UnityEngine.UI.Image > ().DOFade(1, 4.5f);
                    }

                    // The shampoo layer fades out over 2.5s while the foam fades in over 4.5s.
                    shampooParent.GetComponent<UnityEngine.UI.Image>().DOFade(0, 2.5f);
                }
            });
            // The 5.2s wait outlasts the 4.5s foam fade, so the step completes only after the foam
            // is fully shown.
            seq.append(5.2f);
            seq.append(() =>
            {
                audioSource.Stop();
                transform.GetComponent<Elephant>().EyeOpenAnimation();
                selectedItem.EnableDrag(false);
                selectedItem.Reset();
                blocker.SetActive(false);
                EnableNext();
                LeanTween.delayedCall(1f, () =>
                {
                    LeanTween.cancelAll();
                });
                sfx.PlaySoundEffect(itemComplete);
                ps.Play();
                spongeHelp.SetActive(false);
            });
        }
    }

    public void Shower(GameObject shower)
    {
        if (audioSource)
        {
            audioSource.Stop();
        }
        audioSource = sfx.PlaySoundEffect(showerSound, true);
        transform.GetComponent<Elephant>().ElephantHappy();
        transform.GetComponent<Elephant>().EyeCloseAnimation();
        blocker.SetActive(true);
        isShower = true;
        selectedItem.GetComponent<BoxCollider2D>().enabled = false;
        selectedItem.transform.Find("WaterShower").GetComponent<ParticleSystem>().Play();
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(delegate {
            // Foam is washed only after soap (Soap>0) or fresh shampoo (Shampoo=2); otherwise the
            // shower just sprays for 4.7s. Example: after Shampoo the keys read Shampoo=2 and
            // Soap=0, so the foam fades. The keys are then set to Soap=0 and Shampoo=1, so an
            // immediate second shower skips this block.
            if (PlayerPrefs.GetInt("Soap") > 0 || PlayerPrefs.GetInt("Shampoo") > 1)
            {
                for (int i = 0; i < soapFoam.childCount; i++)
                {
                    // Every foam child fades; only the last one's fade carries the completion, so it
                    // runs once, when the foam has faded.
                    Tween fade = soapFoam.GetChild(i).GetComponent<UnityEngine.UI.Image > ().DOFade(0, 4.5f);
                    // If soapFoam has no children, no fade carries the completion and this step
                    // does not call EnableNext.
                    if (i < soapFoam.childCount - 1)
                    {
                        continue;
                    }
                    fade.OnComplete(() =>
                    {
                        selectedItem.EnableDrag(false);
                        selectedItem.Reset();
                        audioSource.Stop();
                        transform.GetComponent<Elephant>().TrunkAnimation();
                        transform.GetComponent<Elephant>().EyeOpenAnimation();
                        soapHelp.SetActive(false);
                        EnableNext();
                        nextButton.SetActive(true);
                        Debug.Log("显示插屏广告");
                        LeanTween.delayedCall(1f, () =>
                        {
                            LeanTween.cancelAll();
                        });
                    });
                }
                PlayerPrefs.SetInt("Soap", 0);
                PlayerPrefs.SetInt("Shampoo", 1);
            }
        });
        // The 4.7s interval is longer than the 4.5s foam fade, so the spray stops just after the
        // foam has gone.
        seq.AppendInterval(4.7f);
        seq.AppendCallback(delegate
        {
            blocker.SetActive(false);
            selectedItem.transform.Find("WaterShower").GetComponent<ParticleSystem>().Stop();
            selectedItem.Reset();
            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
            // Only Sponge sets this key to 1, and Soap clears it. A shower right after the sponge
            // plays the completion effects and clears the key so it plays them once.
            if (PlayerPrefs.GetInt("Sponge") > 0)
            {
                sfx.PlaySoundEffect(itemComplete);
                ps.Play();
                selectedItem.EnableDrag(false);
                PlayerPrefs.SetInt("Sponge", 0);
                LeanTween.cancelAll();
            }
        });
    }

    public void Icon(GameObject icon)
    {
        selectedItem.EnableDrag(false);
        // The dragged item is hidden and its counterpart under iconified, found by the same
        // GameObject name, is shown in its place.
        LTSeq seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            iconified.Find(selectedItem.name).gameObject.SetActive(true);
            selectedItem.gameObject.SetActive(false);
            sfx.PlaySoundEffect(toySound);
        });
        seq.append(.45f);
        seq.append(() =>
        {
            iconCount++;
            selectedItem.Reset();
            selectedItem.EnableDrag(false);
            print(iconCount);
            // On the third icon (iconCount 3), mainGrid slides to local x 900 and the celebration
            // plays.
            if (iconCount > 2)
            {
                LeanTween.moveLocalX(mainGrid, 900, .65f).setEaseInOutBack().setOnComplete(() =>
                {
                    LeanTween.cancelAll();
                });
                sfx.PlaySoundEffect(itemComplete);
                ps.Play();
                transform.GetComponent<Elephant>().HeadAnimation();
                transform.GetComponent<Elephant>().TrunkAnimation();
            }
        });
    }

    public void IconPointerDown()
    {
        // mainGrid slides to x 400 only while mainIcon is draggable, so taps do nothing once the
        // icon step is locked.
        if (mainIcon.GetComponent<Item>().canDrag)
        {
            selectedItem.EnableDrag(false);
            LeanTween.moveLocalX(mainGrid, 400, .65f).setEaseInOutBack().setOnComplete(() =>
            {
                selectedItem.Reset();
            });
        }
    }

    /// <summary>
    /// Timing: the stream grows in 0.35s and loops its sprites at 9 fps without end. From 2.3s it
    /// shrinks to zero height, just as the water tiles finish growing over 2.3s and the pour sound
    /// stops.
    /// </summary>
    public void WaterStreamAnimation()
    {
        help.SetActive(false);
        tap.GetComponent<UnityEngine.UI.Button>().enabled = false;
        audioSource = sfx.PlaySoundEffect(waterPourSound, true);
        LeanTween.rotate(tap, new Vector3(0, 0, 60), 1.5f);
        LeanTween.scale(waterStream.gameObject, Vector3.one, .35f);
        LeanTween.play(waterStream, waterStreamSprites).setLoopCount(-1).setFrameRate(9);
        LeanTween.scale(waterStream.gameObject, new Vector2(.8f, 0f), .35f).setDelay(2.3f);
        LeanTween.scale(waterBackTile, Vector3.one, 2.3f);
        LeanTween.scale(waterFrontTile, Vector3.one, 2.3f).setOnComplete(() =>
        {
            audioSource.Stop();
        });
        // BubblesMoves reschedules itself, so from 1s on a new pair of bubbles spawns every 5.7s
        // for the life of this component.
        Invoke("BubblesMoves", 1f);
        ButtonPopUp();
    }

    public void Shampoo(GameObject shampoo)
    {
        shampoo = shampoCol;
        selectedItem.EnableDrag(false);
        blocker.SetActive(true);
        // The bottle snaps to a fixed local spot over the elephant before pouring.
        selectedItem.transform.localPosition = new Vector2(-168f, 113);
        // Shampoo=2 marks fresh shampoo, which Sponge and Shower both look for. Soap=0 drops any
        // earlier soap mark.
        PlayerPrefs.SetInt("Shampoo", 2);
        PlayerPrefs.SetInt("Soap", 0);
        Transform drop1 = selectedItem.transform.Find("Drop");
        drop1.DOScale(Vector3.one, 1f).SetDelay(.15f);
        Transform drop2 = selectedItem.transform.Find("Drop2");
        // When drop2 starts after its 0.75s delay, drop1 is hidden and drop2 shown, so the two
        // drops play in turn.
        drop2.DOScale(new Vector3(1, 0, 0), 1f).SetDelay(.75f).OnStart(() =>
        {
            drop1.gameObject.SetActive(false);
            drop2.gameObject.SetActive(true);
        });
        // The step completes when the 1.25s shampoo fade ends.
        shampooParent.GetComponent<UnityEngine.UI.Image>().DOFade(1, 1.25f).OnComplete(() =>
        {
            selectedItem.Reset();
            blocker.SetActive(false);
            EnableNext();
        });
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1.5f);
        seq.AppendCallback(delegate
        {
            LeanTween.moveLocalY(spongeHelp, 100f, .45f).setEaseInOutBack().setOnComplete(() =>
            {
                LeanTween.cancelAll();
            });
        });
    }

    public void ButtonPopUp()
    {
        // Child i starts after 0.15·(i+1) seconds. For three children the delays are 0.15, 0.30
        // and 0.45, and each arrival plays itemCome.
        float delay = .15f;
        for (int i = 0; i < menu.childCount; i++)
        {
            LeanTween.moveLocalY(menu.GetChild(i).gameObject, 374f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemCome);
            });
            delay += .15f;
        }
    }

    void BubblesMoves()
    {
        float rand = Random.Range(150, -400);
        float rand2 = Random.Range(-400, 150);
        // Each pass overwrites the fields with the new clones, so TapBubbles always acts on the
        // latest pair.
        bubblesImage = Instantiate(bubbles, new Vector3(rand, -200, 0), Quaternion.identity);
        bubblesTwoImage = Instantiate(bubblesTwo, new Vector3(rand2, -200, 0), Quaternion.identity);
        bubblesImage.SetActive(true);
        bubblesImage.transform.SetParent(bubbleParent, false);
        bubblesTwoImage.transform.SetParent(bubbleParent, false);
        float randTime = Random.Range(.5f, 1f);
        float randTime2 = Random.Range(1f, 1.9f);
        // Each rise lasts 3.75s plus a delay of at most 1.9s, about 5.65s at most. That is under
        // the 5.7s respawn period, so the field still holds this clone when it is destroyed.
        bubblesImage.transform.DOLocalMoveY(350f, 3.75f).SetDelay(randTime).OnComplete(() =>
        {
            Destroy(bubblesImage);
        });
        bubblesTwoImage.transform.DOLocalMoveY(350f, 3.75f).SetDelay(randTime2).OnComplete(() =>
        {
            Destroy(bubblesTwoImage);
        });
        Invoke("BubblesMoves", 5.7f);
    }

    public void TapBubbles(string _name)
    {
        // "Bubbles" selects the first bubble and any other name selects the second. The shared
        // burst object is reused: it is moved onto the bubble, shown, and hidden again 0.25s
        // later.
        LTSeq seq = LeanTween.sequence(true);
        if (_name.Equals("Bubbles"))
        {
            LeanTween.alpha(bubblesImage.GetComponent<RectTransform>(), 0, .05f);
            LeanTween.scale(burst, Vector3.one, .15f);
            burst.SetActive(true);
            burst.transform.SetParent(bubblesImage.transform.parent, false);
            burst.transform.localPosition = bubblesImage.transform.localPosition;
        }
        else
        {
            LeanTween.alpha(bubblesTwoImage.GetComponent<RectTransform>(), 0, .05f);
            LeanTween.scale(burstTwo, Vector3.one, .15f);
            burstTwo.SetActive(true);
            burstTwo.transform.SetParent(bubblesTwoImage.transform.parent, false);
            burstTwo.transform.localPosition = bubblesTwoImage.transform.localPosition;
        }
        seq.append(.25f);
        seq.append(() =>
        {
            if (_name.Equals("Bubbles"))
            {
                burst.SetActive(false);
            }
            else
            {
                burstTwo.SetActive(false);
            }
        });
        sfx.PlaySoundEffect(popSound);
    }

    void CurtainAnimation()
    {
        // The two curtain halves slide apart over 1.65s. The right half's Animator is switched on
        // only once its move ends.
        LeanTween.moveLocalX(left, -1317f, 1.65f);
        LeanTween.moveX(right, 528f, 1.65f).setOnComplete(() =>
        {
            right.GetComponent<Animator>().enabled = true;
        });
    }

    public void EnableNext()
    {
        // The index is raised before use, and calls past the end of ing unlock nothing.
        itemSelectNum++;
        if (itemSelectNum < ing.Length)
        {
            ing[itemSelectNum].GetComponent<Item>().EnableDrag(true);
        }
    }

    public void LoadNextScene()
    {
        // Loads the loading scene and stores the name of the scene it should open under the
        // NextScene key.
        SceneManager.LoadScene("LoadingScene");
        PlayerPrefs.SetString("NextScene", "SpaSceneTwo");
    }
}
