/*
 * Stores stat values as a string-to-int dictionary and converts it to and from a flat JObject that
 * maps each stat name to a number. loadStats merges into the existing values rather than replacing
 * them, and getStatValue treats a missing stat as 0.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public class LocalDataStats
    {
        private Dictionary<string, int> localDataStats = new Dictionary<string, int>();

        public void loadStats(JObject _jObject)
        {
            foreach (var keyValue in _jObject)
            {
                string eStat = keyValue.Key;
                // The explicit int conversion throws for a token it can't convert, such as an
                // object or array. A key already present is overwritten, and stored keys absent
                // from the JObject keep their values.
                int value = (int)keyValue.Value;
                this.setStat(eStat, value);
            }
        }

        public JObject getJStats()
        {
            JObject jStats = new JObject();
            foreach (var stat in this.localDataStats)
            {
                jStats.Add(stat.Key, stat.Value);
            }
            return jStats;
        }

        //###  Setter/Getter   ###
        public void setStat(string _eStat, int _newValue)
        {
            this.localDataStats[_eStat] = _newValue;
        }

        /// <summary>
        /// Clear also empties any dictionary that getStats returned earlier, and once the new
        /// instance is assigned, that reference no longer sees later changes.
        /// </summary>
        public void resetStats()
        {
            this.localDataStats.Clear();
            this.localDataStats = new Dictionary<string, int>();
        }

        /// <summary>
        /// Return 0 if statId is not in the list
        /// </summary>
        /// <param name="_eStats"></param>
        /// <returns></returns>
        public int getStatValue(string _eStats)
        {
            int value = 0;
            if (this.localDataStats.TryGetValue(_eStats, out int storedValue))
            {
                value = storedValue;
            }
            return value;
        }

        public Dictionary<string, int> getStats()
        {
            return this.localDataStats;
        }
    }
}
