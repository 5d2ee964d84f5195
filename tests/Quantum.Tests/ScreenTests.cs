/*
 * Tests the loading screen, slideshow, splash, intro cutscene, main menu and sound/volume code.
 * Screens are built in code as a scene would hold them, frames are driven through StandInHost, and
 * the test reads the UI state and the events that reach the shared tracking Store. Boot assembles
 * the facade with players, loading screen, scene loader and network manager, then calls load. Each
 * test uses its own tracker product id, and Tracked filters by it, so tests sharing the Store do
 * not see each other's events. Add and Set fill serialized fields by name before Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quantum.Core.View;
using Quantum.Seed.Modules.Language;
using Quantum.Seed.Modules.LoadingScreen;
using Quantum.Seed.Modules.LoadingScreen.Data;
using Quantum.Seed.Modules.MainMenu;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.Player;
using Quantum.Seed.Modules.Scene;
using Quantum.Seed.Modules.ServerRequest.EventTracker;
using Quantum.Seed.Modules.Settings;
using Quantum.Seed.Modules.Sound;
using Quantum.Seed.Modules.SplashScreen;
using Quantum.Seed.Modules.Version;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Hub = Quantum.Seed.Facades.Seed;

namespace Quantum.Tests
{
    // The game's parts of the framework's abstract screens and managers.
    public class ScreenPlayers : PlayerManagerLogic { }
    public class ScreenLoading : LoadingScreenLogic { }
    public class ScreenSlideshow : SlideshowLoadingViewLogic { }
    public class ScreenSplash : SplashScreenLogic { }
    public class ScreenIntro : IntroCutSceneLogic { }
    public class ScreenMenu : MainMenuLogic { }

    public class ScreenTests : Engine
    {
        /// <summary>
        /// Tips the Game scene's loading text may show. GameTip2 is also among the MainMenu tips
        /// checked later.
        /// </summary>
        const string GameTip1 = "Collect every fish before the market closes.", GameTip2 = "Press Esc to open the settings.";

        static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // As a scene holds it: fields set before Awake; a CanvasView gets its Canvas.
        static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            go.SetActive(false);
            // The Canvas is added before the view so it already exists when the view wakes on
            // SetActive(true).
            if (typeof(CanvasView).IsAssignableFrom(typeof(T))) go.AddComponent<Canvas>();
            T c = Set(go.AddComponent<T>(), fields);
            go.SetActive(true);
            return c;
        }

        static T Set<T>(T c, params object[] fields)
        {
            // Fields come in name, value pairs: ("a", 1, "b", 2) sets a to 1 and b to 2, so the
            // array needs an even length.
            for (int i = 0; i < fields.Length; i += 2) StandInHost.SetField(c, (string)fields[i], fields[i + 1]);
            return c;
        }

        // An imported image asset.
        static Sprite Picture(string name)
        {
            // The true flag lets Activator call Sprite's non-public parameterless constructor. The
            // name is what the tests later compare.
            var sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            sprite.name = name;
            return sprite;
        }

        static T Part<T>(string name, GameObject parent) where T : Component => Child(name, parent).AddComponent<T>();

        // The first scene's boot objects: the facade with its managers, the loading screen and scene loader; then Seed.load().
        static GameObject Boot(int product)
        {
            // Getting and then destroying the tracker singleton clears any instance an earlier
            // test left, so load starts a fresh tracker.
            EventTrackerManager.getInstance();
            EventTrackerManager.destroy();
            var root = new GameObject("Seed");
            var seed = root.AddComponent<Hub>();
            var players = Child("Players", root);
            players.AddComponent<DefaultPlayerFactory>();
            var images = ScriptableObject.CreateInstance<LoadingImageDatabase>();
            var row = new LoadingImagePersistent();
            // The only image row maps the "Game" scene to GameBackground. Any other scene falls
            // back to DefaultBackground.
            StandInHost.SetField(row, "scene_name", "Game");
            StandInHost.SetField(row, "image", Picture("GameBackground"));
            images.scriptableObjectData.Add(row);
            StandInHost.SetField(images, "defaultImage", Picture("DefaultBackground"));
            var loading = Child("Loading", root);
            // The loading screen's image and text databases and its fill, background, title and
            // tip parts are set before it wakes.
            Add<ScreenLoading>(loading, "loadingImageDatabase", images, "loadingTextDatabase", ScriptableObject.CreateInstance<LoadingTextDatabase>(),
                "loadingFill_img", Part<Image>("Fill", loading), "background", Part<Image>("Background", loading),
                "loading_txt", Part<TextMeshProUGUI>("Title", loading), "loadingDesc_txt", Part<TextMeshProUGUI>("Tip", loading));
            Part<SceneLoader>("Scenes", root);
            // trackerProductId is what Tracked later filters on.
            Set(seed, "trackerProductId", product, "playerManagerLogic", Add<ScreenPlayers>(players),
                "networkManager", Part<BasicQuantumNetworkManager>("Network", root), "version", ScriptableObject.CreateInstance<GameVersion>());
            // load publishes each manager through the Hub's static properties, which the tests
            // compare against the components in the hierarchy.
            seed.load();
            return root;
        }

        // Targets the products server got for this product id, sorted.
        static string[] Tracked(int product)
        {
            // Two frames give queued tracking requests time to reach the Store before it is read.
            StandInHost.RunFrames(2);
            // The Store is read under its lock, and targets are sorted so arrival order does not
            // matter.
            lock (Store) return Store.TrackedEvents.Where(e => (int)e["product_id"] == product).Select(e => (string)e["target"]).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void ScreenBootTracksInitGameAndReachesSceneManagers()
        {
            GameObject root = Boot(9301);

            Assert.Same(root.GetComponentInChildren<ScreenPlayers>(), Hub.Player);
            Assert.Same(root.GetComponentInChildren<BasicQuantumNetworkManager>(), Hub.NetworkManager);
            Assert.Same(root.GetComponentInChildren<ScreenLoading>(), Hub.LoadingScreen);
            Assert.Same(root.GetComponentInChildren<SceneLoader>(), Hub.Scene);
            Assert.Same(EventTrackerManager.getInstance(), Hub.Tracker);
            Assert.NotNull(Hub.Version.getVersion());

            // A second load, and a duplicate facade from a reloaded scene, change nothing.
            root.GetComponent<Hub>().load();
            var copy = new GameObject("Seed");
            copy.AddComponent<Hub>();
            // Unity's == reports a destroyed object as null, so the duplicate facade has already
            // removed itself.
            Assert.True(copy == null);
            Assert.Same(root.GetComponentInChildren<ScreenPlayers>(), Hub.Player);
            // Only one init-game is sent despite the second load and the duplicate.
            Assert.Equal(new[] { "init-game" }, Tracked(9301));
        }

        [Fact]
        public void ScreenSceneLoadShowsFillsAndHidesLoadingScreen()
        {
            GameObject root = Boot(9302);
            var canvas = root.GetComponentInChildren<ScreenLoading>().GetComponent<Canvas>();
            // The loading canvas stays hidden until a scene load starts.
            Assert.False(canvas.enabled);

            bool? coveredAtCallback = null;
            // The callback records whether the loading canvas was still showing when the scene
            // finished loading.
            Hub.Scene.loadSceneAsync("Scenes/Game.unity", () => coveredAtCallback = canvas.enabled);
            Assert.True(canvas.enabled);
            // The Game scene gets the background from its image row.
            Assert.Equal("GameBackground", root.transform.Find("Loading/Background").GetComponent<Image>().sprite.name);
            Assert.Contains(root.transform.Find("Loading/Tip").GetComponent<TMP_Text>().text, new[] { GameTip1, GameTip2 });

            var fill = root.transform.Find("Loading/Fill").GetComponent<Image>();
            fill.fillAmount = 0;
            float most = 0;
            // Fill is reset to 0, then its highest value is tracked frame by frame until the
            // callback runs or the limit passes.
            Assert.True(StandInHost.RunUntil(() => { most = Math.Max(most, fill.fillAmount); return coveredAtCallback != null; }, 3));
            // The callback runs while the screen still covers the scene, and the canvas is hidden
            // afterwards.
            Assert.True(coveredAtCallback);
            Assert.False(canvas.enabled);
            Assert.True(most > 0.1f, $"fill reached {most}");
        }

        [Fact]
        public void ScreenLoadingScreenFallsBackForScenesWithoutData()
        {
            GameObject root = Boot(9303);
            var background = root.transform.Find("Loading/Background").GetComponent<Image>();
            var tip = root.transform.Find("Loading/Tip").GetComponent<TMP_Text>();

            Hub.LoadingScreen.show("Credits");
            // With no image row, the default image is used. With no tips for the scene, the tip
            // object is switched off.
            Assert.Equal("DefaultBackground", background.sprite.name);
            Assert.False(tip.gameObject.activeSelf);

            Hub.LoadingScreen.show("MainMenu");
            string first = tip.text;
            Assert.Contains(first, new[] { GameTip2, "Invite friends from the Steam lobby to play together." });
            Assert.True(tip.gameObject.activeSelf);
            // A tip is picked once per scene, and showing the same scene again keeps the same
            // text.
            for (int i = 0; i < 5; i++)
            {
                Hub.LoadingScreen.show("MainMenu");
                Assert.Equal(first, tip.text);
            }
        }

        [Fact]
        public void ScreenSlideshowShowsEachSlideForItsDurationThenCompletes()
        {
            SlideshowLoadingData Slide(string name, float seconds)
            {
                var data = new SlideshowLoadingData();
                StandInHost.SetField(data, "loadingImage", Picture(name));
                StandInHost.SetField(data, "durationInSeconds", seconds);
                return data;
            }
            var go = new GameObject("Slideshow");
            var image = Part<Image>("Image", go);
            var show = Add<ScreenSlideshow>(go, "imageContainer", image, "loadingViewData", new List<SlideshowLoadingData> { Slide("One", 1), Slide("Two", 2) });
            int completed = 0;

            show.start(() => completed++);
            // Slides last 1 s and 2 s, so "Two" shows after 1.1 s. At 2.9 s in total the show is
            // not done, and at 3.1 s (1 + 2 = 3) the callback has run once.
            Assert.Equal("One", image.sprite.name);
            StandInHost.RunSeconds(1.1f);
            Assert.Equal("Two", image.sprite.name);
            StandInHost.RunSeconds(1.8f);
            Assert.Equal(0, completed);
            StandInHost.RunSeconds(0.2f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void ScreenSplashFadesLogoAndBackgroundThenHides()
        {
            var go = new GameObject("Splash");
            var background = Part<CanvasGroup>("Background", go);
            var icon = Part<CanvasGroup>("Icon", go);
            var splash = Add<ScreenSplash>(go, "backgroundCanvasGroup", background, "iconCanvasGroup", icon, "logoImage", Part<Image>("Logo", go));
            bool done = false;

            splash.start(() => done = true);
            Assert.True(splash.isShown());
            StandInHost.RunSeconds(2);
            // Two seconds in, the icon has fully faded in.
            Assert.Equal(1f, icon.alpha);
            Assert.True(StandInHost.RunUntil(() => done, 4));
            // The whole fade in, hold and fade out ends between 5.2 and 5.35 s of game time.
            // Afterwards the splash is hidden and both groups are at alpha 0.
            Assert.InRange(Time.time, 5.2f, 5.35f);
            Assert.False(splash.isShown());
            Assert.Equal(0f, icon.alpha);
            Assert.Equal(0f, background.alpha);
        }

        [Theory, InlineData(true), InlineData(false)]
        public void ScreenIntroSkipOrEndRunsCallbackAndIsTracked(bool skip)
        {
            // Each theory case uses its own product id so Tracked sees only that case's events.
            int product = skip ? 9304 : 9305;
            Boot(product);
            PlayerPrefs.SetFloat(VolumesKey.BGMVolume, 0.5f);
            var go = new GameObject("Intro");
            var video = Part<VideoPlayer>("Video", go);
            // A 6-second clip, so ending naturally still fits within the later wait.
            video.clip = VideoClip.StandInCreate("Intro", 6);
            var cover = Part<CanvasGroup>("Cover", go);
            var skipButton = Part<Button>("Skip", go);
            var skipLabel = Part<TextMeshProUGUI>("Label", skipButton.gameObject);
            var intro = Add<ScreenIntro>(go, "videoPlayer", video, "videoCover_cg", cover, "skip_btn", skipButton);
            // The skip button appears after 2 s: it is still hidden at 1.9 s and shown at 2.1 s.
            intro.setTimeSkipAppear(2);
            bool done = false;

            intro.start(() => done = true);
            Assert.True(video.isPlaying);
            Assert.Equal(0.4f, video.GetDirectAudioVolume(0), 3); // master default 0.8 from VolumeData times the stored 0.5
            StandInHost.RunSeconds(1.9f);
            Assert.False(skipButton.gameObject.activeSelf);
            StandInHost.RunSeconds(0.2f);
            Assert.True(skipButton.gameObject.activeSelf);
            Assert.Equal("Skip".translate(), skipLabel.text);

            if (skip) Assert.True(StandInPointer.Click(skipButton.gameObject));
            // Neither a skip click nor playback finishes at once: half a second later the callback
            // has still not run.
            StandInHost.RunSeconds(0.5f);
            Assert.False(done);
            Assert.True(StandInHost.RunUntil(() => done, 6));
            // Both paths end with the cover fully opaque and the skip button no longer
            // interactable.
            Assert.Equal(1f, cover.alpha);
            Assert.False(skipButton.interactable);
            // Start is always tracked, and the final event names whichever path ended the intro.
            Assert.Equal(new[] { "init-game", "start-video-intro", skip ? "skip-video-intro" : "end-video-intro" }.OrderBy(t => t), Tracked(product));
        }

        [Fact]
        public void ScreenMainMenuClicksAreTrackedWithSounds()
        {
            Boot(9306);
            var go = new GameObject("Menu");
            var newGame = Part<Button>("NewGame", go);
            var quit = Part<Button>("Quit", go);
            Add<ScreenMenu>(go, "newGameButton", newGame, "quitGameButton", quit);
            // One frame runs before any pointer input reaches the menu.
            StandInHost.RunFrames(1);

            StandInPointer.Enter(newGame.gameObject);
            // Hover and click sounds go through the sound manager singleton's AudioSource. The
            // hover sound is its looped clip, and the click is a one-shot.
            var sfx = SoundManager.getInstance().GetComponent<AudioSource>();
            Assert.Equal("Hover", sfx.clip.name);
            Assert.True(sfx.isPlaying);
            Assert.True(StandInPointer.Click(newGame.gameObject));
            Assert.Equal("Click", sfx.StandInLastOneShot.name);
            Assert.True(StandInPointer.Click(quit.gameObject));
            // enter-main-menu is sent by the menu itself and init-game by Boot, alongside the two
            // clicks.
            Assert.Equal(new[] { "click-new-game", "click-quit", "enter-main-menu", "init-game" }, Tracked(9306));
        }

        [Fact]
        public void ScreenSoundPlaysFadesAndReleasesByKey()
        {
            var sound = SoundManager.getInstance();
            // Plays under the key "BGM" at volume 0.6. The source ends up looping and playing.
            sound.play("BGM", "Sounds/SFX/Click", 0.6f, true, true);
            var source = sound.GetComponent<AudioSource>();
            Assert.True(source.isPlaying && source.loop);
            Assert.Equal("Click", source.clip.name);

            sound.playWithFade("BGM", "Sounds/SFX/Hover", 0.6f, true, true);
            // After 0.75 s of the crossfade the old clip is still playing at a lowered volume.
            // After 3 more seconds the new clip plays at the full 0.6.
            StandInHost.RunSeconds(0.75f);
            Assert.Equal("Click", source.clip.name);
            Assert.InRange(source.volume, 0.01f, 0.5f);
            StandInHost.RunSeconds(3);
            Assert.Equal("Hover", source.clip.name);
            Assert.Equal(0.6f, source.volume, 3);

            sound.release("BGM");
            // Releasing the key removes its AudioSource from the manager's object.
            Assert.Empty(sound.GetComponents<AudioSource>());
            // This overload takes a loaded clip and a volume, and the volume is applied as given.
            sound.play("BGM", sound.getClip("Sounds/SFX/Click"), 0.3f);
            Assert.Equal(0.3f, sound.GetComponent<AudioSource>().volume);
        }

        [Fact]
        public void ScreenVolumeUsesStoredMaster()
        {
            PlayerPrefs.SetFloat(VolumesKey.MasterVolume, 0.5f);
            PlayerPrefs.SetFloat(VolumesKey.SFXVolume, 0.5f);
            // A channel volume is scaled by the master volume: 0.5 × 0.5 = 0.25, while the master
            // itself is returned unscaled.
            Assert.Equal(0.25f, VolumeUtil.getVolume(VolumesKey.SFXVolume), 3);
            Assert.Equal(0.5f, VolumeUtil.getVolume(VolumesKey.MasterVolume), 3);
            Assert.Equal(0.4f, VolumeUtil.getVolume(VolumesKey.AmbientVolume), 3); // unstored: VolumeData's ambient default 0.8
        }
    }
}
