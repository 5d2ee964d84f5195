/*
 * Keeps the player's achievement state as a list of AchievementData keyed by integer id and
 * converts it to and from a JArray for saving. The expected order is init with the Steam database
 * list, which seeds one unachieved placeholder per id, then loadAchievements with saved data,
 * which replaces matching entries and appends unknown ids. Calling init afterwards discards
 * everything loaded. setAchieved and isAchieved work on the stored instances by id and log a
 * warning for an id that isn't present.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public class LocalDataAchievements
    {
        private List<AchievementData> achievements = new List<AchievementData>();

        public void init(List<AchievementDataSteam> _databaseAchievementDatasSteam)
        {
            this.achievements = new List<AchievementData>();
            foreach (AchievementDataSteam achievementSteam in _databaseAchievementDatasSteam)
            {
                // Placeholder values: an empty name and description, icon -1, and not achieved.
                AchievementData achievement = new AchievementData(achievementSteam.getAchievementId(), "", "", -1, false);
                this.addAchievementData(achievement);
            }
        }

        /// <summary>
        /// Replaces the first entry with the same id instead of adding a second, so ids stay unique
        /// as long as entries come in only through this method.
        /// </summary>
        public void addAchievementData(AchievementData _achievementData)
        {
            if (this.achievements.Exists(_t => _t.getAchievementId() == _achievementData.getAchievementId()))
            {
                int index = this.achievements.FindIndex(_t => _t.getAchievementId() == _achievementData.getAchievementId());
                this.achievements[index] = _achievementData;
            }
            else
            {
                this.achievements.Add(_achievementData);
            }
        }

        public void loadAchievements(JArray _jAchievements)
        {
            // Each array element is cast to JObject, so any other token type throws
            // InvalidCastException.
            foreach (JObject jAchievementdata in _jAchievements)
            {
                AchievementData achievement = new AchievementData(jAchievementdata);
                this.addAchievementData(achievement);
            }
        }

        public JArray getJAchievements()
        {
            JArray jAchievements = new JArray();
            foreach (AchievementData achievement in this.achievements)
            {
                jAchievements.Add(achievement.getJAchievementData());
            }
            return jAchievements;
        }

        public List<AchievementData> getAchievements()
        {
            return achievements;
        }

        public void setAchieved(int _achievementId, bool _isAchieved)
        {
            if (this.achievements.Exists(_t => _t.getAchievementId() == _achievementId))
            {
                int index = this.achievements.FindIndex(_t => _t.getAchievementId() == _achievementId);
                this.achievements[index].setAchieved(_isAchieved);
            }
            else
            {
                Debug.LogWarning("Tidak dapat menemukan Achievement");
            }
        }

        /// <summary>
        /// An unknown id returns false, the same as a known but unachieved one.
        /// </summary>
        public bool isAchieved(int _achievementId)
        {
            if (this.achievements.Exists(_t => _t.getAchievementId() == _achievementId))
            {
                int index = this.achievements.FindIndex(_t => _t.getAchievementId() == _achievementId);
                return this.achievements[index].isAchieved();
            }
            else
            {
                Debug.LogWarning("Tidak dapat menemukan Achievement");
                return false;
            }
        }


    }
}
