/*
 * Picks a Mirror transport by System.Type and reports the default one.
 */
using System;
using Mirror;

namespace Quantum.Seed.Modules.Multiplayer {
    public interface ITransportSwitcher {
        void switchTransport(Type _type);
        Transport getDefaultTransport();
    }
}
