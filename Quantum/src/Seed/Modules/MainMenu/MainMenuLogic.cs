/*
 * Base main menu that wires whichever of its four buttons are assigned to overridable handlers. A
 * tracker event is sent on entering the menu and on each click. The handlers here only track and
 * log, so subclasses supply the actual actions.
 */
using Quantum.Core.Objects;
using Quantum.Seed.Extensions;
using Quantum.Seed.Facades;
using UnityEngine;
using UnityEngine.UI;

namespace Quantum.Seed.Modules.MainMenu
{
    public abstract class MainMenuLogic : MonoObject
    {
        [SerializeField] protected Button newGameButton;
        [SerializeField] protected Button loadGameButton;
        [SerializeField] protected Button quitGameButton;
        [SerializeField] protected Button settingsButton;

        protected override void onStart()
        {
            base.onStart();

            // Unassigned buttons are skipped, so a menu may leave out any of them.
            if (newGameButton != null)
            {
                newGameButton.OnClick(onClickNewGame);
            }

            if (loadGameButton != null)
            {
                loadGameButton.OnClick(onClickLoadGame);
            }

            if (quitGameButton != null)
            {
                quitGameButton.OnClick(onClickQuitGame);
            }

            if (settingsButton != null)
            {
                settingsButton.OnClick(onClickSettings);
            }
            
            // Sent after the buttons are wired, each time onStart runs.
            Facades.Seed.Tracker.track(EMainMenuEventTracker.ENTER_MAIN_MENU);
        }

        /// <summary>
        /// Overrides should call base to keep the click tracked.
        /// </summary>
        protected virtual void onClickNewGame()
        {
            Facades.Seed.Tracker.track(EMainMenuEventTracker.CLICK_NEW_GAME);
            Debug.Log("Click New Game");
        }

        protected virtual void onClickLoadGame()
        {
            Facades.Seed.Tracker.track(EMainMenuEventTracker.CLICK_CONTINUE);
            Debug.Log("Click Load Game");
        }

        protected virtual void onClickQuitGame()
        {
            Facades.Seed.Tracker.track(EMainMenuEventTracker.CLICK_QUIT);
            Debug.Log("Click Quit Game");
        }

        protected virtual void onClickSettings()
        {
            Facades.Seed.Tracker.track(EMainMenuEventTracker.CLICK_SETTINGS);
            Debug.Log("Click Settings");
        }
    }
}
