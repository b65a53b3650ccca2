/*
 * Builds the squad roster. SquadScreenUI gives each SquadScreenMateUI card the mate whose enum
 * value equals the card's array index, refreshes the cards on every activation, and opens the
 * upgrade screen for a mate whose armor is unlocked. Each card shows the mate's name, level and
 * rest countdown, and offers a paid instant end to the rest through a confirm dialog, a cash check
 * and a server request.
 */
using UnityEngine;
using SelroVan.GameData;

public class SquadScreenMateUI : MonoBehaviour
{
	public UILabel		mateNameLabel;
	public UILabel		mateLevelLabel;
	public GameObject	restTimePanel;
	public UILabel		restTimeLabel;
	public UISprite		restTimeIcon;
	public GameObject	unlockPanel;
	public ObjectReference 	armorLock;
	private AccountData.Mate _mate;
	private SquadScreenUI _squadScreen;

	public void	Setup(SquadScreenUI squadScreen, AccountData.Mate mate)
	{
		_squadScreen = squadScreen;
		_mate = mate;
		
		UpdateInfo();
		armorLock.instance.GetComponent<ArmorLockUI>().Setup(AccountData.GetMateArmorType(mate), ArmorUnlocked);
	}

	private void ArmorUnlocked()
	{
		UIUtils.SetActive(unlockPanel, false, false);
	}

	public void	UpdateInfo()
	{
		LocalizationUtils.LocalizeLabel(mateNameLabel, (int)_mate);
		UpdateMateLevel();
		UpdateRestTimer();
	}

	/// <summary>
	/// Runs only while the component is enabled; UpdateRestTimer turns it off once the rest is
	/// over, so the countdown stops polling until UpdateInfo or Setup finds the mate resting again.
	/// </summary>
	void	Update()
	{
		UpdateRestTimer();
	}

	private void	UpdateRestTimer()
	{
		// Both values are in GameUtils.CurrentTime units; the label shows the remaining
		// difference.
		long timeNow = GameUtils.CurrentTime();
		long restTime = ServerRequest.account.GetMateData(_mate).timeWhenRested;
		if (restTime > timeNow)
		{
			UIUtils.SetActive(restTimePanel, true, false);
			UIUtils.UpdateTimeLabel(restTimeLabel, restTimeIcon, restTime - timeNow, true);
			enabled = true;
		}
		else
		{
			UIUtils.SetActive(restTimePanel, false, false);
			enabled = false;
		}
	}

	private void	UpdateMateLevel()
	{
		LocalizationUtils.LocalizeLabelText(mateLevelLabel, ServerRequest.account.GetMateData(_mate).level);
	}

	public void	OnFinishClick()
	{
		int mateLevel = ServerRequest.account.GetMateData(_mate).level;
		// The price is computed once here and captured by the confirm lambda, so the amount passed
		// on is the one shown in the dialog.
		int[]	price = OperationsCalculator.GetInstantRestPrice(mateLevel, ServerRequest.account.GetMateData(_mate).timeWhenRested);
		string	priceStr = Utils.CashToString(price);
		string  text  = LocalizationUtils.LocalizeText("dialog_text_finish_mate_rest", priceStr);
		MessageBox.ShowMessage(false, text, null, null, priceStr, () => {OnFinishConfirmed(price);}, "button_cancel");
	}

	private void OnFinishConfirmed(int[] price)
	{
		CreditsUtil.CheckEnoughCash(price, () => {PerformFinish(price); });
	}

	private void PerformFinish(int[] price)
	{
		// The local rest is cleared and saved before the server request is sent.
		ServerRequest.account.GetMateData(_mate).timeWhenRested = 0;
		Utils.SaveAccount();

		MessageBox.HideMessage();
		
		ServerRequest.FinishMateRest(AccountData.MateToPlayerUnit(_mate), price);
		SingletonCrossScene<AnalyticsHelper>.Instance().OnPurchaseInstantMateRest(AccountData.MateToPlayerUnit(_mate), price);
	}

	public void OnUnlockClick()
	{
		AccountData.ArmorType armorType = AccountData.GetMateArmorType(_mate);
		UnlockArmorUtil.Open(ArmorUnlocked, armorType, armorLock.instance);
	}
	/// <summary>
	/// Used as the unlock callback in OnUnlockClick; it ignores unlocks of other armor types and
	/// otherwise proceeds as OnInfoClick.
	/// </summary>
	public void ArmorUnlocked(AccountData.ArmorType type)
	{
		AccountData.ArmorType myType = AccountData.GetMateArmorType(_mate);
		if (myType != type)
			return;
		OnInfoClick();
	}

	public void		OnInfoClick()
	{
		// A locked armor routes to the unlock flow instead of the upgrades screen.
		if (!ServerRequest.account.IsArmorUnlocked(AccountData.GetMateArmorType(_mate)))
		{
			OnUnlockClick();
			return;
		}
		_squadScreen.OnMateUpgradesClick(_mate);
	}
}



public class SquadScreenUI : SwitchableScreen 
{
	public	SquadScreenMateUI[]	mateInterfaces;
	public	SquadUpgradeScreenUI	upgradeScreen;

	protected	override	void	Prepare()
	{
		windowFrame.SetLeftButtonListener(gameObject, BACK_FUNCTION_NAME);

		for (int i=0; i<mateInterfaces.Length; ++i)
		{
			mateInterfaces[i].Setup(this, (AccountData.Mate)i);
		}
	}
	
	protected override void	OnActivated()
	{
		base.OnActivated();
		for (int i=0; i<mateInterfaces.Length; ++i)
		{
			mateInterfaces[i].UpdateInfo();
		}
	}
	
	public void OnMateUpgradesClick(AccountData.Mate mate)
	{
		upgradeScreen.Setup(mate);
		ActivateScreen(upgradeScreen);
	}
}
