/*
 * String values that summarize whether a session is single player or multiplayer.
 */
namespace Quantum.Seed.Modules.Multiplayer.Data
{
    public class MultiplayerStatus
    {
        public const string MULTIPLAYER = "multiplayer";
        public const string SINGLEPLAYER = "singleplayer";
    }
}
