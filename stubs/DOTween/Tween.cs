// Stand-in for DOTween, which no registry serves: Tween, its settings and the frame-loop runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InOutBack }
    public enum PathType { CatmullRom }
    public enum PathMode { TopDown2D }

    // Progress is linear whatever the Ease; the start value is read when the delay has passed.
    public class Tween
    {
        public TweenCallback onComplete, onUpdate;
        internal UnityEngine.Object target;
        internal float delay, duration, elapsed;
        internal bool active = true, started, lookAt;
        internal Action begin;
        internal Action<float> apply;

        public Tween SetEase(Ease ease) => this;
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        /// <summary>
        /// The look-ahead amount is ignored and only a flag is set, whereas DOTween orients a path
        /// tween's target along its path by that amount.
        /// </summary>
        public Tween SetLookAt(float lookAhead) { lookAt = true; return this; }
        public bool IsPlaying() => active;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && target != null) Finish();
            active = false;
        }

        internal void Tick(float dt)
        {
            if (target == null) { active = false; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) { started = true; begin(); }
            float p = duration <= 0 ? 1 : (elapsed - delay) / duration;
            if (p >= 1 - 1e-5f) { Finish(); return; }
            apply(p);
            onUpdate?.Invoke();
        }

        void Finish()
        {
            if (!started) { started = true; begin(); }
            apply(1);
            active = false;
            onUpdate?.Invoke();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }
    /// <summary>
    /// Sequence adds nothing to Tween here, unlike DOTween, where a sequence holds and times its
    /// own child tweens.
    /// </summary>
    public class Sequence : Tween { }

    // Ticks after the frame's Updates (EngineLoop.OnFrame); EngineLoop.Reset drops every tween.
    static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            EngineLoop.OnFrame += Tick;
            EngineLoop.OnReset += tweens.Clear;
        }

        internal static T Add<T>(T t, UnityEngine.Object target, float duration, Action begin, Action<float> apply) where T : Tween
        {
            t.target = target; t.duration = duration; t.begin = begin; t.apply = apply;
            tweens.Add(t);
            return t;
        }

        internal static int Kill(UnityEngine.Object target)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(); n++; }
            return n;
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            for (int i = 0, n = tweens.Count; i < n; i++)
                if (tweens[i].active) tweens[i].Tick(dt);
            tweens.RemoveAll(t => !t.active);
        }
    }
}
