/*
 * Main menu events available for tracking: entering the menu and each button click.
 */
namespace Quantum.Seed.Modules.MainMenu {
    public enum EMainMenuEventTracker {
        ENTER_MAIN_MENU,
        CLICK_NEW_GAME,
        CLICK_SETTINGS,
        CLICK_CONTINUE,
        CLICK_QUIT
    }
}
