/*
 * Base for a canvas loading screen that shows a scene-specific background and hint text plus an
 * animated progress fill. Both databases are loaded in Awake before the screen hides itself. show
 * pulls an image and a text for the scene, and setLoadingValue sets the fill target that Update
 * eases toward. The static Loading label is re-translated whenever the language subscription calls
 * refreshTranslatedTexts.
 */
using Quantum.Core.View;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Language;
using Quantum.Seed.Modules.LoadingScreen.Data;
using Quantum.Seed.Modules.Scene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quantum.Seed.Modules.LoadingScreen
{
    public abstract class LoadingScreenLogic : CanvasView, ILoadingScreen, ILangSubscriber
    {
        [SerializeField] protected LoadingImageDatabase loadingImageDatabase;
        [SerializeField] protected LoadingTextDatabase loadingTextDatabase;
        [SerializeField] protected Image loadingFill_img;
        [SerializeField] protected Image background;
        [SerializeField] protected TMP_Text loading_txt;
        [SerializeField] protected TMP_Text loadingDesc_txt;
        /// <summary>
        /// Holds the scene used for the last text pick; a show for the same scene reuses that text
        /// instead of drawing a new one.
        /// </summary>
        protected string CurrentKeyScene { get; set; }
        protected float timeValue;
        protected float targetValue;

        protected override async void Awake()
        {
            base.Awake();
            
            await loadingImageDatabase.load();
            await loadingTextDatabase.load();
            
            hide();
        }

        protected override void onStart()
        {
            base.onStart();
            Facades.Seed.Lang.subscribe(this);
            refreshTranslatedTexts();
        }

        public void setLoadingValue(float _value)
        {
            // Restarting the lerp parameter makes the fill ease from its current amount toward the
            // new target.
            this.timeValue = 0;
            this.targetValue = _value;
        }

        protected virtual void Update()
        {
            // The interpolation factor grows by five per second, so the fill reaches the target
            // about 0.2 s after each setLoadingValue; past 1 Mathf.Lerp clamps and holds the
            // target.
            timeValue += Time.deltaTime * 5;
            loadingFill_img.fillAmount = Mathf.Lerp(loadingFill_img.fillAmount, targetValue, timeValue);
        }

        public void show(string _sceneName = null)
        {
            this.setBackground(_sceneName);
            this.updateLoadingText(_sceneName);
            canvas.enabled = true;
        }

        public override void hide()
        {
            base.hide();
            this.setLoadingValue(0);
        }

        protected virtual void setBackground(string _sceneName = null)
        {
            // Without a scene name the current background sprite is kept.
            if (string.IsNullOrEmpty(_sceneName))
            {
                return;
            }

            var newBackgroundSprite = loadingImageDatabase.getImage(_sceneName);
            background.sprite = newBackgroundSprite;
        }
        
        protected virtual void updateLoadingText(string _sceneName = null)
        {
            if (CurrentKeyScene != _sceneName)
            {
                CurrentKeyScene = _sceneName;
                setLoadingText(loadingTextDatabase.getRandomText(_sceneName)?.translate());
                return;
            }
            
            // For the same scene the previous pick is translated again, so a language change shows
            // in the new language.
            setLoadingText(loadingTextDatabase.getLatestText()?.translate());
        }

        protected virtual void setLoadingText(string _text)
        {
            if (_text != null)
            {
                loadingDesc_txt.gameObject.SetActive(true);
                loadingDesc_txt.text = _text;
            }
            else
            {
                loadingDesc_txt.gameObject.SetActive(false);
            }
        }

        public void refreshTranslatedTexts()
        {
            loading_txt.text = "Loading".translate() + "...";
        }

        private void OnDestroy()
        {
            Facades.Seed.Lang.unsubscribe(this);
        }
    }
}
