/*
 * Adds an animation on the current unit's "Effort" stats icon to the tap-through message tutorial.
 * The tweens play on prepare and are reset on end.
 */
using SelroVan;
using SelroVan.GameData;

public class TapToContinueEffortIconAnimTutorial : TapToContinueTutorial
{
	protected override void OnPrepare()
	{
		base.OnPrepare();
		SetEffortAnimVisible(true);
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		SetEffortAnimVisible(false);
	}

	void SetEffortAnimVisible(bool visible)
	{
		// Any missing link in the unit, HUD, stats and icon chain silently skips the animation.
		var currentUnit = GetCurrentUnit();
		if (currentUnit == null)
		{
			return;
		}
		var unitHUD = currentUnit.GetHUD();
		if (unitHUD == null)
		{
			return;
		}
		var unitStatsUI = unitHUD.GetStatsInstance();
		if (unitStatsUI == null)
		{
			return;
		}
		var effortTrans = unitStatsUI.transform.FindChild("Effort");
		if (effortTrans == null)
		{
			return;
		}
		if (visible)
		{
			UIUtils.PlayTweens(effortTrans.gameObject, true, true, true);
		}
		else
		{
			UIUtils.ResetTweens(effortTrans.gameObject);
		}
	}
}
