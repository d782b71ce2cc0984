/*
 * Tests the dress-up scene script and its DecorationItem categories: filling a shared thumbnail
 * grid, placing, undoing and swapping decorations, the sliding sub-item bar, the finale, and
 * rewarded-video unlocks. The constructor opens the scene, sets the FacePaint preference and
 * builds DressUpSceneScript with one hat category plus the buttons, images and sprites the tests
 * touch. Category configures any DecorationItem against the same grid and a Head parent, so
 * categories made later in a test compete for one grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DressUpTests
{
    readonly DressUpSceneScript dress;
    readonly Transform grid;

    public DressUpTests()
    {
        Scene.Open("DressUpScene");
        // FacePaint is set before the script is made. The video test expects Paint Video hidden
        // and Glasses Video shown.
        PlayerPrefs.SetInt("FacePaint", 1);
        // One grid is shared by every category, so whichever category is clicked refills the same
        // transform.
        grid = Scene.Obj("Grid").transform;
        grid.gameObject.AddComponent<VerticalLayoutGroup>();
        dress = Scene.Make<DressUpSceneScript>("DressUp", null, d =>
        {
            Category(d.items, 3, 5);
            d.flashes = new[] { Scene.Obj("Flash0"), Scene.Obj("Flash1"), Scene.Obj("Flash2") };
            d.videoButton = new[] { Scene.Obj("Glasses Video"), Scene.Obj("Paint Video") };
            Scene.Obj("Yes", d.videoPanel.transform).AddComponent<Button>();
            Scene.Make<Text>("Text", d.videoPanel.transform);
            d.play.AddComponent<Button>();
            d.dance.AddComponent<Button>();
            d.fly.AddComponent<Button>();
            d.ball.gameObject.AddComponent<Animator>();
            d.baloons.AddComponent<Image>();
            d.confetti.AddComponent<Image>();
            // Balloons and confetti share the Sky parent, where the finale test counts their
            // clones.
            d.baloons.transform.SetParent(Scene.Obj("Sky").transform);
            d.confetti.transform.SetParent(d.baloons.transform.parent);
            d.elephantSprite = new[] { Resources.Load<Sprite>("dance1"), Resources.Load<Sprite>("dance2") };
            // ballSprite reuses the two dance sprites. The finale checks only the elephant's
            // sprite names.
            d.ballSprite = d.elephantSprite;
        });
        Host.Frame();
    }

    /// <summary>A category button over the shared grid, placing copies beside its item.</summary>
    void Category(DecorationItem c, int code, int count, bool showOnStart = false)
    {
        c.gameObject.AddComponent<Button>();
        c.itemCode = code;
        c.itemName = "Hat";
        c.subItemsCount = count;
        c.folderName = "Hats";
        c.resourcesPath = "Decorations/";
        c.showOnStart = showOnStart;
        c.subItemsGrid = grid;
        c.gridElement.AddComponent<Image>();
        c.gridElement.AddComponent<Button>();
        c.respectiveItem.AddComponent<Image>();
        // Every category's respectiveItem sits under a new Head object at (5, 6, 0), and placed
        // copies are expected at that same world position.
        c.respectiveItem.transform.SetParent(Scene.Obj("Head").transform);
        c.respectiveItem.transform.position = new Vector3(5f, 6f, 0f);
    }

    [Fact]
    public void ACategoryFillsTheGridWithItsThumbnails()
    {
        // Arms has 4 sub items and showOnStart set, so after one frame the grid holds 4
        // thumbnails. Clicking hats refills it to 5, and clicking arms brings it back to 4.
        DecorationItem arms = Scene.Make<DecorationItem>("Arms", null, c => Category(c, 1, 4, true));
        Host.Frame();
        Assert.Equal(4, grid.childCount);
        Host.Click(dress.items.gameObject);
        Host.Frame();
        Assert.Equal(5, grid.childCount);
        // Thumbnails are named from 1, so index 1 is "2", with its sprite taken from
        // folder/Thumbs.
        Assert.Equal("2", grid.GetChild(1).name);
        Assert.Equal("Decorations/Hats/Thumbs/2", grid.GetChild(1).GetComponent<Image>().sprite.name);
        Assert.Equal(9f, grid.GetComponent<VerticalLayoutGroup>().spacing);
        Assert.Equal(572f, ((RectTransform)grid).sizeDelta.y);
        Host.Click(grid.GetChild(1).gameObject);
        Assert.Equal(2, dress.items.selectedSubItemNum);
        Host.Click(arms.gameObject);
        Host.Frame();
        Assert.Equal(4, grid.childCount);
    }

    [Fact]
    public void ApplyingPlacesReplacesStacksUndoesAndSwaps()
    {
        DecorationItem hats = dress.items;
        int fired = 0;
        hats.additionalEvent.AddListener(() => fired++);
        Transform head = hats.respectiveItem.transform.parent;
        hats.canUndo = true;
        // Two calls with item 2 and canUndo leave Head with two children, respectiveItem and one
        // 2-Hat copy, so the repeat does not stack a second copy.
        hats.ApplyItem(2);
        hats.ApplyItem(2);
        Host.Frame();
        Transform copy = head.Find("2-Hat");
        Assert.Equal(2, head.childCount);
        Assert.Equal(new Vector3(5f, 6f, 0f), copy.position);
        Assert.Equal("Decorations/Hats/Images/2", copy.GetComponent<Image>().sprite.name);
        Assert.Same(copy, hats.panningTools.selectedItem);
        Assert.True(hats.panningTools.gameObject.activeSelf && hats.ps.isPlaying);
        Assert.Contains("itemSound", Host.Sounds);

        hats.allowMultiple = true;
        hats.ApplyItem(3);
        hats.ApplyItem(3);
        hats.ApplyItem(1);
        Host.Frame();
        // With allowMultiple, applying 3, 3 and 1 ends with three children under Head, and the
        // last sound played is Sounds/undo.
        Assert.Equal(3, head.childCount);
        Assert.Equal("Sounds/undo", Host.Sounds[Host.Sounds.Count - 1]);

        hats.isReplaceable = true;
        // With isReplaceable, the sprite is swapped on respectiveItem itself instead of a copy
        // being added.
        hats.ApplyItem(4);
        Assert.Equal("Decorations/Hats/Images/4", hats.respectiveItem.GetComponent<Image>().sprite.name);
        Assert.True(hats.respectiveItem.activeSelf);
        // fired counts the calls 2, 2, 3, 3, 1, 4: additionalEvent fires once for every ApplyItem
        // call, repeats included.
        Assert.Equal(6, fired);
    }

    [Fact]
    public void DraggingMovesThePiecePlacedLast()
    {
        dress.items.ApplyItem(2);
        // Dragging panningTools moves its selectedItem, the copy placed by ApplyItem(2), to the
        // drag position.
        Host.Drag(dress.items.panningTools.gameObject, new Vector2(30f, 40f));
        Assert.Equal(new Vector3(30f, 40f, 0f), dress.items.panningTools.selectedItem.position);
    }

    [Fact]
    public void TheBarSlidesDownAndClicksWaitForIt()
    {
        DecorationItem hats = dress.items;
        // The bar at x = -10 counts as hidden. Two quick clicks slide it once: one buttonSound and
        // y = -130 after 0.6 s, and the third click adds no sound.
        hats.subItemsBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(-10f, 0f);
        hats.ItemClicked();
        hats.ItemClicked();
        Host.Run(0.6f);
        Assert.Equal(-130f, hats.subItemsBar.transform.localPosition.y, 3);
        Assert.Single(Host.Sounds.FindAll(s => s == "buttonSound"));
        hats.ItemClicked();
        Host.Run(0.6f);
        Assert.Single(Host.Sounds.FindAll(s => s == "buttonSound"));

        // With the bar at x >= 0 a click shows the thumbnails at once, and later clicks still act.
        DecorationItem arms = Scene.Make<DecorationItem>("Arms", null, c => Category(c, 1, 4));
        Host.Frame();
        hats.subItemsBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, 0f);
        // Clicking hats, arms, then hats again within one frame ends with hats' five thumbnails in
        // the grid.
        hats.ItemClicked();
        arms.ItemClicked();
        hats.ItemClicked();
        Host.Frame();
        Assert.Equal(5, grid.childCount);
    }

    [Fact]
    public void ArmsFollowTheItemHairsHideForBigCategoriesAndVoicesShowNext()
    {
        dress.path = "Arms/";
        dress.items.selectedSubItemNum = 4;
        // The arm sprite name is path plus the selected sub-item number: "Arms/" + 4 gives
        // "Arms/4".
        dress.ArmsDress(0);
        Assert.Equal("Arms/4", dress.armImage.sprite.name);

        for (int i = 1; i <= 13; i++)
        {
            Scene.Obj(i.ToString(), grid);
        }
        // With 13 children in the grid the hairs hide. After one child is destroyed, 12 leave them
        // shown, so the cut-off lies between 12 and 13.
        dress.HideCorrespondingItem(0);
        Assert.False(dress.hairs.activeSelf);
        Object.Destroy(grid.GetChild(12).gameObject);
        Host.Frame();
        dress.HideCorrespondingItem(0);
        Assert.True(dress.hairs.activeSelf);

        // Nine empty clip slots are set up. nextButton stays hidden before each of the first five
        // calls and shows after the fifth.
        dress.voicesOverSound = new AudioClip[9];
        for (int i = 1; i <= 5; i++)
        {
            Assert.False(dress.nextButton.activeSelf);
            dress.PlayVoiceOver();
        }
        Assert.True(dress.nextButton.activeSelf);
    }

    [Fact]
    public void TheFinaleDancesWithBalloonsConfettiFlashesAndLights()
    {
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        dress.NextButtonClicked();
        Assert.True(dress.nextScene.activeSelf && dress.nextSceneTwo.activeSelf && dress.clip.isPlaying);
        Assert.False(dress.sceneOne.activeSelf || dress.settingsButton.activeSelf || music.isPlaying);
        Host.Run(0.2f);
        // finalSond plays between 0.2 and 0.6 s after NextButtonClicked.
        Assert.DoesNotContain("finalSond", Host.Sounds);
        Host.Run(0.4f);
        Assert.Contains("finalSond", Host.Sounds);
        Assert.False(dress.blackBg.gameObject.activeSelf);
        var sprites = new HashSet<string>();
        bool flashed = false;
        // Sampling every 0.1 s over 4 s must see both dance sprites and at least one active flash.
        for (int i = 0; i < 40; i++)
        {
            Host.Run(0.1f);
            sprites.Add(dress.elephant.GetComponent<Image>().sprite.name);
            flashed |= System.Array.Exists(dress.flashes, f => f.activeSelf);
        }
        Assert.Equal(2, sprites.Count);
        Assert.True(flashed);
        Assert.Contains("cameraClipSound", Host.Sounds);
        Assert.NotEqual(0f, dress.lightOne.transform.localEulerAngles.z);
        int balloons = 0, confetti = 0;
        foreach (Transform copy in dress.baloons.transform.parent)
        {
            balloons += copy.name == "baloons(Clone)" ? 1 : 0;
            confetti += copy.name == "confetti(Clone)" ? 1 : 0;
        }
        // About 4.6 s into the finale, the Sky holds one or two balloon clones and six or seven
        // confetti clones.
        Assert.InRange(balloons, 1, 2);
        Assert.InRange(confetti, 6, 7);
        Scene.NoErrors();
    }

    [Fact]
    public void EachModeShowsItsElephantAndEnablesTheOtherTwo()
    {
        dress.ElephantFly();
        Vector3 flight = dress.elephatFly.localPosition;
        Host.Run(0.2f);
        Assert.True(dress.elephantFlying.activeSelf && dress.play.GetComponent<Button>().enabled);
        Assert.False(dress.elephantDance.activeSelf || dress.fly.GetComponent<Button>().enabled);
        // 0.2 s into flight the left ear is tilted negative on x, and after 1.5 s more the flying
        // elephant has moved.
        Assert.True(dress.leftEar.localEulerAngles.x < 0f);
        Host.Run(1.5f);
        Assert.NotEqual(flight, dress.elephatFly.localPosition);

        dress.ElephantPlay();
        Host.Run(0.8f);
        Assert.True(dress.elephantPlaying.activeSelf && dress.fly.GetComponent<Button>().enabled);
        Assert.False(dress.ball.GetComponent<Animator>().enabled || dress.play.GetComponent<Button>().enabled);
        Assert.True(dress.ball.anchoredPosition.y > 0f);

        dress.ElephantDance();
        Assert.False(dress.elephantPlaying.activeSelf || dress.dance.GetComponent<Button>().enabled);
        // Dancing shows the trunk-up sprite at 4.3 s, the original 1 s later, and trunk-up again
        // 4.5 s after that, so the pose repeats.
        Host.Run(4.3f);
        Assert.Equal("elephantTrunkUpSprite", dress.elephantImage.sprite.name);
        Assert.Contains("elephantSound", Host.Sounds);
        Host.Run(1f);
        Assert.Equal("elephantOriginalSprite", dress.elephantImage.sprite.name);
        Host.Run(4.5f);
        Assert.Equal("elephantTrunkUpSprite", dress.elephantImage.sprite.name);
    }

    [Fact]
    public void FinalMenuHidesForTheCameraAndComesBack()
    {
        dress.finalMenuButtons.SetActive(true);
        dress.CameraClicked();
        Assert.False(dress.finalMenuButtons.activeSelf);
        dress.CrossClicked();
        Assert.True(dress.finalMenuButtons.activeSelf);
        dress.MoreGamesClicked();
        Assert.Contains("buttonSound", Host.Sounds);
    }

    [Fact]
    public void ARewardedVideoUnlocksAnItemOnlyWhenWatched()
    {
        Assert.True(dress.videoButton[0].activeSelf);
        Assert.False(dress.videoButton[1].activeSelf);
        Text text = dress.videoPanel.GetComponentInChildren<Text>();
        dress.OnVideoButtonClicked("FacePaint");
        string paint = text.text;
        dress.OnVideoButtonClicked("Glassess");
        Assert.True(dress.videoPanel.activeSelf);
        // The two video keys give different panel texts.
        Assert.NotEqual(paint, text.text);

        GameObject yes = dress.videoPanel.transform.Find("Yes").gameObject;
        // Without AnswerNextVideoWatched, Yes closes the panel but Glassess stays 0 and its video
        // button stays shown.
        Host.Click(yes);
        Assert.False(dress.videoPanel.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Glassess"));
        Assert.True(dress.videoButton[0].activeSelf);

        dress.OnVideoButtonClicked("Glassess");
        // Once the next video is answered as watched, Yes stores Glassess = 1 and hides that video
        // button.
        SDKManager.Instance.AnswerNextVideoWatched();
        Host.Click(yes);
        Assert.Equal(1, PlayerPrefs.GetInt("Glassess"));
        Assert.False(dress.videoButton[0].activeSelf || dress.videoPanel.activeSelf);
    }
}
