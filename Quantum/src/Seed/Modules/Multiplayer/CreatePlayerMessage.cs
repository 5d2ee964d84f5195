using Mirror;

namespace Quantum.Seed.Modules.Multiplayer
{
    /// <summary>
    /// Sent by a client once connected to ask the server for its player object.
    /// </summary>
    public struct CreatePlayerMessage : NetworkMessage
    {
    }
}
