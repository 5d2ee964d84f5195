// Stand-in for Unity's UnityEngine.SceneManagement (not the real engine): no scenes exist; loading one destroys what was not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager {
        const int LoadFrames = 4;
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static readonly List<(AsyncOperation op, Scene scene)> loads = new List<(AsyncOperation, Scene)>();
        static bool hooked;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Load(new Scene { name = sceneName, buildIndex = -1 }); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Load(new Scene { name = "Scene" + sceneBuildIndex, buildIndex = sceneBuildIndex }); }

        public static void LoadScene(string sceneName) { Switch(new Scene { name = sceneName, buildIndex = -1 }); }

        // Progress rises over a few frames; it stops at 0.9 while allowSceneActivation is false, then the scene switches.
        static AsyncOperation Load(Scene scene) {
            if (!hooked) { hooked = true; StandInHost.FrameUpdate += StepLoads; }
            var op = new AsyncOperation();
            loads.Add((op, scene));
            return op;
        }

        static void StepLoads() {
            foreach (var (op, scene) in loads.ToArray()) {
                if (op.progress < 0.9f) {
                    op.progress = Math.Min(0.9f, op.progress + 0.9f / LoadFrames);
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                loads.Remove((op, scene));
                Switch(scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Switch(Scene scene) {
            foreach (var go in GameObject.all.ToArray()) {
                if (go.transform.parent == null && !go.keepOnLoad) Object.DestroyNow(go);
            }
            active = scene;
            Time.levelLoadTime = Time.time;
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void ResetScenes() {
            loads.Clear();
            sceneLoaded = null;
            active = new Scene { name = "", buildIndex = 0 };
        }
    }
}
