// Stand-in for the LeanTween and DOTween tween libraries (not the real ones): value tweens and delayed calls advanced by StandInHost's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine {
    // Runs every live tween once per frame by Time.deltaTime; a step answers true when its tween is over. Reset drops them all.
    internal static class StandInTweens {
        static readonly List<Func<float, bool>> running = new List<Func<float, bool>>();

        static StandInTweens() {
            StandInHost.FrameUpdate += Tick;
            StandInHost.Resetting += running.Clear;
        }

        internal static void Add(Func<float, bool> step) { running.Add(step); }

        // Tweens added while these run (from a callback) start on the next frame.
        static void Tick() {
            foreach (var step in running.ToArray()) {
                bool over;
                try {
                    over = step(Time.deltaTime);
                } catch (Exception e) {
                    Debug.LogException(e);
                    over = true;
                }
                if (over) running.Remove(step);
            }
        }
    }
}

// A tween from one value to another (or, with no update, a delayed call); it runs from the frame it is made in.
public class LTDescr {
    readonly float from, to, time;
    float elapsed;
    Action<float> onUpdate;
    Action onComplete;

    internal LTDescr(float from, float to, float time) {
        this.from = from;
        this.to = to;
        this.time = time;
        StandInTweens.Add(Step);
    }

    // Linear is the only ease the stand-in has.
    public LTDescr setEaseLinear() { return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    bool Step(float deltaTime) {
        elapsed += deltaTime;
        float ratio = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
        onUpdate?.Invoke(from + (to - from) * ratio);
        if (ratio < 1f) return false;
        onComplete?.Invoke();
        return true;
    }
}

public static class LeanTween {
    public static LTDescr value(float from, float to, float time) { return new LTDescr(from, to, time); }

    public static LTDescr delayedCall(float delayTime, Action callback) { return new LTDescr(0f, 0f, delayTime).setOnComplete(callback); }
}

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween {
        internal TweenCallback onComplete;
    }

    // Eases out (quadratic), the library's default ease.
    public class Tweener : Tween {
        readonly float from, to, duration;
        readonly TweenCallback<float> onUpdate;
        float elapsed;

        internal Tweener(float from, float to, float duration, TweenCallback<float> onUpdate) {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.onUpdate = onUpdate;
            StandInTweens.Add(Step);
        }

        bool Step(float deltaTime) {
            elapsed += deltaTime;
            float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
            onUpdate?.Invoke(from + (to - from) * (1f - (1f - t) * (1f - t)));
            if (t < 1f) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOVirtual {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) {
            return new Tweener(from, to, duration, onVirtualUpdate);
        }
    }

    public static class TweenSettingsExtensions {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }
    }
}
