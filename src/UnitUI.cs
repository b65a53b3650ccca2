/*
 * Fills a unit card for a mate: it resolves the unit data id from the account, localizes the name
 * by the mate's numeric value, and loads the icon and portrait from UnitsTexturesManager when
 * those widgets are assigned.
 */
using UnityEngine;
using SelroVan.GameData;
using SelroVan;

public class UnitUI : MonoBehaviour
{
	public GameObject levelPanel;
	public UILabel levelLabel;
	public UITexture portrait;
	public UISprite classIcon;
	public UILabel unitNameLabel;

	public void Setup(AccountData.Mate mate)
	{
		var unitDataId = ServerRequest.account.GetPlayerUnitDataId(AccountData.MateToPlayerUnit(mate));

		LocalizationUtils.LocalizeLabel(unitNameLabel, (int)mate);

		if (classIcon != null)
		{
			classIcon.atlas = UnitsTexturesManager.Instance().GetAtlasRef(unitDataId);
			classIcon.spriteName = UnitsTexturesManager.Instance().GetIconName(unitDataId);
		}

		if (portrait != null)
		{
			portrait.mainTexture = UnitsTexturesManager.Instance().GetPortrait(unitDataId);
		}
	}
}
