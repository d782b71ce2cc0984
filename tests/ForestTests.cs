/*
 * Drives the forest step through its tools in turn. The constructor builds the forest scene with
 * its elephant, wings, bugs, nets and tool buttons. Each test then adds the one tool it needs,
 * uses it on its target and runs the clock on. Tools binds the tool's trigger to a forest handler
 * and sets the forest's tool list to that tool plus two locked ones, so Done can check that
 * finishing a step ticks the tool and opens only the next one. xUnit makes a new instance for each
 * test, so every test gets its own forest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ForestTests
{
    /// <summary>
    /// Built by the constructor for each test; the tests read and set its fields directly.
    /// </summary>
    readonly ForestSceneScript forest;
    /// <summary>
    /// The elephant lives on the forest's own object; tests read its faces after each step.
    /// </summary>
    readonly Elephant elephant;

    public ForestTests()
    {
        // Resets the world so nothing from an earlier test remains. Make runs the lambda while the
        // forest's object is still inactive, so everything wired below is in place before the
        // object is activated.
        Scene.Open("ForestScene");
        // Captured inside the lambda because a readonly field cannot be assigned there; it is
        // copied to elephant once Make returns.
        Elephant onForest = null;
        forest = Scene.Make<ForestSceneScript>("Forest", null, f =>
        {
            // Scene.Add fills the elephant's unset public fields, so blink already exists and only
            // needs its Animator.
            onForest = Scene.Add<Elephant>(f.gameObject);
            onForest.blink.AddComponent<Animator>();
            // Two wing pairs: wing1 holds A and C, and wing2 holds B and D. The start test checks
            // wing1[0] at 0.05 s and wing2[1] 0.1 s later.
            f.wing1 = new[] { Scene.Obj("Wing A"), Scene.Obj("Wing C") };
            f.wing2 = new[] { Scene.Obj("Wing B"), Scene.Obj("Wing D") };
            f.bugs = new RectTransform[2];
            for (int i = 0; i < 2; i++)
            {
                // Each bug is a target with an Image and a BoxCollider2D under the forest's bug
                // parent, plus an Animator. These are the parts the spray test expects to be
                // switched off.
                GameObject bug = Scene.Target("Bug" + i, f.bug);
                bug.AddComponent<Animator>();
                f.bugs[i] = (RectTransform)bug.transform;
            }
            f.nets = new GameObject[4];
            f.ingSprite = new Sprite[5];
            for (int i = 0; i < 4; i++)
            {
                f.nets[i] = Scene.Obj("Net" + i);
                Scene.Obj("Button" + i, f.buttons);
                f.ingSprite[i] = Resources.Load<Sprite>("ing" + i);
            }
            // help starts hidden so the start test can see the forest reveal it once the buttons
            // have dropped in.
            f.help.gameObject.SetActive(false);
            // The filler starts at y -100. The cloth test expects partial rubbing to raise it into
            // the -70 to -50 range.
            f.progressBarFiller.localPosition = new Vector3(0f, -100f, 0f);
        });
        elephant = onForest;
    }

    /// <summary>
    /// Builds the tool in its own slot, bound to handler, then replaces forest.ing with this tool
    /// followed by two locked ones. Done later reads indexes 1 and 2 of that array.
    /// </summary>
    Item Tools(string name, UnityEngine.Events.UnityAction<GameObject> handler, params string[] children)
    {
        Item tool = Scene.Tool(forest, name, handler, children);
        forest.ing = Scene.Pair(tool);
        return tool;
    }

    void Done(Item tool)
    {
        Scene.Done(tool, forest.ing);
        // Besides the tick and opened-next checks, the next tool's image must now carry the sprite
        // named ing1, which is ingSprite[1] as loaded in the constructor.
        Assert.Equal("ing1", forest.ing[1].GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void StartFlapsBeesTurnsBugsBuzzesAndDropsTheTools()
    {
        // Bug 0 starts on the left and bug 1 on the right with a flipped scale. After the first
        // update each faces by side: left gives -1 and right gives 1.
        forest.bugs[0].localPosition = new Vector3(-500f, 0f, 0f);
        forest.bugs[1].localPosition = new Vector3(400f, 0f, 0f);
        forest.bugs[1].localScale = new Vector3(-1f, 1f, 1f);
        // Only the first 0.05 s has run, yet the tray is already at x 750.
        Host.Run(0.05f);
        Assert.Equal(750f, forest.tray.transform.localPosition.x);
        Assert.InRange(forest.wing1[0].transform.localEulerAngles.x, 1f, 39f);
        Assert.Equal(-1f, forest.bugs[0].localScale.x);
        Assert.Equal(1f, forest.bugs[1].localScale.x);
        Host.Run(0.1f);
        Assert.InRange(forest.wing2[1].transform.localEulerAngles.x, 1f, 39f);

        Host.Run(0.5f);
        Transform buttons = forest.buttons;
        // Part way through, button 0 sits lower than button 3, so the buttons drop in one after
        // another.
        Assert.True(buttons.GetChild(0).localPosition.y < buttons.GetChild(3).localPosition.y);
        // Exactly one buzz within the first 0.65 s.
        Assert.Single(Host.Sounds.FindAll(s => s == "beeBuzzSound"));
        Host.Run(0.9f);
        // By 0.05 + 0.1 + 0.5 + 0.9 = 1.55 s the last button has settled at y -18.5.
        Assert.Equal(-18.5f, buttons.GetChild(3).localPosition.y, 3);
        Assert.True(forest.help.gameObject.activeSelf);
        Host.Run(7f);
        // Seven more seconds, about 8.55 s in all, bring a second buzz, so the buzz repeats.
        Assert.Equal(2, Host.Sounds.FindAll(s => s == "beeBuzzSound").Count);
        Scene.NoErrors();
    }

    [Fact]
    public void ScissorsCutTheNetsSpotBySpot()
    {
        // The spots are named out of order; array order, not the names, sets the cutting order.
        string[] names = { "Scissor One", "Scissor Three", "Scissor Two" };
        forest.scissors = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            forest.scissors[i] = Scene.Target(names[i]);
            Scene.Obj("Scissors", forest.scissors[i].transform).AddComponent<Image>().enabled = false;
            // Only the first spot's collider is on, so the spots can only be cut in array order.
            forest.scissors[i].GetComponent<BoxCollider2D>().enabled = i == 0;
        }
        Item scissors = Tools("Scissors", forest.Scissor);
        Host.Frame();

        // Cutting spot 0 hides net 0 and the spot, and sends the scissors back to local zero in
        // its slot, still draggable. It also enables only the next spot's collider.
        Scene.Use(scissors, forest.scissors[0], 1f);
        Assert.False(forest.nets[0].activeSelf || forest.scissors[0].activeSelf);
        Assert.True(scissors.gameObject.activeSelf && scissors.canDrag);
        Assert.Equal(Vector3.zero, scissors.transform.localPosition);
        Assert.True(forest.scissors[1].GetComponent<BoxCollider2D>().enabled);
        Assert.False(forest.scissors[2].GetComponent<BoxCollider2D>().enabled);

        // Spot 1 removes net 1 alone. Spot 2 then removes the last two nets, so the four nets fall
        // in three cuts.
        Scene.Use(scissors, forest.scissors[1], 1f);
        Assert.False(forest.nets[1].activeSelf);
        Assert.True(forest.nets[2].activeSelf);
        Scene.Use(scissors, forest.scissors[2], 2.5f);
        Assert.False(forest.nets[2].activeSelf || forest.nets[3].activeSelf);
        // After the last cut the elephant looks normal again and the scissors are locked.
        Assert.True(elephant.normal.activeSelf);
        Assert.False(scissors.canDrag);
        Done(scissors);
    }

    [Fact]
    public void SprayKnocksTheBugsDownOneBySpray()
    {
        Item spray = Tools("Spray", forest.SprayOnBugs, "Particles");
        Host.Run(0.5f);
        // Sprays bug 0 and lets 0.4 s pass. The wing angle saved next must not change over the
        // following 0.05 s.
        Scene.Use(spray, forest.bugs[0].gameObject, 0.4f);
        Vector3 wing = forest.wing1[0].transform.localEulerAngles;
        Host.Run(0.05f);
        RectTransform bug = forest.bugs[0];
        // The fallen bug loses its Animator and collider and lies at y -230, tilted 145 degrees.
        // Bug 1 still animates and the spray stays usable.
        Assert.False(bug.GetComponent<Animator>().enabled || bug.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(-230f, bug.localPosition.y);
        Assert.Equal(145f, bug.eulerAngles.z);
        Assert.Equal(wing, forest.wing1[0].transform.localEulerAngles);
        Assert.True(forest.bugs[1].GetComponent<Animator>().enabled);
        Assert.True(spray.canDrag);

        Scene.Use(spray, forest.bugs[1].gameObject, 1.2f);
        // After the second spray both bugs are destroyed, so UnityEngine.Object's bool conversion
        // reads false for each.
        Assert.False(forest.bugs[0] || forest.bugs[1]);
        Assert.Equal("ing1", spray.GetComponent<Image>().sprite.name);
        Done(spray);
        // With the bugs gone the buzzing stops: eight more seconds add no buzz, unlike the start
        // test's second buzz at about 8.5 s.
        int buzzes = Host.Sounds.FindAll(s => s == "beeBuzzSound").Count;
        Host.Run(8f);
        Assert.Equal(buzzes, Host.Sounds.FindAll(s => s == "beeBuzzSound").Count);
        Scene.NoErrors();
    }

    [Fact]
    public void PluckerTakesNailsAndGlassToTheTrayAndTheSixthEndsTheStep()
    {
        // The Nail and Glass children show what the plucker is holding; both start hidden.
        Item plucker = Tools("Plucker", forest.PluckerItems, "Nail", "Glass");
        plucker.transform.Find("Nail").gameObject.SetActive(false);
        plucker.transform.Find("Glass").gameObject.SetActive(false);
        // The plate is where a caught item is dropped. Each of the six nails also gets a hidden
        // copy with the same name on the tray.
        GameObject plate = Scene.Target("Plate");
        GameObject glass = Scene.Target("Glass1");
        var nails = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            nails[i] = Scene.Target("Nail" + i);
            Scene.Obj(nails[i].name, forest.tray.transform, false);
        }
        Host.Frame();

        Host.Press(plucker.gameObject);
        // Touching the glass takes it into the plucker. The glass hides, the plucker's Glass child
        // shows, the elephant shows pain, and the tray starts moving in from 750.
        Host.Touch(plucker.gameObject, glass);
        Host.Run(0.3f);
        Assert.True(plucker.transform.Find("Glass").gameObject.activeSelf);
        Assert.False(glass.activeSelf);
        Assert.True(elephant.pain.activeSelf);
        Assert.InRange(forest.tray.transform.localPosition.x, -1f, 749f);
        // Letting go while holding the glass puts it back and empties the plucker.
        Host.Release(plucker.gameObject);
        Assert.True(glass.activeSelf);
        Assert.False(plucker.transform.Find("Glass").gameObject.activeSelf);
        // Picking up glass leaves the plucker's collider off; only EnableBoxColliders, which no
        // script calls, turns it back on, so the test calls it as the scene would.
        Assert.False(plucker.GetComponent<BoxCollider2D>().enabled);
        forest.EnableBoxColliders();

        // A single press is held across all six nails.
        Host.Press(plucker.gameObject);
        for (int i = 0; i < 6; i++)
        {
            // The plucker, empty, places nothing on the plate.
            Host.Touch(plucker.gameObject, plate);
            Host.Run(0.3f);
            Host.Touch(plucker.gameObject, nails[i]);
            Host.Run(0.5f);
            Assert.True(plucker.transform.Find("Nail").gameObject.activeSelf);
            Assert.Equal("pluckerCatch", plucker.GetComponent<Image>().sprite.name);
            // While a nail is held, the tray comes in to x 0 within 0.5 s. After the drop it
            // returns to 750 within 0.6 s.
            Assert.Equal(0f, forest.tray.transform.localPosition.x, 3);
            Host.Touch(plucker.gameObject, plate);
            Host.Run(0.6f);
            // Each drop reveals that nail's copy on the tray.
            Assert.True(forest.tray.transform.Find(nails[i].name).gameObject.activeSelf);
            Assert.False(plucker.transform.Find("Nail").gameObject.activeSelf);
            Assert.Equal(750f, forest.tray.transform.localPosition.x, 3);
            // Only the sixth drop makes the elephant sad.
            Assert.Equal(i == 5, elephant.sad.activeSelf);
        }
        Host.Run(0.5f);
        // Half a second after the sixth drop, the plucker is locked.
        Assert.False(plucker.canDrag);
        Done(plucker);
    }

    [Fact]
    public void ClothFillsTheBarAndClearsTheDust()
    {
        // There is no trigger handler here. Rubbing is handled by DustRemove, which is given the
        // forest to report to.
        Item cloth = Tools("Cloth", null);
        cloth.gameObject.AddComponent<DustRemove>().forestScene = forest;
        Image dust = forest.dustAplha.GetComponent<Image>();
        Host.Frame();
        Host.Press(cloth.gameObject);
        // Twenty drags with growing offsets, one frame each, fill only part of the bar.
        for (int i = 0; i < 20; i++)
        {
            Host.Drag(cloth.gameObject, new Vector2(10f * i, 0f));
            Host.Frame();
        }
        Assert.True(forest.progressBar.activeSelf);
        // From -100 the filler has risen to between -70 and -50, and dust particles have been
        // spawned under dustParent.
        Assert.InRange(forest.progressBarFiller.localPosition.y, -70f, -50f);
        Assert.True(forest.dustParent.childCount > 0);
        Host.Release(cloth.gameObject);
        // Releasing leaves dustAplha partly faded. The alpha then holds for 0.7 s while the
        // particles are cleared.
        float alpha = dust.color.a;
        Assert.InRange(alpha, 0.1f, 0.99f);
        Host.Run(0.7f);
        Assert.Equal(alpha, dust.color.a);
        Assert.Equal(0, forest.dustParent.childCount);

        Host.Press(cloth.gameObject);
        // Forty more drags finish the bar. It hides, the cloth's image becomes ing3, and help
        // moves to (51, -147) and shows.
        for (int i = 0; i < 40; i++)
        {
            Host.Drag(cloth.gameObject, new Vector2(10f * i, 0f));
            Host.Frame();
        }
        Host.Release(cloth.gameObject);
        Host.Run(1.2f);
        Assert.False(forest.progressBar.activeSelf);
        Assert.Equal(0, forest.dustParent.childCount);
        Assert.Equal("ing3", cloth.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector3(51f, -147f, 0f), forest.help.localPosition);
        Assert.True(forest.help.gameObject.activeSelf);
        Done(cloth);
    }

    [Fact]
    public void RubbingFadesTheDustAndFillsTheBar()
    {
        Item water = Tools("Water", null);
        // Water works on trigger stay rather than on release: RemoveDusts runs on each frame that
        // the water keeps touching the dust.
        water.onTriggerStay.AddListener(forest.RemoveDusts);
        GameObject dust = Scene.Target("Dust");
        Host.Frame();
        Host.Press(water.gameObject);
        Host.Touch(water.gameObject, dust);
        Host.Release(water.gameObject);
        int frames = 0;
        // The loop stops when the bar hides, with 20 frames as a guard. The bar must hide on frame
        // 7; the eyes are shut on frames 1 to 6 and open on frame 7.
        do
        {
            Host.Touch(water.gameObject, dust, true);
            Host.Frame();
            frames++;
            Assert.Equal(frames < 7, elephant.eyeClose.activeSelf);
        }
        while (forest.progressBar.activeSelf && frames < 20);
        Assert.Equal(7, frames);
        // Each frame lowers the dust alpha by 4/60, so after 7 frames it is 1 - 28/60, about
        // 0.533.
        Assert.Equal(1f - 7 * 4f / 60f, dust.GetComponent<Image>().color.a, 3);
        Host.Run(1f);
        Done(water);
    }

    [Fact]
    public void KeyOpensTheChainAndTheForestIsDone()
    {
        Item key = Tools("Key", forest.KeyUnlock);
        GameObject chainLock = Scene.Target("Lock");
        Host.Frame();
        // After using the key and 1.2 s, it sits in the lock at (41, -154) with the keyInLock
        // sprite.
        Scene.Use(key, chainLock, 1.2f);
        Assert.Equal("keyInLock", key.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector3(41f, -154f, 0f), key.transform.localPosition);
        Host.Run(0.6f);
        // The key has turned to -25 degrees by 0.6 s. Another 0.6 s hides the chain, makes the
        // elephant happy and opens the next tool, while the next button still waits.
        Assert.Equal(-25f, key.transform.localEulerAngles.z, 3);
        Host.Run(0.6f);
        Assert.False(forest.chain.gameObject.activeSelf);
        Assert.True(elephant.happy.activeSelf && Scene.Opened(forest.ing));
        Assert.False(forest.nextButton.activeSelf);
        // After 0.8 s more the tick and the next button show, and Clinic is saved as 1, the key
        // the picker reads to unlock its first scene.
        Host.Run(0.8f);
        Assert.True(Scene.Shown(key.transform.parent, "Tick"));
        Assert.True(forest.nextButton.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Clinic"));
        Scene.NoErrors();
    }

    [Fact]
    public void WashingKeepsTheToolDraggableAtItsPlace()
    {
        Item shower = Tools("Shower", forest.WashElephant);
        GameObject target = Scene.Target("Body");
        Host.Frame();
        Host.Press(shower.gameObject);
        // Checked straight after the touch with no time run: the shower stays draggable at (-42,
        // 44), and the body's collider is off.
        Host.Touch(shower.gameObject, target);
        Assert.True(shower.canDrag);
        Assert.False(target.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(new Vector3(-42f, 44f, 0f), shower.transform.localPosition);
    }

    [Fact]
    public void NextGoesBackToThePickerThroughTheLoadingScene()
    {
        Host.Frame();
        // The scene change only takes effect after a frame. The loading scene needs its script
        // made, then about 2 s before it passes on to SelectionScene.
        forest.NextButtonClicked();
        Host.Frame();
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        Scene.Make<LoadingSceneScript>();
        Host.Run(2.1f);
        Assert.Equal("SelectionScene", SceneManager.GetActiveScene().name);
    }
}
