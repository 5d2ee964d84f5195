/*
 * Holds the current move, look, jump and sprint input as public fields for other components to
 * read. Values arrive in two ways: through callbacks on InputManager.Player actions hooked up in
 * Start, and through OnMove, OnLook, OnJump and OnSprint, whose names match those PlayerInput
 * calls when sending messages. lockInputMovement gates move, jump and sprint but not look, which
 * cursorInputForLook gates instead.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Quantum.Seed.Modules.Player {
    public class StarterAssetsInputs : MonoBehaviour {
        [Header("Character Input Values")]
        public Vector2 move;
        public Vector2 look;
        public bool jump;
        public bool sprint;

        [Header("Movement Settings")]
        public bool analogMovement;

        [Header("Mouse Cursor Settings")]
        public bool cursorLocked = true;
        public bool cursorInputForLook = true;
        public bool lockInputMovement;

        private void Start() {
            // The cursor lock is applied once here; changing cursorLocked later has no effect by
            // itself.
            SetCursorState(cursorLocked);

            InputManager.Player.Move.performed += OnMoveInput;
            // Subscribing to canceled as well resets the value on release, since ReadValue then
            // gives zero and IsPressed gives false.
            InputManager.Player.Move.canceled += OnMoveInput;

            InputManager.Player.Jump.performed += OnJumpInput;
            InputManager.Player.Jump.canceled += OnJumpInput;

            InputManager.Player.Look.performed += OnLookInput;
            InputManager.Player.Look.canceled += OnLookInput;

            InputManager.Player.Sprint.performed += OnSprintInput;
            InputManager.Player.Sprint.canceled += OnSprintInput;
        }

        private void OnMoveInput(InputAction.CallbackContext context) {
            // Blocking leaves the last stored value in place, so a move held when the lock turns
            // on stays at that vector.
            if (lockInputMovement) {
                return;
            }
            MoveInput(context.ReadValue<Vector2>());
        }

        private void OnJumpInput(InputAction.CallbackContext context) {
            if (lockInputMovement) {
                return;
            }
            // Reads the control's pressed state rather than the action value, so performed yields
            // true and canceled yields false.
            JumpInput(context.control.IsPressed());
        }

        private void OnLookInput(InputAction.CallbackContext context) {
            if (cursorInputForLook) {
                LookInput(context.ReadValue<Vector2>());
            }
        }

        private void OnSprintInput(InputAction.CallbackContext context) {
            if (lockInputMovement) {
                return;
            }
            SprintInput(context.control.IsPressed());
        }

        /// <summary>
        /// Mirrors OnMoveInput for the message path, and the same lock applies.
        /// </summary>
        public void OnMove(InputValue value) {
            if (lockInputMovement) {
                return;
            }
            MoveInput(value.Get<Vector2>());
        }

        public void OnLook(InputValue value) {
            if (cursorInputForLook) {
                LookInput(value.Get<Vector2>());
            }
        }

        public void OnJump(InputValue value) {
            if (lockInputMovement) {
                return;
            }
            JumpInput(value.isPressed);
        }

        public void OnSprint(InputValue value) {
            if (lockInputMovement) {
                return;
            }
            SprintInput(value.isPressed);
        }

        public void MoveInput(Vector2 newMoveDirection) {
            move = newMoveDirection;
        }

        public void LookInput(Vector2 newLookDirection) {
            look = newLookDirection;
        }

        public void JumpInput(bool newJumpState) {
            jump = newJumpState;
        }

        public void SprintInput(bool newSprintState) {
            sprint = newSprintState;
        }

        private void SetCursorState(bool newState) {
            Cursor.lockState = newState ? CursorLockMode.Locked : CursorLockMode.None;
        }

    }
}
