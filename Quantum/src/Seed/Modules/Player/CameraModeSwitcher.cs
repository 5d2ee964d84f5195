/*
 * On the local player only, listens for the camera switch-mode input and, while the control is
 * pressed, asks the sibling third-person controller logic to toggle its camera mode.
 */
using UnityEngine;
using Mirror;
using Quantum.Core.Objects;
using UnityEngine.InputSystem;


namespace Quantum.Seed.Modules.Player
{
    [RequireComponent(typeof(OnlineThirdPersonControllerLogic))]
    public class CameraModeSwitcher : QuantumNetworkBehaviour
    {
        private OnlineThirdPersonControllerLogic onlineThirdPersonControllerLogic;
        /// <summary>
        /// When false, switch-mode input is ignored without toggling.
        /// </summary>
        public bool cameraModeSwitcherActive = true;

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();

            onlineThirdPersonControllerLogic = GetComponent<OnlineThirdPersonControllerLogic>();
            // Remote copies never subscribe, so only the owning client reacts.
            InputManager.Camera.SwitchCameraMode.started += OnSwitchCameraMode;
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added leaves the event unchanged.
            InputManager.Camera.SwitchCameraMode.started -= OnSwitchCameraMode;
        }

        private void OnSwitchCameraMode(InputAction.CallbackContext context)
        {
            if (!isLocalPlayer) 
                return;
            if (!cameraModeSwitcherActive)
                return;

            if (context.control.IsPressed()) 
            {
                onlineThirdPersonControllerLogic.toggleCameraMode();
            }
        }
    }
}
