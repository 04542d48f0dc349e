// Stand-in for Unity's coroutines (engine): Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.unscaledTimeD + time - 1e-6;
        }

        public override bool keepWaiting => Time.unscaledTimeD < until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        double waitUntil;
        int waitFrame;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            running.Add(c);
            c.Run();
            return c;
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal static void StopAll(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running)
            {
                if (c.owner == owner && (routine == null || c.root == routine))
                {
                    c.Stop();
                }
            }
        }

        // Resumes every coroutine whose wait is over (once per frame, after Update).
        internal static void ResumeAll()
        {
            int count = running.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = running[i];
                if (!c.done && c.Ready())
                {
                    c.Run();
                }
            }
            running.RemoveAll(c => c.done);
        }

        bool Ready()
        {
            if (Engine.frameCount <= waitFrame)
            {
                return false;
            }
            switch (waitFor)
            {
                case Coroutine other:
                    return other.done;
                case WaitForSeconds _:
                    return Time.timeD >= waitUntil;
                case AsyncOperation op:
                    return op.isDone;
            }
            return true;
        }

        void Run()
        {
            waitFor = null;
            while (!done)
            {
                if (!owner || !owner.gameObject.activeInHierarchy)
                {
                    Stop();
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        foreach (Coroutine waiter in running.ToArray())
                        {
                            if (waiter.waitFor == this && !waiter.done)
                            {
                                waiter.Run();
                            }
                        }
                    }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case Coroutine other when other.done:
                        continue;
                    case WaitForSeconds w:
                        waitUntil = Time.timeD + w.seconds - 1e-6;
                        break;
                }
                waitFor = y;
                waitFrame = Engine.frameCount;
                return;
            }
        }
    }
}
