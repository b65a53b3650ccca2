/*
 * Points the player at the move, use or equip button of the big card view by making it the fixed
 * input handler and showing message 0, and ends once the big card container is hidden.
 */
using UnityEngine;

/*
 * ChooseCardActionTutorial
 * 
 * На экране отображается большая карта.
 * Показывает указатель на нужную кнопку.
 */
public class ChooseCardActionTutorial : AbstractTutorial {
	public enum ActionType {
		Move,
		Use,
		Equip
	}
	
	public ActionType actionType;
	
	protected override void OnPrepare()
	{
		// Move is the default, so an actionType with no case below keeps the move button.
		GameObject highlightButton = _gameUI.moveButton;
		switch(actionType) {
			case ActionType.Use:
				highlightButton = _gameUI.useButton;
				break;
			
			case ActionType.Equip:
				highlightButton = _gameUI.equipButton;
				break;
		}
		
		UICamera.fixedInputHandler = highlightButton;
		
		ShowMessage(0);
	}
	
	protected override void OnProcess()
	{
	}
	
	protected override bool NeedEndTutorial() {
		return !_gameUI.bigCardContainer.activeSelf;
	}
	
	protected override void OnEnd() {
		UICamera.fixedInputHandler = null;
	}
}
