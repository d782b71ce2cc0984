// Stand-in shared by the tween library stand-ins (LeanTween, DOTween, iTween): one runner that
// moves every tween on the engine stand-in's scaled time, frame by frame, and the easing curves.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TweenCore
{
    public abstract class TweenJob
    {
        /// <summary>The object whose tweens cancel, kill and pause look for; null for none.</summary>
        internal Object owner;
        internal bool done;
        internal bool paused;

        /// <summary>Held by a sequence until what was appended before it has finished.</summary>
        internal bool held;

        internal abstract void Step(float deltaTime);
    }

    /// <summary>
    /// Waits its delay, then moves a ratio from 0 to 1 over its duration through its ease; each
    /// pass after the first runs again, turned round when it ping-pongs. passes below 0 runs for
    /// ever.
    /// </summary>
    public class ValueTween : TweenJob
    {
        internal float delay;
        internal float duration;
        internal int passes = 1;
        internal bool pingPong;
        internal Func<float, float> ease = Ease.Linear;
        internal Action begin;
        internal Action<float> apply;
        internal Action onStart;
        internal Action onComplete;

        bool started;
        bool reversed;
        float elapsed;
        int passesDone;

        internal override void Step(float deltaTime)
        {
            if (!started)
            {
                delay -= deltaTime;
                if (delay > 0f)
                {
                    return;
                }
                deltaTime = -delay;
                started = true;
                begin?.Invoke();
                onStart?.Invoke();
            }
            elapsed += deltaTime;
            float ratio = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply?.Invoke(ease(reversed ? 1f - ratio : ratio));
            if (ratio < 1f)
            {
                return;
            }
            passesDone++;
            if (passes < 0 || passesDone < passes)
            {
                elapsed = 0f;
                reversed = pingPong && !reversed;
                return;
            }
            done = true;
            onComplete?.Invoke();
        }
    }

    /// <summary>
    /// Runs its steps one after another: a float waits, an Action runs, a tween starts when the
    /// steps before it have finished. A step appended while it runs goes at the end.
    /// </summary>
    public class SequenceJob : TweenJob
    {
        readonly Queue<object> steps = new Queue<object>();
        float waited;

        internal void Add(object step)
        {
            if (step is TweenJob tween)
            {
                tween.held = true;
            }
            steps.Enqueue(step);
            if (done)
            {
                done = false;
                TweenRunner.Add(this);
            }
        }

        internal override void Step(float deltaTime)
        {
            while (steps.Count > 0 && !done)
            {
                object step = steps.Peek();
                if (step is float wait)
                {
                    if (waited + deltaTime < wait)
                    {
                        waited += deltaTime;
                        return;
                    }
                    deltaTime -= wait - waited;
                    waited = 0f;
                    steps.Dequeue();
                }
                else if (step is TweenJob tween)
                {
                    tween.held = false;
                    if (!tween.done)
                    {
                        return;
                    }
                    steps.Dequeue();
                }
                else
                {
                    steps.Dequeue();
                    ((Action)step)();
                }
            }
            done = true;
        }
    }

    /// <summary>
    /// Lives on a GameObject of its own that scene loads keep; Host.Reset ends it with every tween.
    /// </summary>
    public class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<TweenJob> jobs = new List<TweenJob>();

        internal static List<TweenJob> Jobs
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("Tween Runner");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TweenRunner>();
                }
                return instance.jobs;
            }
        }

        internal static T Add<T>(T job) where T : TweenJob
        {
            Jobs.Add(job);
            return job;
        }

        void Update()
        {
            foreach (TweenJob job in jobs.ToArray())
            {
                if (!job.done && !ReferenceEquals(job.owner, null) && !job.owner)
                {
                    job.done = true;
                }
                if (job.done || job.paused || job.held)
                {
                    continue;
                }
                try
                {
                    job.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    job.done = true;
                    Debug.LogException(e);
                }
            }
            jobs.RemoveAll(j => j.done);
        }
    }

    public static class Ease
    {
        const float Overshoot = 1.70158f;

        public static float Linear(float t) { return t; }

        public static float InOutSine(float t) { return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f; }

        public static float InCubic(float t) { return t * t * t; }

        public static float OutCubic(float t) { return 1f - (1f - t) * (1f - t) * (1f - t); }

        public static float InBack(float t) { return (Overshoot + 1f) * t * t * t - Overshoot * t * t; }

        public static float OutBack(float t) { return 1f - InBack(1f - t); }

        public static float InOutBack(float t)
        {
            return t < 0.5f ? InBack(2f * t) / 2f : 0.5f + OutBack(2f * t - 1f) / 2f;
        }
    }
}
