// Stand-in for the DOTween tweening library (DG.Tweening): one tween, its chained settings and its stepping.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        internal bool paused, done;
        readonly float duration;
        readonly Action startup;
        readonly Action<float> apply;
        float delay, position;
        int loops = 1, loopsDone;
        LoopType loopType;
        Ease ease = Ease.OutQuad;
        AnimationCurve curve;
        bool unscaled, started, completed;
        Action onComplete, onStepComplete;

        // startup captures the start value when the tween starts; apply sets the value for an eased 0..1 progress.
        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            if (duration > 0)
            {
                DOTween.Add(this);
                return;
            }
            // With a duration of zero or less, the end value is applied and the tween completed
            // inside the constructor, before SetDelay or SetLoops can take effect; DOTween itself
            // runs even such tweens from a later update.
            startup();
            apply(1);
            done = completed = true;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops == 0 ? 1 : loops;
            this.loopType = loopType;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            curve = null;
            return this;
        }

        public Tweener SetEase(AnimationCurve curve)
        {
            this.curve = curve;
            return this;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        // A zero-duration tween has already completed at its creation, so its callbacks run at once.
        public Tweener OnComplete(Action action)
        {
            // Calls the action at once on a tween that has already completed; DOTween's OnComplete
            // only stores the callback for a later update to call.
            if (completed) action();
            else onComplete += action;
            return this;
        }

        public Tweener OnStepComplete(Action action)
        {
            if (completed) action();
            else onStepComplete += action;
            return this;
        }

        internal void Step()
        {
            if (done) return;
            if (target == null)
            {
                done = true;
                return;
            }
            if (paused) return;
            float dt = (unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * DOTween.timeScale;
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                started = true;
                startup();
            }
            position += dt;
            while (position >= duration)
            {
                position -= duration;
                Apply(1);
                loopsDone++;
                bool last = loops >= 0 && loopsDone >= loops;
                if (last) done = completed = true;
                onStepComplete?.Invoke();
                if (last)
                {
                    onComplete?.Invoke();
                    return;
                }
            }
            Apply(position / duration);
        }

        void Apply(float p)
        {
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) p = 1 - p;
            apply(Evaluate(p));
        }

        float Evaluate(float p)
        {
            if (curve != null) return curve.Evaluate(p);
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    float q = p * 2;
                    if (q < 1) return q * q * ((s + 1) * q - s) / 2;
                    q -= 2;
                    return (q * q * ((s + 1) * q + s) + 2) / 2;
                default:
                    return p * (2 - p);
            }
        }
    }
}
