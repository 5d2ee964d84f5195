/*
 * Stores one input action collection of the chosen type for an input manager and hands it back
 * unchanged.
 */
using UnityEngine.InputSystem;

namespace Quantum.Seed.Modules.InputSystem
{
    public abstract class InputManagerLogic<TInputType> : BaseInputManager where TInputType : IInputActionCollection2
    {
        TInputType inputActions;

        public void setInput( TInputType _input )
        {
            inputActions = _input;
        }

        /// <summary>
        /// Returns the type's default value until setInput has been called.
        /// </summary>
        public TInputType getRawInput()
        {
            return inputActions;
        }
    }
}
