/*
 * Upgrade screen for the hero's armor classes. It shows the hero model on a character camera,
 * switches classes through armorButtons, and refreshes stats, the XP label and the upgrade
 * markers. Picking a locked class opens the unlock flow instead, and ArmorUnlocked then runs the
 * selection again. _selectedTargetType holds the chosen class and is shared by most methods. Its
 * value is cast between TargetType and ArmorType and used as an index into armorButtons, so the
 * hero TargetType values must match the ArmorType values. Visual upgrades are applied to whichever
 * model instance _model currently holds.
 */
using UnityEngine;

using WarhammerCommon;
using SelroVan.GameData;
using static SelroVan.GameData.AccountData;
using static SelroVan.GameData.UpgradeData;

public class ArmorUpgradeScreenUI : UpgradeScreenUI {
	public ArmorClassButtonUI[] armorButtons;
	public GameObject charactersCamera;
	public GameObject backDecorations;
	
	private GameObject _model;
	
	/// <summary>
	/// -1 means no class is selected yet; SetCurrentModelVisible does nothing in that state.
	/// </summary>
	private int _selectedTargetType = -1;
	
	protected override void Prepare() {
		base.Prepare ();
		
		// armorButtons needs at least ARMORS_COUNT entries; index i is used directly as the armor
		// type.
		for(int i = 0; i < AccountData.ARMORS_COUNT; ++i) {
			armorButtons[i].armorLock.instance.GetComponent<ArmorLockUI>().Setup((ArmorType)i);
		}
	}

    public UILabel SkullLabel;
	
	protected override void OnActivated() {
		base.OnActivated ();
		UIUtils.SetActive (charactersCamera, true);
		UIUtils.SetActive (backDecorations, true);
		SetCurrentModelVisible (true);
		
		// forceSetup makes each activation select power armor again, even when it was already
		// selected.
		Setup (TargetType.HeroPowerArmor, true);
		UpdateArmorMarkers ();
		UpdateInfo ();
		UpdateCash (false);
	}
	
	protected override void OnDeactivated() {
		base.OnDeactivated ();
		UIUtils.SetActive (charactersCamera, false);
		UIUtils.SetActive (backDecorations, false);
		SetCurrentModelVisible (false);
	}
	
	private void OnPowerArmor() {
		Setup (TargetType.HeroPowerArmor, false);
	}
	
	private void OnScout() {
		Setup (TargetType.HeroScout, false);
	}
	
	private void OnTerminator() {
		Setup (TargetType.HeroTerminator, false);
	}
	
	private void Setup(TargetType type, bool forceSetup) {
		// Clicking the class that is already shown does nothing unless forced.
		if(_selectedTargetType == (int)type && !forceSetup) {
			return;
		}
		
		ArmorType armorType = (ArmorType)type;
		if(!_account.IsArmorUnlocked(armorType)) {
			// The unlock flow receives ArmorUnlocked as its callback, plus the button's lock
			// object.
			UnlockArmorUtil.Open(ArmorUnlocked, armorType, armorButtons[(int)armorType].armorLock.instance);
			return;
		}
		
		// The old class's highlight and model are switched off before _selectedTargetType changes,
		// because SetCurrentModelVisible acts on the current selection.
		SetCurrentModelVisible (false);
		_selectedTargetType = (int)type;
		// This calls the one-argument Setup overload, not this method.
		Setup (type);
		SetCurrentModelVisible (true);
		SetupVisualUpgrades ();
		
		UpdateInfo ();
	}
	
	private void SetCurrentModelVisible(bool isVisible) {
		if(_selectedTargetType == -1 || _account == null) {
			return;
		}
		
		armorButtons [_selectedTargetType].SetHighlight (isVisible);
		
		// The account's selected armor is written on every visibility change, hiding included,
		// before the hero model is fetched for the camera's layer.
		_account.selectedArmor = (ArmorType)_selectedTargetType;
		_model = SingletonOneScene<CharactersModelsManager>.Instance().GetModel(_account.GetPlayerUnitDataId(PlayerUnits.Hero),
		                                                                        charactersCamera.layer);
		
		// The model is activated only if it is inactive, but it is deactivated unconditionally.
		if (isVisible && !_model.activeSelf) {
			UIUtils.SetActive(_model, true);
		} else if (!isVisible) {
			UIUtils.SetActive(_model, false);
		}
	}
	
