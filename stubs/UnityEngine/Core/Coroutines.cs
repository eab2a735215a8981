// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartupAsDouble + time; }
        public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < until - 1e-6;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        int yieldFrame, yieldStamp;
        double yieldTime;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            EngineLoop.coroutines.Remove(this);
        }

        internal bool CanResume()
        {
            var phase = EngineLoop.phase;
            switch (waitFor)
            {
                case Coroutine _: return false;
                case WaitForEndOfFrame _: return phase == EngineLoop.Phase.EndOfFrame && EngineLoop.stamp > yieldStamp;
                case WaitForFixedUpdate _: return phase == EngineLoop.Phase.Fixed && EngineLoop.stamp > yieldStamp;
                case WaitForSeconds w: return phase == EngineLoop.Phase.Update && Time.frameCount > yieldFrame && Time.timeAsDouble >= yieldTime + w.seconds - 1e-6;
                case AsyncOperation op: return phase == EngineLoop.Phase.Update && op.isDone;
                default: return phase == EngineLoop.Phase.Update && Time.frameCount > yieldFrame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (Object.IsNull(owner)) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); Finish(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is Coroutine c && c.done) continue;
                waitFor = current;
                if (current is Coroutine child) child.waiters.Add(this);
                yieldFrame = Time.frameCount;
                yieldStamp = EngineLoop.stamp;
                yieldTime = Time.timeAsDouble;
                return;
            }
        }

        void Finish()
        {
            Stop();
            foreach (var w in waiters.ToArray())
                if (!w.done && w.waitFor == this) { w.waitFor = null; w.Step(); }
        }
    }
}
