/*
 * Switchable screen whose show, hide, activation, preparation, proceed and update members all have
 * empty bodies, so none of them changes any state.
 */
using UnityEngine;
using WarhammerCommon;

public class AdsScreenUI : SwitchableScreen {
	private bool _blocked;
	
	public virtual void Show(bool showScreen){}

	protected override void OnActivated() {}
	
	protected override void Prepare() {}
	
	private void OnProceedClick(){}

	public void Hide(){}

	// Update is called once per frame
	void Update () {}
}
