/*
 * Defines DLC records that map a Steam id to a reward id. DlcDB serves them from the dlc table,
 * builds a map keyed by Steam id and looks records up through it.
 */
using System.Collections.Generic;

namespace SelroVan.GameData
{
    public class DlcData : AbstractData
    {
        [DataAttribute(code = 1, name = "steam_id")]
        public readonly string steamId;

        [DataAttribute(code = 2, name = "reward_id")]
        public readonly int rewardId;
    }

    public class DlcDB : AbstractDB<DlcDB, DlcData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "dlc";
        }

        /// <summary>
        /// Builds a new dictionary on every call. Dictionary.Add throws if two records share a
        /// steamId.
        /// </summary>
        public static Dictionary<string, DlcData> GetAll()
        {
            var result = new Dictionary<string, DlcData>();
            foreach (object obj in Iterator())
            {
                var dlcData = (DlcData) obj;
                result.Add(dlcData.steamId, dlcData);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the whole map for each lookup and returns null when the Steam id is absent.
        /// </summary>
        public static DlcData TryFind(string steamId)
        {
            var db = GetAll();
            return db.ContainsKey(steamId) ? db[steamId] : null;
        }
    }
}
