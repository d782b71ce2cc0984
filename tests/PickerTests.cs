/*
 * Checks the scene picker. It covers which scene buttons saved keys unlock, the background
 * animations, and opening or unlocking scenes through the loading scene and a rewarded video.
 * Picker builds a picker with a lock group, button, VideoButton and indicator per scene. Unlocked
 * reads one scene's state from those objects and checks that they agree. Each test opens its scene
 * before calling Picker, so the world is reset and Scene.sfx exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PickerTests
{
    /// <summary>
    /// Order matters: picker child i is lock group i, and the tests map the saved keys Clinic, Spa
    /// and Circus to indexes 0, 1 and 2.
    /// </summary>
    static readonly string[] scenes = { "ClinicScene", "SpaScene", "CircusScene" };

    /// <summary>
    /// The picker holds a lock group for each scene, then each scene's button with its
    /// VideoButton and indicator; the bubble and balloon templates float in a sky beside it.
    /// </summary>
    static SelectionSceneScript Picker()
    {
        // sky is a plain object beside the picker. The templates are moved into it so the test can
        // count the clones it finds there.
        Transform sky = Scene.Obj("Sky").transform;
        return Scene.Make<SelectionSceneScript>("Picker", null, p =>
        {
            p.indicators = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Lock groups are added before the buttons so that GetChild(i) returns lock group
                // i. Each group holds a lock named after its scene.
                Scene.Obj(scenes[i], Scene.Obj("Locks " + i, p.transform).transform);
            }
            for (int i = 0; i < 3; i++)
            {
                GameObject button = Scene.Obj(scenes[i], p.transform);
                // Buttons start disabled; the tests expect only unlocked scenes' buttons to end up
                // enabled.
                button.AddComponent<Button>().enabled = false;
                Scene.Obj("VideoButton", button.transform);
                p.indicators[i] = Scene.Obj("Indicator", button.transform);
            }
            p.bubble.transform.SetParent(sky);
            p.baloons.transform.SetParent(sky);
            p.bubble.SetActive(true);
            p.baloons.SetActive(true);
            p.baloonImage = p.baloons.AddComponent<Image>();
            // Balloon sprite names come back with this prefix, as Baloons/1 to Baloons/7.
            p.path = "Baloons/";
        });
    }

    /// <summary>
    /// An unlocked scene has its lock and VideoButton hidden and its button enabled; a locked scene
    /// is the reverse. The assert catches any mix before the button state is returned.
    /// </summary>
    static bool Unlocked(SelectionSceneScript picker, int i)
    {
        Transform t = picker.transform;
        bool lockShown = t.GetChild(i).Find(scenes[i]).gameObject.activeSelf;
        bool videoShown = t.Find(scenes[i] + "/VideoButton").gameObject.activeSelf;
        bool enabled = t.Find(scenes[i]).GetComponent<Button>().enabled;
        Assert.True(lockShown == videoShown && videoShown != enabled);
        return enabled;
    }

    [Fact]
    public void SavedScenesAreUnlockedAndOnlyTheirIndicatorsBob()
    {
        Scene.Open("SelectionScene");
        // Keys saved before the picker is built decide its state. Spa is left unset.
        PlayerPrefs.SetInt("Clinic", 1);
        PlayerPrefs.SetInt("Circus", 1);
        SelectionSceneScript picker = Picker();
        Host.Run(0.5f);
        Assert.True(Unlocked(picker, 0));
        Assert.False(Unlocked(picker, 1));
        Assert.True(Unlocked(picker, 2));
        // After 0.5 s the indicators of unlocked scenes have moved off y 0, while the locked one
        // stays at 0.
        Assert.NotEqual(0f, picker.indicators[0].transform.localPosition.y);
        Assert.Equal(0f, picker.indicators[1].transform.localPosition.y);
        Assert.NotEqual(0f, picker.indicators[2].transform.localPosition.y);
        Scene.NoErrors();
    }

    [Fact]
    public void BubblesBalloonsBirdAndDuckKeepMoving()
    {
        Scene.Open("SelectionScene");
        SelectionSceneScript picker = Picker();
        Transform sky = picker.bubble.transform.parent;
        var balloonSprites = new HashSet<string>();
        var ducks = new HashSet<float>();
        float birdX = 0f;
        // Thirty one-second steps sample the balloon sprite and the duck's x. The duck stays
        // within -460 to 0, and from the third second it stays below -99.
        for (int second = 1; second <= 30; second++)
        {
            Host.Run(1f);
            balloonSprites.Add(picker.baloonImage.sprite.name);
            ducks.Add(picker.duck.transform.localPosition.x);
            Assert.InRange(picker.duck.transform.localPosition.x, -460f, second < 3 ? 0f : -99f);
            // At 5 s the bird faces right with scale 1 and lies between 500 and 821. By 8 s it has
            // turned to scale -1 and is left of 821.
            if (second == 5)
            {
                birdX = picker.bird.anchoredPosition.x;
                Assert.Equal(1f, picker.bird.localScale.x);
            }
            if (second == 8)
            {
                Assert.True(picker.bird.anchoredPosition.x < 821f);
                Assert.Equal(-1f, picker.bird.localScale.x);
            }
        }
        Assert.InRange(birdX, 500f, 821f);
        int bubbles = 0, balloons = 0;
        // Every clone still in sky lies above y 39; the two templates are the only exceptions.
        foreach (Transform child in sky)
        {
            bubbles += child.name == "bubble(Clone)" ? 1 : 0;
            balloons += child.name == "baloons(Clone)" ? 1 : 0;
            Assert.True(child.localPosition.y > 39f || child.name == "bubble" || child.name == "baloons");
        }
        // At 30 s, 3 or 4 bubbles and 2 or 3 balloons are alive.
        Assert.InRange(bubbles, 3, 4);
        Assert.InRange(balloons, 2, 3);
        Assert.True(balloonSprites.IsSubsetOf(new[] { "Baloons/1", "Baloons/2", "Baloons/3", "Baloons/4", "Baloons/5", "Baloons/6", "Baloons/7" }));
        Assert.True(balloonSprites.Count > 3 && ducks.Count > 10);
        Scene.NoErrors();
    }

    [Fact]
    public void OpeningASceneGoesThroughTheLoadingScene()
    {
        Scene.Open("SelectionScene");
        SelectionSceneScript picker = Picker();
        Host.Frame();
        // The chosen scene is saved under NextScene, and the loading scene opens it about 2 s
        // after its script is made.
        picker.LoadNextScene("ForestScene");
        Host.Frame();
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Assert.Equal("ForestScene", PlayerPrefs.GetString("NextScene"));

        Scene.Make<LoadingSceneScript>();
        Host.Run(2.1f);
        Assert.Equal("ForestScene", SceneManager.GetActiveScene().name);
        Scene.NoErrors();
    }

    [Fact]
    public void ARewardedVideoUnlocksOnlyWhenWatched()
    {
        Scene.Open("SelectionScene");
        SelectionSceneScript picker = Picker();
        Host.Frame();
        // The first play is not answered as watched, so the panel closes, Spa stays 0 and the
        // picker survives.
        picker.OnVideoButtonClick(3);
        Assert.True(picker.videoPanel.activeSelf);
        picker.OnPlayVideoClick();
        Host.Frame();
        Assert.False(picker.videoPanel.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Spa"));
        Assert.True(picker);

        picker.OnVideoButtonClick(3);
        // Once the play is answered as watched, Spa is saved as 1. The picker object is gone,
        // while the active scene is still SelectionScene.
        SDKManager.Instance.AnswerNextVideoWatched();
        picker.OnPlayVideoClick();
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("Spa"));
        Assert.False(picker);
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);

        // A fresh Sfx and picker stand for the reloaded scene, which now shows only Spa unlocked.
        Scene.NewSfx();
        picker = Picker();
        Host.Frame();
        Assert.True(Unlocked(picker, 1));
        Assert.False(Unlocked(picker, 0) || Unlocked(picker, 2));
        Scene.NoErrors();
    }

    [Fact]
    public void FinishingTheSecondSpaUnlocksTheCircusInTheNextPicker()
    {
        // Finishing the second spa goes through the loading scene back to the picker, and the new
        // picker shows Circus unlocked.
        Scene.Open("SpaSceneTwo");
        SpaSceneTwoScript spa = Scene.Make<SpaSceneTwoScript>();
        Host.Frame();
        spa.LoadNextScene();
        Host.Frame();
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Scene.Make<LoadingSceneScript>();
        Host.Run(2.1f);
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);

        Scene.NewSfx();
        SelectionSceneScript picker = Picker();
        Host.Frame();
        Assert.True(Unlocked(picker, 2));
        Scene.NoErrors();
    }
}
