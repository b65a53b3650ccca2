/*
 * Limits input to the root of slotToEquip, removes the highlight from slotToDisable and shows
 * message 0. OnClick sets a flag only when that root received the click, and the tutorial ends on
 * that flag.
 */
using UnityEngine;

public class ChooseEquipSlotTutorial : AbstractTutorial {
	public EquipSlotUI slotToEquip;
	public EquipSlotUI slotToDisable;
	
	private bool _equipSlotClicked = false;
	
	protected override void OnPrepare()
	{
		UICamera.genericEventHandler = gameObject;
		UICamera.fixedInputHandler = slotToEquip.normalSlot.root;
		slotToDisable.SetHighlight(false);
		
		ShowMessage(0);
	}
	
	protected override void OnProcess()
	{
	}
	
	private void OnClick()
	{
		if (UICamera.lastObjectThatReceivedMessage == slotToEquip.normalSlot.root)
		{
			_equipSlotClicked = true;
		}
	}
	
	protected override bool NeedEndTutorial() {
		return _equipSlotClicked;
	}
	
	protected override void OnEnd() {
		UICamera.genericEventHandler = null;
		UICamera.fixedInputHandler = null;
	}
}
