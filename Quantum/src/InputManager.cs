/*
 * Creates one shared input-action wrapper on first use, enables it, and exposes its action maps as
 * static properties. Every public member reads through the private Input property, so whichever is
 * called first triggers creation and no call order is needed. The move-and-look helpers switch
 * four Player actions on or off without touching the rest.
 */
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;


public class InputManager {
    private static Aquaponics.InputSystem.HSMInputAction inputAction;

    private static void init() {
        // Nothing resets this field, so the first instance stays in use for the whole run.
        if (inputAction == null) {
            inputAction = new Aquaponics.InputSystem.HSMInputAction();
            inputAction.Enable();
        }
    }

    private static Aquaponics.InputSystem.HSMInputAction Input {
        get {
            init();
            return inputAction;
        }
    }
    public static Aquaponics.InputSystem.HSMInputAction.CashierActions Cashier {
        get {
            return Input.Cashier;
        }
    }

    public static Aquaponics.InputSystem.HSMInputAction.CreditCardActions CreditCard {
        get {
            return Input.CreditCard;
        }
    }

    public static Aquaponics.InputSystem.HSMInputAction.PlayerActions Player {
        get {
            return Input.Player;
        }
    }
    public static Aquaponics.InputSystem.HSMInputAction.UIActions UI {
        get {
            return Input.UI;
        }
    }
    public static Aquaponics.InputSystem.HSMInputAction.ItemActions Item {
        get {
            return Input.Item;
        }
    }
    public static Aquaponics.InputSystem.HSMInputAction.DebugModeActions DebugMode {
        get {
            return Input.DebugMode;
        }
    }
    public static Aquaponics.InputSystem.HSMInputAction.CameraActions Camera {
        get {
            return Input.Camera;
        }
    }

    /// <summary>
    /// With _throwIfNotFound false, an unknown name returns null instead of throwing.
    /// </summary>
    public static InputActionMap getItemInputActionMap(string _key, bool _throwIfNotFound = true) {
        return Input.asset.FindActionMap(_key, _throwIfNotFound);
    }

    /// <summary>
    /// Only these four actions are disabled; other Player actions keep working.
    /// </summary>
    public static void disableMoveAndLook() {
        Player.Look.Disable();
        Player.Move.Disable();
        Player.Sprint.Disable();
        Player.Jump.Disable();
    }
    public static void enableMoveAndLook() {
        Player.Look.Enable();
        Player.Move.Enable();
        Player.Sprint.Enable();
        Player.Jump.Enable();
    }


}
