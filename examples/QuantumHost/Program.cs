/*
 * Assembles a boot scene in code, runs the game's start-up calls against it, then drives a splash
 * screen, a scene load and a button click, printing each step. Main creates objects switched off,
 * adds components, and fills their fields by name through the Add helpers before switching them
 * on, so a component that is given references has them before its object is activated. After
 * load() on the Seed instance, Main reaches the game's services through Seed's static accessors.
 * Control then passes through two callbacks: the splash screen's completion starts the MainMenu
 * load, and that load's completion stores the menu from BuildMainMenu in a captured local that
 * Main waits on before clicking New Game.
 */
using System;
using System.Collections.Generic;
using Assets.Aquaponics.InputSystem;
using kcp2k;
using Mirror;
using Mirror.FizzySteam;
using Quantum.Seed.Modules.LoadingScreen;
using Quantum.Seed.Modules.LoadingScreen.Data;
using Quantum.Seed.Modules.MainMenu;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.Player;
using Quantum.Seed.Modules.SaveLoad;
using Quantum.Seed.Modules.Scene;
using Quantum.Seed.Modules.SplashScreen;
using Quantum.Seed.Modules.Steam.Lobby;
using Quantum.Seed.Modules.Version;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Seed = Quantum.Seed.Facades.Seed;

// The engine's part: builds what the boot scene holds, then runs the game's boot script on the frame loop.
static class Program
{
    static void Main()
    {
        Say("Building the boot scene");
        GameObject steam = Inactive("SteamManager");
        steam.AddComponent<SteamManager>();
        steam.SetActive(true);

        GameObject seedObject = Inactive("Seed");
        Seed seed = seedObject.AddComponent<Seed>();

        // Most children of the Seed object are created switched off and switched on together
        // further down, after Seed's own fields are filled.
        GameObject network = Inactive("NetworkManager", seedObject);
        var kcp = network.AddComponent<KcpTransport>();
        var fizzy = network.AddComponent<FizzySteamworks>();
        var networkManager = network.AddComponent<BasicQuantumNetworkManager>();
        // The switcher's kcpTransport and steamTransport fields point at the two transports on
        // this same object; it is handed to the network manager only after Seed.load().
        var switcher = Add<DefaultTransportSwitcher>(network, ("kcpTransport", kcp), ("steamTransport", fizzy));

        GameObject players = Inactive("PlayerManager", seedObject);
        players.AddComponent<DefaultPlayerFactory>();
        GameObject registryObject = Inactive("PlayerRegistry", players);
        registryObject.AddComponent<NetworkIdentity>();
        var registry = registryObject.AddComponent<GamePlayerRegistry>();
        // Switched on now, yet it stays inactive in the hierarchy because its PlayerManager parent
        // is never switched on here.
        registryObject.SetActive(true);
        var playerManager = Add<GamePlayerManager>(players, ("playerRegistry", registry));

        GameObject saveLoad = Inactive("SaveLoad", seedObject);
        saveLoad.AddComponent<DefaultSaveLoadConfig>();
        var saveLoadSystem = saveLoad.AddComponent<SaveLoadSystem>();

        var input = Inactive("Input", seedObject).AddComponent<HSMInputManager>();
        var lobby = Inactive("SteamLobby", seedObject).AddComponent<SteamLobby>();

        // The loading screen lives under the persistent Seed so it outlasts scene changes.
        GameObject loading = Inactive("LoadingScreen", seedObject);
        loading.AddComponent<Canvas>();
        // Kept in a local because the splash callback prints this text after the MainMenu load has
        // begun.
        TMP_Text tip = Text(loading, "Tip");
        Add<GameLoadingScreen>(loading,
            ("loadingImageDatabase", ScriptableObject.CreateInstance<LoadingImageDatabase>()),
            ("loadingTextDatabase", ScriptableObject.CreateInstance<LoadingTextDatabase>()),
            ("loadingFill_img", loading.AddComponent<Image>()), ("background", Child(loading, "Background").AddComponent<Image>()),
            ("loading_txt", Text(loading, "Label")), ("loadingDesc_txt", tip));

        // This overload fills the Seed added earlier rather than adding a second one, so it has to
        // come after every component it refers to exists.
        Add<Seed>(seed, ("trackerDebugMode", true), ("trackerProductId", 7), ("playerManagerLogic", playerManager),
            ("networkManager", networkManager), ("steamLobby", lobby), ("inputManager", input),
            ("saveLoadSystem", saveLoadSystem), ("version", ScriptableObject.CreateInstance<GameVersion>()));
        // Parent first, then children, as a scene wakes them; the player manager stays off until it is loaded.
        foreach (GameObject go in new[] { seedObject, network, saveLoad, input.gameObject, lobby.gameObject, loading }) go.SetActive(true);

        Inactive("SceneLoader").AddComponent<SceneLoader>().gameObject.SetActive(true);
        GameObject splashObject = Inactive("SplashScreen");
        splashObject.AddComponent<Canvas>();
        var splash = Add<GameSplashScreen>(splashObject, ("backgroundCanvasGroup", splashObject.AddComponent<CanvasGroup>()),
            ("iconCanvasGroup", Child(splashObject, "Logo").AddComponent<CanvasGroup>()), ("logoImage", Child(splashObject, "Image").AddComponent<Image>()));
        splashObject.SetActive(true);

        Say("Boot script: Seed.load()");
        // Every Seed static accessor below is used only after this call.
        Seed.getInstance().load();
        Seed.NetworkManager.setTransportSwitcher(switcher);
        Seed.NetworkManager.switchTransport(typeof(KcpTransport));
        Say($"Network: {Seed.NetworkManager.getMultiplayerStatus()} on {Seed.NetworkManager.getTransport().GetType().Name}");
        // The message is printed from the completion callback, so it appears whenever load calls
        // it, not necessarily at this point.
        Seed.Lang.load(new List<string> { "English", "Indonesian" }, () => Say($"Languages loaded, active: {Seed.Lang.getActiveLanguage()}"));
        Seed.Player.load();
        Seed.Session.start();
        Say($"Player {Seed.Player.getPlayerUuid()} (Steam {Seed.Player.getSteamId()} {Seed.Player.getSteamName()}), session from {Seed.Session.getPlayerSession().getStartingSession()}, version {Seed.Version.getVersion()}");
        Say($"Save slot \"Slot 1\" exists: {Seed.SaveLoad.isSaveDataExists("Slot 1")}");

        // Stays null until the MainMenu load calls back; the RunUntil condition below watches it.
        GameObject menu = null;
        Say("Splash screen starts");
        splash.start(() =>
        {
            Say($"Splash screen done at {Time.time:0.00}s; loading the MainMenu scene");
            Seed.Scene.loadSceneAsync("MainMenu", () => menu = BuildMainMenu());
            // The cast reaches isShown on the game's subclass and throws InvalidCastException if
            // Seed.LoadingScreen holds any other type.
            Say($"Loading screen shown: {((GameLoadingScreen)Seed.LoadingScreen).isShown()}, tip: \"{tip.text}\"");
        });
        // Runs frames until the scene-load callback has set menu, then half a second more, so the
        // printed state is from after the scene change.
        StandInHost.RunUntil(() => menu != null, 8f);
        StandInHost.RunSeconds(0.5f);
        // splash == null uses Unity's overloaded equality, which is true for a destroyed
        // component, so it reports whether the splash screen was removed with the boot scene.
        Say($"Main menu up at {Time.time:0.00}s (loading screen shown: {((GameLoadingScreen)Seed.LoadingScreen).isShown()}, splash screen left with the boot scene: {splash == null}); the player clicks New Game");
        // Finds the button by the child name BuildMainMenu derives: newGame becomes NewGame.
        StandInPointer.Click(menu.transform.Find("NewGame").gameObject);
        StandInHost.RunSeconds(0.5f);
        Say("Done");
    }

