using UnityEngine.InputSystem;

namespace Quantum.Seed.Modules.FSandbox.InputSystem {
    /// <summary>
    /// The sandbox's default input actions: the "Item" map the interaction and the clone strategy
    /// look up by name. The asset is built from the map and action names alone, with no bindings.
    /// </summary>
    public class FirstPersonSandboxInputSystem : IInputActionCollection2 {
        private const string Json = @"{
            ""name"": ""FirstPersonSandboxInputSystem"",
            ""maps"": [
                { ""name"": ""Item"", ""actions"": [
                    { ""name"": ""PickupItem"", ""type"": ""Button"" },
                    { ""name"": ""RaycastDropPosition"", ""type"": ""Value"" },
                    { ""name"": ""RotateX"", ""type"": ""Value"" },
                    { ""name"": ""RotateY"", ""type"": ""Value"" },
                    { ""name"": ""RotateZ"", ""type"": ""Value"" }
                ] }
            ]
        }";

        public InputActionAsset asset { get; }

        public FirstPersonSandboxInputSystem() {
            asset = InputActionAsset.FromJson(Json);
        }

        public void Enable() {
            asset.Enable();
        }

        public void Disable() {
            asset.Disable();
        }
    }
}
