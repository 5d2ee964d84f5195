/*
 * Switches the network manager between a KCP transport and a Steam transport. Both start disabled
 * and are registered by exact type. Switching disables the manager's current transport, enables
 * the chosen one and makes it Mirror's active transport.
 */
using System;
using System.Collections.Generic;
using kcp2k;
using Mirror;
using Mirror.FizzySteam;
using Quantum.Core.Objects;
using UnityEngine;

namespace Quantum.Seed.Modules.Multiplayer
{
    public class DefaultTransportSwitcher : MonoObject, ITransportSwitcher, ISteamTransportCarrier
    {
        private readonly Dictionary<Type, Transport> transports = new();
        [SerializeField] private KcpTransport kcpTransport;
        [SerializeField] private FizzySteamworks steamTransport;
        private INetworkManager networkManager;

        protected override void Awake()
        {
            // Disabled before base.Awake so neither transport runs until switchTransport picks
            // one.
            kcpTransport.enabled = false;
            steamTransport.enabled = false;
            base.Awake();

            // Looks up the manager on the same GameObject, so this component must sit beside it.
            networkManager = GetComponent<INetworkManager>();

            transports.Add(typeof(KcpTransport), kcpTransport);
            transports.Add(typeof(FizzySteamworks), steamTransport);
        }

        public void switchTransport(Type _type)
        {
            foreach (var transport in transports)
            {
                // Keys are compared by exact type, so a subclass or any unregistered type matches
                // nothing and leaves the current transport in place.
                if (transport.Key != _type)
                {
                    continue;
                }

                if (networkManager.getTransport() != null)
                {
                    networkManager.getTransport().enabled = false;
                }

                transport.Value.enabled = true;
                networkManager.setTransport(transport.Value);
                Transport.active = transport.Value;

                break;
            }
        }

        public Transport getDefaultTransport()
        {
            return steamTransport;
        }

        public FizzySteamworks getSteamTransport()
        {
            return steamTransport;
        }
    }
}
