namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "pvp_groups" table: a pvp league (groupIndex 0 is the top one) and its
    /// subgroup, the rating it needs and the credits a victory in it gives.
    /// </summary>
    public class PvpGroupData : AbstractData
    {
        [Data(code = 1, name = "group_index")] public int groupIndex;
        [Data(code = 2, name = "subgroup_index")] public int subgroupIndex;
        [Data(code = 3, name = "required_rating")] public int requiredRating;
        [Data(code = 4, name = "victory_credits_reward")] public int victoryCreditsReward;
    }

    public class PvpGroupsDB : AbstractDB<PvpGroupsDB, PvpGroupData>
    {
        public override string GetTableName()
        {
            return "pvp_groups";
        }
    }
}
