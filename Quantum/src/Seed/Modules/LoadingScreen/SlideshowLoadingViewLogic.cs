/*
 * Shows each configured sprite in list order for its own duration, starting one coroutine per
 * step. Once the index passes the end of the list, the completion callback is invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quantum.Core.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace Quantum.Seed.Modules.LoadingScreen
{
    public abstract class SlideshowLoadingViewLogic : MonoObject
    {
        [SerializeField] protected Image imageContainer;
        [SerializeField] protected List<SlideshowLoadingData> loadingViewData;

        /// <summary>
        /// Starts at -1 because each step increments before showing; with an empty list the first
        /// step already completes.
        /// </summary>
        private int currentImageIndex = -1;
        protected Action onCompleteAction;

        public void start(Action _onComplete)
        {
            // A null callback keeps the one passed to an earlier call.
            if (_onComplete != null)
            {
                this.onCompleteAction = _onComplete;
            }

            this.loadNextImage();
        }

        private void loadNextImage()
        {
            currentImageIndex++;
            StartCoroutine(this.showCurrentImage());
        }

        private IEnumerator showCurrentImage()
        {
            if (currentImageIndex >= loadingViewData.Count)
            {
                onCompleteAction?.Invoke();
                yield break;
            }

            var persistentData = loadingViewData[currentImageIndex];

            imageContainer.sprite = persistentData.getImage();
            yield return new WaitForSeconds(persistentData.getDurationInSeconds());
            
            this.loadNextImage();
        }
    }
}
