using UnityEngine;
using Quantum.Core.Injector;

namespace Quantum.Core.Objects
{
    /// <summary>
    /// Base behaviour that forwards Unity's Awake and Start to onAwake and onStart; overrides of
    /// Awake or Start must call base or the hooks never run.
    /// </summary>
    public abstract class MonoObject : MonoBehaviour
    {
        protected virtual void Awake()
        { 
            this.onAwake();
        }
        protected virtual void Start()
        { 
            this.onStart(); 
        }
        protected virtual void onAwake()
        {
            // Override function
        }
        protected virtual void onStart()
        {
            // Override function
        }

        /// <summary>
        /// Looks the component up on this object's own transform, overwriting any value already
        /// assigned.
        /// </summary>
        protected void inject<T>(ref T _var)
        {
            ReferenceInjector.inject(ref _var, this.transform);
        }
        protected void inject<T>(ref T _var, string _identifier)
        {
            ReferenceInjector.inject(ref _var, _identifier, this.transform);
        }
        /// <summary>
        /// Only looks up when the field is still unset, so values assigned in the inspector are
        /// kept; an engine object that reads as null, such as a destroyed one, counts as unset.
        /// </summary>
        protected void injectNull<T>(ref T _var)
        {
            if (_var == null || _var.Equals(null))
            {
                ReferenceInjector.inject(ref _var, this.transform);
            }
        }
        protected void injectNull<T>(ref T _var, string _identifier)
        {
            if (_var == null || _var.Equals(null))
            {
                ReferenceInjector.inject(ref _var, _identifier, this.transform);
            }
        }
        /// <summary>
        /// Searches under an explicit parent instead of this object's transform.
        /// </summary>
        protected void inject<T>(ref T _var, string _identifier, Transform _parent)
        {
            ReferenceInjector.inject(ref _var, _identifier, _parent);
        }
    }
}
