// Stand-in for the DOTween tweening library (DG.Tweening): the global settings, the tween clock and the enums and
// value types the game uses.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public struct Color2
    {
        public Color ca, cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }

    public static class DOTween
    {
        public static float timeScale = 1;

        static readonly List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            Engine.TweenUpdate += Update;
        }

        internal static void Add(Tweener t)
        {
            tweens.Add(t);
        }

        // Pauses (or plays) every live tween of the target; returns how many were changed.
        internal static int SetPaused(Object target, bool paused)
        {
            int n = 0;
            foreach (Tweener t in tweens)
            {
                if (!t.done && ReferenceEquals(t.target, target) && t.paused != paused)
                {
                    t.paused = paused;
                    n++;
                }
            }
            return n;
        }

        // Kills every live tween of the target; returns how many were killed.
        internal static int Kill(Object target)
        {
            int n = 0;
            foreach (Tweener t in tweens)
            {
                if (!t.done && ReferenceEquals(t.target, target))
                {
                    t.done = true;
                    n++;
                }
            }
            return n;
        }

        static void Update()
        {
            // Snapshot: callbacks start new tweens, which join from the next frame.
            foreach (Tweener t in tweens.ToArray())
                t.Step();
            tweens.RemoveAll(t => t.done);
        }
    }
}
