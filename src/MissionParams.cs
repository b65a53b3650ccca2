/*
 * Holds per-mission settings set in the Unity inspector (creep level bounds, mate options and a
 * test loadout), plus a Chapter enum running from None to 4.
 */
using UnityEngine;

using SelroVan.GameData;

public class MissionParams : MonoBehaviour 
{
	[ReadonlyAttribute]
    public int sceneIdReadOnly = 0;

    public bool noMates = false;

    public int minCreepsLevel;
    public int maxCreepsLevel;

    public UnitsTypes.DataType forcedMateId;
    public AccountData.PlayerUnits testMate1;
    public AccountData.PlayerUnits testMate2;
    public AccountData.ArmorType testHeroArmor;

    public enum Chapter
    {
        None = 0,
        Chapter1 = 1,
        Chapter2 = 2,
        Chapter3 = 3,
        Chapter4 = 4
    }
}
