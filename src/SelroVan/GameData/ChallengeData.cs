using System.Linq;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "challenges" table: a challenge id and the mission it belongs to.
    /// </summary>
    public class ChallengeData : AbstractData
    {
        [Data(code = 1, name = "mission_id")] public int missionId;
    }

    public class ChallengesDB : AbstractDB<ChallengesDB, ChallengeData>
    {
        public override string GetTableName()
        {
            return "challenges";
        }

        public static int[] GetChallenges(int missionId)
        {
            return Iterator().Where(c => c.missionId == missionId).Select(c => c.id).ToArray();
        }
    }
}
