/*
 * Shows one mate's upgrade page: the mate's 3D model on the characters camera layer, the card each
 * upgrade adds, and a paid level-up. Setup is the single entry point for switching mates, reached
 * from activation and from the mate slot. It hides the old model, fetches the new one and runs the
 * base setup with the mate's upgrade target. It then reapplies equipped visuals and stats, shows
 * the model and highlights the list. Level-up goes through a confirm dialog and a cash check
 * before the account, server and UI are updated.
 */
using UnityEngine;
using SelroVan.GameData;

public class SquadUpgradeScreenUI : UpgradeScreenUI, MatesListUI.IListener, SelectMateUI.IListener
{
	public	GameObject		charactersCamera;
	public	GameObject		backDecorations;
	public	GameObject		cardsHolder;
	public	CardUI			firstCard;
	public	UILabel			cardsNumLabel;

	[SerializeField]
	private SelectMateUI	_matesSlot;
	[SerializeField]
	private MatesListUI 	_matesList;
	[SerializeField]
	private GameObject      cardBackDescription;
	[SerializeField]
	private UILabel         cardBackDescriptionLabel;

	private AccountData.Mate 	_mate;
	private GameObject 			_model;

	private bool				_firstCardSetup = true;

	protected override void Prepare()
	{
		base.Prepare();

		UIUtils.IncreaseWidgetDepth(firstCard.gameObject, 2);

		if ( _matesSlot != null )
			_matesSlot.Prepare(this, 0);

		if ( _matesList != null )
			_matesList.Init(this);

		// The default mate until one is chosen; OnActivated reuses _mate, so reopening the screen
		// shows the last mate viewed.
		_mate = AccountData.Mate.Mate1;
	}

	protected override void OnActivated()
	{
		base.OnActivated();

		if ( _matesList != null )
			_matesList.UpdateUnitsStats();

		UIUtils.SetActive(charactersCamera, true, false);
		UIUtils.SetActive(backDecorations, true, false);
		Setup( _mate );
		UpdateCash(false);
	}

	protected override void OnDeactivated()
	{
		base.OnDeactivated();
		UIUtils.SetActive(charactersCamera, false, false);
		UIUtils.SetActive(backDecorations, false, false);
		SetCurrentModelVisible(false);
	}

	public	void 	Setup(AccountData.Mate mate)
	{
		// The previous model is hidden before _model is replaced, so it does not stay visible next
		// to the new one.
		SetCurrentModelVisible( false );
		_mate			= mate;

		int	mateUnitId	= _account.GetPlayerUnitDataId( AccountData.MateToPlayerUnit( _mate ) );
		_model 			= SingletonOneScene<CharactersModelsManager>.Instance().GetModel(mateUnitId, charactersCamera.layer);

		base.Setup( AccountData.MateToTarget(mate) );

		SetupVisualUpgrades();
		UpdateInfo();

		SetCurrentModelVisible( true );

		HighlightCurrentMateInList();
	}

	private void HighlightCurrentMateInList()
	{
		if ( _matesList != null )
			_matesList.HighlightUnitButtonByIndex((int)_mate);
	}

	public	void	SetCurrentModelVisible(bool isVisible)
	{
		UIUtils.SetActive(_model, isVisible, false);
	}

	protected override void OnSetUpgrade(int upgradeId)
	{
		base.OnSetUpgrade(upgradeId);

		if ( _model == null )
		{
			Debug.LogWarning("Can't find model to set upgrade!");
			return;
		}

		// An upgrade with visualBonus -1 changes nothing on the model. Otherwise the paired
		// upgrade's accessory is removed before this one's is equipped, so both do not remain
		// together. The layer is then reapplied so the added accessory renders on the characters
		// camera.
		UpgradeData upgradeData = UpgradesDB.Get( upgradeId );
		if ( upgradeData.visualBonus != -1 )
		{
			UnitAccessories	unitAccessories = _model.GetComponent<UnitAccessories>();
			if ( unitAccessories != null )
			{
				UpgradeData pairedUpgradeData = UpgradesDB.Get( UpgradesDB.GetPairedUpgrade(upgradeId) );
				unitAccessories.RemoveAccessory( (UnitAccessories.Type)pairedUpgradeData.visualBonus );
				unitAccessories.EquipAccessory( (UnitAccessories.Type)upgradeData.visualBonus );
				Utils.SetLayerRecursively(_model, charactersCamera.layer);
			}
		}
	}