    static GameObject BuildMainMenu()
    {
        GameObject menu = Inactive("MainMenu");
        var fields = new List<(string, object)>();
        // Each child gets the name with an upper-cased first letter and each field a Button
        // suffix, e.g. quitGame gives child QuitGame and field quitGameButton.
        foreach (string name in new[] { "newGame", "loadGame", "quitGame", "settings" })
            fields.Add((name + "Button", Child(menu, char.ToUpper(name[0]) + name.Substring(1)).AddComponent<Button>()));
        // The fields are set while the menu object is still off; it is switched on only
        // afterwards.
        Add<GameMainMenu>(menu, fields.ToArray());
        menu.SetActive(true);
        Say("MainMenu scene objects built");
        return menu;
    }

    static void Say(string line) => Console.WriteLine("== " + line);

    /// <summary>
    /// The object is switched off before it is parented and stays off until the caller calls
    /// SetActive(true).
    /// </summary>
    static GameObject Inactive(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Unlike Inactive, this leaves the object switched on, so it is active in the hierarchy
    /// whenever its parent is.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static TMP_Text Text(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component => Add(go.AddComponent<T>(), fields);

    /// <summary>
    /// Sets each named field in the order given through StandInHost.SetField and returns the same
    /// component, so it can be used inside an expression; with no pairs it only returns it.
    /// </summary>
    static T Add<T>(T component, params (string field, object value)[] fields) where T : Component
    {
        foreach (var (field, value) in fields) StandInHost.SetField(component, field, value);
        return component;
    }
}

// The game's part: the framework's abstract classes with nothing left to implement.
class GamePlayerManager : PlayerManagerLogic { }
class GamePlayerRegistry : PlayerRegistryLogic { }
class GameLoadingScreen : LoadingScreenLogic { }
class GameSplashScreen : SplashScreenLogic { }
class GameMainMenu : MainMenuLogic { }
