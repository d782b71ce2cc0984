/*
 * Runs a dress-up scene and the celebration that follows it. Start launches a self-repeating
 * camera flash cycle and endlessly swinging lights. It also wires the rewarded-video panel so that
 * a successful video stores an unlock flag under lockName and hides that item's video button.
 * After five PlayVoiceOver calls the next button appears; pressing it switches to the final scene,
 * swaps the music and starts the dance and the self-rescheduling balloon and confetti spawners.
 * The dance, fly and play modes each cancel the elephant's tweens and switch the mode buttons.
 * Each mode keeps looping through completion callbacks only while its own object is active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DressUpSceneScript : MonoBehaviour
{
    public string path;
    public Image armImage;
    public DecorationItem items;
    public RectTransform blackBg;
    public GameObject nextButton;
    public GameObject nextScene;
    public GameObject nextSceneTwo;
    public GameObject sceneOne;
    public ParticleSystem finalParticle;
    public GameObject finalMenuButtons;
    public GameObject settingsButton;
    public DialogsScript dialogs;

    private int flashesCount = 0;
    public GameObject hairs;
    /// <summary>
    /// LeanTween treats -1 as a loop count that never ends.
    /// </summary>
    int infinite = -1;

    public AudioSource clip;

    [Header("Baloons")]
    public GameObject baloons;
    public string baloonPath;
    [Header("Baloons")]
    public GameObject confetti;
    public string confettiPath;

    GameObject baloonImage;
    GameObject confettiImage;

    [Header("Sound")]
    public Sfx sfx;
    public AudioClip finalSond;
    public AudioClip cameraClipSound;
    public AudioClip elephantSound;
    public AudioClip[] voicesOverSound;

    [Header("Elephant Dance")]
    public RectTransform elephant;
    public Sprite[] elephantSprite;

    [Header("Elephant Image")]
    public Image elephantImage;
    public Sprite elephantTrunkUpSprite;
    public Sprite elephantOriginalSprite;

    [Header("Elephant FLy")]
    public RectTransform leftEar;
    public RectTransform rightEar;
    public RectTransform elephatFly;

    [Header("Ball Rotate")]
    public RectTransform ball;
    public Sprite[] ballSprite;
    public GameObject ballMove;

    [Header("Elephant Role")]
    public GameObject elephantDance;
    public GameObject elephantFlying;
    public GameObject elephantPlaying;

    [Header("Flash Camera Effect")]
    public GameObject[] flashes;

    [Header("Lights Effect")]
    public GameObject lightOne;
    public GameObject lightTwo;

    [Header("Buttons")]
    public GameObject play;
    public GameObject dance;
    public GameObject fly;

    private bool isFly = true;
    private bool isDance = true;
    private bool isPlay = true;

    /// <summary>
    /// Counts PlayVoiceOver calls; the next button appears once the count passes 4.
    /// </summary>
    private int clickCount = 0;

    public GameObject videoPanel;
    public GameObject[] videoButton;
    /// <summary>
    /// Set by OnVideoButtonClicked and read when the reward result arrives; it is also the
    /// PlayerPrefs key of the unlock.
    /// </summary>
    string lockName;
    void Start()
    {
        FlasheEffect();
        LightsEffects();

        // After this, baloonImage and confettiImage hold only the latest spawned clone.
        baloonImage = baloons;
        confettiImage = confetti;
        videoPanel.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(
            delegate() {
                // The callback is reassigned on each Yes click, replacing any earlier one, and
                // reads lockName only when the result arrives. A code of "1" counts as success.
                U8SDKInterface.Instance.OnRewardVideo = delegate (string code) {
                    if (code == "1")
                    {
                        PlayerPrefs.SetInt(lockName, 1);
                        // Index 0 of videoButton belongs to Glassess and index 1 to FacePaint; the
                        // same mapping is used below and in VideoCallback.
                        if (lockName.Equals("Glassess"))
                        {
                            videoButton[0].SetActive(false);
                        }
                        else if (lockName.Equals("FacePaint"))
                        {
                            videoButton[1].SetActive(false);
                        }

                    }
                    else
                    {
                        Debug.Log("播放视频广告失败！");
                    }
                    // The panel closes on success and failure alike.
                    videoPanel.SetActive(false);
                };
                SDKManager.Instance.ShowReward();
        });

        // A stored value above 0 means the item was unlocked on an earlier run, so its video
        // button starts hidden.
        if (PlayerPrefs.GetInt("Glassess", 0) > 0)
        {
            videoButton[0].SetActive(false);
        }

        if (PlayerPrefs.GetInt("FacePaint", 0) > 0)
        {
            videoButton[1].SetActive(false);
        }
    }

    private void ShowRateDialog()
    {
        dialogs.ShowRateDialog();
    }

    public void ArmsDress(int index)
    {
        index = items.selectedSubItemNum;
        Sprite sprite = Resources.Load<Sprite>(path + index);
        armImage.sprite = sprite;
        armImage.SetNativeSize();
    }

    public void FlasheEffect()
    {
        // The integer Random.Range excludes its maximum, so the flash lands at an x from -470 to
        // 469 and keeps its y.
        float value = Random.Range(-470, 470);
        flashes[flashesCount].transform.localPosition = new Vector2(value, flashes[flashesCount].transform.localPosition.y);

        LTSeq seq = LeanTween.sequence(true);

        // The delegates act on the flash positioned above, though flashesCount moves on below.
        GameObject flash = flashes[flashesCount];
        // The camera sound plays only while nextSceneTwo is active, so flashes before the final
        // scene are silent.
        seq.append(delegate () {
            flash.SetActive(true);
            if (nextSceneTwo.activeSelf)
            {
                sfx.PlaySoundEffect(cameraClipSound);
            }
        });

        seq.append(0.45f);

        seq.append(delegate () {
            flash.SetActive(false);
        });

        // Cycles 0, 1, 2, 0 and so on, so flashes needs at least three entries.
        flashesCount++;

        if (flashesCount > 2)
        {
            flashesCount = 0;
        }

        // Each call schedules the next, giving one 0.45 s flash every 2 s.
        Invoke("FlasheEffect", 2f);
    }

    public void PlayVoiceOver()
    {
        clickCount++;
        // rand runs from 0 to 8, and only the odd values 1, 3, 5 and 7 play a clip. Four of nine
        // outcomes therefore play, and voicesOverSound needs at least eight entries.
        int rand = Random.Range(0, 9);
        if (rand % 2 != 0)
        {
            sfx.PlaySoundEffect(voicesOverSound[rand]);
        }
        // From the fifth call on, the next button stays shown.
        if (clickCount > 4)
        {
            nextButton.SetActive(true);
        }
    }

    public void LightsEffects()
    {
        LeanTween.rotate(lightOne, new Vector3(0, 0, 25), 1.75f).setLoopPingPong(infinite);
        LeanTween.rotate(lightTwo, new Vector3(0, 0, 25), 1.75f).setLoopPingPong(infinite);
    }

    public void NextButtonClicked()
    {
        ShowBlackBg();
        nextButton.SetActive(false);
        nextScene.SetActive(true);
        nextSceneTwo.SetActive(true);
        sceneOne.SetActive(false);
        settingsButton.SetActive(false);
        sfx.PlaySoundEffect(finalSond, 0.25f);
        finalParticle.Play();
        // The background music stops and this scene's own clip takes over.
        sfx.StopBgMusic();
        clip.Play();
        ElephantDance();
        BaloonsAnimation();
        ConfettiAnimation();
        Debug.Log("显示插屏广告");
        SDKManager.Instance.ShowInters();
    }

    void ShowBlackBg()
    {
        blackBg.gameObject.SetActive(true);
        // Once faded to transparent, the overlay is hidden and reset to opaque white, so the next
        // fade starts from full cover.
        LeanTween.alpha(blackBg, 0, 0.5f).setOnComplete(delegate () {
            blackBg.gameObject.SetActive(false);
            blackBg.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        });
    }

    public void HideCorrespondingItem(int capIndex)
    {
        // Hairs are hidden when a child named 13 exists, meaning the grid currently shows a
        // category with 13 or more thumbs.
        if (items.subItemsGrid.Find("13"))
        {
            hairs.SetActive(false);
        }
        else
        {
            hairs.SetActive(true);
        }
    }

    public void MoreGamesClicked()
    {
        sfx.PlayButtonSound();
        Debug.Log("更多游戏介绍和下载");
    }

    public void CameraClicked()
    {
        finalMenuButtons.SetActive(false);
    }

    public void CrossClicked()
    {
        finalMenuButtons.SetActive(true);
    }

    public void ElephantDance()
    {
        // Cancelling first stops any move or sprite loop left by another mode or an earlier dance
        // cycle.
        LeanTween.cancel(elephant.gameObject);

        elephantDance.SetActive(true);
        elephantFlying.SetActive(false);
        elephantPlaying.SetActive(false);

        // When the eight loops end, TrunksUp continues the cycle.
        LeanTween.play(elephant, elephantSprite).setLoopCount(8).setDelay(0.25f).setFrameRate(4).setOnComplete(TrunksUp);

        ElephantMove();

        // Each mode disables its own button and enables the other two, so the running mode cannot
        // be restarted.
        fly.GetComponent<Button>().enabled = true;
        play.GetComponent<Button>().enabled = true;
        dance.GetComponent<Button>().enabled = false;
    }

    public void TrunksUp()
    {
        sfx.PlaySoundEffect(elephantSound);
        elephantImage.sprite = elephantTrunkUpSprite;
        elephantImage.SetNativeSize();

        LTSeq seq = LeanTween.sequence(true);

        seq.append(1f);
        // After 1 s the normal sprite returns. The dance restarts only if dance mode is still
        // active, so switching to fly or play ends the cycle here.
        seq.append(delegate () {

            elephantImage.sprite = elephantOriginalSprite;
            elephantImage.SetNativeSize();
           

            if (elephantDance.activeSelf)
            {
                ElephantMove();
                ElephantDance();
            }

        });
    }
  
    public void ElephantMove()
    {
        // Picks a random target with x from 42 to 515 and y from -48 to 69, reached over 15.65 s
        // unless a mode change cancels it.
        float x = Random.Range(42, 516);
        float y = Random.Range(-48, 70);

        LeanTween.move(elephant, new Vector2(x, y), 15.65f);
    }

    public void ElephantFly()
    {
        // Clearing the ear tweens on each call keeps the repeated calls from the hop callback from
        // stacking ear flaps.
        LeanTween.cancel(elephant.gameObject);
        LeanTween.cancel(leftEar.gameObject);
        LeanTween.cancel(rightEar.gameObject);

        elephantDance.SetActive(false);
        elephantFlying.SetActive(true);
        elephantPlaying.SetActive(false);

        LeanTween.rotate(leftEar.gameObject, new Vector3(-30, 0 , 0), 0.25f).setLoopPingPong(infinite).setEaseLinear();
        LeanTween.rotate(rightEar.gameObject, new Vector3(-30, 0 , 0), 0.25f).setLoopPingPong(infinite).setEaseLinear();


        float y = Random.Range(56, 135);
        float x = Random.Range(-166, 200);

        // Each 1.5 s hop to a random point calls ElephantFly again on completion while the flying
        // object is active, which gives continuous flight.
        LeanTween.move(elephatFly, new Vector2(x, y), 1.5f).setOnComplete(delegate () {
            if (elephantFlying.activeSelf)
            {
                ElephantFly();
            }
        });

        fly.GetComponent<Button>().enabled = false;
        play.GetComponent<Button>().enabled = true;
        dance.GetComponent<Button>().enabled = true;
    }

    public void ElephantPlay()
    {
        LeanTween.cancel(elephant.gameObject);
        LeanTween.cancel(ball.gameObject);

        elephantDance.SetActive(false);
        elephantFlying.SetActive(false);
        elephantPlaying.SetActive(true);


        // The Animator runs for 0.65 s. It is then switched off, and LeanTween takes over with a 9
        // fps sprite loop and a 0.25 s bounce up to y 250.
        ball.GetComponent<Animator>().enabled = true;

        LeanTween.delayedCall(0.65f, delegate () {

            ball.GetComponent<Animator>().enabled = false;
            LeanTween.play(ball, ballSprite).setLoopCount(infinite).setFrameRate(9);
            LeanTween.moveY(ball, 250, 0.25f).setLoopPingPong(infinite).setEaseLinear();

        });

        fly.GetComponent<Button>().enabled = true;
        play.GetComponent<Button>().enabled = false;
        dance.GetComponent<Button>().enabled = true;
    }

    public void BaloonsAnimation()
    {
        float x = Random.Range(-451, 461);
        // Picks sprite 1 to 7, since the maximum is excluded, and sets it on the template before
        // the template is cloned.
        int ranPic = Random.Range(1, 8);
        string baloonsPath = baloonPath + ranPic;
        baloons.GetComponent<Image>().sprite = Resources.Load<Sprite>(baloonsPath);
        baloons.GetComponent<Image>().SetNativeSize();
        baloonImage = Instantiate(baloons, new Vector3(x, -352f), Quaternion.identity);
        // Parenting without keeping world position turns the spawn point into local coordinates,
        // so each balloon starts at local y -352.
        baloonImage.transform.SetParent(baloons.transform.parent, false);
        LeanTween.moveLocalY(baloonImage, 600f, 1.65f);
        // Each balloon is destroyed 0.05 s after its 1.65 s rise ends. With a new one every 1.25
        // s, at most two exist at once.
        Destroy(baloonImage, 1.7f);
        Invoke("BaloonsAnimation", 1.25f);
    }

    public void ConfettiAnimation()
    {
        float x = Random.Range(-451, 461);
        int ranPic = Random.Range(1, 8);
        string confettiLoadPath = confettiPath + ranPic;
        confetti.GetComponent<Image>().sprite = Resources.Load<Sprite>(confettiLoadPath);
        confetti.GetComponent<Image>().SetNativeSize();
        confettiImage = Instantiate(confetti, new Vector3(x, 352f), Quaternion.identity);
        confettiImage.transform.SetParent(confetti.transform.parent, false);
        LeanTween.moveLocalY(confettiImage, -360f, 1.65f);
        // Pieces live 1.7 s and spawn every 0.25 s, so up to seven fall at the same time.
        Destroy(confettiImage, 1.7f);
        Invoke("ConfettiAnimation", 0.25f);
    }

    public void OnVideoButtonClicked(string name)
    {
        // lockName must be Glassess or FacePaint for the panel text and the later button hiding.
        // Any other name opens the panel with whatever text it already shows.
        lockName = name;
        if (lockName.Equals("Glassess"))
        {
            videoPanel.GetComponentInChildren<Text>().text = string.Format("是否通过观看视   \n频解锁眼镜装饰？");
        } else if (lockName.Equals("FacePaint"))
        {
            videoPanel.GetComponentInChildren<Text>().text = string.Format("是否通过观看视   \n频解锁面部化妆？");
        }
        videoPanel.SetActive(true);
    }

    void VideoCallback(string obj)
    {
        
        switch (obj)
        {
            case "SUCCEED":
                Debug.Log("观看视频广告");
                PlayerPrefs.SetInt(lockName, 1);
                if (lockName.Equals("Glassess"))
                {
                    videoButton[0].SetActive(false);
                }
                else if (lockName.Equals("FacePaint"))
                {
                    videoButton[1].SetActive(false);
                }
                break;
            case "FAILURE":
                Debug.Log("播放视频广告失败！");
                break;
            default:
                break;
        }
        videoPanel.SetActive(false);
    }
}
