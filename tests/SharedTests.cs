/*
 * Checks the scripts every scene shares: the music object and Sfx effects, the settings menu with
 * its dialogs, the camera snapshot, the next and back buttons, the elephant, the scroll button and
 * the loading banner. Each test opens a named scene first, since the music clip changes with the
 * scene. It then drives the script through Host's frames and clock and reads Host.Sounds and
 * PlayerPrefs. Settings builds a settings button with seven hidden children; the first four fold
 * out.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SharedTests
{
    /// <summary>
    /// blackBg gets an Image for its fade, and nextButton gets a TweenTransforms for its pop-in.
    /// </summary>
    static SettingsButton Settings()
    {
        return Scene.Make<SettingsButton>("Settings", null, s =>
        {
            for (int i = 0; i < 7; i++)
            {
                Scene.Obj("Child" + i, s.transform, false);
            }
            s.blackBg.AddComponent<Image>();
            s.nextButton.AddComponent<TweenTransforms>();
        });
    }

    [Fact]
    public void MusicIsMadeOnceKeptAcrossScenesAndPlaysTheScenesClip()
    {
        Scene.Open("MainMenuScene");
        // Mfx set to 1 means music off: the Music object is made with its clip but does not play.
        PlayerPrefs.SetInt("Mfx", 1);
        Host.Frame();
        GameObject music = GameObject.FindGameObjectWithTag("Music");
        AudioSource source = music.GetComponent<AudioSource>();
        Assert.Equal("Music", music.name);
        Assert.Equal("Sounds/ele", source.clip.name);
        Assert.False(source.isPlaying);

        // With Mfx at 0, each loaded scene needs a new Sfx. The same Music object is kept across
        // both loads and plays.
        PlayerPrefs.SetInt("Mfx", 0);
        foreach (string scene in new[] { "EatingScene", "ForestScene" })
        {
            SceneManager.LoadScene(scene);
            Host.Frame();
            Scene.NewSfx();
            Host.Frame();
            Assert.True(music == GameObject.FindGameObjectWithTag("Music") && source.isPlaying);
        }
        // By the forest the clip has switched, and elephantGb was played along the way.
        Assert.Equal("Sounds/Sounds Replace/gp", source.clip.name);
        Assert.Contains("Sounds/Elephant Sounds/elephantGb", Host.Sounds);
    }

    [Fact]
    public void SoundEffectsPlayOnlyWhileSoundIsOn()
    {
        Scene.Open("ForestScene");
        Host.Frame();
        Sfx sfx = Scene.sfx;
        AudioSource main = sfx.GetComponent<AudioSource>();
        AudioClip clip = Resources.Load<AudioClip>("clip"), late = Resources.Load<AudioClip>("late");
        // With Sfx unset, sound is on, and the button sound and the one-shot are logged in call
        // order.
        Host.Sounds.Clear();
        sfx.PlayButtonSound();
        sfx.PlaySoundEffect(clip);
        Assert.Equal(new[] { "buttonSound", "clip" }, Host.Sounds);

        // A looping effect gets its own AudioSource rather than the main one.
        AudioSource looping = sfx.PlaySoundEffect(clip, true);
        Assert.True(looping != main && looping.loop && looping.isPlaying);
        // Both delayed calls fire at 0.5 s: none has played by 0.4 s, and both have by 0.6 s.
        sfx.PlaySoundEffect(late, 0.5f);
        sfx.PlaySoundEffect(late, false, 0.5f);
        Host.Run(0.4f);
        Assert.DoesNotContain("late", Host.Sounds);
        Host.Run(0.2f);
        Assert.Equal(2, Host.Sounds.FindAll(s => s == "late").Count);
        // Stops every source on Sfx, looping ones included.
        sfx.StopAllSoundEffects();
        Assert.DoesNotContain(Scene.Sources(), s => s.isPlaying);

        // During the fade-out the volume drops within 0.1 s. By 0.2 s it is back at 1 with the
        // source stopped.
        sfx.PlaySoundEffectFade(clip, 1f, 1f, 0.1f, true);
        sfx.FadeOutSoundEffect();
        Host.Run(0.1f);
        Assert.InRange(main.volume, 0f, 0.9f);
        Host.Run(0.1f);
        Assert.Equal(1f, main.volume);
        Assert.False(main.isPlaying);
        // A zero-delay play clears the loop flag left by the faded loop.
        sfx.PlaySoundEffect(late, 0f);
        Host.Frame();
        Assert.False(main.loop);

        // Sfx set to 1 mutes everything, so nothing is logged, including looping effects.
        PlayerPrefs.SetInt("Sfx", 1);
        Host.Sounds.Clear();
        sfx.PlayButtonSound();
        sfx.PlaySoundEffect(clip);
        sfx.PlaySoundEffect(clip, true);
        Assert.Empty(Host.Sounds);
    }

    [Fact]
    public void SettingsFoldOutOnceThenFoldBackAndHide()
    {
        Scene.Open("ClinicScene");
        SettingsButton settings = Settings();
        Transform t = settings.transform;
        Host.Frame();
        settings.SettingsClicked();
        Host.Run(0.3f);
        // A second click during the fold-out does not close it. At 0.5 s children 0 and 1 sit at x
        // 100 and 200, children 2 and 3 at y 100 and 200, child 4 stays hidden and the back button
        // is at -206.
        settings.SettingsClicked();
        Host.Run(0.2f);
        float[] opened = { t.GetChild(0).localPosition.x, t.GetChild(1).localPosition.x, t.GetChild(2).localPosition.y, t.GetChild(3).localPosition.y };
        Assert.Equal(new[] { 100f, 200f, 100f, 200f }, opened);
        Assert.True(t.GetChild(3).gameObject.activeSelf);
        Assert.False(t.GetChild(4).gameObject.activeSelf);
        Assert.Equal(-206f, settings.backButton.transform.localPosition.y, 3);
        Assert.Equal("settingsPressedSprite", settings.settingsButtonImage.sprite.name);

        // A third click folds all four back to zero and hides them. It also returns the back
        // button to 0 and shows the disabled sprite.
        settings.SettingsClicked();
        Host.Run(0.3f);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(Vector3.zero, t.GetChild(i).localPosition);
            Assert.False(t.GetChild(i).gameObject.activeSelf);
        }
        Assert.Equal(0f, settings.backButton.transform.localPosition.y, 3);
        Assert.Equal("settingsDisabledSprite", settings.settingsButtonImage.sprite.name);
        Scene.NoErrors();
    }

    [Fact]
    public void MusicAndSoundToggle()
    {
        Scene.Open("ClinicScene");
        PlayerPrefs.SetInt("Sfx", 1);
        // The settings start before the scene's Sfx makes the music.
        Scene.sfx.enabled = false;
        SettingsButton settings = Settings();
        Host.Frame();
        Scene.sfx.enabled = true;
        Host.Frame();
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        // With Sfx at 1 the sound icon shows off; the music icon starts unset.
        Assert.Equal("soundOffSprite", settings.sound.sprite.name);
        Assert.Null(settings.music.sprite);

        // MusicClicked toggles Mfx, the icon and the music. No button sound plays, since sound is
        // off.
        settings.MusicClicked();
        Assert.Equal(1, PlayerPrefs.GetInt("Mfx"));
        Assert.Equal("musicOffSprite", settings.music.sprite.name);
        Assert.False(music.isPlaying);
        settings.MusicClicked();
        Assert.Equal(0, PlayerPrefs.GetInt("Mfx"));
        Assert.Equal("musicOnSprite", settings.music.sprite.name);
        Assert.True(music.isPlaying);
        Assert.DoesNotContain("buttonSound", Host.Sounds);

        // Turning sound on flips Sfx to 0 and plays the button sound.
        settings.SoundClicked();
        Assert.Equal(0, PlayerPrefs.GetInt("Sfx"));
        Assert.Equal("soundOnSprite", settings.sound.sprite.name);
        Assert.Contains("buttonSound", Host.Sounds);
    }

    [Fact]
    public void HomeAndRestartOpenTheirDialogsAndHomeAsksForAds()
    {
        Scene.Open("ClinicScene");
        SettingsButton settings = Settings();
        Host.Frame();
        // Console output is captured around HomeClicked, because the banner and interstitial
        // requests appear there as text lines.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        settings.HomeClicked();
        Console.SetOut(console);
        Assert.True(settings.dialogs.mainMenuDialog.activeSelf);
        Assert.Contains("a banner would show", output.ToString());
        Assert.Contains("an interstitial would show", output.ToString());

        // Opening the restart dialog hides the main menu dialog.
        settings.RestartClicked();
        Assert.True(settings.dialogs.restartDialog.activeSelf);
        Assert.False(settings.dialogs.mainMenuDialog.activeSelf);
    }

    [Fact]
    public void CameraTakesASnapshotStopsTimeAndCrossBringsTheMenuBack()
    {
        Scene.Open("ClinicScene");
        SettingsButton settings = Settings();
        ScreenShotScript shot = settings.screenShot;
        Host.Frame();
        // The camera hides the settings and plays its sound. The snapshot sprite appears one frame
        // later at 1280 by 720.
        settings.CamerClicked();
        Assert.False(settings.gameObject.activeSelf);
        Assert.Contains("cameraSound", Host.Sounds);
        Assert.Null(shot.snapShot.sprite);
        Host.Frame();
        Assert.Equal(new Rect(0, 0, 1280, 720), shot.snapShot.sprite.rect);
        Assert.True(shot.stuff.activeSelf);
        // Time stops between 0.9 s and 1.1 s after the shot.
        Host.Run(0.9f);
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.2f);
        Assert.Equal(0f, Time.timeScale);

        // The cross restores time, hides the snapshot and shows the settings again. A cross at 0.4
        // s, before the stop, still leaves time at 1 a second later.
        shot.CrossClicked();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(shot.stuff.activeSelf);
        Assert.True(settings.gameObject.activeSelf);
        settings.CamerClicked();
        Host.Run(0.4f);
        shot.CrossClicked();
        Host.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Scene.NoErrors();
    }

    [Fact]
    public void NextAndBackButtonsLoadTheirScenes()
    {
        Scene.Open("ClinicScene");
        SettingsButton settings = Settings();
        // Next and back start hidden. blackBg starts shown and is hidden by 0.6 s, with its alpha
        // left at 1.
        Assert.False(settings.nextButton.activeSelf || settings.backButton.activeSelf);
        Assert.True(settings.blackBg.activeSelf);
        Host.Run(0.6f);
        Assert.False(settings.blackBg.activeSelf);
        Assert.Equal(1f, settings.blackBg.GetComponent<Image>().color.a);

        // With true, the next button pops above scale 1, and success particles and applause play.
        settings.ShowNextButton("EatingScene", true);
        Host.Run(0.3f);
        Assert.True(settings.nextButton.activeSelf);
        Assert.True(settings.nextButton.transform.localScale.x > 1f);
        Assert.True(settings.successParticles.isPlaying);
        Assert.Contains("applaudeSound", Host.Sounds);
        // NextClicked shows blackBg at once and loads EatingScene on the next frame.
        settings.NextClicked();
        Assert.True(settings.blackBg.activeSelf);
        Host.Frame();
        Assert.Equal("EatingScene", SceneManager.GetActiveScene().name);

        Scene.NewSfx();
        settings = Settings();
        Host.Frame();
        settings.ShowBackButton("SelectionScene");
        Assert.True(settings.backButton.activeSelf);
        settings.BackClicked();
        Host.Frame();
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);
        Scene.NoErrors();
    }

    [Fact]
    public void DialogsShowOneAtATimeAndTheirButtonsAct()
    {
        Scene.Open("ClinicScene");
        DialogsScript dialogs = Scene.Make<DialogsScript>();
        Host.Frame();
        dialogs.ShowRateDialog();
        Assert.True(dialogs.rateDialog.activeSelf);
        // Audio pauses within 0.7 s of the rate dialog opening.
        Host.Run(0.7f);
        Assert.True(AudioListener.pause);
        // Showing the exit dialog hides the rate dialog, so only one shows at a time.
        dialogs.ShowExitDialog();
        Assert.False(dialogs.rateDialog.activeSelf);
        dialogs.Pause();
        Assert.Equal(0f, Time.timeScale);
        // Exit unpauses audio and time and quits. Audio is still unpaused a second later.
        dialogs.ExitClicked();
        Assert.False(dialogs.exitDialog.activeSelf);
        Assert.False(AudioListener.pause);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Host.QuitCalled);
        Host.Run(1f);
        Assert.False(AudioListener.pause);
        dialogs.RateClicked();
        Assert.Equal("market://details?id=com.belbemex.baby.elephant.circus.star", Host.OpenedUrl);

        SceneManager.LoadScene("SelectionScene");
        Host.Frame();
        Scene.NewSfx();
        dialogs = Scene.Make<DialogsScript>();
        Host.Frame();
        dialogs.ShowRestartDialog();
        // Restart reloads SelectionScene, destroying the dialogs; Home loads MainMenuScene.
        dialogs.RestartClicked();
        Host.Frame();
        Assert.False(dialogs);
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);
        Scene.NewSfx();
        dialogs = Scene.Make<DialogsScript>();
        Host.Frame();
        dialogs.HomeClicked();
        Host.Frame();
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Scene.NoErrors();
    }

    [Fact]
    public void SavedSnapshotComesBackAtItsImageSize()
    {
        Scene.Open("ClinicScene");
        byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 64, 0, 0, 0, 200 };
        File.WriteAllBytes(Application.persistentDataPath + "/shot.png", png);
        // The 10 by 10 passed in is not what the sprite ends up with; its rect follows the image
        // read from the file.
        Sprite sprite = ScreenShotScript.GetSprite(10, 10, "/shot.png");
        Assert.Equal(new Rect(0, 0, 320, 200), sprite.rect);
    }

    [Fact]
    public void ScrollButtonPressesInAndClicks()
    {
        Scene.Open("DressUpScene");
        ScrollButton button = Scene.Make<ScrollButton>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        // A click fires onClick at once. The button presses in to 0.85 by 0.12 s and is back at 1
        // by 0.42 s. ItemClick fires onClick too.
        Host.Click(button.gameObject);
        Assert.Equal(1, clicks);
        Host.Run(0.12f);
        Assert.Equal(0.85f, button.transform.localScale.x, 2);
        Host.Run(0.3f);
        Assert.Equal(1f, button.transform.localScale.x, 3);
        button.ItemClick();
        Assert.Equal(2, clicks);
    }

    [Fact]
    public void ElephantMovesBlinksChangesMoodAndWatchesThePointer()
    {
        Scene.Open("ForestScene");
        Elephant elephant = Scene.Make<Elephant>("Elephant", null, e =>
        {
            e.blink.AddComponent<Animator>();
            // The right eye is put under the head at (300, 100), so the two eyes sit apart and
            // turn differently toward the pointer.
            e.eyeBallRight.SetParent(e.head.transform);
            e.head.transform.position = new Vector3(300f, 100f, 0f);
        });
        // At 0.2 s the blink is hidden, both ears are turned below y 0 and the trunk is raised. At
        // 0.3 s the blink shows with its Animator on.
        Host.Run(0.2f);
        Assert.False(elephant.blink.activeSelf);
        Assert.True(elephant.leftEar.transform.localEulerAngles.y < 0f && elephant.rightEar.transform.localEulerAngles.y < 0f);
        Assert.True(elephant.trunkImage.transform.localEulerAngles.z > 0f);
        Host.Run(0.1f);
        Assert.True(elephant.blink.activeSelf && elephant.blink.GetComponent<Animator>().enabled);

        Action[] moods = { elephant.ElephantNormal, elephant.ElephantSad, elephant.ElephantPain, elephant.ElephantHappy };
        GameObject[] faces = { elephant.normal, elephant.sad, elephant.pain, elephant.happy };
        for (int m = 0; m < 4; m++)
        {
            // Each mood shows its own face alone, and the blink stays on only for normal and
            // happy.
            moods[m]();
            for (int f = 0; f < 4; f++)
            {
                Assert.Equal(f == m, faces[f].activeSelf);
            }
            Assert.Equal(m == 0 || m == 3, elephant.blink.activeSelf);
        }

        // With the pointer at (100, 100), the left eye turns to about -46 degrees and the right
        // eye to about 89.
        Host.pointer = new Vector3(100f, 100f, 0f);
        Host.Frame();
        Assert.InRange(elephant.eyeBallLeft.eulerAngles.z, -47f, -45.5f);
        Assert.InRange(elephant.eyeBallRight.eulerAngles.z, 88f, 90f);

        elephant.ElephantSad();
        // The trunk swaps to trunkSprite and the elephant sound plays. After 2.1 s the original
        // sprite is back and the sad face has returned to normal.
        elephant.TrunkAnimation();
        Assert.Contains("elephantSound", Host.Sounds);
        Assert.Equal("trunkSprite", elephant.trunkImage.sprite.name);
        Host.Run(2.1f);
        Assert.Equal("orignalSprite", elephant.trunkImage.sprite.name);
        Assert.True(elephant.normal.activeSelf);

        elephant.EyeCloseAnimation();
        Assert.True(elephant.eyeClose.activeSelf);
        elephant.EyeOpenAnimation();
        Assert.False(elephant.eyeClose.activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void LoadingBannerRotatesThroughThePromos()
    {
        Scene.Open("LoadingScene");
        // A saved index of 5 shows promo5 and saves 6. Ten seconds later promo6 shows and the
        // saved index wraps to 0, since there are seven sprites.
        PlayerPrefs.SetInt("Loading Banner", 5);
        CustomBanner banner = Scene.Make<CustomBanner>("Banner", null, b =>
        {
            b.bannerSprites = new Sprite[7];
            for (int i = 0; i < 7; i++)
            {
                b.bannerSprites[i] = Resources.Load<Sprite>("promo" + i);
            }
        });
        Host.Frame();
        Assert.Equal("promo5", banner.banner.sprite.name);
        Assert.Equal(6, PlayerPrefs.GetInt("Loading Banner"));
        Host.Run(10f);
        Assert.Equal("promo6", banner.banner.sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt("Loading Banner"));
        // A click opens the shown promo's store page.
        banner.BannerClicked();
        Assert.Equal("market://details?id=com.tallelin.girlgames.makeup.salon.princess.wedding", Host.OpenedUrl);
    }
}
