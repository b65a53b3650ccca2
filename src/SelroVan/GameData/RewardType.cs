/*
 * Reward kinds numbered from 0, plus value states whose default, 0, is Defined while negatives
 * mark the others.
 */
namespace SelroVan.GameData
{
    public enum RewardType
    {
        RandomCard,
        SpecificCard,
        Credits,
        Parts,
        ReviveRunes,
        CraftRunes,
        Boosters,
        CraftGroup,
        ArmorUnlock,
        CraftChance,
    }


    public enum RewardValueState
    {
        Precalculated = -2,
        Undefined = -1,
        Defined = 0  
    }
}
