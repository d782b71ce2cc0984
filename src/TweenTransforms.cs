using UnityEngine;

/// <summary>
/// The attention animation of a button that has just appeared.
/// </summary>
public class TweenTransforms : MonoBehaviour
{
    public void Begin()
    {
        // Pulses until the scene changes.
        LeanTween.scale(gameObject, new Vector3(1.15f, 1.15f, 1f), 0.45f).setLoopPingPong(-1).setEaseInOutSine();
    }
}
