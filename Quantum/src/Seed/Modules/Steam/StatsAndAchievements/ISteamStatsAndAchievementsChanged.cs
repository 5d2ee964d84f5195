/*
 * Listener callback for changes in Steam stats and achievements.
 */
namespace Quantum.Seed.Modules.Steam.StatsAndAchievements {
    public interface ISteamStatsAndAchievementsChanged {
        void onStatsAndAchievementsChanged();
    }
}
