// Stand-in for DOTween (DG.Tweening), not on NuGet: a small working replacement that moves transforms
// over the engine's frames. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public class Tween
    {
        internal Action onComplete;
        internal bool killed;
    }

    public class Tweener : Tween
    {
        Transform target;
        Vector3 value, axes, from, end;
        float duration, time = -1;
        internal bool relative, inSequence;

        internal Tweener(Transform target, Vector3 value, Vector3 axes, float duration)
        {
            this.target = target;
            this.value = value;
            this.axes = axes;
            this.duration = duration;
            // Played alone unless a sequence takes it; a 0 s tween reaches its end at once.
            if (duration <= 0)
            {
                Play(0);
            }
            else
            {
                Frames.Next(PlayAlone);
            }
        }

        void PlayAlone()
        {
            if (inSequence || killed) return;
            if (Play(Time.deltaTime) < 0) Frames.Next(PlayAlone);
            else onComplete?.Invoke();
        }

        // Plays dt seconds; gives the time left over once the end is reached, or -1 while it runs.
        internal float Play(float dt)
        {
            if (time < 0)
            {
                from = target.position;
                Vector3 to = relative ? from + value : value;
                end = new Vector3(axes.x > 0 ? to.x : from.x, axes.y > 0 ? to.y : from.y, axes.z > 0 ? to.z : from.z);
                time = 0;
            }
            time += dt;
            target.position = from + (end - from) * (duration <= 0 ? 1 : Math.Min(time / duration, 1));
            return time >= duration ? time - duration : -1;
        }
    }

    public class Sequence : Tween
    {
        List<Tweener> tweens = new List<Tweener>();
        int current;

        internal Sequence()
        {
            Frames.Next(Play);
        }

        public Sequence Append(Tweener t)
        {
            t.inSequence = true;
            tweens.Add(t);
            return this;
        }

        void Play()
        {
            if (killed) return;
            float dt = Time.deltaTime;
            while (current < tweens.Count && (dt = tweens[current].Play(dt)) >= 0) current++;
            if (current < tweens.Count) Frames.Next(Play);
            else onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenExtensions
    {
        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tweener
        {
            t.relative = true;
            return t;
        }

        /// <summary>
        /// The ease is ignored, so every tween moves linearly, whereas DOTween applies the given
        /// ease curve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static void Kill(this Tween t)
        {
            if (t != null) t.killed = true;
        }

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) => new Tweener(t, to, new Vector3(1, 1, 1), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) => t.DOMove(to, duration);
        public static Tweener DOLocalMoveX(this Transform t, float to, float duration) => new Tweener(t, new Vector3(to, 0, 0), new Vector3(1, 0, 0), duration);
        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) => new Tweener(t, new Vector3(0, to, 0), new Vector3(0, 1, 0), duration);
    }
}
