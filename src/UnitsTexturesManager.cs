/*
 * Looks up unit presentation data by unit data id in UnitsDB: the name key, the class icon name,
 * the first atlas in iconsAtlasRef that holds that icon, and a portrait loaded from Resources by
 * portraitPath. Unknown ids give null or an empty string.
 */
using UnityEngine;

using SelroVan.GameData;
using SelroVan;

public class UnitsTexturesManager : SingletonOneScene<UnitsTexturesManager>
{
	public UIAtlas[] iconsAtlasRef;

	public Texture GetPortrait(int unitDataId)
	{
		UnitData unit = UnitsDB.Get(unitDataId);
		return unit != null ? GetPortrait(unit.portraitPath) : null;
	} 

	public string GetUnitName(int unitDataId)
	{
		UnitData unit = UnitsDB.Get(unitDataId);
		return unit != null ? unit.nameKey : string.Empty;
	}

	public UIAtlas GetAtlasRef(int unitDataId)
	{
		string iconName = GetIconName(unitDataId);
		// An empty icon name skips the atlas scan and returns null.
		if (iconName.Length > 0)
		{
			for (int i = 0; i < iconsAtlasRef.Length; i++)
			{
				if (iconsAtlasRef[i].GetSprite(iconName) != null)
				{
					return iconsAtlasRef[i];
				}
			}
		}

		return null;
	}

	public string GetIconName(int unitDataId)
	{
		UnitData unit = UnitsDB.Get(unitDataId);
		return unit != null ? unit.classIconId : string.Empty;
	}

	private Texture GetPortrait(string unitName)
	{
		return Resources.Load<Texture>("Textures/Message window/" + unitName);
	}
}
