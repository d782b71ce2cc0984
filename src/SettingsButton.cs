/*
 * Runs the in-level settings menu and level navigation. SettingsClicked fans the menu children out
 * or folds them back; the music and sound toggles persist in PlayerPrefs, where Mfx or Sfx equal
 * to 1 means off, and Sfx plays both. Back and Next load the scenes given to ShowBackButton and
 * ShowNextButton, while blackBg fades out on entry and covers the screen when leaving. Home,
 * restart and camera hand off to DialogsScript and ScreenShotScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingsButton : MonoBehaviour
{

    [Header("Settings")]
    public Image settingsButtonImage;
    public Sprite settingsPressedSprite;
    public Sprite settingsDisabledSprite;

    [Header("Music")]
    public Image music;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;

    [Header("Sound")]
    public Image sound;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;

    [Header("Nav Buttons")]
    public GameObject nextButton;
    public GameObject backButton;

    [Header("Others")]
    public DialogsScript dialogs;
    public ScreenShotScript screenShot;
    public ParticleSystem successParticles;
    public AudioClip applaudeSound;

    bool isMenuOpen;
    Sfx sfx;
    string prevScene;
    string nextScene;


    void Start()
    {
        sfx = GameObject.Find("Sfx").GetComponent<Sfx>();

        if (PlayerPrefs.GetInt("Mfx", 0) == 1)
        {
            music.sprite = musicOffSprite;
        }

        if (PlayerPrefs.GetInt("Sfx", 0) == 1)
        {
            sound.sprite = soundOffSprite;
        }

        // The next button is mirrored across world x = 0 at the settings button's height, e.g.
        // settings at x = -4 puts next at x = 4.
        var xPos = transform.position.x * -1;
        var yPos = transform.position.y;
        nextButton.transform.position = new Vector3(xPos, yPos, transform.position.z);
    }

    private void Awake()
    {
        // Awake runs before Start; both nav buttons stay hidden until a Show method is called.
        backButton.SetActive(false);
        nextButton.SetActive(false);

        blackBg.SetActive(true);
        LeanTween.alpha(blackBg.GetComponent<RectTransform>(), 0, .5f)
                .setOnComplete(() =>
                {
                    blackBg.SetActive(false);
                    // Alpha goes back to opaque so NextClicked's SetActive(true) later covers the
                    // screen fully.
                    blackBg.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                });
    }

    public float xFactor = 100f;
    public float yFactor = 100f;

    /// <summary>
    /// Blocks new toggles until EnableClick clears it 0.4s after a toggle, so a new fan-out can't
    /// start mid-animation.
    /// </summary>
    bool canClick = true;

    public void SettingsClicked()
    {
        Debug.Log("SettingsClicked");
        if (!canClick)
            return;

        sfx.PlayButtonSound();
        canClick = false;

        float animTime = 0.25f;

        var _yFactor = yFactor;
        var _xFactor = xFactor;
        // The last three children are left out. Children 0 and 1 slide along x and the rest along
        // y, each one step further than the previous: with factors of 100 and, e.g., five
        // children, offsets are 100 and 200 in x, then 100, 200 and 300 in y.
        for (int i = 0; i < transform.childCount - 3; i++)
        {
            GameObject go = transform.GetChild(i).gameObject;
            // Activated on close too, so items stay visible while sliding back; HideButton
            // deactivates each one at the end.
            go.SetActive(true);

            if (!isMenuOpen)
            {
                if (i <= 1)
                {
                    float xPos = go.transform.localPosition.x + _xFactor;
                    iTween.MoveTo(go, iTween.Hash("time", animTime, "x", xPos, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
                    _xFactor += xFactor;
                }
                else
                {
                    float yPos = go.transform.localPosition.y + _yFactor;
                    iTween.MoveTo(go, iTween.Hash("time", animTime, "y", yPos, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
                    _yFactor += yFactor;
                }
            }
            else
            {
                if (i <= 1)
                {
                    float xPos = go.transform.localPosition.x - _xFactor;
                    iTween.MoveTo(go, iTween.Hash("time", animTime, "x", xPos, "islocal", true, "easetype", iTween.EaseType.easeInCubic, "oncompletetarget", this.gameObject, "oncomplete", "HideButton", "oncompleteparams", go));
                    _xFactor += xFactor;
                }
                else
                {
                    float yPos = go.transform.localPosition.y - _yFactor;
                    iTween.MoveTo(go, iTween.Hash("time", animTime, "y", yPos, "islocal", true, "easetype", iTween.EaseType.easeInCubic, "oncompletetarget", this.gameObject, "oncomplete", "HideButton", "oncompleteparams", go));
                    _yFactor += yFactor;
                }
            }

        }

        if (!isMenuOpen)
        {
            // After the loop _yFactor is (n + 1) * yFactor for n vertical children, so the back
            // button moves by -(n * yFactor + 6), e.g. -306 for n = 3 and yFactor 100; closing
            // moves it back by the same amount.
            float yPos = backButton.transform.localPosition.y - _yFactor + yFactor - 6;
            iTween.MoveTo(backButton, iTween.Hash("time", animTime, "y", yPos, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
        }
        else
        {
            float yPos = backButton.transform.localPosition.y + _yFactor - yFactor + 6;
            iTween.MoveTo(backButton, iTween.Hash("time", animTime, "y", yPos, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
        }

        isMenuOpen = !isMenuOpen;
        settingsButtonImage.sprite = !isMenuOpen ? settingsDisabledSprite : settingsPressedSprite;
        StartCoroutine(EnableClick(animTime + 0.15f));
    }

    public void HideButton(GameObject btn)
    {
        btn.SetActive(false);
    }

    IEnumerator EnableClick(float delay)
    {
        yield return new WaitForSeconds(delay);
        canClick = true;
    }

    public void ActiveSettingsButton()
    {
        gameObject.SetActive(true);
    }

    public void HomeClicked()
    {
        sfx.PlayButtonSound("Home Clicked");
        dialogs.ShowMainMenuDialog();

        // 广告   
        SDKManager.Instance.ShowBanner("1");
        SDKManager.Instance.ShowInters();
    }

    public void RestartClicked()
    {
        sfx.PlayButtonSound("Restart Clicked");
        dialogs.ShowRestartDialog();
    }

    public void CamerClicked()
    {
        sfx.PlayButtonSound("Camera from Settings Clicked");
        // Each call adds another subscription, and extra ActiveSettingsButton calls only
        // reactivate an active object. Deactivating before the capture keeps the menu out of the
        // shot.
        screenShot.OnCrossClicked += ActiveSettingsButton;
        gameObject.SetActive(false);
        screenShot.ScreenshotButtonClicked();

        // 广告
        SDKManager.Instance.ShowBanner("1");
        SDKManager.Instance.ShowInters();
    }

    public void RateClicked()
    {
        sfx.PlayButtonSound("Rate from Settings Clicked");
        Debug.Log("评价弹框");
    }

    public void FBLikeClicked()
    {
        sfx.PlayButtonSound("FbLike Clicked");
        Debug.Log("登陆Facebook");
    }

    public void MusicClicked()
    {
        sfx.PlayButtonSound();

        // Flips between 0 and 1 and reads the key back; 0 means music on, so it shows the on
        // sprite and plays the music.
        PlayerPrefs.SetInt("Mfx", PlayerPrefs.GetInt("Mfx", 0) == 0 ? 1 : 0);
        music.sprite = PlayerPrefs.GetInt("Mfx", 0) == 0 ? musicOnSprite : musicOffSprite;

        // Sfx holds the music object.
        if (PlayerPrefs.GetInt("Mfx", 0) == 0)
        {
            sfx.PlayBgMusic();
        }
        else
        {
            sfx.StopBgMusic();
        }
    }

    public void SoundClicked()
    {
        PlayerPrefs.SetInt("Sfx", PlayerPrefs.GetInt("Sfx", 0) == 0 ? 1 : 0);
        sound.sprite = PlayerPrefs.GetInt("Sfx", 0) == 0 ? soundOnSprite : soundOffSprite;
        // Played after the flip, and PlayButtonSound checks Sfx, so the click is heard only when
        // sound is switched on.
        sfx.PlayButtonSound();
    }

    public UnityEvent additionalEventOnNextClick = new UnityEvent();
    public UnityEvent additionalEventOnBackClick = new UnityEvent();

    public void HideBackButton()
    {
        backButton.SetActive(false);
    }

    public void ShowBackButton(string scene)
    {
        prevScene = scene;
        backButton.SetActive(true);
    }

    public void HideNextButton()
    {
        nextButton.SetActive(false);
    }

    public void ShowNextButton(string scene, bool doAnimate)
    {
        nextScene = scene;
        nextButton.SetActive(true);

        if (doAnimate)
        {
            // The applause goes through Sfx.PlaySoundEffect(clip, bool), which adds a new
            // AudioSource on the Sfx object each time.
            nextButton.GetComponent<TweenTransforms>().Begin();
            successParticles.Play();
            sfx.PlaySoundEffect(applaudeSound, false);
        }
    }

    public void BackClicked()
    {
        sfx.PlayButtonSound();
        additionalEventOnBackClick.Invoke();
        // prevScene is only set by ShowBackButton, so that must be called before Back can load
        // anything.
        SceneManager.LoadScene(prevScene);
    }

    public GameObject blackBg;

    public void NextClicked()
    {
        successParticles.gameObject.SetActive(false);
        sfx.PlayButtonSound();
        blackBg.SetActive(true);
        additionalEventOnNextClick.Invoke();
        // LoadScene completes in the next frame, so the banner call below still runs in this
        // scene.
        SceneManager.LoadScene(nextScene);

        // 广告
        SDKManager.Instance.ShowBanner("1");
    }
}
