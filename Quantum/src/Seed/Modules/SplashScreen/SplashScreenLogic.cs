/*
 * Shows a logo splash as a chain of tweens: the icon fades in, holds, and fades out, then the
 * background fades and the canvas hides before the stored callback runs. Each step starts the next
 * from its tween's completion, so with the defaults the whole sequence takes 1 + 3 + 1 + 0.25 =
 * 5.25 seconds.
 */
using Quantum.Core.View;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quantum.Seed.Modules.SplashScreen
{
    public abstract class SplashScreenLogic : CanvasView
    {
        [Header("Splash Screen Image")]
        [SerializeField] protected Sprite logoSprite;
        [SerializeField] protected CanvasGroup backgroundCanvasGroup;
        [SerializeField] protected CanvasGroup iconCanvasGroup;
        [SerializeField] protected Image logoImage;
        
        [Header("Image Alpha")]
        [SerializeField] protected float startAlpha;
        [SerializeField] protected float endAlpha = 1;

        [Header("Image Time")]
        [SerializeField] protected float fadeInTime = 1;
        [SerializeField] protected float idleTime = 3;
        [SerializeField] protected float fadeOutTime = 1;

        protected Action onCompleteAction;

        public virtual void start(Action _onComplete) {
            onCompleteAction = _onComplete;
            show();
            fadeIn();
        }

        protected virtual void fadeIn() {
            setAlphaColorIcon(startAlpha);
            LeanTween.value(startAlpha, endAlpha, fadeInTime)
                .setEaseLinear()
                .setOnUpdate(setAlphaColorIcon)
                .setOnComplete(() => {
                    setAlphaColorIcon(endAlpha);
                    idle();
                });
        }

        protected virtual void setAlphaColorIcon(float _alpha) {
            iconCanvasGroup.alpha = _alpha;
        }

        protected virtual void idle() {
            LeanTween.delayedCall(idleTime, fadeOut);
        }

        protected virtual void fadeOut() {
            LeanTween.value(endAlpha, startAlpha, fadeOutTime)
                .setEaseLinear()
                .setOnUpdate(setAlphaColorIcon)
                .setOnComplete(() => {
                    // The icon ends fully transparent here, even when startAlpha is not 0.
                    setAlphaColorIcon(0);
                    logoCompleted();
                });
        }

        protected virtual void logoCompleted() {
            //Fade background
            LeanTween.value(backgroundCanvasGroup.alpha, 0, 0.25f)
                .setEaseLinear()
                .setOnUpdate((float _value) => {
                    backgroundCanvasGroup.alpha = _value;
                }).setOnComplete(() => {
                    hide(); //hide canvas
                    onCompleted();
                });
        }

        protected virtual void onCompleted() {
            onCompleteAction?.Invoke();
        }

        /// <summary>
        /// Unity runs this in the editor when the component is loaded or a value changes, so the
        /// chosen sprite shows on the image without entering play mode.
        /// </summary>
        protected virtual void OnValidate() {
            autoFillLogoImage();
        }

        protected virtual void autoFillLogoImage() {
            if (logoImage == null || logoSprite == null)
                return;

            logoImage.sprite = logoSprite;
        }
    }
}
