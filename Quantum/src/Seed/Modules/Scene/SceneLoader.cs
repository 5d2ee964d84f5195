/*
 * Shows a loading screen and loads a scene in a coroutine, feeding progress to the screen. It then
 * runs an optional callback and hides the screen, so setLoadingScreen must be called first.
 */
using Quantum.Core.Objects;
using Quantum.Core.Processes;
using Quantum.Seed.Modules.LoadingScreen;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quantum.Seed.Modules.Scene {
    public class SceneLoader : MonoObject {
        protected ILoadingScreen loadingScreen;

        public void setLoadingScreen(ILoadingScreen _loadingLogic) {
            loadingScreen = _loadingLogic;
        }

        public virtual void loadSceneAsync(string _sceneName, Action _beforeFinishAction = null) {
            loadingScreen.show(_sceneName);
            // The coroutine runs on MonoProcess's instance, not on this component.
            MonoProcess.getInstance().StartCoroutine(processLoadSceneAsync(_sceneName, _beforeFinishAction));
        }

        protected virtual IEnumerator processLoadSceneAsync(string _sceneName, Action _beforeFinishAction = null) {
            var _operation = SceneManager.LoadSceneAsync(_sceneName);
            while (!_operation.isDone) {
                // Unity reports progress only up to 0.9 while loading, so dividing by 0.9 maps it
                // to 0..1; for example, 0.45 shows as 0.5.
                var _loadingValue = Mathf.Clamp01(_operation.progress / 0.9f);
                loadingScreen.setLoadingValue(_loadingValue);
                yield return null;
            }

            //hold 1 frame for showing 100% loading.
            yield return new WaitForEndOfFrame();

            // The callback runs while the loading screen is still visible.
            _beforeFinishAction?.Invoke();
            loadingScreen.hide();
        }
    }
}
