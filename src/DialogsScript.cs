/*
 * Manages a scene's modal dialogs and keeps at most one visible through visibleDialog. Each Show
 * method hides the current dialog, plays a show sound and schedules a global audio pause 0.65 s
 * later. Each button handler first runs OnButtonClick, which cancels that pending pause, resumes
 * time and audio and hides the dialog. The handler then does its own action: loading a scene,
 * quitting or opening the store page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DialogsScript : MonoBehaviour
{
    public enum Dialog { MainMenu, Rate, Exit, WatchVideo };

    public GameObject mainMenuDialog;
    public GameObject restartDialog;
    public GameObject rateDialog;
    public GameObject exitDialog;
    public GameObject watchVideoDialog;
    public Sfx sfx;
    public AudioClip dialogShowSound;
    /// <summary>
    /// The one dialog currently shown; each Show method replaces it after hiding the previous one.
    /// </summary>
    private GameObject visibleDialog;

    private UnityEngine.Events.UnityAction onVideoSuccessEvent;

    private void Start()
    {
        
    }

    private void Update()
    {
    
    }

    public void ShowMainMenuDialog()
    {
        OnDialogVisible();
        mainMenuDialog.SetActive(true);
        visibleDialog = mainMenuDialog;
    }

    public void HomeClicked()
    {
        OnButtonClick();
        // LoadScene takes effect on the next frame, so the SDK calls below still run from this
        // scene.
        SceneManager.LoadScene("MainMenuScene");

        SDKManager.Instance.ShowBanner("1");
        SDKManager.Instance.ShowInters();
    }

    public void ShowRestartDialog()
    {
        OnDialogVisible();
        restartDialog.SetActive(true);
        visibleDialog = restartDialog;
    }

    public void RestartClicked()
    {
        OnButtonClick();
        // Reloads the current scene by build index. OnButtonClick has already reset timeScale to
        // 1, and timeScale persists across scenes, so the reload does not start frozen.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ShowExitDialog()
    {
        OnDialogVisible();
        exitDialog.SetActive(true);
        visibleDialog = exitDialog;
    }

    public void ExitClicked()
    {
        OnButtonClick();
        Application.Quit();
    }

    public void ShowRateDialog()
    {
        OnDialogVisible();
        rateDialog.SetActive(true);
        visibleDialog = rateDialog;
    }

    public void RateClicked()
    {
        OnButtonClick();
        Application.OpenURL("market://details?id=com.belbemex.baby.elephant.circus.star");

    }

    public void ShowWatchVideoDialog(UnityAction onSuccessEvent)
    {
        OnDialogVisible();
        watchVideoDialog.SetActive(true);
        visibleDialog = watchVideoDialog;
        onVideoSuccessEvent = onSuccessEvent;
    }

    public void WatchVideoClicked()
    {
        OnButtonClick();
        
    }

    public void NoClicked()
    {
        OnButtonClick();
    }

    void OnDialogVisible()
    {
        // Audio pauses 0.65 s later, so the show sound can play first. A button pressed within
        // that window cancels the delayed call (OnButtonClick).
        LeanTween.delayedCall(gameObject, 0.65f, delegate() {
            AudioListener.pause = true;
        });
        sfx.PlaySoundEffect(dialogShowSound);
        if (visibleDialog)
        {
            visibleDialog.SetActive(false);
        }
    }

    void OnButtonClick()
    {
        // Cancels every tween on this object, including the delayed audio pause from
        // OnDialogVisible, before unpausing. A click inside the 0.65 s window is therefore not
        // followed by a late pause.
        LeanTween.cancel(gameObject);
        Time.timeScale = 1f;
        AudioListener.pause = false;
        sfx.PlayButtonSound();
        if (visibleDialog)
        {
            visibleDialog.SetActive(false);
        }
    }

    public void Pause(){
        // Freezes time-scaled updates. OnButtonClick sets timeScale back to 1 when any dialog
        // button is pressed.
        Time.timeScale = 0;
    }

    bool CheckForInternetConnection()
    {
        System.Net.WebClient client = null;
        System.IO.Stream stream = null;
        try
        {
            client = new System.Net.WebClient();
            stream = client.OpenRead("http://www.google.com");
            return true;
        }
        catch (System.Net.WebException)
        {
            GameObject.Find("Toast").GetComponent<ShowToast>().showToastOnUiThread("Error! Internet not Connected");
            return false;
        }
        finally
        {
            if (client != null) { client.Dispose(); }
            if (stream != null) { stream.Dispose(); }
        }
    }

}
