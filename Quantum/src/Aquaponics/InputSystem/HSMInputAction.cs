/*
 * Builds an input action asset from an embedded JSON description and exposes its seven action maps
 * through per-map struct views. The constructor parses the JSON once, then resolves every map and
 * action by name into readonly fields. The structs returned by the map properties only read those
 * fields, so every view shares the wrapper's single asset. Enable and Disable on the wrapper
 * switch every map of the asset at once, while each view's Enable and Disable switch only its own
 * map. Player and Camera carry actions; the other five maps are empty.
 */
using UnityEngine.InputSystem;

namespace Aquaponics.InputSystem
{
    /// <summary>
    /// The game's input actions, one property per action map, in the form of an input system
    /// wrapper: the asset is built from the map and action names alone, with no bindings.
    /// </summary>
    public class HSMInputAction : IInputActionCollection2
    {
        /// <summary>
        /// Map and action names here must match the string lookups in the constructor exactly, or
        /// the constructor throws. Value actions such as Look and Move report a continuous value,
        /// while Button actions report presses.
        /// </summary>
        private const string Json = @"{
            ""name"": ""HSMInputAction"",
            ""maps"": [
                { ""name"": ""Cashier"", ""actions"": [] },
                { ""name"": ""CreditCard"", ""actions"": [] },
                { ""name"": ""Player"", ""actions"": [
                    { ""name"": ""Look"", ""type"": ""Value"" },
                    { ""name"": ""Move"", ""type"": ""Value"" },
                    { ""name"": ""Sprint"", ""type"": ""Button"" },
                    { ""name"": ""Jump"", ""type"": ""Button"" },
                    { ""name"": ""ShowCursor"", ""type"": ""Button"" }
                ] },
                { ""name"": ""UI"", ""actions"": [] },
                { ""name"": ""Item"", ""actions"": [] },
                { ""name"": ""DebugMode"", ""actions"": [] },
                { ""name"": ""Camera"", ""actions"": [
                    { ""name"": ""SwitchCameraMode"", ""type"": ""Button"" }
                ] }
            ]
        }";

        /// <summary>
        /// Set once in the constructor. Every map and action field below belongs to this asset, so
        /// disabling the asset also disables them.
        /// </summary>
        public InputActionAsset asset { get; }

        /// <summary>
        /// These fields hold the results of the constructor's lookups, so the views never search by
        /// name again.
        /// </summary>
        private readonly InputActionMap m_Cashier;
        private readonly InputActionMap m_CreditCard;
        private readonly InputActionMap m_Player;
        /// <summary>
        /// Actions of the Player map are resolved from m_Player rather than from the asset, so a
        /// same-named action in another map cannot be picked.
        /// </summary>
        private readonly InputAction m_Player_Look;
        private readonly InputAction m_Player_Move;
        private readonly InputAction m_Player_Sprint;
        private readonly InputAction m_Player_Jump;
        private readonly InputAction m_Player_ShowCursor;
        private readonly InputActionMap m_UI;
        private readonly InputActionMap m_Item;
        private readonly InputActionMap m_DebugMode;
        private readonly InputActionMap m_Camera;
        private readonly InputAction m_Camera_SwitchCameraMode;

        /// <summary>
        /// Order matters: the asset must be parsed before any lookup, and each action is found on
        /// its map only after that map is resolved. Because throwIfNotFound is set, a missing name
        /// fails construction instead of leaving a null field.
        /// </summary>
        public HSMInputAction()
        {
            asset = InputActionAsset.FromJson(Json);

            m_Cashier = asset.FindActionMap("Cashier", throwIfNotFound: true);
            m_CreditCard = asset.FindActionMap("CreditCard", throwIfNotFound: true);

            m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
            m_Player_Look = m_Player.FindAction("Look", throwIfNotFound: true);
            m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
            m_Player_Sprint = m_Player.FindAction("Sprint", throwIfNotFound: true);
            m_Player_Jump = m_Player.FindAction("Jump", throwIfNotFound: true);
            m_Player_ShowCursor = m_Player.FindAction("ShowCursor", throwIfNotFound: true);

            m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
            m_Item = asset.FindActionMap("Item", throwIfNotFound: true);
            m_DebugMode = asset.FindActionMap("DebugMode", throwIfNotFound: true);

            m_Camera = asset.FindActionMap("Camera", throwIfNotFound: true);
            m_Camera_SwitchCameraMode = m_Camera.FindAction("SwitchCameraMode", throwIfNotFound: true);
        }

        /// <summary>
        /// Enables every map in the asset, including the five that have no actions.
        /// </summary>
        public void Enable()
        {
            asset.Enable();
        }

        /// <summary>
        /// Disables every map, including any that were enabled through a view.
        /// </summary>
        public void Disable()
        {
            asset.Disable();
        }

        /// <summary>
        /// Each access builds a new view struct that holds only a reference to this wrapper, so
        /// views are cheap and need no caching.
        /// </summary>
        public CashierActions Cashier => new CashierActions(this);
        public CreditCardActions CreditCard => new CreditCardActions(this);
        public PlayerActions Player => new PlayerActions(this);
        public UIActions UI => new UIActions(this);
        public ItemActions Item => new ItemActions(this);
        public DebugModeActions DebugMode => new DebugModeActions(this);
        public CameraActions Camera => new CameraActions(this);

        /// <summary>
        /// A default-constructed instance has a null wrapper and throws on Get, so obtain this view
        /// through the Cashier property.
        /// </summary>
        public struct CashierActions
        {
            private readonly HSMInputAction m_Wrapper;
            public CashierActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputActionMap Get() { return m_Wrapper.m_Cashier; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        public struct CreditCardActions
        {
            private readonly HSMInputAction m_Wrapper;
            public CreditCardActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputActionMap Get() { return m_Wrapper.m_CreditCard; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        /// <summary>
        /// The action properties return the cached InputAction objects, so handlers attached
        /// through one view stay attached when another view is taken.
        /// </summary>
        public struct PlayerActions
        {
            private readonly HSMInputAction m_Wrapper;
            public PlayerActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputAction Look => m_Wrapper.m_Player_Look;
            public InputAction Move => m_Wrapper.m_Player_Move;
            public InputAction Sprint => m_Wrapper.m_Player_Sprint;
            public InputAction Jump => m_Wrapper.m_Player_Jump;
            public InputAction ShowCursor => m_Wrapper.m_Player_ShowCursor;
            public InputActionMap Get() { return m_Wrapper.m_Player; }
            /// <summary>
            /// Enables only the Player map and leaves Camera and the other maps as they were.
            /// </summary>
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        public struct UIActions
        {
            private readonly HSMInputAction m_Wrapper;
            public UIActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputActionMap Get() { return m_Wrapper.m_UI; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        public struct ItemActions
        {
            private readonly HSMInputAction m_Wrapper;
            public ItemActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputActionMap Get() { return m_Wrapper.m_Item; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        public struct DebugModeActions
        {
            private readonly HSMInputAction m_Wrapper;
            public DebugModeActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputActionMap Get() { return m_Wrapper.m_DebugMode; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }

        public struct CameraActions
        {
            private readonly HSMInputAction m_Wrapper;
            public CameraActions(HSMInputAction _wrapper) { m_Wrapper = _wrapper; }
            public InputAction SwitchCameraMode => m_Wrapper.m_Camera_SwitchCameraMode;
            public InputActionMap Get() { return m_Wrapper.m_Camera; }
            public void Enable() { Get().Enable(); }
            public void Disable() { Get().Disable(); }
        }
    }
}
