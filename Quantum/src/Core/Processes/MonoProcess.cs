/*
 * Provides one MonoProcess component as a lazily resolved singleton. getInstance first searches
 * the loaded scenes and builds a new GameObject only if none exists. Awake lets the first instance
 * register itself, while any later copy destroys its own GameObject.
 */
using UnityEngine;
using Quantum.Core.Objects;

namespace Quantum.Core.Processes
{
    public class MonoProcess : MonoObject
    {
        private static MonoProcess instance;
        public static MonoProcess getInstance()
        {
            if (instance == null)
            {
                initSingleton();
            }
            return instance;
        }

        private static void initSingleton()
        {
            instance = FindObjectOfType<MonoProcess>();

            if (instance == null)
            {
                var _obj = new GameObject();
                // AddComponent runs Awake at once, so the new component has already registered
                // itself before this assignment stores the same reference.
                instance = _obj.AddComponent<MonoProcess>();
                instance.name = typeof(MonoProcess).Namespace + ".MonoProcess";
                // Only an instance created here survives scene loads; one found in a scene is not
                // marked.
                DontDestroyOnLoad(instance);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            removeSingleton();
        }

        private void removeSingleton()
        {
            // The first instance to wake registers itself; any later copy destroys its whole
            // GameObject so a single instance stays registered.
            if (instance == null)
            {
                instance = this;
            }
            else if (this != instance)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
