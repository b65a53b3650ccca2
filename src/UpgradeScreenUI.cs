/*
 * Base screen for choosing between paired upgrades across ordered slots of one target type. Setup
 * loads the pairs and the account's choices, and UpdateSlots allows use of slots up to the first
 * locked one. Hover callbacks keep _selectedSlot and _selectedUpgrade current for the info panel
 * and for the unlock flow. That flow runs checks, a confirmation box and a cash check, then
 * unlocks on the server and locally. Choices are pushed to the account on deactivation or on the
 * next Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelroVan.GameData;


public abstract class UpgradeScreenUI : SwitchableScreen, UpgradeContainerUI.IListener
{
    public UpgradeContainerUI[] upgradeSlots;

    public GameObject infoRoot;
    public UISprite infoImage;
    public UILabel infoHeader;
    public UILabel infoText;

    public UILabel unitLevelLabel;
    public UILabel cashLabel;

    [SerializeField]
    protected UnitInfoUI unitInfo;

    protected AccountData _account;

    protected UpgradeData.TargetType _targetType;

    /// <summary>
    /// Shared by the hover, selection and unlock callbacks; -1 means nothing is hovered. The
    /// confirm and perform steps read these fields when they run, not when the dialog opened.
    /// </summary>
    protected int _selectedSlot = -1;
    protected int _selectedUpgrade = -1;

    /// <summary>
    /// Upgrade ids chosen on this screen, including ones already on the account; SaveIfRequired
    /// sends only those the account lacks.
    /// </summary>
    private List<int> _selectedUpgrades = new List<int>();

    #region SwitchableScreen methods

    protected override void Prepare()
    {
        _account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();

        foreach (UpgradeContainerUI upgrade in upgradeSlots)
        {
            upgrade.SetListener(this);
        }
    }

    protected override void OnDeactivated()
    {
        SaveIfRequired();
    }

    #endregion

    #region Upgrade Container Listener

    /// <summary>
    /// A slot is identified by its first upgrade id, so its unlock state is checked against that
    /// id.
    /// </summary>
    public void OnUnlockSlot(UpgradeContainerUI container)
    {
        _selectedSlot = Array.IndexOf(upgradeSlots, container);
        _selectedUpgrade = container.GetUpgrade(true);

        if (_account.IsUpgradeSlotUnlocked(_selectedUpgrade))
        {
            // Unlocked already
            return;
        }

        UnlockUpgradeSlot();
    }

    /// <summary>
    /// Hovers first to set the selection fields, and a locked upgrade is ignored. The choice is
    /// stored at index _selectedSlot, so _selectedUpgrades must already hold an entry at that
    /// index.
    /// </summary>
    public void OnSelectSlot(UpgradeContainerUI container, bool first)
    {
        OnMouseOverSlot(container, first);

        if (!_account.IsUpgradeSlotUnlocked(_selectedUpgrade))
        {
            // Select locked item, which user could not unlock
            return;
        }

        _selectedUpgrades[_selectedSlot] = _selectedUpgrade;
        upgradeSlots[_selectedSlot].UpdateSelection(_selectedUpgrades);

        UpgradeSelected();
    }

    public void OnMouseOverSlot(UpgradeContainerUI container, bool first)
    {
        // Ignores events that arrive before Prepare has loaded the account, and events from
        // containers not on this screen.
        if (_account == null || container == null || !upgradeSlots.Contains(container))
        {
            return;
        }

        _selectedSlot = Array.IndexOf(upgradeSlots, container);
        _selectedUpgrade = container.GetUpgrade(first);

        if (infoRoot != null)
        {
            infoRoot.transform.position = container.GetSlotPosition(first);
        }
        
        UpdateUpgradeInfo();
    }

    public void OnMouseOutSlot(UpgradeContainerUI container, bool first)
    {
        int slotIndex = Array.IndexOf(upgradeSlots, container);
        int upgradeId = container.GetUpgrade(first);

        // Leaving a slot other than the hovered one is ignored, so a late out-event can't clear
        // the info shown for a newer hover.
        if (slotIndex != _selectedSlot || _selectedUpgrade != upgradeId)
        {
            return;
        }

        _selectedSlot = -1;
        _selectedUpgrade = -1;

        UpdateUpgradeInfo();
    }

    private void UnlockUpgradeSlot()
    {

        UpgradeData upgradeData = UpgradesDB.Get(_selectedUpgrade);
        UpgradeSlotData upgSlot = UpgradeSlotsDB.Get(upgradeData);

        if (_selectedUpgrade == -1 || upgSlot == null)
        {
            UnityEngine.Debug.LogError("Missing upgrade");
            return;
        }

        // The checks run in order: level requirement, with a popup naming the required level, then
        // already unlocked, then the previous slot must be unlocked. Slots therefore open strictly
        // in array order.
        if (!_account.IsSuitable(upgSlot, _targetType))
        {
            UnityEngine.Debug.Log("Account is not suitable: targetType=" + _targetType + ", level=" + _account.GetLevelOf(_targetType) + ", requiredLevel=" + upgSlot.level);
			string message = LocalizationUtils.LocalizeText("dialog_text_low_level", upgSlot.level);
            LobbyUI.ShowPopup(message);

            return;
        }

        if (_account.IsUpgradeSlotUnlocked(_selectedUpgrade))
        {
            UnityEngine.Debug.LogError("Already unlocked");
            return;
        }

        if (_selectedSlot > 0 && !_account.IsUpgradeSlotUnlocked(upgradeSlots[_selectedSlot - 1].GetUpgrade(true)))
        {
            LobbyUI.ShowPopup("dialog_text_previous_slot_locked");
            return;
        }

        int[] costs = OperationsCalculator.GetUpgradeSlotCost(upgSlot);
        string cashString = Utils.CashToString(costs);
        string message2 = LocalizationUtils.LocalizeText("dialog_text_offer_unlock_slot", cashString);

		MessageBox.ShowMessage(false, message2, null, null, cashString, new System.Action(OnUnlockSlotConfirm), "button_back", null);
		
    }
	
    protected virtual void UpdateUpgradeInfo()
    {
        bool active = _selectedUpgrade != -1;
        UIUtils.SetActive(infoRoot, active);

        if (!active) return;

        UpgradeData upgData = UpgradesDB.Get(_selectedUpgrade);

        infoImage.spriteName = upgData.imageName;
        LocalizationUtils.LocalizeLabel(infoHeader, _selectedUpgrade);

        SelroVan.GameData.CardData card = null;

        // For buff-granting bonuses, the upgrade's value is a buff id, and that buff's card
        // supplies the values for the description's {name} tokens.
        if (upgData.bonusType == UpgradeData.BonusTypes.AddBuff || upgData.bonusType == UpgradeData.BonusTypes.AddHeroBuffOnMates)
        {
            BuffData buffData = BuffsDB.Get(upgData.value);

            card = CardsDB.Get(buffData.cardId);
        }

        if (card == null)
        {
            LocalizationUtils.LocalizeLabel(infoText, _selectedUpgrade);
        }
        else
        {
            LocalizationUtils.LocalizeCardData(infoText, card, _selectedUpgrade);
        }
    }

    #endregion

    #region Action methods

    private void UpgradeSelected()
    {
        OnSetUpgrade(_selectedUpgrade);
    }

    private void OnUnlockSlotConfirm()
    {
        UpgradeSlotData slotData = UpgradeSlotsDB.Get(UpgradesDB.Get(_selectedUpgrade));

        int[] costs = OperationsCalculator.GetUpgradeSlotCost(slotData);
        CreditsUtil.CheckEnoughCash(costs, new System.Action(PerformUnlockSlot));
    }

    /// <summary>
    /// Steps run in order: analytics, server request, local account update and save. Then the
    /// dialog closes, the unlocked first upgrade is auto-selected, subclasses react and the cash
    /// label refreshes with an effect.
    /// </summary>
    private void PerformUnlockSlot()
    {
        SingletonCrossScene<AnalyticsHelper>.Instance().OnUnlcokHeroUpgrade(_account, _targetType, _selectedSlot);

        ServerRequest.UnlockUpgradeSlot(_selectedSlot, _targetType, _selectedUpgrade);
        AccountUtils.UnlockUpgradeSlot(_account, _targetType, _selectedSlot, _selectedUpgrade);

        Utils.SaveAccount();

		MessageBox.HideMessage();

        AutomaticUpgradeApplied(_selectedUpgrade);

        OnSlotUnlocked();

		UpdateCash (true);
    }

    protected virtual void OnSlotUnlocked()
    {

    }

    /// <summary>
    /// Appends rather than writing by slot index, then redraws the slots and notifies OnSetUpgrade.
    /// </summary>
    protected void AutomaticUpgradeApplied(int upgradeId)
    {
        _selectedUpgrade = upgradeId;
        _selectedUpgrades.Add(upgradeId);

        UpdateSlots();
        UpgradeSelected();
    }

    #endregion
    
    #region Common methods

    /// <summary>
    /// Pending choices for the previous target type are saved before the state is cleared. Slots
    /// missing from the upgrade table, or at or past GameParameters.maxMateLevelAvailable, are
    /// hidden.
    /// </summary>
    protected void Setup(SelroVan.GameData.UpgradeData.TargetType targetType)
    {
        SaveIfRequired();

        _selectedSlot = -1;
        _selectedUpgrade = -1;

        _selectedUpgrades.Clear();

        _targetType = targetType;

        Dictionary<int, List<int>> upgrades = Utils.FindAllUpgrades(targetType);

        for (int i = 0; i < upgradeSlots.Length; i++)
        {
            UpgradeContainerUI container = upgradeSlots[i];

            if (!upgrades.ContainsKey(i))
            {
                container.gameObject.SetActive(false);
                continue;
            }

            if (i >= GameParameters.maxMateLevelAvailable)
            {
                container.gameObject.SetActive(false);
                Log.Debug("maxMateLevelAvailable " + i);
                continue;
            }


            List<int> upgradeStrings = upgrades[i];

            // Each slot needs exactly two upgrades; a slot with any other count is logged and left
            // active without SetUpgrades.
            if (upgradeStrings.Count != 2)
            {
                UnityEngine.Debug.LogError("Upgrade slot " + i + " has " + upgradeStrings.Count + " upgrades!");
                continue;
            }

            if (_account.IsUpgradeSelected(upgradeStrings[0]))
            {
                _selectedUpgrades.Add(upgradeStrings[0]);
            }

            if (_account.IsUpgradeSelected(upgradeStrings[1]))
            {
                _selectedUpgrades.Add(upgradeStrings[1]);
            }

            container.SetUpgrades(upgradeStrings[0], upgradeStrings[1]);
        }

        UpdateSlots();
    }

    /// <summary>
    /// Walks the slots in order, skipping inactive ones without breaking the chain. The first
    /// locked slot shows as locked and unavailable, and every later one shows as unlocked but
    /// unavailable. With slots 0 and 1 unlocked and 2 locked, only 0 and 1 get selection
    /// highlights, and slots 3 onward can't be used.
    /// </summary>
    private void UpdateSlots()
    {
        bool isLockNextSlot = false;

        for (int i = 0; i < upgradeSlots.Length; i++)
        {
            UpgradeContainerUI container = upgradeSlots[i];

            if (!container.gameObject.activeSelf) continue;

            if (isLockNextSlot)
            {
                container.SetLocked(false);
                container.SetAvailable(false);
            }
            else
            {
                container.SetAvailable(true);

                bool isLockSlot = !_account.IsUpgradeSlotUnlocked(container.GetUpgrade(true));
                container.SetLocked(isLockSlot);

                if (isLockSlot)
                {
                    isLockNextSlot = true;
                    container.SetAvailable(false);
                }
                else
                {
                    container.UpdateSelection(_selectedUpgrades);
                }
            }
        }
    }
    
    /// <summary>
    /// Applies the whole list to the account locally but sends only the ids the account had not yet
    /// selected. When none are new, nothing is saved or sent.
    /// </summary>
    private void SaveIfRequired()
    {
        List<int> upgradesToSave = new List<int>();

        foreach (int upgradeStr in _selectedUpgrades)
        {
            if (_account.IsUpgradeSelected(upgradeStr)) 
            {
                continue;
            }

            upgradesToSave.Add(upgradeStr);
        }

        if (upgradesToSave.Count == 0)
        {
            return;
        }

        AccountUtils.ApplyUpgrades(_account, _selectedUpgrades.ToArray());

        Utils.SaveAccount();

        ServerRequest.ApplyUpgrades(upgradesToSave.ToArray());
    }
    
    public override void OnBackClick()
    {
        CloseScreen();
    }

    protected virtual void OnSetUpgrade(int upgradeId)
    {

    }
	
	/// <summary>
	/// Reads ServerRequest.account rather than _account, and shows only cash[0].
	/// </summary>
	protected void UpdateCash(bool withEffect = false)
	{
        int[] cash = ServerRequest.account.cash;
        UIUtils.UpdateCashLabel(cashLabel, cash[0], withEffect);
	}
    #endregion

}
