namespace Quantum.Seed.Modules.Player.Data {
    /// <summary>
    /// The local player's own data, kept across sessions; its online copy is IOnlinePlayerData.
    /// </summary>
    public interface IOfflinePlayerData : IPlayerData {
    }
}
