/*
 * Exposes the FizzySteamworks transport from Mirror's FizzySteam integration.
 */
using Mirror.FizzySteam;

namespace Quantum.Seed.Modules.Multiplayer {
    public interface ISteamTransportCarrier {
        FizzySteamworks getSteamTransport();
    }
}