	private void ArmorUnlocked(ArmorType armorType) {
		UpdateArmorMarkers ();
		Setup ((TargetType)armorType, false);
	}
	
	protected override void OnSlotUnlocked() {
		base.OnSlotUnlocked ();
		UpdateArmorMarkers ();
	}
	
	protected override void OnSetUpgrade(int upgradeId) {
		base.OnSetUpgrade (upgradeId);
		
		if(_model == null) {
			Debug.LogWarning("Can't find model to set upgrade!");
			return;
		}
		
		UpgradeData upgrade = UpgradesDB.Get (upgradeId);
		
		// A visualBonus of -1 means the upgrade has no visible accessory.
		if (upgrade.visualBonus != -1) {
			var unitAccessories = _model.GetComponent<UnitAccessories>();
			if(unitAccessories != null) {
				// The paired upgrade's accessory is removed first, so only one of the pair is
				// worn. The layer is then reapplied so the new accessory renders on the character
				// camera.
				var upgradeToRemove = UpgradesDB.Get(UpgradesDB.GetPairedUpgrade(upgradeId));
				unitAccessories.RemoveAccessory((UnitAccessories.Type)upgradeToRemove.visualBonus);
				unitAccessories.EquipAccessory((UnitAccessories.Type)upgrade.visualBonus);
				Utils.SetLayerRecursively(_model, charactersCamera.layer);
			}
			
		} 
	}
	
	private void SetupVisualUpgrades () {
		if(_model == null) {
			Debug.LogWarning("Can't find model to setup upgrades!");
			return;
		}
		
		Utils.UpdateUnitsVisualUpgrades (_account, _model, (TargetType)_selectedTargetType);
		Utils.SetLayerRecursively(_model, charactersCamera.layer);
	}
	
	private void UpdateArmorMarkers() {
		for(int armorId = 0; armorId < AccountData.ARMORS_COUNT; ++armorId) {
            
            bool unlocked = ServerRequest.account.IsArmorUnlocked((ArmorType)armorId);
			// A marker shows only for an unlocked armor that still has free upgrade slots.
			armorButtons[armorId].SetMarkerVisible(unlocked && _account.HasAvailableUpgradeSlots((TargetType)armorId));
		}
	}
	
	private void UpdateInfo() {
		var heroLevel = _account.GetLevelOf(_targetType);
		var unit = UnitsDB.Get (_account.GetPlayerUnitDataId (SelroVan.GameData.AccountData.PlayerUnits.Hero));
		if (unitInfo != null) {
			unitInfo.SetupWithUnitDataId (unit.id);
			unitInfo.SetMainHeroStats((int)_selectedTargetType);
		}

        if(SkullLabel != null)
        {
            int xp = _account.heroExperience;
            int maxXp = OperationsCalculator.GetHeroXpToNextLevel(heroLevel);
            // For example, 120 XP with 300 needed for the next level shows "120/300".
            SkullLabel.text = string.Format("{0}/{1}", xp, maxXp);
        }
	}

	/// <summary>
	/// Toggles the "Skull" child only when its state differs, and replays its tweens only when it
	/// becomes visible.
	/// </summary>
	private void SetXpSkullVisible(GameObject skull, bool visible) {
		
		if(skull == null) {
			return;
		}
		
		Transform model = skull.transform.FindChild("Skull");
		
		if(model != null && model.gameObject.activeSelf != visible) {
			UIUtils.SetActive(model.gameObject, visible);
			
			if(visible) {
				UIUtils.PlayTweens(model.gameObject);
			}
		}
	}
}
