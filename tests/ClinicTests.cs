using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ClinicTests
{
    readonly ClinicSceneScript clinic;
    /// <summary>
    /// xUnit builds a new instance of the class for each Fact, so every test gets its own freshly
    /// made clinic and elephant from this constructor.
    /// </summary>
    readonly Elephant elephant;

    public ClinicTests()
    {
        Scene.Open("ClinicScene");
        // The elephant is captured inside the setup callback so that the readonly field can be
        // assigned once Scene.Make has returned.
        Elephant onClinic = null;
        clinic = Scene.Make<ClinicSceneScript>("Clinic", null, c =>
        {
            onClinic = Scene.Add<Elephant>(c.gameObject);
            onClinic.blink.AddComponent<Animator>();
            c.onButton.AddComponent<Button>();
            c.offButton.AddComponent<Button>();
            c.lightRay.AddComponent<Image>();
            // Each menu gets two children, "A0"/"A1" and "B0"/"B1", so the tests can read
            // GetChild(1) of menuOne and menuSecond.
            for (int i = 0; i < 2; i++)
            {
                Scene.Obj("A" + i, c.menuOne);
                Scene.Obj("B" + i, c.menuSecond);
            }
            // The syrup and bandage tests later check which of these two hints is active.
            c.bandagesHints = new[] { Scene.Obj("Hint0", null, false), Scene.Obj("Hint1", null, false) };
        });
        elephant = onClinic;
        // Advances one frame after construction, before any test body runs.
        Host.Frame();
    }

    /// <summary>
    /// Creates a tool item under the clinic with the given handler and child names. It makes that
    /// tool the clinic's itemSelect through Scene.Pair, and tests then hand that pairing to
    /// Scene.Done.
    /// </summary>
    Item Tool(string name, UnityEngine.Events.UnityAction<GameObject> handler, params string[] children)
    {
        Item tool = Scene.Tool(clinic, name, handler, children);
        clinic.itemSelect = Scene.Pair(tool);
        return tool;
    }

    [Fact]
    public void StartPopsTheMenuFlapsTheBeeAndPickingAToolStopsTheLight()
    {
        // With the bee placed at x = -200, its x scale is expected to be -1 after 0.05 s, and a
        // wing is expected to be part way through a flap.
        clinic.bee.localPosition = new Vector3(-200f, 0f, 0f);
        Host.Run(0.05f);
        Assert.True(elephant.sad.activeSelf);
        Assert.Equal(-1f, clinic.bee.localScale.x);
        Assert.InRange(clinic.wing1.transform.localEulerAngles.x, 1f, 39f);
        Host.Run(1.2f);
        // After 1.25 s in total, child 1 of the second menu has settled at y = -8.5. The
        // stethoscope test expects menuOne to reach the same value after the menus swap.
        Assert.Equal(-8.5f, clinic.menuSecond.GetChild(1).localPosition.y, 3);

        Host.Press(Tool("Cream", null).gameObject);
        // The second tool, "3", is pressed without becoming itemSelect. The last two sounds must
        // be itemPick from the cream, then boneSound.
        Host.Press(Scene.Tool(clinic, "3", null).gameObject);
        Assert.Equal(new[] { "itemPick", "boneSound" }, Host.Sounds.GetRange(Host.Sounds.Count - 2, 2).ToArray());
        // Both light buttons must end up disabled once a tool has been picked.
        Assert.False(clinic.onButton.GetComponent<Button>().enabled || clinic.offButton.GetComponent<Button>().enabled);
    }

    [Fact]
    public void ThermometerCountsUpToFiftyOnTheHead()
    {
        Item thermometer = Tool("Thermometer", clinic.CheckTemperature, "Reading");
        // The Text is added after Tool has created the child named Reading, so the test reads the
        // same component the scene writes to.
        Text reading = thermometer.transform.Find("Reading").gameObject.AddComponent<Text>();
        // Holding the thermometer on Head for 0.1 s reparents it to clinic.head and shows the
        // starting reading of 30 C.
        Scene.Use(thermometer, Scene.Target("Head"), 0.1f);
        Assert.Same(clinic.head, thermometer.transform.parent);
        Assert.Equal("30 C", reading.text);
        // The reading climbs from 30 C. It shows 31 C after another 0.3 s, and after a further 6.3
        // s it holds 50 C with the reading hidden and no looping sound still playing.
        Host.Run(0.3f);
        Assert.Equal("31 C", reading.text);
        Host.Run(5.3f);
        Host.Run(1f);
        Assert.Equal("50 C", reading.text);
        Assert.False(reading.gameObject.activeSelf);
        Assert.DoesNotContain(Scene.Sources(), s => s.loop && s.isPlaying);
        Scene.Done(thermometer, clinic.itemSelect);
    }

    [Fact]
    public void InjectionClearsThePimples()
    {
        // A one-entry pimplesAlpha array means the fade acts only on clinic.pimples.
        clinic.pimplesAlpha = new[] { clinic.pimples };
        clinic.stethescope.gameObject.SetActive(true);
        // Part starts inactive under an active stethoscope. After the injection finishes it is
        // expected to be active.
        GameObject part = Scene.Obj("Part", clinic.stethescope, false);
        Item syringe = Tool("Syringe", clinic.Injection);
        Scene.Use(syringe, Scene.Target("Arm"));
        Assert.True(clinic.injection.activeSelf && clinic.helpHand.activeSelf && elephant.pain.activeSelf);
        Assert.False(syringe.gameObject.activeSelf);
        // The inject step is triggered by calling InjectButtonClicked directly, not by pressing a
        // Button.
        clinic.InjectButtonClicked();
        Host.Run(1f);
        // One second in, the fade is only part done: alpha lies between 0.1 and 0.9, and the press
        // is between x 1 and 6.9. Two more seconds finish it.
        Assert.InRange(clinic.pimples.GetComponent<Image>().color.a, 0.1f, 0.9f);
        Assert.InRange(clinic.press.transform.localPosition.x, 1f, 6.9f);
        Host.Run(2f);
        Scene.NoErrors();
        Assert.True(syringe.gameObject.activeSelf && elephant.normal.activeSelf && part.activeSelf);
        Assert.False(clinic.injection.activeSelf || clinic.pimples.gameObject.activeSelf);
        Scene.Done(syringe, clinic.itemSelect);
    }

    [Fact]
    public void BandageRollLaysTheBandagesOneAtATime()
    {
        clinic.bandages = new[] { Scene.Target("Bandage0"), Scene.Target("Bandage1") };
        // With its collider disabled, bandage 1 cannot be touched, so Touch returns false until
        // bandage 0 has been laid.
        clinic.bandages[1].GetComponent<BoxCollider2D>().enabled = false;
        clinic.bandagesHints[0].SetActive(true);
        Item roll = Tool("Bandage Roll", clinic.BandageElephant);
        Host.Press(roll.gameObject);
        Assert.False(Host.Touch(roll.gameObject, clinic.bandages[1]));
        Host.Touch(roll.gameObject, clinic.bandages[0]);
        // After 1.3 s bandage 0 is fully opaque, its hint is off, hint 1 is on, and the roll can
        // be dragged again for the second bandage.
        Host.Run(1.3f);
        Assert.Equal(1f, clinic.bandages[0].GetComponent<Image>().color.a);
        Assert.False(clinic.bandagesHints[0].activeSelf);
        Assert.True(clinic.bandagesHints[1].activeSelf && roll.canDrag);
        Host.Touch(roll.gameObject, clinic.bandages[1]);
        Host.Run(1.8f);
        // After the second bandage and 1.8 s, both bandages are hidden and the roll stays
        // undraggable.
        Assert.False(clinic.bandages[0].activeSelf || clinic.bandages[1].activeSelf || roll.canDrag);
        Scene.Done(roll, clinic.itemSelect);
    }

    [Fact]
    public void EyeDropsClearEachEyeOnce()
    {
        // Each red eye is made with an Image so its alpha can be read. The asserts below show that
        // index 1 belongs to the left eye and index 0 to the right.
        clinic.RedEye = new[] { (RectTransform)Scene.Make<Image>("Red0").transform, (RectTransform)Scene.Make<Image>("Red1").transform };
        GameObject right = Scene.Target("Right Eye"), left = Scene.Target("Left Eye");
        Item dropper = Tool("Eye Drop", clinic.EyeDrop, "Lid", "Particle");
        Scene.Use(dropper, left, 4f);
        Assert.Equal(0f, clinic.RedEye[1].GetComponent<Image>().color.a);
        Assert.Equal(1f, clinic.RedEye[0].GetComponent<Image>().color.a);
        Assert.True(dropper.canDrag);
        // A second drop on an eye that is already cleared is refused: Touch returns false.
        Assert.False(Host.Touch(dropper.gameObject, left));
        Scene.Use(dropper, right, 4f);
        Assert.Equal(0f, clinic.RedEye[0].GetComponent<Image>().color.a);
        Assert.True(elephant.blink.activeSelf && Scene.Shown(dropper.transform.parent, "Tick"));
        // The next button appears only after a further second, not straight after the second eye
        // clears.
        Assert.False(clinic.nextButton.activeSelf);
        Host.Run(1f);
        Assert.True(clinic.nextButton.activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void SwabsClearFiveSmudgesEachCountedOnce()
    {
        Item swabs = Tool("Swabs", null, "Cotton");
        // SwabesRemove is hooked to onTriggerStay instead of being passed to Tool, so the repeated
        // Touch calls below drive it.
        swabs.onTriggerStay.AddListener(clinic.SwabesRemove);
        Host.Press(swabs.gameObject);
        var smudges = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            smudges[i] = Scene.Target("Smudge" + i);
            Scene.Obj("Particles", smudges[i].transform, false);
        }
        // The swab lies over two smudges at once: the first two, then each new one and the one
        // cleared last.
        for (int i = 1; i < 5; i++)
        {
            for (int frame = 0; frame < 12; frame++)
            {
                // The third argument is false only on the first of the 12 frames, so each pair
                // gets one first touch followed by eleven repeats.
                Host.Touch(swabs.gameObject, smudges[i - 1], frame > 0);
                Host.Touch(swabs.gameObject, smudges[i], frame > 0);
                Host.Frame();
            }
            // Summing the two alphas checks that both touched smudges are fully clear. For
            // example, at i = 1 these are smudges 0 and 1.
            Assert.Equal(0f, smudges[i - 1].GetComponent<Image>().color.a + smudges[i].GetComponent<Image>().color.a);
            // The count grows 2, 3, 4, 5 even though each earlier smudge is touched again. This
            // shows that a smudge already cleared is not counted twice.
            Assert.Equal(i + 1, clinic.swabCount);
        }
        Host.Run(2f);
        Scene.Done(swabs, clinic.itemSelect);
    }

    [Fact]
    public void FourWoundsGetBandagesThatThenFallOff()
    {
        Item plaster = Tool("Plaster", clinic.Bandages);
        for (int i = 0; i < 4; i++)
        {
            Scene.Obj("Wound" + i, clinic.wound);
            // Each spot is a target under clinic.bandage with its Image off. Holding the plaster
            // there for 0.5 s must turn the Image on.
            GameObject spot = Scene.Target("Spot" + i, clinic.bandage);
            spot.GetComponent<Image>().enabled = false;
            Scene.Use(plaster, spot, 0.5f);
            // The plaster stays draggable after the first three spots (i < 3) and not after the
            // fourth.
            Assert.True(spot.GetComponent<Image>().enabled && plaster.canDrag == (i < 3));
        }
        Host.Run(3f);
        // Three seconds after the fourth bandage, that bandage has fallen to y = -600 and the
        // first wound is hidden.
        Assert.Equal(-600f, clinic.bandage.GetChild(3).localPosition.y, 3);
        Assert.False(clinic.wound.GetChild(0).gameObject.activeSelf);
        Scene.Done(plaster, clinic.itemSelect);
    }

    [Fact]
    public void SyrupIsPouredFromTheCheek()
    {
        Item spoon = Tool("Spoon", clinic.Syrup, "Syrup");
        Scene.Use(spoon, Scene.Target("Mouth"), 0.5f);
        Assert.Same(clinic.cheek, spoon.transform.parent);
        // Pouring at the mouth reparents the spoon to the cheek and tilts the trunk to 30 degrees
        // on x.
        Assert.Equal(30f, clinic.trunk.transform.localEulerAngles.x, 3);
        Host.Run(1f);
        // After 1 s the Syrup child sits at x = -185 and syrubSound has played. After 1.2 s more,
        // the first bandage hint is showing.
        Assert.Equal(-185f, spoon.transform.Find("Syrup").localPosition.x);
        Assert.Contains("syrubSound", Host.Sounds);
        Host.Run(1.2f);
        Scene.NoErrors();
        Assert.True(clinic.bandagesHints[0].activeSelf);
        Scene.Done(spoon, clinic.itemSelect);
    }

    [Fact]
    public void CandyIsEatenAndTheGridSlidesOnlyWhenTheIconIsOpen()
    {
        Item icon = Tool("Candy Icon", null);
        icon.canDrag = false;
        clinic.candyIcon = icon.gameObject;
        // While the icon cannot be dragged, CandyIconClicked leaves candyGrid at x = 0. Once it is
        // draggable and pressed, the same call slides the grid to x = 320 within 0.7 s.
        clinic.CandyIconClicked();
        Host.Run(0.7f);
        Assert.Equal(0f, clinic.candyGrid.transform.localPosition.x);
        icon.canDrag = true;
        Host.Press(icon.gameObject);
        clinic.CandyIconClicked();
        Host.Run(0.7f);
        Assert.Equal(320f, clinic.candyGrid.transform.localPosition.x, 3);

        GameObject mouth = Scene.Target("Mouth");
        mouth.GetComponent<Image>().enabled = false;
        Scene.Use(Scene.Tool(clinic, "Candy", clinic.Candy), mouth, 0.5f);
        // The mouth Image is switched on while the candy is being eaten and off again 1 s later.
        Assert.True(mouth.GetComponent<Image>().enabled);
        Host.Run(1f);
        Assert.False(mouth.GetComponent<Image>().enabled);
        Assert.Contains("eatSound", Host.Sounds);
    }

    [Fact]
    public void StethoscopeHearsTheHeartThenTheMenusSwap()
    {
        GameObject spot = Scene.Target("Heart Spot");
        Scene.Obj("Tick", spot.transform, false);
        Item scope = Tool("Stethoscope", clinic.Stethescope);
        Host.Run(1.5f);
        Scene.Use(scope, spot, 0.3f);
        Assert.Contains("heartSound", Host.Sounds);
        Assert.True(spot.transform.Find("Tick").gameObject.activeSelf);
        Assert.InRange(clinic.heart.transform.localPosition.x, -100f, 219f);
        // 4.2 s after use, child 1 of the second menu is at y = -260.5 while menuOne's child 1 is
        // still at 0. After 2.8 s more, menuOne's child has reached the resting y of -8.5.
        Host.Run(4.2f);
        Assert.False(clinic.stethescope.gameObject.activeSelf || clinic.heart.activeSelf);
        Assert.Equal(-260.5f, clinic.menuSecond.GetChild(1).localPosition.y, 3);
        Assert.Equal(0f, clinic.menuOne.GetChild(1).localPosition.y);
        Host.Run(2.8f);
        Assert.Equal(-8.5f, clinic.menuOne.GetChild(1).localPosition.y, 3);
        Scene.Done(scope, clinic.itemSelect);
    }

    [Fact]
    public void MagnifierFindsSixLice()
    {
        clinic.liceSound = new[] { Resources.Load<AudioClip>("louse") };
        clinic.magnifier.gameObject.SetActive(false);
        Item glass = Tool("Magnifier", clinic.Magnifier);
        for (int i = 0; i < 3; i++)
        {
            Scene.Obj("Louse" + i, clinic.nose);
        }
        Scene.Use(glass, Scene.Target("Nose"));
        Assert.True(clinic.magnifier.gameObject.activeSelf);
        Assert.Contains("liceBgSound", Host.Sounds);
        // Each louse is clicked once per round. In the first round only Louse2 is still active
        // after its click, and in the second round every click leaves its louse hidden, giving six
        // clicks in all.
        for (int round = 0; round < 2; round++)
        {
            for (int i = 0; i < 3; i++)
            {
                clinic.BeeClicked("Louse" + i);
                Assert.Equal(round == 0 && i == 2, clinic.nose.GetChild(i).gameObject.activeSelf);
            }
            Host.Run(1.5f);
        }
        // After 1.5 s past the last click, the magnifier closes.
        Assert.False(clinic.magnifier.gameObject.activeSelf);
        Scene.Done(glass, clinic.itemSelect);
    }

    [Fact]
    public void ScannerShowsTheBonesAndTheFifthEndsTheScene()
    {
        clinic.scanner.localPosition = new Vector3(900f, 0f, 0f);
        clinic.scannerStartButton.AddComponent<Button>();
        clinic.scannerStartButton.AddComponent<Animator>();
        // Five empty clip slots are filled one at a time inside the loop, before each bone is
        // placed.
        clinic.bonseCompleteSound = new AudioClip[5];
        clinic.ScannerButtonClicked();
        Host.Run(0.8f);
        Assert.Equal(0f, clinic.scanner.localPosition.x, 3);
        clinic.StartScanner();
        Host.Run(5.6f);
        Assert.Equal(0f, clinic.mask.GetComponent<Image>().color.a);
        Assert.True(clinic.bones.activeSelf && clinic.scannerHelp.activeSelf);
        GameObject skeleton = Scene.Target("Skeleton");
        for (int i = 1; i <= 5; i++)
        {
            clinic.bonseCompleteSound[i - 1] = Resources.Load<AudioClip>("bone" + i);
            // Bone i gets a place under scanResult with a disabled Image, a child named i and an
            // inactive Particle. Dropping tool i on the skeleton for 0.7 s enables that place and
            // plays bone i.
            Transform place = Scene.Obj(i.ToString(), clinic.scanResult).transform;
            place.gameObject.AddComponent<Image>().enabled = false;
            Scene.Obj(i.ToString(), place);
            Scene.Obj("Particle", place, false);
            Scene.Use(Scene.Tool(clinic, i.ToString(), clinic.ReplaceBones), skeleton, 0.7f);
            Assert.True(place.GetComponent<Image>().enabled);
            Assert.Contains("bone" + i, Host.Sounds);
            // Only the fifth bone shows nextSceneButton.
            Assert.Equal(i == 5, clinic.nextSceneButton.activeSelf);
        }
        Host.Run(0.3f);
        Assert.True(elephant.happy.activeSelf);
        // 0.3 s after the fifth bone the elephant is happy and the scanner has moved off to x =
        // -1300.
        Assert.Equal(-1300f, clinic.scanner.localPosition.x, 3);
        Scene.NoErrors();
    }

    [Fact]
    public void LightTurnsOffAndOnAndTheHammerShows()
    {
        clinic.lightRay.SetActive(true);
        // Despite its name, OnButtonClicked switches the light off: ray, base and on button are
        // hidden and the off button is shown within 0.4 s. OffButtonClicked reverses this with the
        // ray back at full alpha.
        clinic.OnButtonClicked();
        Host.Run(0.4f);
        Assert.False(clinic.lightRay.activeSelf || clinic.lightBase.activeSelf || clinic.onButton.activeSelf);
        Assert.True(clinic.offButton.activeSelf);
        clinic.OffButtonClicked();
        Host.Run(0.4f);
        Assert.True(clinic.lightRay.activeSelf && clinic.onButton.activeSelf);
        Assert.Equal(1f, clinic.lightRay.GetComponent<Image>().color.a);
        clinic.HammerButtonClicked();
        Assert.True(clinic.hammer.activeSelf);
    }

    [Fact]
    public void TheFinalPartBringsTheScannerThenTheSpaIsUnlocked()
    {
        clinic.scanner.localPosition = new Vector3(900f, 0f, 0f);
        clinic.NextButtonClicked();
        Assert.True(clinic.finalScene.activeSelf);
        // The scanner stays at x = 900 for at least 1.1 s after NextButtonClicked and reaches 0 by
        // 2.1 s.
        Host.Run(1.1f);
        Assert.Equal(900f, clinic.scanner.localPosition.x);
        Host.Run(1f);
        Assert.Equal(0f, clinic.scanner.localPosition.x, 3);
        clinic.NextSceneButtonClicked();
        Host.Frame();
        // NextSceneButtonClicked stores Spa = 1. Once a LoadingSceneScript is made and 2.1 s pass,
        // the active scene is SelectionScene.
        Assert.Equal(1, PlayerPrefs.GetInt("Spa"));
        Scene.Make<LoadingSceneScript>();
        Host.Run(2.1f);
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);
    }
}
