/*
 * Base for the list of tracked stat ids and a second list of ids whose values are kept from Steam;
 * a subclass fills both, and init must run first.
 */
using System.Collections.Generic;

namespace Quantum.Seed.Modules.Steam.StatsAndAchievements
{
    public abstract class DatabaseSteamStats
    {
        protected List<string> statsIds = new List<string>();
        protected List<string> statsIdsOfPreventToSteam = new List<string>();

        protected abstract void initStatsIds();
        protected abstract void initStatsIdsOfPreventToSteam();

        public void init()
        {
            this.initStatsIds();
            this.initStatsIdsOfPreventToSteam();
        }

        public List<string> getStatsIds()
        {
            return this.statsIds;
        }

        /// <summary>
        /// Exact, case-sensitive match; before init it returns false for every id.
        /// </summary>
        public bool isPreventSendToSteam(string _eStats)
        {
            return statsIdsOfPreventToSteam.Exists(_t => _t == _eStats);
        }
    }
}
