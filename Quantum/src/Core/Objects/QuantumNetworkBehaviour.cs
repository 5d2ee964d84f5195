/*
 * Base for networked components on Mirror's NetworkBehaviour. It routes Awake and Start to the
 * overridable onAwake and onStart hooks, exposes its transform, GameObject and NetworkIdentity
 * through an interface, and reports itself as weaved.
 */
using Mirror;
using UnityEngine;

namespace Quantum.Core.Objects
{
    public class QuantumNetworkBehaviour : NetworkBehaviour, IQuantumNetworkBehaviour
    {
        /// <summary>
        /// A subclass that overrides Awake must call the base method, or onAwake never runs.
        /// </summary>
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

        public Transform getTransform()
        {
            return this.transform;
        }

        public GameObject getGameObject()
        {
            return this.gameObject;
        }

        public NetworkIdentity getNetIdentity()
        {
            return this.netIdentity;
        }

        // https://forum.unity.com/threads/custom-networkbehaviour-without-weaver.722274/
        // https://forum.unity.com/threads/custom-networkbehaviour-without-weaver.722274/page-2#post-5530589
        public override bool Weaved()
        {
            // Returning true makes Mirror's runtime checks treat this class as already processed
            // by its weaver.
            return true;
        }
    }
}
