/*
 * String keys under which player attributes are stored and looked up; PlayerSession uses its own
 * literal keys instead.
 */
namespace Quantum.Seed.Modules.Player.Data {

    public class PlayerDataAttribute {
        public const string STEAM_ID = "steam_id";
        public const string STEAM_NAME = "steam_name";
        public const string PLAYER_NAME = "player_name";
        public const string NET_ID = "net_id";
        public const string UUID = "uuid";
    }

}
