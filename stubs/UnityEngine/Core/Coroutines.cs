// Stand-in for Unity's coroutine types (not the real engine): Coroutine, the yield instructions and AsyncOperation, stepped by StandInHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction {
        bool done;

        public bool isDone { get => done; internal set { bool was = done; done = value; if (value && !was) completed?.Invoke(this); } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is a plain event in this stub, so a handler added after isDone has turned true
        /// never runs; Unity calls a handler registered after completion right away.
        /// </summary>
        public event Action<AsyncOperation> completed;
    }

    internal enum CoroutinePhase { Update, FixedUpdate, EndOfFrame }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        int yieldedFrame;
        float resumeAt;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop() {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal CoroutinePhase Phase => waitingFor is WaitForFixedUpdate ? CoroutinePhase.FixedUpdate
            : waitingFor is WaitForEndOfFrame ? CoroutinePhase.EndOfFrame : CoroutinePhase.Update;

        // Whether what it waits for is over at this point of the frame.
        internal bool Ready(CoroutinePhase phase) {
            if (finished || phase != Phase) return false;
            switch (waitingFor) {
                case null: return Time.frameCount > yieldedFrame;
                case WaitForSeconds _: return Time.time + 1e-4f >= resumeAt;
                case WaitForEndOfFrame _: return true;
                case WaitForFixedUpdate _: return Time.frameCount > yieldedFrame;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.finished;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return Time.frameCount > yieldedFrame;
            }
        }

        // Runs the coroutine up to its next yield; an exception ends it and is logged.
        internal void Step() {
            while (!finished) {
                IEnumerator top = stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more) {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    waitingFor = null;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                yieldedFrame = Time.frameCount;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }
}
