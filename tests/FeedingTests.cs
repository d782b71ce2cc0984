/*
 * Tests the eating scene: the head and ears bobbing in step, three foods dragged to the elephant
 * and eaten, the move on to dress-up, and food categories that open one at a time. Each test opens
 * EatingScene and makes a fresh EatingSceneScript before acting on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FeedingTests
{
    readonly EatingSceneScript feeding;

    public FeedingTests()
    {
        Scene.Open("EatingScene");
        feeding = Scene.Make<EatingSceneScript>();
    }

    [Fact]
    public void HeadAndEarsBobTogether()
    {
        Host.Run(0.3f);
        float y = feeding.head.transform.localPosition.y;
        // At 0.3 s both ears share the head's height between 1 and 135. The head peaks at 136 by
        // 0.55 s, and the ears are back at 0 by 1.1 s.
        Assert.InRange(y, 1f, 135f);
        Assert.Equal(y, feeding.leftEar.transform.localPosition.y);
        Assert.Equal(y, feeding.rightEar.transform.localPosition.y);
        Host.Run(0.25f);
        Assert.Equal(136f, feeding.head.transform.localPosition.y, 3);
        Host.Run(0.55f);
        Assert.Equal(0f, feeding.rightEar.transform.localPosition.y, 3);
    }

    [Fact]
    public void EachFoodIsEatenAndTheThirdShowsTheNextButton()
    {
        GameObject elephant = Scene.Target("Elephant");
        var foods = new Item[3];
        for (int i = 0; i < 3; i++)
        {
            foods[i] = Scene.Tool(feeding, "Food" + i, feeding.AppleFeed);
        }
        Host.Frame();
        Host.Press(foods[0].gameObject);
        Host.Drag(foods[0].gameObject, new Vector2(300f, 200f));
        Assert.Equal(new Vector3(300f, 200f, 0f), foods[0].transform.position);
        // Releasing away from any target returns the food to its slot at local zero, playing
        // itemPick then itemDrop.
        Host.Release(foods[0].gameObject);
        Assert.Equal(Vector3.zero, foods[0].transform.localPosition);
        Assert.Equal(new[] { "itemPick", "itemDrop" }, Host.Sounds.GetRange(Host.Sounds.Count - 2, 2).ToArray());

        for (int i = 0; i < 3; i++)
        {
            Transform slot = foods[i].transform.parent;
            // An eaten food moves under itemParent at x = 64 and shrinks to x scale 0 by 0.6 s.
            // After 1.1 s more it is back in its slot at full scale, hidden and draggable.
            Scene.Use(foods[i], elephant, 0.2f);
            Assert.False(foods[i].canDrag);
            Assert.Same(feeding.itemParent, foods[i].transform.parent);
            Assert.Equal(64f, foods[i].transform.localPosition.x, 3);
            Assert.Contains("eatSound", Host.Sounds);
            Host.Run(0.6f);
            if (i < 2)
            {
                // The next food is pressed while the previous one is still being eaten.
                Host.Press(foods[i + 1].gameObject);
            }
            Assert.Equal(0f, foods[i].transform.localScale.x, 3);
            Assert.NotEqual(Vector3.zero, feeding.trunk.transform.localEulerAngles);
            Host.Run(1.1f);
            Assert.Same(slot, foods[i].transform.parent);
            Assert.Equal(Vector3.one, foods[i].transform.localScale);
            Assert.False(foods[i].gameObject.activeSelf);
            Assert.True(foods[i].canDrag);
            // Only the third food shows nextButton.
            Assert.Equal(i == 2, feeding.nextButton.activeSelf);
        }
        Scene.NoErrors();
    }

    [Fact]
    public void NextOpensDressUpThroughTheLoadingSceneAndUnlocksTheCircus()
    {
        Host.Frame();
        feeding.NextButtonClicked();
        Host.Frame();
        // NextButtonClicked goes to LoadingScene and stores Circus = 1. A LoadingSceneScript then
        // opens DressUpScene within 2.1 s.
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("Circus"));
        Scene.Make<LoadingSceneScript>();
        Host.Run(2.1f);
        Assert.Equal("DressUpScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OneFoodCategoryIsOpenAtATime()
    {
        ToolSelectionScene tools = Scene.Make<ToolSelectionScene>();
        EatingItems fruit = Scene.Make<EatingItems>("Fruit", null, e => e.decoration = tools);
        EatingItems sweets = Scene.Make<EatingItems>("Sweets", null, e => e.decoration = tools);
        Host.Frame();
        fruit.ShowSubItems();
        Assert.True(fruit.subItems.activeSelf && fruit.ps.isPlaying);
        // Opening sweets closes fruit, and itemApply plays once for each ShowSubItems call.
        sweets.ShowSubItems();
        Assert.False(fruit.subItems.activeSelf);
        Assert.True(sweets.subItems.activeSelf && sweets.ps.isPlaying);
        Assert.Equal(2, Host.Sounds.FindAll(s => s == "itemApply").Count);
        sweets.HideSubItems();
        Assert.False(sweets.subItems.activeSelf);
    }
}
