/*
 * Creates the generated HSMInputAction set on wake and exposes its Cashier and Player maps, or any
 * map by name, through the InputManagerLogic base. The properties call getRawInput on every read,
 * so they work only after onAwake has called setInput.
 */
using Aquaponics.InputSystem;
using Quantum;
using Quantum.Seed.Modules.InputSystem;
using UnityEngine.InputSystem;

namespace Assets.Aquaponics.InputSystem
{
    public class HSMInputManager : InputManagerLogic<HSMInputAction>
    {
        protected override void onAwake()
        {
            base.onAwake();
            setInput(new HSMInputAction());
        }

        private HSMInputAction Input
        {
            get
            {
                return getRawInput();
            }
        }

        public HSMInputAction.CashierActions Cashier
        {
            get
            {
                return Input.Cashier;
            }
        }
        public HSMInputAction.PlayerActions Player
        {
            get
            {
                return Input.Player;
            }
        }
        /// <summary>
        /// With _throwIfNotFound true, a missing map name throws; with false, it returns null.
        /// </summary>
        public InputActionMap getItemInputActionMap(string _key, bool _throwIfNotFound = true)
        {
            return this.Input.asset.FindActionMap(_key, _throwIfNotFound);
        }
    }
}
