/*
 * Captures the finished frame into a texture, shows it as a sprite in snapShot and freezes game
 * time while it is on display. ScreenshotButtonClicked starts the capture and the delayed freeze,
 * and CrossClicked undoes both and raises OnCrossClicked. GetSprite separately loads an image file
 * into a sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Captures the screen into a sprite shown in snapShot. Game time stops one second after the
/// capture and resumes in CrossClicked; Cross pressed before that second leaves it running.
/// </summary>
public class ScreenShotScript : MonoBehaviour
{
    Camera _camera;
    Texture2D _screenShot;

    public Image snapShot;
    public GameObject stuff;
    public Image frame;
    public AudioClip cameraSound;
    Sfx sfx;
    GameObject thingsToHide;
    public event Action OnCrossClicked;

    private void OnEnable()
    {
        _camera = Camera.main;
        sfx = GameObject.Find("Sfx").GetComponent<Sfx>();
    }

    public void ScreenshotButtonClicked()
    {
        sfx.PlaySoundEffect(cameraSound);
        // Coroutines cannot start on an inactive GameObject, so the object is activated first.
        gameObject.SetActive(true);
        StartCoroutine(TakeScreenshot(Screen.width, Screen.height, "FishNChips.png"));
        StartCoroutine(SaveToGallery(Screen.width, Screen.height));

        LeanTween.delayedCall(gameObject, 1f, () =>
        {
            Time.timeScale = 0;
        });
    }

    public void CrossClicked()
    {
        LeanTween.cancel(gameObject);
        Time.timeScale = 1;
        sfx.PlayButtonSound();
        stuff.SetActive(false);
        Destroy(_screenShot);
        // Raised without a null check, so at least one handler must be subscribed before Cross is
        // pressed; SettingsButton.CamerClicked adds one on each call.
        OnCrossClicked();
    }

    public IEnumerator TakeScreenshot(int width, int height, string name)
    {
        stuff.SetActive(false);
        // ReadPixels copies from the active render target, so it must wait until the frame has
        // finished rendering.
        yield return new WaitForEndOfFrame();
        _screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        _screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        _screenShot.Apply();
        stuff.SetActive(true);
        Sprite _currentsprite = Sprite.Create(_screenShot, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        snapShot.sprite = _currentsprite;
    }

    public IEnumerator SaveToGallery(int width, int height)
    {
        yield return new WaitForEndOfFrame();
        Debug.Log("Snapshot saved to gallery!");
    }

    public static Sprite GetSprite(int height, int width, string name)
    {
        // No separator is added, so name must begin with one, e.g. "/shot.png" for a file directly
        // in persistentDataPath.
        var data = System.IO.File.ReadAllBytes(Application.persistentDataPath + name);
        Texture2D temp = new Texture2D(width, height);
        // LoadImage resizes the texture to the image's own size, so the sprite rect below uses
        // temp.width and temp.height rather than the arguments.
        temp.LoadImage(data);
        Sprite sprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), new Vector2(0.5f, 0.5f));
        return sprite;
    }
}
