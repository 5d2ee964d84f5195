/*
 * Base for a catalogue of Steam achievement definitions. A subclass fills the protected list in
 * initAchievements, and callers must run init before any lookup, since the list starts empty. Each
 * public lookup goes through getAchievement by integer id and falls back to 0 or an empty string
 * when the id is missing, so a caller can't tell an unknown id from a real zero or empty value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public abstract class DatabaseSteamAchievements
    {
        /// <summary>
        /// Filled only through initAchievements; getAchievements hands out this same list, so
        /// callers can change it.
        /// </summary>
        protected List<AchievementDataSteam> achievements = new List<AchievementDataSteam>();

        protected abstract void initAchievements();

        public void init()
        {
            this.initAchievements();
        }

        /// <summary>
        /// Get Achievement Complete value from dictionary
        /// </summary>
        /// <param name="_achievementId"></param>
        /// <returns></returns>
        public int getValueToComplete(int _achievementId)
        {
            // Example: an id with no entry returns 0 here, and getAchievement logs that it could
            // not be found.
            int value = 0;
            AchievementDataSteam achievement = this.getAchievement(_achievementId);
            if (achievement != null)
            {
                value = achievement.getValueToCompleted();
            }
            return value;
        }

        /// <summary>
        /// Get SteamAPIStatId of the Achievements
        /// </summary>
        /// <param name="_achievementId"></param>
        /// <returns></returns>
        public string getSteamAPIStatId(int _achievementId)
        {
            string statId = "";
            AchievementDataSteam achievement = this.getAchievement(_achievementId);
            if (achievement != null)
            {
                statId = achievement.getSteamAPIStatID();
            }
            return statId;
        }

        /// <summary>
        /// Get SteamAPIAchievementId of the Achievement from dictionary, Generated from steam
        /// </summary>
        /// <param name="_achievementId"></param>
        /// <returns></returns>
        public string getSteamAPIAchievementId(int _achievementId)
        {
            string steamAchievementId = "";
            AchievementDataSteam achievement = this.getAchievement(_achievementId);
            if (achievement != null)
            {
                steamAchievementId = achievement.getSteamAPIAchievementID();
            }
            return steamAchievementId;
        }

        /// <summary>
        /// Scans the list twice, once with Exists and once with Find. With duplicate ids the first
        /// match wins, and an unknown id yields null after two log lines.
        /// </summary>
        private AchievementDataSteam getAchievement(int _achievementId)
        {
            AchievementDataSteam achievement = null;
            if (this.achievements.Exists(_t => _t.getAchievementId() == _achievementId))
            {
                achievement = this.achievements.Find(_t => _t.getAchievementId() == _achievementId);
            }
            else
            {
                Debug.Log($"AchievementDataSteam: {_achievementId} Cannot be Found");
                Debug.Log($"AchievementDataSteam Returned: {achievement}");
            }
            return achievement;
        }

        public List<AchievementDataSteam> getAchievements()
        {
            return achievements;
        }

    }
}
