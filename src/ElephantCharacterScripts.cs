/*
 * Base class for elephant characters. It holds the two eyeball transforms and leaves the animation
 * hooks to subclasses. It turns and moves the eyes toward the pointer, snaps them to fixed look
 * positions, and restores them to positions saved earlier. StartScreen must run before
 * ResetEyePosition; otherwise the saved fields keep their default of zero and the eyes jump to the
 * local origin.
 */
using UnityEngine;

public abstract class ElephantCharacterScripts : MonoBehaviour
{
    public Transform eyeBallLeft;
    public Transform eyeBallRight;

    public RectTransform rectTransform;

    private Vector3 eyeballLeftPos;
    private Vector3 eyeballRightPos;

    public abstract void BlinkAnimation();
    public abstract void BlinkOffAnimation();
    public abstract void EarMovement();
    public abstract void TrunkAnimation();
    public abstract void ElephantHeadAnimation();
    public abstract void EyeCloseAnimation();
    public abstract void EyeOpenAnimation();

    public void StartScreen()
    {            
        eyeballLeftPos = eyeBallLeft.localPosition;
        eyeballRightPos = eyeBallRight.localPosition;
    }

    public void EyeBowlAnimation()
    {
     
    }

    public void OnLookLeft()
    {
        var dir = Input.mousePosition;
        var cam = Camera.main;
        float x = dir.x;
        float y = dir.y;
        // Uses the distance in depth between this object and the camera, so the converted point
        // lands at the character's depth. It needs a camera tagged MainCamera.
        float z = transform.position.z - Camera.main.transform.position.z;
        Vector3 pos = cam.ScreenToWorldPoint(new Vector3(x, y, z));
        // Each eye turns toward the pointer from its own place on the screen.
        Vector3 left = dir - eyeBallLeft.position, right = dir - eyeBallRight.position;
        // Atan2 measures the angle from the +x axis, and subtracting 90° aims the eye's local up
        // axis at the pointer. For a pointer straight above the eye, the offset is (0, d), so
        // Atan2 gives 90° and the rotation is 0°.
        eyeBallLeft.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(left.y, left.x) * Mathf.Rad2Deg - 90f);
        eyeBallRight.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg - 90f);

        // Both eyeballs receive the same position.
        eyeBallLeft.localPosition = pos;
        eyeBallRight.localPosition = pos;
    }

    public void OnLookRight()
    {
        eyeBallRight.localPosition = new Vector3(4f, -6f);
        eyeBallLeft.localPosition = new Vector3(4f, -6f);
        // Returns the eyes to the other fixed pose after 1.5 s; the method name is passed as a
        // string.
        Invoke("OnLookLeftOn", 1.5f);
    }

    public void OnLookLeftOn()
    {
        eyeBallRight.localPosition = new Vector3(-3.5f, -5.9f);
        eyeBallLeft.localPosition = new Vector3(-3.5f, -5.9f);
    }

    public void ResetEyePosition()
    {
        eyeBallRight.localPosition = eyeballRightPos;
        eyeBallLeft.localPosition = eyeballLeftPos;
    }
}
