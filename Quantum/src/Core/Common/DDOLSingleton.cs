/*
 * Gives a MonoObject subtype one lazily created instance that survives scene loads. getInstance
 * calls setupSingleton when the field is empty; that reuses an existing scene object of the type
 * or creates a new GameObject, runs OnCreated, then applies DontDestroyOnLoad.
 */
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Core.Common
{
    public class DDOLSingleton<TDerived> : MonoObject where TDerived : MonoObject
    {
        protected static TDerived instance = null;

        protected static void setupSingleton()
        {
            instance = (TDerived) FindObjectOfType(typeof(TDerived));

            if (instance == null)
            {
                GameObject singletonObject = new GameObject(typeof(TDerived).Namespace + "." + typeof(TDerived).Name);
                instance = singletonObject.AddComponent<TDerived>();
            }
            
            // OnCreated is reached through GetComponent, so TDerived must itself be a
            // DDOLSingleton<TDerived> on the same object.
            instance.GetComponent<DDOLSingleton<TDerived>>().OnCreated();

            DontDestroyOnLoad(instance);
        }

        protected virtual void OnCreated()
        {
        }

        public static TDerived getInstance()
        {
            if (instance == null)
            {
                setupSingleton();
            }

            return instance;
        }
    }
}
