/*
 * Drives the two spa scenes through their tool steps and checks the timings, positions, sounds and
 * saved preferences they produce. Each test class opens its scene in its constructor and builds
 * the scene script with the extra components its code reads. It also adds three menu children and
 * a body target, then runs one frame, so every test starts from a fresh scene. The Tool helpers
 * build a tool with a handler and store the Scene.Pair result in spa.ing, which tests query
 * through Scene.Opened or Scene.Done. Assertions sit between Host.Run calls, so each checked
 * moment is the running sum of the durations before it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SpaTests
{
    readonly SpaSceneScript spa;
    readonly Elephant elephant;
    readonly Image foam;
    readonly GameObject body;

    public SpaTests()
    {
        Scene.Open("SpaScene");
        // A local is needed because C# forbids assigning a readonly field inside a lambda; it is
        // copied into the field once Make returns.
        Elephant onSpa = null;
        spa = Scene.Make<SpaSceneScript>("Spa", null, s =>
        {
            onSpa = Scene.Add<Elephant>(s.gameObject);
            onSpa.blink.AddComponent<Animator>();
            // The right curtain's Animator starts disabled so the curtain test can tell when the
            // scene turns it on.
            s.right.gameObject.AddComponent<Animator>().enabled = false;
            s.tap.AddComponent<Button>();
            s.shampooParent.gameObject.AddComponent<Image>();
            s.bubbles.AddComponent<Image>();
            s.bubblesTwo.AddComponent<Image>();
            s.waterStreamSprites = new[] { Resources.Load<Sprite>("stream") };
            // Three menu children make menu.GetChild(2) valid for the pop-in position checks.
            for (int i = 0; i < 3; i++)
            {
                Scene.Obj("Tool" + i, s.menu);
            }
        });
        elephant = onSpa;
        foam = Scene.Target("Foam", spa.soapFoam).GetComponent<Image>();
        body = Scene.Target("Body");
        // One frame runs before any test body, so start-up code has already executed when a test
        // begins.
        Host.Frame();
    }

    /// <summary>
    /// Every step test goes through this so that spa.ing tracks the tool just created; the step's
    /// completion is read from that pair.
    /// </summary>
    Item Tool(string name, UnityEngine.Events.UnityAction<GameObject> handler, params string[] children)
    {
        Item tool = Scene.Tool(spa, name, handler, children);
        spa.ing = Scene.Pair(tool);
        return tool;
    }

    [Fact]
    public void CurtainsOpenWithTheirSound()
    {
        // The curtain sound must be absent at 0.4 s and present by 0.6 s, which pins its start to
        // that window.
        Host.Run(0.4f);
        Assert.DoesNotContain("curtainSound", Host.Sounds);
        Host.Run(0.2f);
        Assert.Contains("curtainSound", Host.Sounds);
        Assert.False(spa.right.GetComponent<Animator>().enabled);
        // At 1.7 s in total, the left curtain must sit at x = -1317 and the right at 528, and only
        // then may the right Animator be enabled.
        Host.Run(1.1f);
        Assert.Equal(-1317f, spa.left.transform.localPosition.x, 3);
        Assert.Equal(528f, spa.right.anchoredPosition.x, 3);
        Assert.True(spa.right.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void TapFillsTheTubStartsTheBubblesAndPopsTheTools()
    {
        // Calling the handler directly skips the button, yet the button must still come back
        // disabled so the tap cannot be pressed twice.
        spa.WaterStreamAnimation();
        Assert.False(spa.tap.GetComponent<Button>().enabled);
        // The second AudioSource in the scene's list is the one expected to play the pouring
        // sound.
        AudioSource pour = Scene.Sources()[1];
        // At 1.6 s the tap has turned to 60 degrees and the pour is still sounding; by 2.4 s the
        // sound has stopped.
        Host.Run(1.6f);
        Assert.Equal(60f, spa.tap.transform.localEulerAngles.z, 3);
        Assert.True(pour.isPlaying);
        Host.Run(0.8f);
        // At 2.4 s the first bubble has risen above -200, the front water tile is at full scale
        // and menu child 2 has popped to y = 374.
        Assert.True(spa.bubbleParent.GetChild(0).localPosition.y > -200f);
        Assert.Equal(Vector3.one, spa.waterFrontTile.transform.localScale);
        Assert.False(pour.isPlaying);
        Assert.Equal(374f, spa.menu.GetChild(2).localPosition.y, 3);
        // After five more seconds exactly two bubbles exist and the first has moved back below
        // zero.
        Host.Run(5f);
        Assert.Equal(2, spa.bubbleParent.childCount);
        Assert.True(spa.bubbleParent.GetChild(0).localPosition.y < 0f);
        Scene.NoErrors();
    }

    [Fact]
    public void SoapShowsEachFoamSpotAndTheFortySixthCompletes()
    {
        Item soap = Tool("Soap", spa.Soap);
        // Foam starts transparent so the final check shows that completing the soap step, not
        // setup, made it opaque.
        foam.color = new Color(1f, 1f, 1f, 0f);
        Host.Press(soap.gameObject);
        // Each touch plus frame counts as one foam spot; for i = 1 to 45 neither the step nor the
        // help may show, and at i = 46 one of them must.
        for (int i = 1; i <= 46; i++)
        {
            Host.Touch(soap.gameObject, foam.gameObject);
            Host.Frame();
            Assert.Equal(i == 46, Scene.Opened(spa.ing) || spa.soapHelp.activeSelf);
        }
        Host.Run(1.1f);
        Assert.Equal(1f, foam.color.a);
        // A touch after completion must leave the step finished rather than restart it.
        Host.Touch(soap.gameObject, foam.gameObject);
        Host.Run(0.7f);
        Assert.True(Scene.Opened(spa.ing));
    }

    [Fact]
    public void ShampooPoursAtItsPlaceAndFadesItsLayerIn()
    {
        Item bottle = Tool("Shampoo", spa.Shampoo, "Drop", "Drop2");
        // Using the bottle on the body must snap it to (-168, 113) with its Drop child hidden
        // right after the use.
        Scene.Use(bottle, body, 1f);
        Assert.Equal(new Vector3(-168f, 113f, 0f), bottle.transform.localPosition);
        Assert.False(bottle.transform.Find("Drop").gameObject.activeSelf);
        // The shampoo layer is fully opaque within 0.4 s, and the step is finished by then.
        Host.Run(0.4f);
        Assert.Equal(1f, spa.shampooParent.GetComponent<Image>().color.a);
        Assert.True(Scene.Opened(spa.ing));
        Scene.NoErrors();
    }

    [Fact]
    public void SpongeTurnsShampooIntoFoamOnce()
    {
        // A saved Shampoo value of 2 is the precondition that lets the sponge turn shampoo into
        // foam.
        PlayerPrefs.SetInt("Shampoo", 2);
        foam.color = new Color(1f, 1f, 1f, 0f);
        Item sponge = Tool("Sponge", spa.Sponge);
        // After two uses lasting 0.5 s and 2.5 s, the shampoo layer is cleared and foam alpha sits
        // between 0.5 and 0.9, yet the step is not done.
        Scene.Use(sponge, body, 0.5f);
        Scene.Use(sponge, body, 2.5f);
        Assert.Equal(0f, spa.shampooParent.GetComponent<Image>().color.a);
        Assert.InRange(foam.color.a, 0.5f, 0.9f);
        Assert.False(Scene.Opened(spa.ing));
        // The step completes 2.5 s after the second use ends.
        Host.Run(2.5f);
        Assert.True(Scene.Opened(spa.ing));
        // A later 6 s use must not complete the step again; Assert.Single proves itemComplete
        // played exactly once.
        Scene.Use(sponge, body, 6f);
        Assert.True(Scene.Opened(spa.ing));
        Assert.Single(Host.Sounds.FindAll(s => s == "itemComplete"));
    }

    [Fact]
    public void ShowerWashesTheFoamOffAndEndsTheSpongeStep()
    {
        // Soap and Sponge are saved as 1 so the shower step is allowed to run; the test later
        // checks that Sponge is reset to 0.
        PlayerPrefs.SetInt("Soap", 1);
        PlayerPrefs.SetInt("Sponge", 1);
        Item shower = Tool("Shower", spa.Shower, "WaterShower");
        // Two extra foam targets sit under soapFoam beside Foam, so the wash has more than one
        // spot to clear.
        Scene.Target("Foam1", spa.soapFoam);
        Scene.Target("Foam2", spa.soapFoam);
        ParticleSystem water = shower.transform.Find("WaterShower").GetComponent<ParticleSystem>();
        Host.Press(shower.gameObject);
        Host.Touch(shower.gameObject, body);
        // At 4.6 s the water still runs and the blocker is up, but the foam is gone, the step is
        // done, the next button shows and the trunk sprite has changed.
        Host.Run(4.6f);
        Assert.True(water.isPlaying && spa.blocker.activeSelf);
        Assert.Equal(0f, foam.color.a);
        Assert.True(Scene.Opened(spa.ing) && spa.nextButton.activeSelf);
        Assert.Equal("trunkSprite", elephant.trunkImage.sprite.name);
        // 0.2 s later the water has stopped and the shower can no longer be dragged.
        Host.Run(0.2f);
        Assert.False(water.isPlaying || shower.canDrag);
        Assert.Equal(0, PlayerPrefs.GetInt("Sponge"));
        Assert.Contains("itemComplete", Host.Sounds);
        Scene.NoErrors();
    }

    [Fact]
    public void ThreeToysOnTheElephantSlideTheGridAway()
    {
        // The Toys icon has no handler; it only needs canDrag and a GameObject for IconPointerDown
        // to inspect.
        Item icon = Tool("Toys", null);
        icon.canDrag = false;
        spa.mainIcon = icon.gameObject;
        // The first press comes while canDrag is false; only the second, made after drag is
        // re-enabled, must slide the grid to x = 400 within 0.7 s.
        spa.IconPointerDown();
        icon.canDrag = true;
        Host.Press(icon.gameObject);
        spa.IconPointerDown();
        Host.Run(0.7f);
        Assert.Equal(400f, spa.mainGrid.transform.localPosition.x, 3);
        for (int i = 0; i < 3; i++)
        {
            // Each toy's copy under iconified is created with false and must be active once its
            // toy has been used on the body.
            GameObject onElephant = Scene.Obj("Toy" + i, spa.iconified, false);
            Scene.Use(Scene.Tool(spa, "Toy" + i, spa.Icon), body, 0.5f);
            Assert.True(onElephant.activeSelf);
        }
        // Once the third toy is placed, the grid slides on to x = 900 within 0.7 s and
        // itemComplete plays.
        Host.Run(0.7f);
        Assert.Equal(900f, spa.mainGrid.transform.localPosition.x, 3);
        Assert.Contains("itemComplete", Host.Sounds);
    }

    [Fact]
    public void ATappedBubbleBursts()
    {
        // The bubble is moved under bubbleParent at (10, 20) so the burst's parent and position
        // can be compared with it.
        spa.bubbles.transform.SetParent(spa.bubbleParent);
        spa.bubbles.transform.localPosition = new Vector3(10f, 20f, 0f);
        spa.TapBubbles("Bubbles");
        Assert.True(spa.burst.activeSelf);
        Assert.Same(spa.bubbleParent, spa.burst.transform.parent);
        Assert.Equal(spa.bubbles.transform.localPosition, spa.burst.transform.localPosition);
        Assert.Contains("popSound", Host.Sounds);
        // Within 0.3 s the tapped bubble has faded to alpha 0 and the burst is hidden again.
        Host.Run(0.3f);
        Assert.Equal(0f, spa.bubbles.GetComponent<Image>().color.a);
        Assert.False(spa.burst.activeSelf);
    }

    [Fact]
    public void LettingGoStopsTheWaterThenTheSoundAndBlocker()
    {
        Item shower = Tool("Shower", spa.Shower, "WaterShower");
        Host.Press(shower.gameObject);
        Host.Touch(shower.gameObject, body);
        // Releasing the shower stops its particles at once and plays itemDrop.
        Host.Release(shower.gameObject);
        Assert.False(shower.transform.Find("WaterShower").GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains("itemDrop", Host.Sounds);
        // The blocker outlasts the release: still active at 0.3 s and gone by 0.4 s, with no
        // AudioSource left playing.
        Host.Run(0.3f);
        Assert.True(spa.blocker.activeSelf);
        Host.Run(0.1f);
        Assert.False(spa.blocker.activeSelf);
        Assert.DoesNotContain(Scene.Sources(), s => s.isPlaying);
    }

    [Fact]
    public void NextOpensTheSecondSpa()
    {
        // The next scene goes through LoadingScene, and the target name is passed to it in the
        // NextScene preference.
        spa.LoadNextScene();
        Host.Frame();
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Assert.Equal("SpaSceneTwo", PlayerPrefs.GetString("NextScene"));
    }
}

public class SpaTwoTests
{
    readonly SpaSceneTwoScript spa;
    readonly GameObject body;

    public SpaTwoTests()
    {
        Scene.Open("SpaSceneTwo");
        spa = Scene.Make<SpaSceneTwoScript>("Spa Two", null, s =>
        {
            Scene.Add<Elephant>(s.gameObject).blink.AddComponent<Animator>();
            // The lotion layer starts transparent so its fade-in to 1 can be observed.
            s.lotionTile.gameObject.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            for (int i = 0; i < 3; i++)
            {
                Scene.Obj("Tool" + i, s.menu);
            }
        });
        body = Scene.Target("Body");
        Host.Frame();
    }

    Item Tool(string name, UnityEngine.Events.UnityAction<GameObject> handler, params string[] children)
    {
        Item tool = Scene.Tool(spa, name, handler, children);
        spa.ing = Scene.Pair(tool);
        return tool;
    }

    [Fact]
    public void ToolsPopInAndLettingGoStopsTheTrimmerAndTurnsTheDryerBack()
    {
        // By 1.3 s menu child 2 has popped in to y = -14.
        Host.Run(1.3f);
        Assert.Equal(-14f, spa.menu.GetChild(2).localPosition.y, 3);
        Item trimmer = Tool("Trimmer", spa.TrimHair);
        GameObject piece = Scene.Target("Piece0", spa.hair);
        Scene.Target("Piece1", spa.hair);
        Host.Press(trimmer.gameObject);
        Host.Touch(trimmer.gameObject, piece);
        Host.Frame();
        // While the trimmer touches hair, the blocker and the trimmer's Animator are on; a release
        // switches both off and silences every source.
        Assert.True(spa.blocker.activeSelf && trimmer.GetComponent<Animator>().enabled);
        Host.Release(trimmer.gameObject);
        Assert.False(spa.blocker.activeSelf || trimmer.GetComponent<Animator>().enabled);
        Assert.DoesNotContain(Scene.Sources(), s => s.isPlaying);

        Item dryer = Tool("Hair Dryer", null);
        // The dryer is left mirrored with no handler, and a release must restore its scale to one.
        dryer.transform.localScale = new Vector3(-1f, 1f, 1f);
        Host.Press(dryer.gameObject);
        Host.Release(dryer.gameObject);
        Assert.Equal(Vector3.one, dryer.transform.localScale);
    }

    /// <summary>
    /// The tool takes away each of two pieces under parent, and the second ends the step. The
    /// touches are 1.05 s apart, three of the trimmer's 0.35 s polls.
    /// </summary>
    void ClearsBoth(Item tool, Transform parent, float last)
    {
        GameObject first = Scene.Target("Piece0", parent), second = Scene.Target("Piece1", parent);
        Host.Press(tool.gameObject);
        Host.Touch(tool.gameObject, first);
        Host.Run(1.05f);
        Assert.False(first);
        Assert.False(Scene.Opened(spa.ing));
        Host.Touch(tool.gameObject, second);
        Host.Run(last);
        Assert.False(second);
        Scene.Done(tool, spa.ing);
    }

    [Fact]
    public void TowelDriesEveryDrop()
    {
        // The towel's second drop must be gone and the step done 1.5 s after the second touch.
        ClearsBoth(Tool("Towel", spa.Towel), spa.waterParticles, 1.5f);
    }

    [Fact]
    public void HairDryerBlowsForEightSecondsFacingTheHair()
    {
        Item dryer = Tool("Hair Dryer", spa.HairDryer, "Particles");
        GameObject hair = Scene.Obj("Hair", spa.hair);
        Host.Press(dryer.gameObject);
        // Dragging right by 50 mirrors the dryer (x = -1) while the hair keeps x = 1; dragging
        // left swaps the two.
        Host.Drag(dryer.gameObject, new Vector2(50f, 0f));
        Host.Touch(dryer.gameObject, body);
        Host.Run(0.1f);
        Assert.Equal(-1f, dryer.transform.localScale.x);
        Assert.Equal(1f, hair.transform.localScale.x);
        Host.Drag(dryer.gameObject, new Vector2(-50f, 0f));
        Host.Run(0.1f);
        Assert.Equal(1f, dryer.transform.localScale.x);
        Assert.Equal(-1f, hair.transform.localScale.x);
        Assert.True(dryer.transform.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
        // At 7.7 s of blowing the step is not yet done; by 8.5 s the particles have stopped and
        // the step is complete.
        Host.Run(7.5f);
        Assert.False(Scene.Opened(spa.ing));
        Host.Run(0.8f);
        Assert.False(dryer.transform.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
        Scene.Done(dryer, spa.ing);
    }

    [Fact]
    public void TrimmerCutsEachHairPiece()
    {
        // The trimmer uses a 2 s wait after its second touch, and a further second must still
        // yield exactly one completeSound.
        ClearsBoth(Tool("Trimmer", spa.TrimHair), spa.hair, 2f);
        Host.Run(1f);
        Assert.Single(Host.Sounds.FindAll(s => s == "completeSound"));
    }

    [Fact]
    public void PerfumeSpraysTwiceAndShowsTheNextButton()
    {
        Item perfume = Tool("Perfume", spa.Perfume, "Particles");
        ParticleSystem spray = perfume.transform.Find("Particles").GetComponent<ParticleSystem>();
        // The perfume snaps to (95, 13) and sprays at once; the spray stops after 1 s and restarts
        // 1.2 s later, giving two spraySound plays.
        Scene.Use(perfume, body, 0.5f);
        Assert.Equal(new Vector3(95f, 13f, 0f), perfume.transform.localPosition);
        Assert.True(spray.isPlaying);
        Host.Run(1f);
        Assert.False(spray.isPlaying);
        Host.Run(1.2f);
        Assert.True(spray.isPlaying);
        Assert.Equal(2, Host.Sounds.FindAll(s => s == "spraySound").Count);
        // Two seconds after the second spray, the next button and the elephant's happy object are
        // both shown.
        Host.Run(2f);
        Assert.True(spa.nextButton.activeSelf && spa.GetComponent<Elephant>().happy.activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void LotionLayerFadesInAndRubbingThinsIt()
    {
        Item lotion = Tool("Lotion", spa.Lotion, "Drop", "Drop2");
        Image tile = spa.lotionTile.GetComponent<Image>(), mask = spa.lotionMask.GetComponent<Image>();
        // A 1.6 s use fades the tile fully in, and the step is done 0.5 s later.
        Scene.Use(lotion, body, 1.6f);
        Assert.Equal(1f, tile.color.a);
        Host.Run(0.5f);
        Scene.Done(lotion, spa.ing);

        // The mask starts transparent so the rubbing's effect on it is measured from zero.
        mask.color = new Color(1f, 1f, 1f, 0f);
        // After 30 drag frames, tile and mask alpha both land at 0.5 to two decimals; 1.3 s
        // without drags fades the mask back to 0.
        for (int i = 0; i < 30; i++)
        {
            spa.OnDrag();
            Host.Frame();
        }
        Assert.Equal(0.5f, tile.color.a, 2);
        Assert.Equal(0.5f, mask.color.a, 2);
        Host.Run(1.3f);
        Assert.Equal(0f, mask.color.a, 3);
    }

    [Fact]
    public void NailCutterPanelOpensOnceUnlockedAndTheTenthNailClosesIt()
    {
        Item icon = Tool("Nail Icon", null);
        icon.canDrag = false;
        spa.nailIcon = icon.gameObject;
        // With canDrag false the press must leave the panel closed; with canDrag true it opens the
        // panel and turns the icon's drag off.
        spa.OnNailCutterIconDown();
        Host.Frame();
        Assert.False(spa.nailCutting.activeSelf);
        icon.canDrag = true;
        spa.OnNailCutterIconDown();
        Host.Frame();
        Assert.True(spa.nailCutting.activeSelf);
        Assert.False(icon.canDrag);

        Item cutter = Tool("Cutter", spa.CutNail, "Handle");
        Transform nails = Scene.Obj("Nails", spa.nailCutting.transform).transform;
        // The cutter stays draggable after nails one to nine (i up to 8) and loses drag only after
        // the tenth (i = 9).
        for (int i = 0; i < 10; i++)
        {
            GameObject nail = Scene.Target("Nail" + i, nails);
            Scene.Use(cutter, nail, 0.8f);
            Assert.False(nail.activeSelf);
            Assert.Equal(i < 9, cutter.canDrag);
        }
        // Half a second after the last nail, the panel is closed, the tick is at full scale and
        // the step is done.
        Host.Run(0.5f);
        Assert.False(spa.nailCutting.activeSelf);
        Assert.Equal(Vector3.one, spa.tick.transform.localScale);
        Assert.True(Scene.Opened(spa.ing));
        Scene.NoErrors();
    }
}
