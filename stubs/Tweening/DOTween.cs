// Stand-in for the DOTween library (namespace DG.Tweening): only the members the scripts call,
// written from those calls and run by the shared tween core on scaled time.
using System;
using TweenCore;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Yoyo }

    public enum Ease { Linear }

    public class Tween : ValueTween
    {
        /// <summary>
        /// loops passes in all, each Yoyo pass turned round; -1 for ever.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            passes = loops;
            pingPong = loopType == LoopType.Yoyo;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            // The ease argument is ignored, so every tween here runs linear, even without SetEase;
            // DOTween's default ease is OutQuad.
            this.ease = TweenCore.Ease.Linear;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween OnStart(TweenCallback action)
        {
            onStart = () => action();
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = () => action();
            return this;
        }
    }

    public class Tweener : Tween
    {
        internal static Tweener Make(Component target, float duration, Action begin, Action<float> apply)
        {
            return TweenRunner.Add(new Tweener { owner = target.gameObject, duration = duration, begin = begin, apply = apply });
        }
    }

    public class Sequence : SequenceJob
    {
        public Sequence AppendInterval(float interval)
        {
            Add(interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Add(new Action(callback));
            return this;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return TweenRunner.Add(new Sequence());
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            // Lerps local Euler angles axis by axis, unlike DOTween's DORotate, which turns the
            // world rotation the short way: from 350 to 10 degrees this sweeps 340, not 20.
            return Tweener.Make(target, duration, () => from = target.localEulerAngles, r => target.localEulerAngles = Vector3.Lerp(from, endValue, r));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Tweener.Make(target, duration, () => from = target.localScale, r => target.localScale = Vector3.Lerp(from, endValue, r));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Make(target, duration, () => from = target.localPosition.y, r =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, from + (endValue - from) * r, p.z);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Make(target, duration, () => from = target.color.a, r =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, from + (endValue - from) * r);
            });
        }

        /// <summary>
        /// Ends the tweens of the target's GameObject where they are.
        /// </summary>
        public static int DOKill(this Component target)
        {
            int killed = 0;
            foreach (TweenJob job in TweenRunner.Jobs)
            {
                // Matches by GameObject, so a DOKill through the Transform also stops a DOFade on
                // that object's Image; DOTween kills only tweens whose target is the component
                // given.
                if (job is Tween && !job.done && ReferenceEquals(job.owner, target.gameObject))
                {
                    job.done = true;
                    killed++;
                }
            }
            return killed;
        }
    }
}
