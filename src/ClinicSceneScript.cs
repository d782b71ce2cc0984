/*
 * Runs an elephant clinic mini-game on a Unity UI canvas. It uses LeanTween sequences, DOTween
 * loops and sounds played through sfx. Each handler that takes a GameObject carries out one
 * treatment: thermometer, injection, bandages, eye drops, swabs, syrup, candy, stethoscope or
 * magnifier. When a step finishes, it usually shows a Tick and Particles under the tool's parent
 * and calls EnableNext, which unlocks the next entry of itemSelect. The handlers share
 * selectedItem, set in SetSelectedItem, and the last collided object, which ItemOnTriggerEnter
 * copies into several fields. The eye-drop step ends by showing nextButton, which swaps to
 * finalScene; placing five bones on the scan result then calls NextScene, and
 * NextSceneButtonClicked leaves for the loading scene.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Many steps end with LeanTween.cancelAll, which stops every LeanTween tween in the scene, not
/// only the step's own, so an unrelated running tween is cut off at that moment.
/// </summary>
public class ClinicSceneScript : GameSceneManager
{
    [Header("Injection")]
    public GameObject injection;
    public GameObject press, liquid, helpHand, injectHelp;
    /// <summary>
    /// bandageNum indexes bandages and bandagesHints. redEyeNum finishes the eye step at 2.
    /// woundCount finishes the wound step once it passes 3. itemSelectNum indexes itemSelect and
    /// starts at 0, so the first EnableNext unlocks index 1. scannerNum indexes bonseCompleteSound
    /// and finishes the scan after the fifth bone.
    /// </summary>
    private int bandageNum = 0, redEyeNum = 0, woundCount = 0, itemSelectNum = 0, scopeNum = 0, bugCount = 0, scannerNum = 0, candyCount = 0;
    /// <summary>
    /// pimplesAlpha images fade to alpha 0 over 2 s during the injection.
    /// </summary>
    public RectTransform[] pimplesAlpha, RedEye;
    [Header("Scanner")]
    public Transform scanner;
    public GameObject scannerButton, scannerBar;
    public RectTransform mask, scanResult;
    public GameObject bones, scannerStartButton, scannerHelp;
    /// <summary>
    /// Counts cleared smudges in SwabesRemove; the swab step completes when this reaches 5.
    /// </summary>
    [HideInInspector] public int swabCount = 0;
    /// <summary>
    /// ItemOnTriggerEnter writes the same object into all five fields. EyeDrop, Bandages and
    /// Stethescope read their field in place of the argument they receive.
    /// </summary>
    GameObject eyeCollision, swabColl, bandColl, candyColl, scopeColl;
    [Header("Bandages")]
    public GameObject[] bandages;
    public GameObject[] bandagesHints;
    public Transform bandageHint;
    public GameObject bandageAnim, cutHint;
    [Header("Red Smudge")]
    public GameObject[] swab;
    public Transform wound, head, headParts;
    public GameObject trunk;
    public Transform cheek;
    public RectTransform pimples;
    public Transform swabs;
    public Transform bandage;
    public GameObject swabsHints, bruiseRub;

    [Header("Bee Wings")]
    public GameObject wing1;
    public GameObject wing2;
    public Transform bee, nose;
    [Header("On Off Buttons")]
    public GameObject onButton;
    public GameObject offButton;
    public GameObject lightRay, lightBase;
    [Header("Red Eye")]
    public GameObject eyeHelp;

    [Header("Menu Buttons")]
    public Transform menuOne;
    public Transform menuSecond;

    [Header("Sounds")]
    public AudioClip itemIn;
    public AudioClip itemOut, itemPick, itemDrop, itemComplete, thermometerSound, scannerCompleteSound, finalSound;
    public AudioClip dropSound, syrubSound, eatSound, trunkSound, injectSound, rubSound, bandageSound, boneSound;
    public AudioClip[] bonseCompleteSound;
    public AudioClip heartSound;
    public AudioClip[] liceSound;
    public AudioClip scannerSound, liceBgSound;
    /// <summary>
    /// Each source is created on first use by sfx.PlaySoundEffect(clip, true) and kept. Later uses
    /// call Play or Stop on it instead of requesting another source.
    /// </summary>
    AudioSource meterSource, dropSource, rubSource, heartSource, scannerSource, liceSource;

    [Header("Candy")]
    public GameObject candyGrid;
    public GameObject candyIcon;
    public Transform candyParent;

    [Header("Others")]
    public GameObject[] itemSelect;
    public Transform stethescope, magnifier;
    public GameObject hammer, heart, particle;
    public ParticleSystem ps;
    public GameObject syrupHint, magnifierHint, temperatureHint, lightHelp, blocker, noseObject;

    public GameObject nextButton, mainScene, finalScene;
    public RectTransform blackBg;
    public GameObject nextSceneButton;

    /// <summary>
    /// Raises the menuSecond buttons, starts the bee's wing loop and facing check, and shows the
    /// elephant's sad face.
    /// </summary>
    void Start()
    {
        ButtonTwoPopUp();
        BeeWingsAnimation();

        transform.GetComponent<Elephant>().ElephantSad();
    }

    /// <summary>
    /// The thermometer reading, shown from 30 up to 50 by CheckMercuryLevel, one degree per pass.
    /// </summary>
    int temperature = 30;
    bool isAlpha = true, isCandy = true, isSwab = true;
    /// <summary>
    /// Items named "1" to "5" are the bone pieces matched by name in ReplaceBones, so they get
    /// boneSound instead of itemPick. While an item is held, the light buttons stop taking clicks.
    /// </summary>
    public override void SetSelectedItem(Item item)
    {
        selectedItem = item;

        if (selectedItem.transform.name.Equals("1") || selectedItem.transform.name.Equals("2") || selectedItem.transform.name.Equals("3") || selectedItem.transform.name.Equals("4") || selectedItem.transform.name.Equals("5"))
        {
            sfx.PlaySoundEffect(boneSound);
        }
        else
        {
            sfx.PlaySoundEffect(itemPick);
        }

        lightHelp.SetActive(false);

        onButton.GetComponent<Button>().enabled = false;
        offButton.GetComponent<Button>().enabled = false;
    }

    public override void ItemReleased(Item item)
    {
        sfx.PlaySoundEffect(itemDrop);
    }

    public void TrunkAnimation() // 大象的鼻子
    {
        trunk.transform.DORotate(new Vector3(0f, 0f, 3f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Only "Bandage Roll" and "Swabs" stay draggable after touching a target, because each of them
    /// works on several targets in a row. Every other tool stops dragging on contact so its handler
    /// can animate it in place.
    /// </summary>
    public override void ItemOnTriggerEnter(GameObject collidingItem)
    {
        eyeCollision = collidingItem;
        swabColl = collidingItem;
        bandColl = collidingItem;
        scopeColl = collidingItem;
        candyColl = collidingItem;


        if (selectedItem != null)
        {
            if (selectedItem.name.Equals("Bandage Roll") || selectedItem.name.Equals("Swabs"))
            {
                selectedItem.EnableDrag(true);
            }
            else
            {
                selectedItem.EnableDrag(false);
            }
        }
    }

    #region Temperature
    /// <summary>
    /// Reparenting with worldPositionStays false makes the next localPosition relative to head.
    /// SetAsFirstSibling draws the thermometer behind head's other children.
    /// </summary>
    public void CheckTemperature(GameObject thermometer)
    {
        if (selectedItem.transform.Find("Reading") != null)
        {
            selectedItem.transform.Find("Reading").gameObject.SetActive(true);
        }
        selectedItem.transform.SetParent(head, false);
        selectedItem.transform.SetAsFirstSibling();
        selectedItem.transform.localPosition = new Vector2(87f, -65f);

        CheckMercuryLevel();
    }

    /// <summary>
    /// Loops by calling itself through Invoke. Each pass shows the value, waits 0.25 s, then adds
    /// one. Starting at 30, readings 30 to 50 are shown, 21 passes of about 0.26 s. The pass that
    /// raises the value to 51 finishes the step instead of looping.
    /// </summary>
    public void CheckMercuryLevel()
    {
        var seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            // The ticking sound starts once, on the first pass, and keeps playing until the
            // reading passes 50.
            if (!meterSource)
            {
                meterSource = sfx.PlaySoundEffect(thermometerSound, true);
            }

            selectedItem.transform.Find("Reading").GetComponent<Text>().text = temperature.ToString() + " C";
        });
        seq.append(.25f);
        seq.append(() =>
        {
            temperature++;

            if (temperature <= 50)
            {
                Invoke("CheckMercuryLevel", 0.01f);
            }
            else
            {
                // Reset runs before the Tick lookup, so Tick and Particles are searched on
                // whatever parent the item has after Reset.
                selectedItem.Reset();
                meterSource.Stop();
                temperatureHint.SetActive(false);
                if (selectedItem.transform.Find("Reading") != null)
                {
                    selectedItem.transform.Find("Reading").gameObject.SetActive(false);
                }

                if (selectedItem.transform.parent.Find("Tick") != null)
                {
                    selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
                }

                // These steps are appended to the running sequence from inside its own callback,
                // so they play after the current step.
                seq.append(() =>
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                    sfx.PlaySoundEffect(itemComplete);
                });
                seq.append(.65f);
                seq.append(() =>
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                    EnableNext();
                    LeanTween.cancelAll();
                });
            }
        });
    }
    #endregion

    #region Injection
    /// <summary>
    /// Hides the dragged syringe and opens the injection panel with a help hand. The injection
    /// itself waits for InjectButtonClicked.
    /// </summary>
    public void Injection(GameObject inject)
    {
        selectedItem.gameObject.SetActive(false);
        injection.SetActive(true);
        helpHand.SetActive(true);
        transform.GetComponent<Elephant>().EyeCloseAnimation();
        transform.GetComponent<Elephant>().ElephantPain();
    }

    /// <summary>
    /// Moves the plunger to x 7 and shrinks the liquid to scaleX 0.1 over 2 s while the pimples
    /// fade. After 2.3 s, 0.3 s past those tweens, the syringe returns. After a further 0.45 s the
    /// pimples are hidden, the next tool is unlocked and the stethoscope's children are shown.
    /// </summary>
    public void InjectButtonClicked()
    {
        helpHand.SetActive(false);
        sfx.PlayButtonSound();
        transform.GetComponent<Elephant>().HeadRotateLeft();
        var seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            sfx.PlaySoundEffect(injectSound);

            LeanTween.moveLocalX(press, 7f, 2f);
            LeanTween.scaleX(liquid, .1f, 2f);
            for (int i = 0; i < pimplesAlpha.Length; i++)
            {
                LeanTween.alpha(pimplesAlpha[i], 0f, 2f);
            }
        });
        seq.append(2.3f);
        seq.append(() =>
        {
            selectedItem.Reset();
            selectedItem.gameObject.SetActive(true);
            injection.SetActive(false);
            transform.GetComponent<Elephant>().EyeOpenAnimation();
            transform.GetComponent<Elephant>().ElephantNormal();
            if (selectedItem.transform.parent.Find("Tick") != null)
            {
                selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
            }

            if (selectedItem.transform.parent.Find("Particles") != null)
            {
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
            }
            sfx.PlaySoundEffect(itemComplete);
            ps.Play();
            injectHelp.SetActive(false);
        });
        seq.append(.45f);
        seq.append(() =>
        {
            pimples.gameObject.SetActive(false);
            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
            EnableNext();
            for (int i = 0; i < stethescope.childCount; i++)
            {
                stethescope.GetChild(i).gameObject.SetActive(true);
            }
            LeanTween.cancelAll();
        });
    }
    #endregion

    #region Bandage Elephant
    /// <summary>
    /// Applies one bandage per drop. The tool's collider is off for 0.45 s so the same drop can't
    /// fire again. The current bandage fades in and loses its collider, and its hint hides. Then
    /// either the next bandage is armed or the step ends. With three bandages, bandageNum goes 0,
    /// 1, 2; at 2 the test 2 &lt; 2 fails and the finale runs.
    /// </summary>
    public void BandageElephant(GameObject bandage)
    {
        var seq = LeanTween.sequence(true);
        seq.append(() => { selectedItem.transform.GetComponent<BoxCollider2D>().enabled = false; });
        seq.append(.45f);
        seq.append(() =>
        {
            sfx.PlaySoundEffect(bandageSound);
            LeanTween.alpha(bandages[bandageNum].GetComponent<RectTransform>(), 1f, .15f);
            bandages[bandageNum].GetComponent<BoxCollider2D>().enabled = false;
        });
        seq.append(.25f);
        seq.append(() =>
        {
            bandagesHints[bandageNum].SetActive(false);
        });
        seq.append(.45f);
        seq.append(() =>
        {
            // Only the next bandage's collider is switched on, so the roll must be dropped on the
            // bandages in array order.
            if (bandageNum < bandages.Length - 1)
            {
                bandageNum++;
                selectedItem.transform.GetComponent<BoxCollider2D>().enabled = true;
                bandages[bandageNum].GetComponent<BoxCollider2D>().enabled = true;
                bandagesHints[bandageNum].SetActive(true);
                selectedItem.EnableDrag(true);
            }
            else
            {
                selectedItem.EnableDrag(false);
                bandageAnim.SetActive(false);

                if (selectedItem.transform.parent.Find("Tick") != null)
                {
                    selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
                }

                if (selectedItem.transform.parent.Find("Particles") != null)
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                }
                sfx.PlaySoundEffect(itemComplete);
                // These steps are added while the sequence runs, after the Reset step at the end
                // was already queued, so the finale plays after that Reset.
                seq.append(.45f);
                seq.append(() =>
                {
                    ps.Play();
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                    EnableNext();
                    RemoveBandages();
                    LeanTween.cancelAll();
                });
            }
        });
        seq.append(.12f);
        // Queued at call time, so the tool returns about 0.12 s after every drop, in both branches
        // above.
        seq.append(() => { selectedItem.Reset(); });
    }

    void RemoveBandages()
    {
        for (int i = 0; i < bandages.Length; i++)
        {
            bandages[i].SetActive(false);
        }
    }
    #endregion

    #region Red Eyes
    /// <summary>
    /// The argument is replaced by the last collided object, so the eye is decided by
    /// ItemOnTriggerEnter. The bottle is placed over that eye, tilted to 125°, and the redness
    /// fades over 3 s. The drip sound starts 0.75 s into that fade.
    /// </summary>
    public void EyeDrop(GameObject eyeDrop)
    {
        eyeDrop = eyeCollision;

        if (eyeDrop.name.Equals("Right Eye"))
        {
            selectedItem.transform.localPosition = new Vector2(78f, 137f);
        }
        else
        {
            selectedItem.transform.localPosition = new Vector2(-20f, 148f);
        }

        transform.GetComponent<Elephant>().BlinkOffAnimation();

        if (selectedItem.transform.Find("Lid") != null)
        {
            selectedItem.transform.Find("Lid").gameObject.SetActive(false);
        }

        var seq = LeanTween.sequence(true);
        seq.append(LeanTween.rotate(selectedItem.gameObject, new Vector3(0f, 0f, 125f), .25f));
        seq.append(() =>
        {
            // The drop sound source is created on the first eye and replayed on the second.
            LeanTween.delayedCall(0.75f, () =>
            {
                if (!dropSource)
                {
                    dropSource = sfx.PlaySoundEffect(dropSound, true);
                }
                else
                {
                    dropSource.Play();
                }
            });
            selectedItem.transform.Find("Particle").GetComponent<ParticleSystem>().Play(); // 红色眼药水粒子动画
            // RedEye holds the right eye's redness, then the left's; the eye that was hit clears.
            LeanTween.alpha(RedEye[eyeDrop.name.Equals("Right Eye") ? 0 : 1], 0f, 3f);
        });
        seq.append(3.3f);
        seq.append(() =>
        {
            dropSource.Stop();
            redEyeNum++;
            // Appended from inside the sequence, so the bottle rotates back upright after this
            // step.
            seq.append(LeanTween.rotate(selectedItem.gameObject, new Vector3(0f, 0f, 0f), .25f));
            // Turning the treated eye's collider off means each eye can count only once. Reaching
            // redEyeNum 2 therefore takes both eyes.
            eyeDrop.GetComponent<BoxCollider2D>().enabled = false;

            selectedItem.EnableDrag(true);
            selectedItem.Reset();

            // This step shows nextButton instead of calling EnableNext, handing control to
            // NextButtonClicked.
            if (redEyeNum > 1)
            {
                selectedItem.EnableDrag(false);
                transform.GetComponent<Elephant>().BlinkAnimation();

                if (selectedItem.transform.parent.Find("Tick") != null)
                {
                    selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
                }

                if (selectedItem.transform.parent.Find("Particles") != null)
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                }
                sfx.PlaySoundEffect(itemComplete);
                eyeHelp.SetActive(false);
                ps.Play();
                seq.append(.65f);
                seq.append(() =>
                {
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                    nextButton.SetActive(true);
                    Debug.Log("显示插屏广告");
                    LeanTween.cancelAll();
                });
            }
        });
    }
    #endregion

    #region Swabs
    public void SwabesRemove(GameObject swabs)
    {
        // The smudge rubbed is the one the stay event names. isSwab is set back to true on every
        // call; once alpha is 0.6 or lower the block below runs, and it turns the smudge's
        // collider off, which ends its stay events, so the same smudge cannot be counted twice.
        isSwab = true;
        if (!rubSource)
        {
            rubSource = sfx.PlaySoundEffect(rubSound, true);
        }
        else if (!rubSource.isPlaying)
        {
            rubSource.Play();
        }

        // Alpha drops by 3 per second of contact. A smudge at full alpha 1 reaches the 0.6
        // threshold after about 0.13 s of rubbing.
        Image img = swabs.GetComponent<Image>();
        float r = swabs.GetComponent<Image>().color.r;
        float g = swabs.GetComponent<Image>().color.g;
        float b = swabs.GetComponent<Image>().color.b;
        Color currentColor = swabs.GetComponent<Image>().color;
        img.color = new Color(r, g, b, (currentColor.a - 3 * Time.deltaTime));

        // The rub loop restarts on each new contact because the first branch replays it when it
        // has stopped.
        if (swabs.GetComponent<Image>().color.a <= 0.6f && isSwab)
        {
            swabCount++;
            // Clearing sets the color to fully transparent black, so the smudge vanishes at once
            // instead of fading past 0.6.
            swabs.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            isSwab = false;

            rubSource.Stop();
            swabs.GetComponent<BoxCollider2D>().enabled = false;
            sfx.PlaySoundEffect(itemComplete);
            swabs.transform.Find("Particles").gameObject.SetActive(true);
            LeanTween.delayedCall(0.75f, () =>
            {
                swabs.transform.Find("Particles").gameObject.SetActive(false);
            });
            int cleared = swabCount;
            LeanTween.delayedCall(0.95f, () =>
            {
                // The step completes once, on the fifth cleared smudge (the count when this one
                // was cleared); the 0.95 s delay lets its particles end first.
                if (cleared == 5)
                {
                    swabsHints.SetActive(false);
                    bruiseRub.SetActive(false);
                    // Hides the image on the swab tool's first child once all smudges are cleared.
                    selectedItem.transform.GetChild(0).GetComponent<Image>().enabled = false;
                    selectedItem.EnableDrag(false);
                    selectedItem.Reset();
                    sfx.PlaySoundEffect(itemComplete);
                    ps.Play();
                    selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                    selectedItem.transform.parent.Find("Tick").DOScale(Vector3.one, .75f).OnComplete(() =>
                    {
                        selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                        EnableNext();
                    });
                }
            });
        }
    }
    #endregion

    #region Bandages
    /// <summary>
    /// The argument is replaced by bandColl, the last collided object. The tool hides while the
    /// wound's bandage image appears and its collider turns off. 0.45 s later the tool returns. On
    /// the fourth wound woundCount becomes 4, dragging stops and DropBandages runs 0.5 s later.
    /// </summary>
    public void Bandages(GameObject bandage)
    {
        bandage = bandColl;
        HideBandageHint(bandage);
        var seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            selectedItem.gameObject.SetActive(false);

            bandage.GetComponent<BoxCollider2D>().enabled = false;
            bandage.GetComponent<Image>().enabled = true;
        });
        seq.append(.45f);
        seq.append(() =>
        {
            woundCount++;
            selectedItem.Reset();
            selectedItem.gameObject.SetActive(true);
            selectedItem.EnableDrag(true);
            if (woundCount > 3)
            {
                selectedItem.EnableDrag(false);
                Invoke("DropBandages", 0.5f);
            }
        });
    }

    /// <summary>
    /// Here bandage is the Transform field, not the parameter of Bandages. Its children fall to y
    /// -600 and turn to one random angle shared by all. Each starts 0.15 s after the previous one:
    /// child 0 at 0.15 s, child 1 at 0.30 s. Random.Range with ints returns an angle from -180 to
    /// 179. All wound children hide at once, and the step completes after 2 s.
    /// </summary>
    public void DropBandages()
    {
        float delay = 0.15f;
        float rotationAngle = UnityEngine.Random.Range(-180, 180);

        for (int i = 0; i <= bandage.childCount-1; i++)
        {
            LeanTween.moveLocalY(bandage.GetChild(i).gameObject, -600f, .65f).setDelay(delay);
            LeanTween.rotate(bandage.GetChild(i).gameObject, new Vector3(0f, 0f, rotationAngle), .75f).setDelay(delay);
            delay = delay + 0.15f;
        }

        for (int i = 0; i <= wound.childCount-1; i++)
        {
            wound.GetChild(i).gameObject.SetActive(false);
        }

        var seq = LeanTween.sequence(true);
        seq.append(2f);
        seq.append(() =>
        {
            cutHint.SetActive(false);
            selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
            sfx.PlaySoundEffect(itemComplete); 
            ps.Play();
            seq.append(.05f);
            seq.append(() =>
            {
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                EnableNext();
                LeanTween.cancelAll();
            });
        });
    }


    #endregion

    #region Syrup
    /// <summary>
    /// Parents the bottle to cheek, keeping its world position, then sets a local offset. The trunk
    /// lifts 30° and the bottle tilts. After 1 s the Syrup child moves to x -185 with the pour
    /// sound. After another 1 s both return and the step completes.
    /// </summary>
    public void Syrup(GameObject syrup)
    {
        selectedItem.transform.SetParent(cheek);
        selectedItem.transform.localPosition = new Vector2(82f, -50f);
        var seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            LeanTween.rotate(trunk, new Vector3(30f, 0f, 0f), .25f).setEaseLinear();
            LeanTween.rotate(selectedItem.gameObject, new Vector3(-30f, 0f, 9f), .25f).setEaseLinear();
        });
        seq.append(1f);
        seq.append(() =>
        {
            selectedItem.transform.Find("Syrup").localPosition = new Vector2(-185f, selectedItem.transform.Find("Syrup").localPosition.y);
            sfx.PlaySoundEffect(syrubSound);
        });
        seq.append(1f);
        seq.append(() =>
        {
            LeanTween.rotate(trunk, new Vector3(0f, 0f, 0f), .25f).setEaseLinear();
            transform.GetComponent<Elephant>().HeadAnimation();
            selectedItem.Reset();
            syrupHint.SetActive(false);
            selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
            sfx.PlaySoundEffect(itemComplete);
            ps.Play();
            seq.append(.45f);
            seq.append(() =>
            {
                // Shows the hint for the bandage at the current bandageNum, the first one unless
                // bandages were already applied.
                bandagesHints[bandageNum].SetActive(true);
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
                EnableNext();
                LeanTween.cancelAll();
            });
        });
    }

    /// <summary>
    /// Shows the candy at the target and returns the tool with dragging on, so another candy can be
    /// given. After 1 s the eat sound plays and the candy shrinks to 0 in 0.45 s. The image is then
    /// hidden while the scale tweens back to 1, so the next candy starts at full size.
    /// </summary>
    public void Candy(GameObject candy)
    {
        candy.GetComponent<Image>().enabled = true;
        selectedItem.Reset();
        selectedItem.EnableDrag(true);

        // 糖果图标缩小,放大动画
        LeanTween.delayedCall(1f, delegate ()
        {
            LeanTween.scale(candy, new Vector3(0f, 0f, 0f), .45f)
                .setEaseLinear()
                .setOnComplete(() =>
                {
                    LeanTween.scale(candy, new Vector3(1f, 1f, 1f), .45f).setEaseLinear();
                    candy.GetComponent<Image>().enabled = false;
                });

            sfx.PlaySoundEffect(eatSound);
        });
    }

    /// <summary>
    /// Works only while candyIcon's Item can be dragged. It slides candyGrid to x 320 and resets
    /// the held item when the slide ends.
    /// </summary>
    public void CandyIconClicked()
    {
        if (candyIcon.GetComponent<Item>().canDrag)
        {
            selectedItem.EnableDrag(false);
            sfx.PlaySoundEffect(itemIn);
            LeanTween.moveLocalX(candyGrid, 320f, .65f).setEaseInOutBack()
                .setOnComplete(() =>
                {
                    selectedItem.Reset();
                });
        }
    }
    #endregion

    #region Stethescope
    /// <summary>
    /// The argument is replaced by scopeColl. The heartbeat loop starts and the heart slides to x
    /// 220. The target's image and collider turn off and its own Tick shows. After 2.65 s the scope
    /// is returned and the step completes.
    /// </summary>
    public void Stethescope(GameObject scope)
    {
        scope = scopeColl;
        if (!heartSource)
        {
            heartSource = sfx.PlaySoundEffect(heartSound, true);
        }
        else
        {
            heartSource.Play();
        }
        selectedItem.transform.SetParent(head, false);
        selectedItem.transform.SetAsFirstSibling();
        selectedItem.transform.localPosition = new Vector2(56f, -226f);
        var seq = LeanTween.sequence(true);
        seq.append(() =>
        {
            LeanTween.moveLocalX(heart, 220f, .45f).setEaseInBack();
            selectedItem.GetComponent<BoxCollider2D>().enabled = false;
            scope.GetComponent<Image>().enabled = false;
            scope.GetComponent<BoxCollider2D>().enabled = false;
            scope.transform.Find("Tick").gameObject.SetActive(true);
           
        });
        seq.append(2.65f);
        seq.append(() =>
        {
            selectedItem.Reset();
            scopeNum++;
            heartSource.Stop();
            selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
            selectedItem.EnableDrag(false);
            selectedItem.gameObject.SetActive(true);
            selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
            sfx.PlaySoundEffect(itemComplete);
            ps.Play();
            seq.append(.65f);
            seq.append(() => 
            {
                stethescope.gameObject.SetActive(false);
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false);
   
                // Each PopOutSecond call sinks the second menu and schedules its own ButtonPopUp 3
                // s later.
                PopOutSecond();
                heart.SetActive(false);
                PopOutSecond();
                
                EnableNext();
            });
            // Runs in the same callback as the appends above, so the collider is back on before
            // the 0.65 s wait ends.
            selectedItem.GetComponent<BoxCollider2D>().enabled = true;
        });
    }
    #endregion

    #region Magnifier and lice count
    /// <summary>
    /// Moves the tool into the magnifier as its first child and starts the lice background loop.
    /// BugCount then waits for the clicks.
    /// </summary>
    public void Magnifier(GameObject tool)
    {
        if (!liceSource)
        {
            liceSource = sfx.PlaySoundEffect(liceBgSound, true);
        }
        else
        {
            liceSource.Play();
        }

        magnifier.gameObject.SetActive(true);
        selectedItem.transform.SetParent(magnifier);
        selectedItem.transform.SetAsFirstSibling();
        selectedItem.transform.localPosition = new Vector2(1f, -47f);
        BugCount();
    }

    /// <summary>
    /// Polls every 0.15 s until BeeClicked has raised bugCount to 6, then closes the step. Nothing
    /// else stops the polling, so the step cannot finish with fewer clicks.
    /// </summary>
    void BugCount()
    {
        if (bugCount < 6)
        {
            Invoke("BugCount", .15f);
        }
        else
        {
            var seq = LeanTween.sequence(true);
            seq.append(.25f);
            seq.append(() =>
            {
                transform.GetComponent<Elephant>().TrunkAnimation();
                magnifier.gameObject.SetActive(false);
                transform.GetComponent<Elephant>().HeadAnimation();
            });
            seq.append(.45f);
            seq.append(() =>
            {
                liceSource.Stop();
                selectedItem.Reset();
                magnifierHint.SetActive(false);
                selectedItem.transform.parent.Find("Tick").gameObject.SetActive(true);
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(true);
                sfx.PlaySoundEffect(itemComplete);
            });
            seq.append(.65f);
            seq.append(() =>
            {
                ps.Play();
                selectedItem.transform.parent.Find("Particles").gameObject.SetActive(false); 
                EnableNext();
                LeanTween.cancelAll();
            });
        }
    }
    #endregion

    #region Scanner
    /// <summary>
    /// The held bone's name selects the slot of the same name under scanResult. background is that
    /// same slot Transform. The slot's image appears, the placeholder of the same name inside it
    /// hides, and the dragged bone hides. The clip is chosen before the increment, so the first
    /// bone plays clip 0 and five bones need five clips.
    /// </summary>
    public void ReplaceBones(GameObject bonesReplace)
    {
        scannerHelp.SetActive(false);

        Transform background = scanResult.Find(selectedItem.name);
        scanResult.Find(selectedItem.name).GetComponent<Image>().enabled = true;
        background.Find(selectedItem.name).gameObject.SetActive(false);
        selectedItem.gameObject.SetActive(false);
        var seq = LeanTween.sequence(true);
        scanResult.Find(selectedItem.name).Find("Particle").gameObject.SetActive(true);
        sfx.PlaySoundEffect(bonseCompleteSound[scannerNum]);

        scannerNum++;
        seq.append(.65f);
        seq.append(() =>
        {
            ps.Play();
            background.Find("Particle").gameObject.SetActive(false);
            // After the fifth bone scannerNum is 5, so the scan ends, the exit button appears and
            // NextScene runs.
            if (scannerNum > 4)
            {
                sfx.PlaySoundEffect(scannerCompleteSound);
                nextSceneButton.SetActive(true);
                LeanTween.cancelAll();
                NextScene();
            }
        });
    }
    #endregion

    #region Bandage
    /// <summary>
    /// Turns on every child of bandageHint.
    /// </summary>
    void ShowBandageHints() // 显示绷带提示文字
    {
        for (int i = 0; i < bandageHint.childCount; i++)
        {
            bandageHint.GetChild(i).gameObject.SetActive(true);
        }
    }

    void HideBandageHint(GameObject coll)
    {
     
    }
    #endregion

    #region Button click sound
    /// <summary>
    /// Slides the scanner to local (0,0,0), bringing it onto the screen; NextScene later sends it
    /// to x -1300.
    /// </summary>
    public void ScannerButtonClicked()
    {
        sfx.PlayButtonSound();
        LeanTween.moveLocal(scanner.gameObject, new Vector3(0f, 0f, 0f), .75f).setEaseInOutBack();
    }

    /// <summary>
    /// Pressing onButton turns the light off: it swaps to offButton, hides lightBase at once and
    /// fades lightRay to 0 over 0.35 s before hiding it.
    /// </summary>
    public void OnButtonClicked()
    {
        sfx.PlayButtonSound();
        offButton.SetActive(true);
        onButton.SetActive(false);
        lightBase.SetActive(false);
        LeanTween.alpha(lightRay.GetComponent<RectTransform>(),0f,.35f).setOnComplete(() =>
        {
            lightRay.SetActive(false);
        });
    }
    /// <summary>
    /// Reverses OnButtonClicked: the ray and base become active and the ray fades back to alpha 1.
    /// </summary>
    public void OffButtonClicked()
    {
        sfx.PlayButtonSound();
        offButton.SetActive(false);
        onButton.SetActive(true);
        lightRay.SetActive(true);
        lightBase.SetActive(true);
        lightHelp.SetActive(false);
        LeanTween.alpha(lightRay.GetComponent<RectTransform>(), 1f, .35f);
    }
    #endregion

    #region Menu button pop out animations
    /// <summary>
    /// Starts at child 1, so menuOne's first child is not moved, unlike ButtonTwoPopUp which starts
    /// at 0. Child i begins 0.15·i s later and rises to y -8.5; y -260.5 is the hidden position
    /// used by PopOut.
    /// </summary>
    public void ButtonPopUp()
    {
        float delay = .15f;
        for (int i = 1; i < menuOne.childCount; i++)
        {
            LeanTween.moveLocalY(menuOne.GetChild(i).gameObject, -8.5f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(()=> 
            {
                sfx.PlaySoundEffect(itemIn);
            });

            delay = delay + .15f;
        }
    }

    public void ButtonTwoPopUp()
    {
        float delay = .15f;
        for (int i = 0; i < menuSecond.childCount; i++)
        {
            LeanTween.moveLocalY(menuSecond.GetChild(i).gameObject, -8.5f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemIn);
            });

            delay = delay + .15f;
        }
    }

    public void PopOut()
    {
        float delay = .15f;
        for (int i = 1; i < menuOne.childCount; i++)
        {
            LeanTween.moveLocalY(menuOne.GetChild(i).gameObject, -260.5f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemOut);
            });
            delay = delay + .15f;
        }
    }

    /// <summary>
    /// Sinks every menuSecond button to y -260.5, staggered by 0.15 s, then raises menuOne 3 s
    /// later, swapping the two menus.
    /// </summary>
    public void PopOutSecond()
    {
        float delay = .15f;
        for (int i = 0; i < menuSecond.childCount; i++)
        {
            LeanTween.moveLocalY(menuSecond.GetChild(i).gameObject, -260.5f, .75f).setDelay(delay).setEaseInOutBack().setOnComplete(() =>
            {
                sfx.PlaySoundEffect(itemOut);
            });
            delay = delay + .15f;
        }

        Invoke("ButtonPopUp", 3f);
    }
    #endregion

    #region misc
    /// <summary>
    /// Moves the given help object to local y 441 over 0.45 s.
    /// </summary>
    public void ResetHelpPosition(GameObject helps)
    {
        LeanTween.moveLocalY(helps, 441f, .45f).setEaseInOutBack();
    }
    #endregion

    #region Bees movement with wings

    /// <summary>
    /// Both wings rotate to 40° on x in 0.1 s and back, looping forever. BeeMoveLeftRight then
    /// starts its facing check.
    /// </summary>
    public void BeeWingsAnimation()
    {
        wing1.transform.DORotate(new Vector3(40f, 0f, 0f), .1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        wing2.transform.DORotate(new Vector3(40f, 0f, 0f), .1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        BeeMoveLeftRight();
    }

    /// <summary>
    /// Only sets the bee's facing, re-checking every 0.02 s; its position is not changed here. Past
    /// x -136 it faces with scale x -1, past x 131 with scale x 1; in between the last facing is
    /// kept.
    /// </summary>
    public void BeeMoveLeftRight()
    {
 
        if (bee.localPosition.x < -136f)
        {
            bee.localScale = new Vector3(-1f, 1f, 1f);
        }

        if (bee.localPosition.x > 131f)
        {
            bee.localScale = new Vector3(1f, 1f, 1f);
        }

        Invoke("BeeMoveLeftRight", .02f);
    }

    public void HammerButtonClicked()
    {
        sfx.PlayButtonSound();
        hammer.SetActive(true);
    }

    /// <summary>
    /// rand is 0 when the sound plays, so liceSound[0] is used. The clicked bug is hidden and
    /// scaled to 0. On the third click every child of nose is shown again and grows from its
    /// current scale to 1, each 0.35 s after the previous one, so further clicks can bring bugCount
    /// to the 6 that BugCount waits for.
    /// </summary>
    public void BeeClicked(string bugName)
    {
        int rand = 0;
        if(rand > 3)
        {
            rand = 0;
        }
   
        sfx.PlaySoundEffect(liceSound[rand]);

        nose.Find(bugName).gameObject.SetActive(false);
        nose.Find(bugName).localScale = new Vector3(0f, 0f, 0f);
        magnifierHint.SetActive(false);
        bugCount++;
        if (bugCount == 3)
        {
            float delay = .15f;
            for (int i = 0; i < nose.childCount; i++)
            {
                nose.GetChild(i).gameObject.SetActive(true);
                LeanTween.scale(nose.GetChild(i).gameObject, Vector3.one, .65f).setDelay(delay).setEaseLinear();
                delay = delay + .35f;
            }
        }
    }
    #endregion

    #region Scanner Start button
    /// <summary>
    /// Disables the start button's Button and Animator so the scan runs once. The bar ping-pongs at
    /// x -236 while the mask fades out and the result fades in over 5.5 s. When the fade ends, the
    /// bones and help appear.
    /// </summary>
    public void StartScanner()
    {
        sfx.PlayButtonSound();
        scannerBar.SetActive(true);
        if (!scannerSource)
        {
            scannerSource = sfx.PlaySoundEffect(scannerSound, true);
        }
        else
        {
            scannerSource.Play();
        }

        scannerStartButton.GetComponent<Button>().enabled = false;
        scannerStartButton.GetComponent<Animator>().enabled = false;
        LeanTween.moveLocalX(scannerBar, -236f, .65f).setLoopPingPong(4);
        LeanTween.alpha(mask, 0f, 5.5f); // 遮罩图片透明度
        LeanTween.alpha(scanResult, 1f, 5.5f).setOnComplete(() =>
        {
            scannerBar.SetActive(false);
            bones.SetActive(true);
            scannerSource.Stop();
            scannerHelp.SetActive(true);
        });
    }
    #endregion
    #region Enable the next object
    /// <summary>
    /// Advances to the next tool in itemSelect and unlocks it. Once itemSelectNum reaches the array
    /// length it only counts: with six items, the sixth call sets 6 and unlocks nothing.
    /// </summary>
    public void EnableNext()
    {
        itemSelectNum++;
        if (itemSelectNum < itemSelect.Length)
        {
            itemSelect[itemSelectNum].GetComponent<Item>().EnableDrag(true);
        }
    }

    #endregion
    #region NextScene
    /// <summary>
    /// Plays the final sound and the elephant's happy and trunk animations, starts the scene's own
    /// endless ±3° trunk sway, and flies the scanner off to x -1300 in 0.25 s.
    /// </summary>
    public void NextScene()
    {
        sfx.PlaySoundEffect(finalSound);
        transform.GetComponent<Elephant>().ElephantHappy();
        transform.GetComponent<Elephant>().TrunkAnimation();
        TrunkAnimation(); // 大象原地摇动鼻子的动画

        LeanTween.moveLocal(scanner.gameObject, new Vector3(-1300f, 0f, 0f), .25f).setEaseInOutBack(); // 把扫描器飞出屏幕
    }

    /// <summary>
    /// Fades the overlay, hides nextButton and mainScene, shows finalScene, and brings the scanner
    /// in 1.2 s later.
    /// </summary>
    public void NextButtonClicked()
    {
        ShowBlackBg();
        nextButton.SetActive(false);
        mainScene.SetActive(false);
        finalScene.SetActive(true);
        LeanTween.delayedCall(1.2f, () =>
        {
            ScannerButtonClicked(); // 最后一个场景点亮扫描机
        });
    }

    /// <summary>
    /// Fades the overlay to alpha 0 over 0.5 s, then hides it and restores full alpha, so the next
    /// call starts from opaque again.
    /// </summary>
    private void ShowBlackBg()
    {
        blackBg.gameObject.SetActive(true);
        LeanTween.alpha(blackBg, 0f, 0.5f).setOnComplete(() =>
        {
            blackBg.gameObject.SetActive(false);
            blackBg.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        });//淡出黑的背景图
    }

    /// <summary>
    /// SceneManager.LoadScene switches scenes only at the next frame, so the PlayerPrefs writes
    /// below still run first. They store "SelectionScene" under NextScene and 1 under Spa.
    /// </summary>
    public void NextSceneButtonClicked()
    {

        SceneManager.LoadScene("LoadingScene");
        PlayerPrefs.SetString("NextScene", "SelectionScene");
        PlayerPrefs.SetInt("Spa", 1);
    }
    #endregion
}
