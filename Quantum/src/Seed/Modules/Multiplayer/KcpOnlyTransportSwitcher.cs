/*
 * Transport switcher with a single KCP transport: the transport starts disabled, and switching
 * enables it on the network manager and makes it Mirror's active transport.
 */
using System;
using kcp2k;
using Mirror;
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Seed.Modules.Multiplayer
{
    public class KcpOnlyTransportSwitcher : MonoObject, ITransportSwitcher
    {
        [SerializeField] private KcpTransport kcpTransport;
        private INetworkManager networkManager;

        protected override void Awake()
        {
            kcpTransport.enabled = false;
            base.Awake();

            networkManager = GetComponent<INetworkManager>();
        }

        public void switchTransport(Type _type)
        {
            // Accepts KcpTransport or any type derived from it; a null or other type throws.
            if (!typeof(KcpTransport).IsAssignableFrom(_type))
            {
                throw new ArgumentException($"{_type} is not a KCP transport");
            }

            // The previous transport is disabled first; when it is this same KCP transport it is
            // simply enabled again right after.
            if (networkManager.getTransport() != null)
            {
                networkManager.getTransport().enabled = false;
            }

            kcpTransport.enabled = true;
            networkManager.setTransport(kcpTransport);
            Transport.active = kcpTransport;
        }

        public Transport getDefaultTransport()
        {
            return kcpTransport;
        }
    }
}
