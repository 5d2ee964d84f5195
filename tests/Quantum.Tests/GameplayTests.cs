/*
 * Drives the gameplay modules inside the Engine scene: inventories, carrier sub-items, sandbox
 * pick-up and drop, damage, weapons, input, reference injection, singletons and views. The small
 * subclasses at the top give each abstract framework class a concrete type to test. GameplayScene
 * adds helpers that make networked objects and child transforms, start a Mirror host and
 * optionally join a player, capture console output and compare vectors. Many tests first configure
 * objects while they are inactive, then activate them, then start the host. Input goes through
 * StandInInputDevice, and frames advance through StandInHost.RunFrames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Aquaponics.InputSystem;
using Assets.Aquaponics.InputSystem;
using Mirror;
using Newtonsoft.Json.Linq;
using Quantum.Core.Common;
using Quantum.Core.Data.Transient;
using Quantum.Core.Injector;
using Quantum.Core.Objects;
using Quantum.Core.Processes;
using Quantum.Core.View;
using Quantum.Seed.Modules.CoopHunting;
using Quantum.Seed.Modules.FSandbox;
using Quantum.Seed.Modules.FSandbox.Strategies;
using Quantum.Seed.Modules.Inventory;
using Quantum.Seed.Modules.Inventory.Data;
using Quantum.Seed.Modules.Player;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Quantum.Tests
{
    // The game's own parts: small subclasses of the framework's abstract classes.
    public class GameplayItem : Transient<GameplayItem> { }
    public class GameplayBag : CarrierTransient<GameplayBag> { }
    public class GameplayLocalInventory : LocalInventorySystem { }
    public class GameplayPrivateInventory : PrivateOnlineInventorySystem { }
    public class GameplaySharedInventory : SharedOnlineInventorySystem { }
    public class GameplayHands : SandboxItemInteractionLogic { }
    public class GameplayCrate : SandboxItemLogic { }
    public class GameplayBeast : HpDamageReceiverLogic { }
    public class GameplaySword : DamageDealerLogic { }
    public class GameplayMelee : NonProjectileWeaponLogic { }
    public class GameplayBow : ProjectileWeaponLogic { }
    public class GameplayMenu : View { }
    /// <summary>
    /// This empty message is what Host sends so that the server adds the joining player object.
    /// </summary>
    public struct GameplayJoin : NetworkMessage { }

    // Carries the item in hand instead of hiding it, so a melee blade can touch.
    public class GameplayHold : DefaultInteractionStrategy
    {
        /// <summary>
        /// Passing false keeps the local pose, so the item moves to the player's origin and stays
        /// active.
        /// </summary>
        public override void rtcPickUp(ISandboxItem _item, NetworkIdentity _player) { _item.getTransform().SetParent(_player.transform, false); }
    }

    public class GameplayArrow : Projectile
    {
        public static GameplayArrow last;
        public IProjectileWeapon weapon;
        /// <summary>
        /// Does not call the base class; it only records the weapon and stores this arrow in the
        /// static last, which each fire overwrites.
        /// </summary>
        public override void fire(IProjectileWeapon _weapon) { (weapon, last) = (_weapon, this); }
    }

    public class GameplayShooting : WeaponInteractionLogic
    {
        /// <summary>
        /// A one-map, one-action asset, so the trigger action is Hunt/Fire, which the bow test
        /// presses.
        /// </summary>
        readonly InputAction fire = InputActionAsset.FromJson(@"{""maps"":[{""name"":""Hunt"",""actions"":[{""name"":""Fire""}]}]}").FindActionMap("Hunt").FindAction("Fire");
        protected override InputAction getTriggerInputAction() { return fire; }
    }

    public class GameplayPanel : MonoObject
    {
        public Canvas canvas;
        public Camera title, missing;
        public BoxCollider body;
        /// <summary>
        /// Canvas is found by child name and body by type. title goes through injectNull, so a
        /// preset title is kept.
        /// </summary>
        protected override void onAwake() { inject(ref canvas, "Canvas"); injectNull(ref title, "Title"); inject(ref body); }
        /// <summary>
        /// Both lookups fail, and each one logs an error that the test reads back.
        /// </summary>
        public void injectMissing() { inject(ref missing, "Nowhere"); inject(ref missing); }
    }

    public class GameplayDirector : DDOLSingleton<GameplayDirector>
    {
        public int created;
        /// <summary>
        /// Counts calls, so the test can check that getInstance created the singleton only once.
        /// </summary>
        protected override void OnCreated() { created++; }
    }

    public abstract class GameplayScene : Engine
    {
        /// <summary>
        /// NetworkIdentity goes on first, and T is added to the same object.
        /// </summary>
        protected static T Networked<T>(string name) where T : Component { return new GameObject(name).AddComponent<NetworkIdentity>().gameObject.AddComponent<T>(); }

        protected static Transform Child(Component parent, string name, Vector3 at = default)
        {
            var t = new GameObject(name).transform;
            // false keeps at as the position relative to the parent.
            t.SetParent(parent.transform, false);
            t.localPosition = at;
            return t;
        }

        protected static void Host(GameObject player = null)
        {
            // StartHost runs a server and a local client in one process.
            new GameObject("network").AddComponent<NetworkManager>().StartHost();
            if (player == null) return;
            // The handler is registered before the client sends, so the join is handled and player
            // becomes the connection's player.
            NetworkServer.RegisterHandler<GameplayJoin>((conn, _) => NetworkServer.AddPlayerForConnection(conn, player));
            NetworkClient.Send(new GameplayJoin());
        }

        /// <summary>
        /// Console.Out is restored even if act throws, and everything act wrote is returned.
        /// </summary>
        protected static string Logs(Action act)
        {
            TextWriter old = Console.Out, writer = new StringWriter();
            Console.SetOut(writer);
            try { act(); } finally { Console.SetOut(old); }
            return writer.ToString();
        }

        /// <summary>
        /// Passes when the two points are less than 0.001 apart.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f); }
    }

    public class GameplayInventoryTests : GameplayScene
    {
        // Every event as e.g. "SAdd1" (server) or "CRemove1" (client) with the item's id.
        static List<string> Watch(IInventorySystem s)
        {
            var log = new List<string>();
            foreach (EventInfo e in typeof(IInventorySystem).GetEvents())
                e.AddEventHandler(s, (Action<ITransient>)(t => log.Add(e.Name[0] + e.Name.Substring(e.Name.IndexOf("On") + 2) + t.getId())));
            return log;
        }

        /// <summary>
        /// An explicit id keeps the logged IDs predictable.
        /// </summary>
        static GameplayItem Item(int id) { return GameplayItem.make(new JObject { ["id"] = id }); }

        [Fact]
        public void LocalInventoryRaisesServerAndClientEventsTogether()
        {
            var a = Networked<GameplayLocalInventory>("a");
            var b = Networked<GameplayLocalInventory>("b");
            List<string> la = Watch(a), lb = Watch(b);
            GameplayItem axe = Item(1);

            a.cmdAddItem(axe, true);
            // update returns the held item, and null for item 2, which a does not hold.
            Assert.Same(axe, a.update(axe, false));
            Assert.Null(a.update(Item(2), false));
            // a logs the removal and STransfer, while b logs the add. The repeated call finds
            // nothing in a, so it logs nothing.
            a.cmdTransfer(axe, b.netIdentity, true);
            a.cmdTransfer(axe, b.netIdentity, true); // no longer in a: nothing moves
            // remove returns false for an item that is no longer held.
            Assert.False(a.remove(axe, true, true));
            // This removal also drops item 1 from GameplayItem's table, as the last assertion
            // expects.
            b.cmdRemoveItem(axe, true, false);

            Assert.Equal(new[] { "SAdd1", "CAdd1", "SUpdate1", "CUpdate1", "SRemove1", "CRemove1", "STransfer1" }, la);
            Assert.Equal(new[] { "SAdd1", "CAdd1", "SRemove1", "CRemove1" }, lb);
            Assert.Null(GameplayItem.find(1));
        }

        [Fact]
        public void OnlineInventoriesRaiseClientEventsFromTheSyncedList()
        {
            var own = Networked<GameplayPrivateInventory>("private");
            var shared = Networked<GameplaySharedInventory>("shared");
            // Item 10 is added before watching and before Host, so ls first logs CAdd10 once the
            // host brings the synced list to the client.
            shared.add(Item(10), true);
            List<string> lo = Watch(own), ls = Watch(shared);
            Host();

            GameplayItem bow = Item(11);
            // For the online kinds the client event comes before the server event: CAdd11, then
            // SAdd11.
            own.cmdAddItem(bow, false);
            // The item returned is a different instance from the one added, as the NotSame check
            // confirms.
            ITransient stored = own.update(bow, true);
            own.cmdTransfer(stored, shared.netIdentity, true);
            own.cmdTransfer(stored, shared.netIdentity, true); // no longer held: nothing moves
            shared.cmdRemoveItem(GameplayItem.find(10), true, false);

            Assert.NotSame(bow, stored);
            Assert.Equal(new[] { "CAdd11", "SAdd11", "CUpdate11", "SUpdate11", "CRemove11", "SRemove11", "STransfer11" }, lo);
            Assert.Equal(new[] { "CAdd10", "CAdd11", "SAdd11", "CRemove10", "SRemove10" }, ls);
            // Clearing what getItems returns does not empty the inventory: the next call still
            // yields stored.
            shared.getItems().Clear();
            Assert.Same(stored, shared.getItems().Single());
            Assert.Null(GameplayItem.find(10));
        }

        [Fact]
        public void CarrierSubItemsAreKeyedToTheCarrier()
        {
            GameplayBag bag = GameplayBag.make(new JObject { ["id"] = 20 });
            GameplayItem arrow = Item(21), rope = Item(22);
            bag.addSubItem(arrow);
            bag.addSubItem(rope);
            bag.removeSubItem(rope);
            Assert.Same(arrow, bag.findSubItem(21));
            Assert.Null(bag.findSubItem(22));
            // The carrier's key in the sub-item is named after its type, gameplay_bag_id, and
            // holds the bag's ID, 20.
            Assert.Equal(20, arrow.getMetadata<int?>("gameplay_bag_id"));
        }
    }

    public class GameplaySandboxTests : GameplayScene
    {
        /// <summary>
        /// Bits 8 and 9 match the model's layer 8 and the ground's layer 9.
        /// </summary>
        static readonly LayerMask Items = 1 << 8, Ground = 1 << 9;

        // A camera looking along z over ground, the crate ahead, the local player at the origin.
        internal static (GameplayHands hands, GameplayCrate crate) Scene<TStrategy>(Action<GameObject, GameObject> more = null) where TStrategy : Component
        {
            new GameObject("camera").AddComponent<Camera>().transform.position = Vector3.up;
            // The ground is 0.2 tall and centred at 0, so its top lies at y 0.1, 0.9 below the
            // camera at y 1.
            new GameObject("ground") { layer = 9 }.AddComponent<BoxCollider>().size = new Vector3(100, .2f, 100);
            var item = new GameObject("crate");
            // Components added while the object is inactive do not run their Awake until it is
            // activated, so their fields are set first.
            item.SetActive(false);
            item.transform.position = new Vector3(0, 1, 5);
            // Turning the crate 90° about y lets the drops show whether the rotation is reset to
            // identity or kept.
            item.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
            item.AddComponent<NetworkIdentity>();
            var strategy = item.AddComponent<TStrategy>();
            if (strategy is CloneObjectStrategy) StandInHost.SetField(strategy, "groundLayer", Ground);
            // The model's collider sits on layer 8, which is the layer the hands search for items.
            Child(item.transform, "model").gameObject.AddComponent<BoxCollider>().gameObject.layer = 8;
            var crate = item.AddComponent<GameplayCrate>();
            var player = new GameObject("player");
            player.SetActive(false);
            player.AddComponent<NetworkIdentity>();
            var hands = player.AddComponent<GameplayHands>();
            StandInHost.SetField(hands, "itemLayer", Items);
            StandInHost.SetField(hands, "groundLayer", Ground);
            StandInHost.SetField(hands, "heldItemContainer", Child(player.transform, "hand"));
            // Extra setup runs while both objects are still inactive.
            more?.Invoke(item, player);
            item.SetActive(true);
            player.SetActive(true);
            // The player joins, so the hands belong to the local player.
            Host(player);
            return (hands, crate);
        }

        internal static void Click(float x, float y)
        {
            // The pointer position is set before the pickup press, so the press reads it.
            StandInInputDevice.SetValue("Item/RaycastDropPosition", new Vector2(x, y));
            StandInInputDevice.Press("Item/PickupItem");
            StandInInputDevice.Release("Item/PickupItem");
        }

        // Where the pointer at (960, 100) meets the ground's top.
        static readonly Vector3 GroundPoint = new Vector3(0, .1f, .9f / MathF.Tan(30 * Mathf.Deg2Rad) / (1 - 100f / 540));

        [Fact]
        public void DefaultStrategyHidesTheItemAndDropsItUpright()
        {
            var (hands, crate) = Scene<DefaultInteractionStrategy>();

            Click(960, 540);
            Assert.Same(crate, hands.getHeldItem());
            // The default strategy deactivates the held crate and gives ownership to the hands'
            // identity.
            Assert.True(crate.isPickedUp() && crate.getOwner() == hands.netIdentity && !crate.gameObject.activeSelf);

            Click(960, 100);
            Assert.True(hands.getHeldItem() == null && !crate.isPickedUp() && crate.gameObject.activeSelf);
            Near(GroundPoint, crate.transform.position);
            // The drop resets the 90° turn to identity.
            Assert.Equal(Quaternion.identity, crate.transform.rotation);
        }

        [Fact]
        public void CloneStrategyShowsCopiesAndDropsWithTheRotationTurnedOnScreen()
        {
            var (hands, crate) = Scene<CloneObjectStrategy>((item, _) =>
            {
                // The scene sets the clone container: the model, now after a decal child.
                Transform model = item.transform.GetChild(0);
                // The decal is added after the model, and detaching and reattaching the model
                // moves it behind the decal, so the model is no longer the first child.
                Child(item.transform, "decal");
                model.SetParent(null, false);
                model.SetParent(item.transform, false);
                StandInHost.SetField(item.GetComponent<GameplayCrate>(), "itemCloneContainer", model.gameObject);
            });
            Quaternion before = crate.transform.rotation;

            Click(960, 540);
            // The copy in hand is shrunk to 0.1 and its collider is disabled.
            Transform held = hands.getHeldItemContainer().GetChild(0);
            Assert.Equal(.1f * Vector3.one, held.localScale);
            Assert.False(held.GetComponent<BoxCollider>().enabled);

            StandInInputDevice.SetValue("Item/RaycastDropPosition", new Vector2(960, 100));
            StandInHost.RunFrames(1); // the on-screen copy follows the ground under the pointer
            // The on-screen copy is a clone of model placed at the root of the scene.
            Transform screen = UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.name == "model(Clone)" && t.parent == null);
            Near(GroundPoint, screen.position);
            StandInInputDevice.SetValue("Item/RotateX", new Vector2(0, 1));

            Click(960, 100);
            // Unity's == reports destroyed objects as null, so both copies are gone and the crate
            // is active again.
            Assert.True(held == null && screen == null && crate.gameObject.activeSelf);
            Near(GroundPoint, crate.transform.position);
            // RotateX (0, 1) turns the dropped crate by -45° about x on top of its original
            // rotation.
            Assert.True(before * Quaternion.AngleAxis(-45, Vector3.right) == crate.transform.rotation);
        }
    }

    public class GameplayHuntingTests : GameplayScene
    {
        static (GameplayBeast beast, Collider head) Beast()
        {
            var go = new GameObject("beast");
            go.SetActive(false);
            // NetworkIdentity and the receiver go on while the object is inactive, so the parts
            // list is set before activation.
            var beast = go.AddComponent<NetworkIdentity>().gameObject.AddComponent<GameplayBeast>();
            var head = Child(go.transform, "head").gameObject;
            StandInHost.SetField(beast, "damageReceiverParts", new List<DamageReceiverPart> { head.AddComponent<DamageReceiverPart>() });
            go.SetActive(true);
            // The head's collider is added after activation and is returned so that hits can
            // target it.
            return (beast, head.AddComponent<BoxCollider>());
        }

        // A trigger-collider blade under the dealer, listed as its trigger.
        static DamageDealerTrigger Blade(DamageDealerLogic dealer)
        {
            var blade = Child(dealer.transform, "blade").gameObject;
            blade.AddComponent<BoxCollider>().isTrigger = true;
            var trigger = blade.AddComponent<DamageDealerTrigger>();
            // With onTriggerEnterUsed on, entering the trigger counts as a hit.
            StandInHost.SetField(trigger, "onTriggerEnterUsed", true);
            StandInHost.SetField(dealer, "triggers", new List<DamageDealerTrigger> { trigger });
            return trigger;
        }

        /// <summary>
        /// StandInHost.Contact brings the two colliders into contact.
        /// </summary>
        static void Hit(Component blade, Collider head) { StandInHost.Contact(blade.GetComponent<Collider>(), head); }

        [Fact]
        public void TriggeredHitLowersHpWhileTriggerAndPartAreEnabled()
        {
            var (beast, head) = Beast();
            var sword = Networked<GameplaySword>("sword");
            var blade = Blade(sword);
            Host();

            // Triggers start disabled, so this hit does nothing. Once they are enabled, 100 drops
            // to 90.
            Hit(blade, head);
            Assert.Equal(100f, beast.getHp());
            sword.server_enableTriggers();
            Hit(blade, head);
            Assert.Equal(90f, beast.getHp());
            // With the parts disabled the hit is ignored. With them enabled again and damage set
            // to 25, 90 drops to 65.
            beast.server_disableParts();
            Hit(blade, head);
            Assert.Equal(90f, beast.getHp());
            beast.server_enableParts();
            blade.server_setDamage(25);
            Hit(blade, head);
            Assert.Equal(65f, beast.getHp());

            // Of the next two contacts only one deals the 25, taking 65 to 40.
            StandInHost.SetField(blade, "onTriggerEnterUsed", false);
            Hit(blade, head);
            blade.GetComponent<Collider>().isTrigger = false;
            Hit(blade, head);
            Assert.Equal(40f, beast.getHp());
        }

        [Fact]
        public void MeleeWeaponDealsDamageForItsHolderOnlyWhileHeld()
        {
            var (beast, head) = Beast();
            var hunter = new GameObject("hunter").AddComponent<NetworkIdentity>();
            var go = new GameObject("spear");
            go.SetActive(false);
            go.AddComponent<NetworkIdentity>();
            // GameplayHold keeps the spear active and parented under the hunter, so its blade can
            // still hit.
            go.AddComponent<GameplayHold>();
            var spear = go.AddComponent<GameplayCrate>();
            var blade = Blade(go.AddComponent<GameplayMelee>());
            go.SetActive(true);
            Host();
            NetworkIdentity origin = null;
            beast.Server_OnDamaged += (amount, dealer, trigger) => origin = dealer.getDamageOrigin();

            // Held by the hunter, the spear deals 10 and reports the hunter as the origin.
            spear.server_pickUp(hunter);
            Hit(blade, head);
            Assert.Equal(90f, beast.getHp());
            Assert.Same(hunter, origin);

            // Once dropped, the spear deals no damage and its origin reads null.
            spear.server_drop(Vector3.zero);
            Hit(blade, head);
            Assert.Equal(90f, beast.getHp());
            Assert.Null(go.GetComponent<GameplayMelee>().getDamageOrigin());
        }

        [Fact]
        public void TriggerActionOfTheHeldBowFiresAProjectileForItsHolder()
        {
            var (hands, crate) = GameplaySandboxTests.Scene<DefaultInteractionStrategy>((item, player) =>
            {
                // The spawn point sits one unit forward on the crate, which now also carries the
                // bow.
                StandInHost.SetField(item.AddComponent<GameplayBow>(), "projectileSpawnPoint", Child(item.transform, "tip", Vector3.forward));
                player.AddComponent<GameplayShooting>();
            });
            var bow = crate.GetComponent<GameplayBow>();
            var prefab = Networked<GameplayArrow>("arrow");
            // Blade needs a DamageDealerLogic, which GameplayArrow is through Projectile.
            Blade(prefab);
            StandInHost.SetField(bow, "projectilePrefab", prefab);

            GameplaySandboxTests.Click(960, 540);
            // The held item's hook enables the trigger action one frame later.
            StandInHost.RunFrames(1); // the held item's hook enables the trigger action
            Assert.Same(bow, hands.GetComponent<GameplayShooting>().getHeldWeapon());
            // Pressing Fire spawns an arrow, and its fire override stores it in last.
            StandInInputDevice.Press("Hunt/Fire");

            GameplayArrow arrow = GameplayArrow.last;
            Assert.Same(bow, arrow.weapon);
            Assert.Same(hands.netIdentity, arrow.getDamageOrigin());
            // The arrow starts at the bow's spawn point.
            Near(bow.getProjectileSpawnPoint().position, arrow.transform.position);
        }
    }

    public class GameplayInputTests : GameplayScene
    {
        // InputManager's static asset outlives the scene, with handlers of earlier tests' objects: start afresh.
        public GameplayInputTests()
        {
            // Resets the private static field by reflection, so InputManager builds a fresh asset.
            typeof(InputManager).GetField("inputAction", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void PlayerActionsReachStarterAssetsInputs()
        {
            var input = new GameObject("player").AddComponent<StarterAssetsInputs>();
            StandInHost.RunFrames(1);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            var player = InputManager.Player;

            player.Move.StandInSetValue(new Vector2(0, 1));
            player.Look.StandInSetValue(new Vector2(3, 4));
            player.Sprint.StandInPress();
            player.Jump.StandInPress();
            player.Jump.StandInRelease();
            // Sprint stays true while held, and Jump reads false after its press and release.
            Assert.Equal((new Vector2(0, 1), new Vector2(3, 4), true, false), (input.move, input.look, input.sprint, input.jump));

            // With movement locked and cursor look off, none of move, look or sprint take the new
            // values.
            input.lockInputMovement = true;
            input.cursorInputForLook = false;
            player.Move.StandInSetValue(new Vector2(1, 0));
            player.Look.StandInSetValue(new Vector2(5, 5));
            player.Sprint.StandInRelease();
            Assert.Equal((new Vector2(0, 1), new Vector2(3, 4), true), (input.move, input.look, input.sprint));

            InputManager.disableMoveAndLook();
            // Jump and Move are disabled, while ShowCursor stays enabled.
            Assert.False(player.Jump.enabled || player.Move.enabled || !player.ShowCursor.enabled);
        }

        [Fact]
        public void ShowCursorActionAndForcedShowDriveTheCursor()
        {
            CursorLockSwitcher.init();
            CursorLockSwitcher switcher = CursorLockSwitcher.getInstance();
            InputAction show = InputManager.Player.ShowCursor;

            // While ShowCursor is held the cursor is unlocked and visible, and releasing it locks
            // and hides the cursor again.
            show.StandInPress();
            Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
            show.StandInRelease();
            Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
            // After forceShowCursor(true), neither the key nor losing focus hides the cursor.
            switcher.forceShowCursor(true);
            show.StandInPress();
            show.StandInRelease();
            StandInHost.Focus(false);
            Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        }

        [Fact]
        public void SwitchCameraModeTogglesTheLocalPlayersCamera()
        {
            var switcher = Networked<CameraModeSwitcher>("player");
            Host(switcher.gameObject);
            InputAction switchMode = InputManager.Camera.SwitchCameraMode;

            switchMode.StandInPress();
            switchMode.StandInRelease();
            // The press after the switcher is deactivated is expected to leave the mode at
            // FirstPerson.
            switcher.cameraModeSwitcherActive = false;
            switchMode.StandInPress();
            Assert.Equal(ECameraMode.FirstPerson, switcher.GetComponent<OnlineThirdPersonControllerLogic>().cameraMode);
        }

        [Fact]
        public void HsmInputManagerFindsItsOwnMaps()
        {
            var manager = new GameObject("input").AddComponent<HSMInputManager>();
            Assert.Same(manager.Player.Get(), manager.getItemInputActionMap("Player"));
            // With false, an unknown map name returns null.
            Assert.Null(manager.getItemInputActionMap("Boat", false));
        }
    }

    public class GameplaySceneHelperTests : GameplayScene
    {
        [Fact]
        public void InjectFindsChildrenAndLogsMissingOnes()
        {
            var go = new GameObject("panel");
            go.SetActive(false);
            var body = go.AddComponent<BoxCollider>();
            var panel = go.AddComponent<GameplayPanel>();
            var canvas = Child(go.transform, "Canvas").gameObject.AddComponent<Canvas>();
            Child(go.transform, "Title").gameObject.AddComponent<Camera>();
            var preset = new GameObject("preset").AddComponent<Camera>();
            // A preset title is set before activation, so injectNull keeps it and does not use the
            // Title child.
            StandInHost.SetField(panel, "title", preset);
            go.SetActive(true);

            Assert.Equal((canvas, preset, body), (panel.canvas, panel.title, panel.body));

            // A destroyed preset reads as unset: the child is injected instead.
            var copy = new GameObject("copy");
            copy.SetActive(false);
            var other = copy.AddComponent<GameplayPanel>();
            var title = Child(copy.transform, "Title").gameObject.AddComponent<Camera>();
            var stale = new GameObject("stale").AddComponent<Camera>();
            UnityEngine.Object.Destroy(stale);
            StandInHost.SetField(other, "title", stale);
            copy.SetActive(true);
            Assert.Same(title, other.title);
            string logs = Logs(panel.injectMissing);
            Assert.Contains("[Error] Nowhere identifier not found", logs);
            Assert.Contains("[Error] UnityEngine.Camera not found", logs);

            // Array slots are filled by index from the children of Slots: a has a Canvas and b
            // does not, so slot 1 stays null.
            var slots = new Canvas[2];
            Transform shelf = Child(go.transform, "Slots");
            Child(shelf, "a").gameObject.AddComponent<Canvas>();
            Child(shelf, "b");
            ReferenceInjector.inject(slots, "Slots", go.transform);
            Assert.Same(shelf.GetChild(0).GetComponent<Canvas>(), slots[0]);
            Assert.Null(slots[1]);
        }

        [Fact]
        public void SingletonsKeepOneInstance()
        {
            var placed = new GameObject("placed").AddComponent<MonoProcess>();
            Assert.Same(placed, MonoProcess.getInstance());
            // A second MonoProcess is destroyed, and Unity's == then reports its object as null.
            Assert.True(new GameObject("copy").AddComponent<MonoProcess>().gameObject == null);
            StandInHost.Reset();
            // After Reset, getInstance creates a new object named after the full type name.
            Assert.Equal("Quantum.Core.Processes.MonoProcess", MonoProcess.getInstance().name);

            GameplayDirector director = GameplayDirector.getInstance();
            Assert.Same(director, GameplayDirector.getInstance());
            // A DDOLSingleton is created on first access and then reused, so OnCreated ran once.
            Assert.Equal(1, director.created);
        }

        [Fact]
        public void CanvasViewTogglesItsCanvasAndViewItsObject()
        {
            var go = new GameObject("hud");
            var canvas = go.AddComponent<Canvas>();
            var hud = go.AddComponent<CanvasView>();
            hud.toggle();
            // CanvasView toggles only the Canvas component, and the GameObject stays active.
            Assert.False(canvas.enabled || hud.isShown() || !go.activeSelf);
            hud.toggle();
            Assert.True(canvas.enabled);

            var menu = new GameObject("menu").AddComponent<GameplayMenu>();
            // View hides and shows by deactivating and reactivating its GameObject.
            menu.hide();
            bool hidden = !menu.gameObject.activeSelf;
            menu.show();
            Assert.True(hidden && menu.gameObject.activeSelf);
        }
    }
}
