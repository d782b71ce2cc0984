/*
 * Animates the elephant character with LeanTween tweens and Invoke timers. Start begins the ear
 * flaps, a delayed blink and an endless trunk sway, and Update turns the eyes toward the pointer
 * every frame. TrunkAnimation swaps in another trunk sprite and sounds a call. It then schedules
 * TrunkAnimationClose, which restores the trunk and the normal face. The expression methods each
 * show one of four face objects and decide whether the blink object stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Elephant : ElephantCharacterScripts
{
    public GameObject leftEar;
    public GameObject rightEar;
    public GameObject blink;
    public GameObject head;
    public GameObject eyeClose;

    // Sound
    public Sfx sfx;
    public AudioClip elephantSound;

    [Header("Sprite Normal")]
    public GameObject normal;

    [Header("Sprite Sad")]
    public GameObject sad;

    [Header("Sprite Pain")]
    public GameObject pain;

    [Header("Sprite Happy")]
    public GameObject happy;

    // Trunk
    [Header("Trunk")]
    public Image trunkImage;
    public Sprite trunkSprite;
    public Sprite orignalSprite;

    // Start is called before the first frame update
    void Start()
    {
        EarMovement();
        // Invoke looks methods up by name as a string, so renaming BlinkAnimation would silently
        // stop this call.
        Invoke("BlinkAnimation", 0.25f);
        TrunkMoveRepeat();
    }

    // Update is called once per frame
    void Update()
    {
        // Reads the pointer every frame, so the eyes follow it without any click.
        OnLookLeft(); 
    }

    public override void BlinkAnimation()
    {
        blink.SetActive(true);
        blink.GetComponent<Animator>().enabled = true;
    }

    public void TrunkMoveRepeat()
    {
        // A loop count of -1 makes the sway run forever; this is the tween that TrunkAnimation
        // pauses and TrunkAnimationClose resumes.
        LeanTween.rotate(trunkImage.gameObject, new Vector3(0, 0, 6), 0.85f).setLoopPingPong(-1);
    }

    public override void EarMovement()
    {
        LeanTween.rotate(leftEar, new Vector3(0, -30, 0), 0.25f)
            .setLoopPingPong(3)
            .setEaseLinear();
        LeanTween.rotate(rightEar, new Vector3(0, -30, 0), 0.25f)
            .setLoopPingPong(3)
            .setEaseLinear();

        // Calls itself again by name, so once started the flap repeats every 8.75 s. Each extra
        // outside call starts another chain running alongside the first.
        Invoke("EarMovement", 8.75f);
    }

    public override void TrunkAnimation()
    {
        sfx.PlaySoundEffect(elephantSound);
        // Pausing the idle sway and clearing its angle keeps the swapped trunk sprite upright.
        LeanTween.pause(trunkImage.gameObject);
        trunkImage.transform.localEulerAngles = Vector3.zero;
        trunkImage.sprite = trunkSprite;
        // Resizes the image to the new sprite's own pixel size, so trunk sprites of different
        // sizes are not stretched.
        trunkImage.SetNativeSize();
        // Reverts after 2 s, resumes the sway and also resets the face to normal.
        Invoke("TrunkAnimationClose", 2f);
    }

    public void TrunkAnimationClose()
    {
        LeanTween.resume(trunkImage.gameObject);
        trunkImage.sprite = orignalSprite;
        trunkImage.SetNativeSize();
        // Also brings back the normal face, even if a sad, pain or happy face was showing when the
        // trunk call began.
        ElephantNormal();
    }

    public void TrunkLeftRightMove()
    {
        // This tween is separate from the endless sway on the same object, and it stops after six
        // back-and-forth passes.
        LeanTween.rotate(trunkImage.gameObject, new Vector3(0, 0, 5), 0.45f)
            .setLoopPingPong(6);
    }

    public void OnPointerDown()
    {
        EyeBowlAnimation();
    }

    public void OnPointerUp()
    {
        ResetEyePosition();
    }

    public override void ElephantHeadAnimation()
    {
        LeanTween.rotate(head, new Vector3(0, 0, 5), 0.45f)
            .setLoopPingPong(3)
            .setEaseLinear();


        // Reschedules itself every 12 s in the same way as EarMovement; nothing in this class
        // starts the first call.
        Invoke("ElephantHeadAnimation", 12f);
    }

    public void HeadAnimation()
    {
        
    }

    public override void EyeCloseAnimation()
    {
        eyeClose.SetActive(true);
    }

    public override void EyeOpenAnimation()
    {
        eyeClose.SetActive(false);
    }

    public void ElephantNormal()
    {
        normal.SetActive(true);
        sad.SetActive(false);
        happy.SetActive(false);
        pain.SetActive(false);
        // The blink object is shown for the normal and happy faces only. Its Animator is not
        // turned on here, so after BlinkOffAnimation the blink appears but stays still.
        blink.SetActive(true);
    }

    public void ElephantSad()
    {
        normal.SetActive(false);
        sad.SetActive(true);
        happy.SetActive(false);
        pain.SetActive(false);
        blink.SetActive(false);
    }

    public void ElephantPain()
    {
        normal.SetActive(false);
        sad.SetActive(false);
        happy.SetActive(false);
        pain.SetActive(true);
        blink.SetActive(false);
    }

    public void ElephantHappy()
    {
        normal.SetActive(false);
        sad.SetActive(false);
        happy.SetActive(true);
        pain.SetActive(false);
        blink.SetActive(true);
    }

    public void HeadRotateLeft()
    {
       
    }

    public void HeadLeftReset()
    {
        LeanTween.rotate(head, new Vector3(0, 0, 0), 0.25f).setEaseLinear();
    }

    public override void BlinkOffAnimation()
    {
        blink.SetActive(false);
        // Turns off both the object and its Animator; BlinkAnimation turns both back on.
        blink.GetComponent<Animator>().enabled = false;
    }
}
