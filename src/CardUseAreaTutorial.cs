using UnityEngine;
using SelroVan.GameData;
using SelroVan.UseResultClasses;
using SelroVan.UseLogicClasses;

/*
 * CardUseAreaTutorial
 * 
 * 
 * 
 */
public class CardUseAreaTutorial : AbstractTutorial {
	public enum UseAreaType {
		AOE,
		Melee
	}
	public UseAreaType areaType;
	
	
	protected override bool NeedStartTutorial() {
		UseCardLogic logic = GetUseLogic();
		
		checkNoGameActions = false;
		// A null use logic stops here whether or not the tutorial is prepared, so GetCard is only
		// reached with a live use logic.
		if (!base.NeedStartTutorial() || logic == null) {
			return false;
		}
		
		CardData card = logic.GetCard();
		if (card == null) {
			return false;
		}
		
		// AOE lessons only apply to cards that hit all targets; Melee lessons only to melee weapon
		// cards.
		if (areaType == UseAreaType.AOE && card.targetsNum != CardData.TargetsNum.All) {
			return false;
		}
		
		if (areaType == UseAreaType.Melee) {
			if (card.weapon == null || card.weapon.attackRange != WeaponData.AttackRange.Melee) {
				return false;
			}
		}
		
		return true;
	}
	
	protected override void OnPrepare()
	{
		ShowMessage(0);
	}
	
	protected override void OnProcess()
	{
	}
	
	protected override bool NeedEndTutorial() {
		// Ends when the use controls close or the card is no longer being used.
		return !_gameUI.unitControls.gameObject.activeSelf || GetUseLogic() == null;
	}
	
	protected override void OnEnd() {
	}
}
