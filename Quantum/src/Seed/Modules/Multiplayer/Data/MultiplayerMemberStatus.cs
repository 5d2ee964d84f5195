/*
 * String values for a peer's role; the network manager stores one of these and compares against
 * them.
 */
namespace Quantum.Seed.Modules.Multiplayer.Data
{
    public class MultiplayerMemberStatus
    {
        public const string HOST = "host";
        public const string PARTICIPANT = "participant";
        public const string SINGLE_PLAYER = "singleplayer";
    }
}