	private void		SetupVisualUpgrades()
	{
		if ( _model == null )
		{
			Debug.LogWarning("Can't find model to setup upgrades!");
			return;
		}

		Utils.UpdateUnitsVisualUpgrades(_account, _model, _targetType);
		Utils.SetLayerRecursively(_model, charactersCamera.layer);
	}

	protected override	void 	UpdateUpgradeInfo()
	{
		// -1 means no upgrade is selected, which hides the info panel.
		bool	needsSetupInfo	= _selectedUpgrade != -1;
		UIUtils.SetActive(infoRoot, needsSetupInfo, false);

		// just in case to hide no cards panel from prevous card upgrade
		if (cardBackDescription != null)
			cardBackDescription.SetActive(false);

		if ( !needsSetupInfo )
			return;

		UpgradeData upgradeData = UpgradesDB.Get(_selectedUpgrade);
		// Mate upgrades are expected only to add cards: value is the card id and value2 the count
		// shown.
		if ( upgradeData.bonusType != UpgradeData.BonusTypes.AddCards )
		{
			Log.Error("Wrong upgrade bonus type for squad member");
			return;
		}

		CardData cardData = CardsDB.Get(upgradeData.value);
		if ( cardData == null )
		{
			Log.Error("Can't find card: " + upgradeData.value + " for upgrade: " + upgradeData.id);
			return;
		}

		// The header switch is applied once, on the first card shown.
		if ( _firstCardSetup )
		{
			firstCard.SetUseBigHeader(false);
			_firstCardSetup = false;
		}

		firstCard.SetCard(cardData);
		cardsNumLabel.text				= upgradeData.value2.ToString();

		// shows card back info 
		if (cardBackDescription != null)
		{   
			cardBackDescriptionLabel.text    = firstCard.GetBacksideInfo();

			// The backside panel appears only when the card has backside text; it is hidden above
			// on every call.
			if (cardBackDescriptionLabel.text.Length > 0)
				cardBackDescription.SetActive(true);
		}
	}

	public void OnLevelUpClick()
	{
		string priceStr	= Utils.CashToString(OperationsCalculator.GetMateLevelUpPrice(_account, _mate));
		string text = LocalizationUtils.LocalizeText("dialog_text_confirm_mate_levelup", (int)_mate, priceStr);
		MessageBox.ShowMessage(false, text, null, null, priceStr, OnLevelUpConfirmed, "button_cancel");
	}

	private void OnLevelUpConfirmed()
	{
		CreditsUtil.CheckEnoughCash(OperationsCalculator.GetMateLevelUpPrice(_account, _mate), PerformLevelUp);
	}

	private void		PerformLevelUp()
	{
		// Reports the level about to be reached, before LevelUpMate changes it.
		SingletonCrossScene<AnalyticsHelper>.Instance().OnPurchaseMateLevelUp(ServerRequest.account, _mate, ServerRequest.account.GetMateData(_mate).level + 1);

		// The next level's upgrade is looked up before the level changes; when none exists, id 0
		// is passed on and no automatic upgrade is applied.
		UpgradeData		upgradeData	= UpgradesDB.Get(_targetType, ServerRequest.account.GetMateData(_mate).level + 1);
		int				upgradeId	= upgradeData != null ? upgradeData.id : 0;

		AccountUtils.LevelUpMate( ServerRequest.account, _mate, upgradeId );

		if (upgradeId != 0)
			AutomaticUpgradeApplied(upgradeId);

		UpdateInfo();
		
		if ( _matesList != null )
			_matesList.UpdateUnitsStats();

		ServerRequest.UpgradeMate(_mate, upgradeId);

		Utils.SaveAccount();

		UpdateCash(true);
		
		HighlightCurrentMateInList();
	}

	private	void	UpdateInfo()
	{
		AccountData.PlayerUnits	mate 	  = AccountData.MateToPlayerUnit(_mate);
		int					unitId	  =_account.GetPlayerUnitDataId(mate);
		UnitData			unitData  = UnitsDB.Get( unitId );

		if ( unitInfo != null )
		{
			unitInfo.SetupWithUnitDataId(unitData.id);
			unitInfo.SetUnitStats(_mate);
		}
	}

	public void OnUnitButtonClick(GameObject sender)
	{
		if ( _matesSlot != null )
			_matesSlot.OnMateClick(sender);
		Debug.Log("OnUnitButtonClick");
	}

	public void OnMateSelected(int mateIndex, int slotIndex)
	{
		// Slot values are 1-based, so subtracting one gives the Mate value.
		Setup( (AccountData.Mate)(mateIndex - 1) );
	}

	public void OnMateDeleted(int slotIndex)
	{
	}
}
