/*
 * Keeps the cursor locked and hidden except while the ShowCursor action is held or showing is
 * forced, and reports each change to registered listeners. Pressing the action shows the cursor,
 * and releasing it hides the cursor unless showing is forced. forceShowCursor stores the flag and
 * applies it at once, and so does every focus change. Every show or hide ends in notifySubscriber,
 * so listeners hear repeated states too. init only creates the singleton so that onAwake hooks the
 * input callbacks.
 */
using Quantum;
using Quantum.Core.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Aquaponics.InputSystem
{
    public class CursorLockSwitcher : DDOLSingleton<CursorLockSwitcher>
    {
        private UnityEvent<bool> onCursorSwitched = new UnityEvent<bool>();

        /// <summary>
        /// While true, releasing ShowCursor keeps the cursor visible, and focus changes show it
        /// rather than hide it.
        /// </summary>
        private bool isForceShowCursor = false;

        public void subscribe(IListenerCursorSwitched _subscriber)
        {
            onCursorSwitched.AddListener(_subscriber.onCursorSwitched);
        }

        public void notifySubscriber(bool _isShow)
        {
            onCursorSwitched?.Invoke(_isShow);
        }

        public static void init()
        {
            getInstance();
        }

        protected override void onAwake()
        {
            base.onAwake();

            // Hooked once, when the singleton wakes: started fires on press and canceled fires on
            // release.
            InputManager.Player.ShowCursor.started += onStartedShowCursor;
            InputManager.Player.ShowCursor.canceled += onCanceledShowCursor;
        }

        private void onStartedShowCursor(InputAction.CallbackContext _context)
        {
            Debug.Log("unlockCursor");
            showCursor();
        }

        private void onCanceledShowCursor(InputAction.CallbackContext _context)
        {
            if (isForceShowCursor)
                return;

            Debug.Log("lockCursor");
            hideCursor();
        }

        public void hideCursor()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            notifySubscriber(false);
        }

        public void showCursor()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            notifySubscriber(true);
        }

        public void forceShowCursor(bool _value)
        {
            isForceShowCursor = _value;
            updateCursor();
        }

        private void updateCursor()
        {
            if (isForceShowCursor)
                showCursor();
            else
                hideCursor();
        }

        private void OnApplicationFocus(bool focus)
        {
            updateCursor();
        }
    }
}
