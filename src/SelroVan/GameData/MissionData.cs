using System.Collections.Generic;
using System.Linq;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "missions" table. lobbyDialogs is a comma list: a lobby character name, then the
    /// text ids it says; it is empty when the lobby shows no dialogue.
    /// </summary>
    public class MissionData : AbstractData
    {
        [Data(code = 1, name = "scene_name")] public string sceneName;
        [Data(code = 2, name = "chapter")] public int chapter;
        [Data(code = 3, name = "is_main_mission")] public bool isMainMission;
        [Data(code = 4, name = "is_key_mission", isOptional = true)] public bool isKeyMission;
        [Data(code = 5, name = "forced_mate_id", isOptional = true)] public int forcedMateId;
        [Data(code = 6, name = "no_mates", isOptional = true)] public bool noMates;
        [Data(code = 7, name = "optional_npc_data_id", isOptional = true)] public int optionalNpcDataId;
        [Data(code = 8, name = "lobby_dialogs", isOptional = true)] public string lobbyDialogs = "";
        [Data(code = 9, name = "min_creeps_level", isOptional = true)] public int minCreepsLevel;
        [Data(code = 10, name = "max_creeps_level", isOptional = true)] public int maxCreepsLevel;
    }

    public class MissionsDB : AbstractDB<MissionsDB, MissionData>
    {
        public override string GetTableName()
        {
            return "missions";
        }

        /// <summary>
        /// The main missions in the order they are played: by chapter, then by id.
        /// </summary>
        public static List<int> GetMissionsChain()
        {
            return Iterator().Where(m => m.isMainMission).OrderBy(m => m.chapter).ThenBy(m => m.id).Select(m => m.id).ToList();
        }
    }
}
