/*
 * Plays an intro video with a skip button that appears after a delay, tracks the start, skip and
 * end events, and fades a cover over the screen before calling back. Awake wires the skip button
 * and hides both the button and the cover. start stores the completion callback, schedules the
 * button, sets the audio volume and plays the video. Skipping and reaching the end of the video
 * both lead to endedVideo, which stops playback, fades the cover from 0 to 1 over one second and
 * then runs the stored callback.
 */
using Quantum.Core.Injector;
using Quantum.Core.View;
using Quantum.Seed.Extensions;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Language;
using Quantum.Seed.Modules.Settings;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Newtonsoft.Json.Linq;
using Quantum.Seed.Modules.ServerRequest.EventTracker;

namespace Quantum.Seed.Modules.SplashScreen
{
    public abstract class IntroCutSceneLogic : CanvasView, ILangSubscriber, IInjectableComponents
    {
        /// <summary>
        /// Seconds between start and the skip button showing. setTimeSkipAppear only takes effect
        /// if it is called before start, because start reads this value once when it schedules the
        /// button.
        /// </summary>
        [SerializeField] protected float skipButtonAppearInSeconds = 5;
        [SerializeField] protected VideoPlayer videoPlayer;
        [SerializeField] protected CanvasGroup videoCover_cg;
        [SerializeField] protected Button skip_btn;

        protected Action onCompletedVideo;

        protected override void Awake() {
            base.Awake();
            injectComponents();
        }

        public virtual void injectComponents() {
            skip_btn.OnClick(onSkip, true, "Sounds/SFX/Click");
            skip_btn.gameObject.SetActive(false);
            videoCover_cg.alpha = 0;
        }

        public virtual void setTimeSkipAppear(float _timeSkipAppear) {
            skipButtonAppearInSeconds = _timeSkipAppear;
        }

        protected virtual void onSkip() {
            Facades.Seed.Tracker.track(ESplashScreenEventTracker.SKIP_VIDEO_INTRO, new JObject {
                {"time",videoPlayer.time.ToString("F2") }
            }, null, EnumFormatter.ScreamingSnakeCase);
            endedVideo();
        }

        public virtual void start(Action _onCompleted) {
            Facades.Seed.Tracker.track(ESplashScreenEventTracker.START_VIDEO_INTRO, null, null, EnumFormatter.ScreamingSnakeCase);
            onCompletedVideo = _onCompleted;
            refreshTranslatedTexts();
            // The button is activated later, and the texts are refreshed again once it is active.
            LeanTween.delayedCall(skipButtonAppearInSeconds, () => {
                skip_btn.gameObject.SetActive(true);
                refreshTranslatedTexts();
            });
            updateVolume();
            videoPlayer.Play();
            videoPlayer.loopPointReached += onVideoFinished;
        }

        protected virtual void updateVolume() {
            float bgmVolume = VolumeUtil.getVolume("BGMVolume");
            // Audio track 0 of the video gets the saved BGM volume. SetDirectAudioVolume only
            // affects output when the player uses the Direct audio output mode.
            ushort firstChannel = 0;
            videoPlayer.SetDirectAudioVolume(firstChannel, bgmVolume);
        }

        protected virtual void onVideoFinished(VideoPlayer _vp) {
            _vp.playbackSpeed /= 10;
            Facades.Seed.Tracker.track(ESplashScreenEventTracker.END_VIDEO_INTRO, null, null, EnumFormatter.ScreamingSnakeCase);
            endedVideo();
        }

        protected virtual void endedVideo() {
            // Disabling the button keeps a second skip from running this path again while the
            // cover fades.
            skip_btn.interactable = false;
            videoPlayer.Stop();

            float _startAlpha = 0;
            float _endAlpha = 1;
            videoCover_cg.alpha = _startAlpha;
            LeanTween.value(videoCover_cg.alpha, _endAlpha, 1)
                .setEaseLinear()
                .setOnUpdate((float _value) => {
                    videoCover_cg.alpha = _value;
                })
                .setOnComplete(() => {
                    videoCover_cg.alpha = _endAlpha;
                    onCompletedVideo?.Invoke();
                });
        }

        public virtual void refreshTranslatedTexts() {
            skip_btn.transform.translateChild("Skip");
        }
    }
}
