/*
 * Holds achievement records in two forms. AchievementData is the per-player state that can change
 * and converts to and from a JObject with five fixed keys. AchievementDataSteam is a fixed mapping
 * from the same integer id to a target value and the Steam API achievement and stat ids. The
 * integer id links the two: LocalDataAchievements seeds AchievementData entries from
 * AchievementDataSteam ids and then overwrites them from saved JSON.
 */
using Newtonsoft.Json.Linq;
using Quantum.Utils;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public class AchievementData
    {
        /// <summary>
        /// The integer id shared with AchievementDataSteam; other classes look up and replace
        /// entries by this value.
        /// </summary>
        private int achievementId;
        private string achievementName;
        private string description;
        private int iconId;
        private bool achieved;

        //INIT
        public AchievementData(int _achievementId, string _name, string _desc, int _iconId, bool _isAchieved)
        {
            this.achievementId = _achievementId;
            this.achievementName = _name;
            this.description = _desc;
            this.iconId = _iconId;
            this.achieved = _isAchieved;
        }

        /// <summary>
        /// Reads the same five keys that getJAchievementData writes, so its output can be fed back
        /// here; each get call passes 0, an empty string, -1 or false as its second argument.
        /// </summary>
        public AchievementData(JObject _jAchievement)
        {
            int id = _jAchievement.get<int>("eAchievementID", 0);
            string name = _jAchievement.get<string>("achievementName", "");
            string desc = _jAchievement.get<string>("description", "");
            int icon = _jAchievement.get<int>("iconId", -1);
            bool isAchieved = _jAchievement.get<bool>("isAchieved", false);

            this.achievementId = id;
            this.achievementName = name;
            this.description = desc;
            this.iconId = icon;
            this.achieved = isAchieved;
        }

        public int getAchievementId() { return achievementId; }
        public string getAchievementName() { return achievementName; }
        public string getAchievementDescriptions() { return description; }
        public int getIconId() { return iconId; }
        public bool isAchieved() { return achieved; }

        /// <summary>
        /// Builds a new JObject on every call, so edits to the returned object don't change this
        /// instance.
        /// </summary>
        public JObject getJAchievementData()
        {
            JObject achievementData = new JObject();
            achievementData.Add("eAchievementID", achievementId);
            achievementData.Add("achievementName", achievementName);
            achievementData.Add("description", description);
            achievementData.Add("iconId", iconId);
            achievementData.Add("isAchieved", achieved);

            return achievementData;
        }

        /// <summary>
        /// The only setter; the other fields keep their constructor values.
        /// </summary>
        public void setAchieved(bool _isAchieved) { this.achieved = _isAchieved; }

    }

    public class AchievementDataSteam
    {
        /// <summary>
        /// All fields are readonly, so a definition can't change after construction.
        /// </summary>
        private readonly int eAchievementId;
        /// <summary>
        /// The target value; DatabaseSteamAchievements.getValueToComplete returns it, or 0 when the
        /// id is unknown.
        /// </summary>
        private readonly int valueToCompleted;
        private readonly string steamAPIAchievementID;
        private readonly string steamAPIStatID;
        public AchievementDataSteam(int _eAchievementID, int _valueToCompleted, string _steamAPIAchievementID, string _steamAPIStatID)
        {
            eAchievementId = _eAchievementID;
            valueToCompleted = _valueToCompleted;
            steamAPIAchievementID = _steamAPIAchievementID;
            steamAPIStatID = _steamAPIStatID;
        }

        public int getAchievementId() { return eAchievementId; }
        public int getValueToCompleted() { return valueToCompleted; }
        public string getSteamAPIAchievementID() { return steamAPIAchievementID; }
        public string getSteamAPIStatID() { return steamAPIStatID; }

    }
}
