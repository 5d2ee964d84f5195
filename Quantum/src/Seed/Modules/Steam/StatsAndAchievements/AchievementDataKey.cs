/*
 * String keys for achievement records: achievement enum id, name, description, icon id and
 * achieved flag.
 */
namespace Quantum.Seed.Modules.Steam.StatsAndAchievements {
    public static class AchievementDataKey {
        public const string EACHIEVEMENT_ID = "eAchievementID";
        public const string ACHIEVEMENT_NAME = "achievementName";
        /// <summary>
        /// Its value is description, not a camelCase form of the constant name like its neighbours.
        /// </summary>
        public const string ACHIEVEMENT_DESC = "description";
        public const string ICON_ID = "iconId";
        public const string IS_ACHIEVED = "isAchieved";
    }
}
