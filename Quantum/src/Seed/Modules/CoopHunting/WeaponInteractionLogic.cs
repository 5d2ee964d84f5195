/*
 * Connects a player's input to the weapon they hold. When the sandbox interaction reports a change
 * of held item, the trigger input action is enabled for a weapon or disabled when the hands are
 * empty. A performed input on the local player sends a command. The server then calls attack on
 * whatever weapon the interaction reports as held on its side.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using Core.Objects;
    using FSandbox;
    using Mirror;
    using UnityEngine;
    using UnityEngine.InputSystem;

    [RequireComponent(typeof(ISandboxItemInteraction))]
    public abstract class WeaponInteractionLogic : QuantumNetworkBehaviour, IWeaponInteraction
    {
        protected abstract InputAction getTriggerInputAction();

        protected override void Awake()
        {
            base.Awake();

            // Subscribed in Awake on every instance, not only the local player; onTriggered
            // filters by isLocalPlayer.
            base.GetComponent<ISandboxItemInteraction>().Client_OnHeldItemChanged += this.onHeldWeaponChanged;
        }

        protected virtual void onHeldWeaponChanged(NetworkIdentity _old, NetworkIdentity _new)
        {
            Debug.Log("onHeldWeaponChanged: " + _new);
            // Switching to an item without IWeapon leaves the action in its previous state, which
            // is why onTriggered checks the held weapon again.
            if (_new != null)
            {
                if (_new.GetComponent<IWeapon>() != null)
                {
                    this.enableTriggerAction();
                }
            }
            else
            {
                this.disableTriggerAction();
            }
        }

        public IWeapon getHeldWeapon()
        {
            return base.GetComponent<ISandboxItemInteraction>()?.getHeldItemIdentity()?.GetComponent<IWeapon>();
        }

        protected virtual void enableTriggerAction()
        {
            var triggerAction = this.getTriggerInputAction();
            // Removed first, so going from one weapon straight to another keeps one handler.
            triggerAction.performed -= onTriggered;
            triggerAction.performed += onTriggered;
            triggerAction.Enable();
        }

        protected virtual void disableTriggerAction()
        {
            var triggerAction = this.getTriggerInputAction();
            triggerAction.performed -= onTriggered;
            triggerAction.Disable();
        }

        protected virtual void onTriggered(InputAction.CallbackContext _context)
        {
            if (!base.isLocalPlayer || this.getHeldWeapon() == null)
                return;

           // The command carries no arguments; the server works out the weapon itself.
           this.cmdTrigger();
        }

        //Command
        [Command]
        void cmdTrigger()
        {
            this.server_trigger();
        }

        [Server]
        protected virtual void server_trigger()
        {
            // The held weapon is looked up again from the server's own state.
            this.getHeldWeapon().attack();
        }
    }
}
