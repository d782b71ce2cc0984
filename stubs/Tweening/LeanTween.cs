// Stand-in for the LeanTween library (LeanTween, LTDescr, LTSeq): only the members the scripts
// call, written from those calls and run by the shared tween core on scaled time.
using System;
using TweenCore;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr : ValueTween
{
    Sprite[] frames;
    float frameRate = 10f;

    /// <summary>What setOnUpdate reports for a ratio: the ratio, or a value tween's value.</summary>
    internal Func<float, float> report = r => r;

    internal static LTDescr Make(GameObject owner, float time, Action begin, Action<float> apply)
    {
        var tween = new LTDescr { owner = owner, duration = time, begin = begin, apply = apply };
        return TweenRunner.Add(tween);
    }

    internal static LTDescr Play(RectTransform rect, Sprite[] sprites)
    {
        Image image = rect.GetComponent<Image>();
        LTDescr tween = Make(rect.gameObject, 0f, null, r => image.sprite = sprites[Math.Min((int)(r * sprites.Length), sprites.Length - 1)]);
        tween.frames = sprites;
        return tween.setFrameRate(tween.frameRate);
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        Action<float> set = apply;
        apply = r =>
        {
            set?.Invoke(r);
            onUpdate(report(r));
        };
        return this;
    }

    /// <summary>
    /// To the target and back, loops times; -1 or no count for ever.
    /// </summary>
    public LTDescr setLoopPingPong(int loops = -1)
    {
        pingPong = true;
        passes = loops < 0 ? -1 : loops * 2;
        return this;
    }

    /// <summary>
    /// Runs again from the start, loops times in all; -1 for ever.
    /// </summary>
    public LTDescr setLoopCount(int loops)
    {
        passes = loops;
        return this;
    }

    /// <summary>
    /// For play: one sprite each 1/frameRate seconds.
    /// </summary>
    public LTDescr setFrameRate(float frameRate)
    {
        this.frameRate = frameRate;
        duration = frames.Length / frameRate;
        return this;
    }

    public LTDescr setEaseLinear() { return With(TweenCore.Ease.Linear); }
    public LTDescr setEaseInOutSine() { return With(TweenCore.Ease.InOutSine); }
    public LTDescr setEaseOutBack() { return With(TweenCore.Ease.OutBack); }
    public LTDescr setEaseInBack() { return With(TweenCore.Ease.InBack); }
    public LTDescr setEaseInOutBack() { return With(TweenCore.Ease.InOutBack); }

    LTDescr With(Func<float, float> curve)
    {
        ease = curve;
        return this;
    }
}

public class LTSeq : SequenceJob
{
    public LTSeq append(float delay)
    {
        Add(delay);
        return this;
    }

    public LTSeq append(Action callback)
    {
        Add(callback);
        return this;
    }

    public LTSeq append(LTDescr tween)
    {
        Add(tween);
        return this;
    }
}

public static class LeanTween
{
    public static LTSeq sequence(bool initSequence = true)
    {
        return TweenRunner.Add(new LTSeq());
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return LTDescr.Make(null, delayTime, null, null).setOnComplete(callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return LTDescr.Make(gameObject, delayTime, null, null).setOnComplete(callback);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = LTDescr.Make(gameObject, time, null, null);
        tween.report = r => from + (to - from) * r;
        return tween;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        return LTDescr.Make(gameObject, time, () => from = t.localScale, r => t.localScale = Vector3.Lerp(from, to, r));
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return LTDescr.Make(gameObject, time, () => from = t.localScale.x,
            r => t.localScale = new Vector3(from + (to - from) * r, t.localScale.y, t.localScale.z));
    }

    /// <summary>
    /// Turns the local Euler angles to the ones given.
    /// </summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        return LTDescr.Make(gameObject, time, () => from = t.localEulerAngles, r => t.localEulerAngles = Vector3.Lerp(from, to, r));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector2 from = new Vector2();
        return LTDescr.Make(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition,
            r => rectTrans.anchoredPosition = Vector3.Lerp(from, to, r));
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Axis(rectTrans.gameObject, 0, to, time);
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Axis(rectTrans.gameObject, 1, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        return LTDescr.Make(gameObject, time, () => from = t.localPosition, r => t.localPosition = Vector3.Lerp(from, to, r));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, 0, to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Axis(gameObject, 1, to, time);
    }

    /// <summary>
    /// Moves one axis (0 for x, 1 for y) of the local position, which is also the anchored one.
    /// </summary>
    static LTDescr Axis(GameObject gameObject, int axis, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return LTDescr.Make(gameObject, time, () => from = axis == 0 ? t.localPosition.x : t.localPosition.y, r =>
        {
            Vector3 p = t.localPosition;
            float v = from + (to - from) * r;
            t.localPosition = axis == 0 ? new Vector3(v, p.y, p.z) : new Vector3(p.x, v, p.z);
        });
    }

    /// <summary>
    /// Fades the alpha of the Image on the RectTransform.
    /// </summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Image image = rectTrans.GetComponent<Image>();
        float from = 0f;
        return LTDescr.Make(rectTrans.gameObject, time, () => from = image.color.a, r =>
        {
            Color c = image.color;
            image.color = new Color(c.r, c.g, c.b, from + (to - from) * r);
        });
    }

    /// <summary>
    /// Steps the Image on the RectTransform through the sprites.
    /// </summary>
    public static LTDescr play(RectTransform rectTransform, Sprite[] sprites)
    {
        return LTDescr.Play(rectTransform, sprites);
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (TweenJob job in TweenRunner.Jobs)
        {
            if (job is LTDescr && ReferenceEquals(job.owner, gameObject))
            {
                job.done = true;
            }
        }
    }

    public static void cancelAll()
    {
        foreach (TweenJob job in TweenRunner.Jobs)
        {
            if (job is LTDescr || job is LTSeq)
            {
                job.done = true;
            }
        }
    }

    /// <summary>
    /// One GameObject's tweens stop where they are.
    /// </summary>
    public static void pause(GameObject gameObject)
    {
        foreach (TweenJob job in TweenRunner.Jobs)
        {
            if (job is LTDescr && ReferenceEquals(job.owner, gameObject))
            {
                job.paused = true;
            }
        }
    }

    /// <summary>
    /// One GameObject's paused tweens go on from where they stopped.
    /// </summary>
    public static void resume(GameObject gameObject)
    {
        foreach (TweenJob job in TweenRunner.Jobs)
        {
            if (job is LTDescr && ReferenceEquals(job.owner, gameObject))
            {
                job.paused = false;
            }
        }
    }
}
