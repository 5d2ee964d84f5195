/*
 * Callback contract for objects told whether the cursor is now shown or hidden.
 */
namespace Aquaponics.InputSystem {
    public interface IListenerCursorSwitched {
        
        void onCursorSwitched(bool _isShow);
        
    }
}
