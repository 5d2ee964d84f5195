// Stand-in for Unity's UnityEngine.SceneManagement (not the real engine): no scenes exist; loading one destroys what was not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        const int LoadFrames = 4;
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static bool hooked;

        // Progress rises over a few frames; it stops at 0.9 while allowSceneActivation is false, then the (empty) scene replaces the old one.
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            if (!hooked) { hooked = true; StandInHost.FrameUpdate += StepLoads; }
            var op = new AsyncOperation();
            loads.Add(op);
            return op;
        }

        static void StepLoads() {
            foreach (var op in loads.ToArray()) {
                if (op.progress < 0.9f) {
                    op.progress = Math.Min(0.9f, op.progress + 0.9f / LoadFrames);
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                loads.Remove(op);
                foreach (var go in GameObject.all.ToArray()) {
                    if (go.transform.parent == null && !go.keepOnLoad) Object.DestroyNow(go);
                }
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void ResetScenes() { loads.Clear(); }
    }
}
