/*
 * Drives squad setup before a mission: the player picks an armor class for the hero and fills the
 * mate slots, and PrepareToPlay hands out and saves the choices. Prepare must run first, because
 * it caches the account and builds the button array that the highlight code indexes. Setup then
 * fixes the mission, and OnActivated rebuilds the slots from saved or auto-picked mates. Slot
 * values are 1-based mate numbers, with 0 meaning an empty slot, so the mates list is addressed
 * with the value minus one. The slots and the mates list are given this screen as listener, and
 * its callback methods keep _selectedMates and the per-slot info panels in step.
 */
using UnityEngine;
using System.Collections.Generic;
using SelroVan.GameData;

public class SquadConfigScreen : MonoBehaviour, MatesListUI.IListener, SelectMateUI.IListener
{
	private const string disableName = "Disable";
	public  GameObject heroCamera;
	public  SelectMateUI[]           matesSlots;
	/// <summary>
	/// Indexed by the integer value of ArmorType, so it needs at least ARMORS_COUNT entries.
	/// </summary>
	public  ArmorClassButtonUI[]	 armorButtons;

	protected   int 					 _missionId;
	protected   MissionData              _missionData;
	protected   AccountData.ArmorType    _selectedArmor;

	protected	AccountData		_account;

	private	GameButtonUI[]		_unitsButtons;

	[SerializeField]
	private MatesListUI		matesList;
	[SerializeField]
	private GameObject		heroArmorsList;
	[SerializeField]
	private GameButtonUI	mainHeroButton;
	[SerializeField]
	private UnitInfoUI[]	_unitsInfoUI	= new UnitInfoUI[0];
	/// <summary>
	/// One value per mate slot: 0 for none, and k for the mate at list index k-1; OnMateSelected
	/// treats the other slot as the remaining one of two.
	/// </summary>
	protected readonly int [] _selectedMates = new int[2];
	private 	bool allowNoneMate 			= true;

	private string 			_matesSavePrefix = string.Empty;
	/// <summary>
	/// -1 while the hero slot is active; otherwise the index of the mate slot that the mates list
	/// edits.
	/// </summary>
	private int				_currentMateSlot = -1;

	public void Prepare(bool allowNoneMate)
	{
		this.allowNoneMate = allowNoneMate;

		_account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();

		// The hero button is at index 0 and mate slot i is at i+1, which is the numbering
		// HighlightUnitButton expects.
		_unitsButtons 				= new GameButtonUI[matesSlots.Length + 1];
		_unitsButtons[0] 			= mainHeroButton;
		for ( int i = 0; i < matesSlots.Length; ++i )
		{
			matesSlots[i].Prepare(this, i);
			_unitsButtons[i + 1]	= matesSlots[i].GetComponent<GameButtonUI>();
		}

		// Select last selected armor class
		_selectedArmor = (AccountData.ArmorType)PlayerPrefs.GetInt ("last_deck");
		// PlayerPrefs returns 0 when "last_deck" was never saved; whatever comes back, a locked
		// armor falls back to PowerArmor.
		if (!_account.IsArmorUnlocked (_selectedArmor))
			_selectedArmor = AccountData.ArmorType.PowerArmor;

		for (int i=0; i<AccountData.ARMORS_COUNT; ++i)
		{
			AccountData.ArmorType armor = (AccountData.ArmorType)i;
			armorButtons[i].armorLock.instance.GetComponent<ArmorLockUI>().Setup(armor, null);
		}

		if ( matesList != null )
			matesList.Init(this);
	}

	/*
	 * mission data is null when missionId is negative
	 */
	public virtual	void Setup( int missionId )
	{
		_missionId = missionId;

		_missionData = _missionId >= 0 ? MissionsDB.Get(_missionId) : null;
	}

	public void		OnActivated(bool allowNoneMate, string matesSavePrefix)
	{
		if ( matesList != null )
			matesList.UpdateUnitsStats();

		_matesSavePrefix = matesSavePrefix;
		
		bool noMates = _missionData != null && _missionData.noMates;
		for (int i=0; i<AccountData.ARMORS_COUNT; ++i)
		{
			AccountData.ArmorType armor = (AccountData.ArmorType)i;
			if ( _account.IsArmorUnlocked(armor) )
			{
				// Only for unlocked armors, the Disable overlay marks a deck whose card count
				// differs from GameParameters.maxDeckSize, the same check PrepareToPlay uses to
				// refuse starting.
				GameObject disable = armorButtons[i].transform.FindChild(disableName).gameObject;
				if ( disable != null )
					UIUtils.SetActive(disable, _account.decks[i].GetCardsCount() != GameParameters.maxDeckSize, false);
			}
		}
		SetArmorHighlight(_selectedArmor, true);

		UIUtils.SetActive(heroCamera, true, false);
		// a mission's forced mate takes one of the slots
		int matesCount = _missionData != null ? GameUtils.GetMissionMatesCount(_missionData) : matesSlots.Length;
		for (int i = 0; i < matesSlots.Length; i++)
			matesSlots[i].SetVisible(!noMates && i < matesCount);

		// Clears every slot before refilling, so nothing from the previous activation is left
		// over.
		ResetChosenMatesStartingFromIndex(0);
		if (!noMates)
		{
			int[] selectedMates = new int[matesSlots.Length];
			int selectedCount = 0;
			// Saved picks are read only when the prefix is non-empty, and they are packed to the
			// front: if only key prefix+1 exists, its value lands in position 0.
			if ( _matesSavePrefix.Length > 0 )
			{
				for ( int i = 0; i < matesSlots.Length; i++ )
				{
					string  key = _matesSavePrefix + i;
					if ( PlayerPrefs.HasKey(key) )
						selectedMates[selectedCount++] = PlayerPrefs.GetInt(key);
				}
			}

			if ( selectedCount < matesSlots.Length )
			{
				if (_missionData == null || !_missionData.noMates)
				{
					List<int> availableMatesIndices = new List<int>();
					// Collected from the highest mate index down; since only a strictly greater
					// level replaces the current pick, ties go to the higher index.
					for (int i = AccountData.MATES_COUNT - 1; i >= 0; i--)
					{
						if (ServerRequest.account.IsMateUnlocked((AccountData.Mate)i))
							availableMatesIndices.Add(i);
					}

					// Each pass takes the highest-level remaining mate and removes it from the
					// list. Once none remain, the pick stays -1 and is stored as 0, an empty slot.
					// Example: levels 3, 5, 5 for mates 0, 1, 2 give the list [2, 1, 0], so the
					// slots receive 3 and then 2. These picks are not compared with the saved
					// ones.
					while ( selectedCount < matesSlots.Length )
					{
						int availableMateIndex = -1;

						foreach (int index in availableMatesIndices)
						{
							if ( availableMateIndex == -1 || _account.matesData[index].level > _account.matesData[availableMateIndex].level )
								availableMateIndex = index;
						}

						if (availableMateIndex != -1)
							availableMatesIndices.Remove(availableMateIndex);

						selectedMates[selectedCount++]	= availableMateIndex + 1;
					}
				}
			}

			for (int i = 0; i < matesSlots.Length; i++)
			{
				matesSlots[i].AllowNoneMate(allowNoneMate);
				matesSlots[i].SelectMate(i < matesCount ? selectedMates[i] : 0);
			}
		}

		// Ends with the hero slot active and the armor list shown instead of the mates list.
		OnHeroSlotClick(null);

		if ( _unitsInfoUI.Length > 0 && _unitsInfoUI[0] != null )
			_unitsInfoUI[0].SetMainHeroStats(-1);
	}

	private void ResetChosenMatesStartingFromIndex(int index)
	{
		for ( int i = index; i < matesSlots.Length; ++i )
			matesSlots[i].SelectMate(0);
	}

	public void		OnDeactivated()
	{
		SetArmorHighlight(_selectedArmor, false);
		UIUtils.SetActive(heroCamera, false, false);
    }
	
	public void OnPowerArmor()
	{
		OnArmorTypeClick( AccountData.ArmorType.PowerArmor );
	}
	
	public void OnTerminator()
	{
		OnArmorTypeClick( AccountData.ArmorType.Terminator );
	}
	
	public void OnScout()
	{
		OnArmorTypeClick( AccountData.ArmorType.Scout );
	}

	/// <summary>
	/// A locked armor opens the unlock flow with this method as its callback, so a successful
	/// unlock comes back here and selects the type.
	/// </summary>
	private void OnArmorTypeClick(AccountData.ArmorType type)
	{
		if (_selectedArmor == type)
			return;

		if ( !_account.IsArmorUnlocked(type) )
		{
			UnlockArmorUtil.Open( OnArmorTypeClick, type, armorButtons[(int)type].armorLock.instance );
			return;
		}

		// The old button is unhighlighted first; because SetArmorHighlight also writes the
		// account's selected armor, the last call leaves the new type stored there.
		SetArmorHighlight(_selectedArmor, false);
		_selectedArmor = type;
		SetArmorHighlight(_selectedArmor, true);
	}

	private void	SetArmorHighlight(AccountData.ArmorType	type, bool isHighlight)
	{
		armorButtons[(int)type].SetHighlight(isHighlight);
		// Set before the hero model is fetched and refreshed, so GetPlayerUnitDataId and
		// GetArmorUpgradeType are read with this armor in place; the model is shown only while
		// highlighted.
		_account.selectedArmor = type;
		int heroUnitId = _account.GetPlayerUnitDataId(AccountData.PlayerUnits.Hero);
		GameObject model = SingletonOneScene<CharactersModelsManager>.Instance().GetModel(heroUnitId, heroCamera.layer);
		Utils.UpdateUnitsVisualUpgrades(_account, model, _account.GetArmorUpgradeType());
		Utils.SetLayerRecursively(model, heroCamera.layer);
		UIUtils.SetActive(model, isHighlight, false);
	}

	/// <summary>
	/// Returns false without saving anything when the chosen armor's deck is not full. Otherwise
	/// every slot value, including 0, is written under prefix plus slot index, so the next
	/// OnActivated restores the same layout. Empty slots are left out of the returned list, and the
	/// others are cast straight to PlayerUnits. With noMates set, the list stays empty and the
	/// saved mates are left as they were.
	/// </summary>
	public bool PrepareToPlay( out List<AccountData.PlayerUnits> selectedMates, out AccountData.ArmorType selectedArmor )
	{
		selectedArmor	= _selectedArmor;
		selectedMates	= new List<AccountData.PlayerUnits>();

		if (_account.decks[(int)_selectedArmor].GetCardsCount() != GameParameters.maxDeckSize)
		{
			LobbyUI.ShowPopup("popup_not_complete_deck");
			return false;
		}

		bool noMates = _missionData != null && _missionData.noMates;

		if (!noMates)
		{
			for (int i = 0; i < _selectedMates.Length; i++)
			{
				int mateIndex	= _selectedMates[i];
				string key = _matesSavePrefix + i;

				PlayerPrefs.SetInt(key, mateIndex);

				if (mateIndex <= 0)
					continue;

				selectedMates.Add((AccountData.PlayerUnits)mateIndex);
			}
		}

		PlayerPrefs.SetInt("last_deck", (int)_selectedArmor);
		PlayerPrefs.Save();

		return true;
	}

	/// <summary>
	/// A sender not found among the slots leaves _currentMateSlot unchanged, so the previously
	/// active slot (or the hero, at -1) is highlighted.
	/// </summary>
	public void		OnMateSlotClick(GameObject sender)
	{
		if ( sender == null )
			return;

		for ( int i = 0; i < matesSlots.Length; ++i )
		{
			if ( matesSlots[i].gameObject == sender )
			{
				_currentMateSlot	= i;
				break;
			}
		}

		HighlightUnitButton(_currentMateSlot + 1);

		UIUtils.SetActive(matesList.gameObject, true, false);
		UIUtils.SetActive(heroArmorsList, false, false);

		HighlightCurrentMateInList();
	}

	public void		HighlightCurrentMateInList()
	{
		if ( matesList != null && _currentMateSlot >= 0 )
			matesList.HighlightUnitButtonByIndex(_selectedMates[_currentMateSlot] - 1);
	}

	public void		OnHeroSlotClick(GameObject sender)
	{
		_currentMateSlot = -1;
		HighlightUnitButton(0);

		UIUtils.SetActive(matesList.gameObject, false, false);
		UIUtils.SetActive(heroArmorsList, true, false);
	}

	private void	HighlightUnitButton(int index)
	{
		for ( int i = 0; i < _unitsButtons.Length; ++i )
		{
			if ( _unitsButtons[i] != null )
				_unitsButtons[i].SetHighlight( i == index );
		}
	}

	/// <summary>
	/// Out-of-range slots are ignored. Example with slots holding 2 and 3: choosing 3 in slot 0
	/// sets slot 1 to 0 when empty slots are allowed, or to the displaced 2 otherwise, so the mate
	/// is moved out of the other slot.
	/// </summary>
	public void OnMateSelected(int mateIndex, int slotIndex)
	{
		if ( slotIndex < 0 || slotIndex >= _selectedMates.Length )
			return;

		int oldMateIndex = _selectedMates[slotIndex];
		_selectedMates[slotIndex]	= mateIndex;

		UnitInfoUI unitInfo	= _unitsInfoUI[slotIndex + 1];
		if ( mateIndex == 0 )
		{
			UIUtils.SetActive(unitInfo.gameObject, false, false);
		}
		else
		{
			UIUtils.SetActive(unitInfo.gameObject, true, false);
			unitInfo.SetUnitStats((AccountData.Mate)(mateIndex - 1));

			int otherMateSlot = (slotIndex == 0) ? 1 : 0;
			int otherMate	  = _selectedMates[otherMateSlot];
			if ( otherMate == mateIndex )
			{
				// mate is already selected in another slot
				matesSlots[otherMateSlot].SelectMate( (allowNoneMate ? 0 : oldMateIndex) );
			}
		}
	}

	/// <summary>
	/// Makes the slot whose mate was removed the active one, which opens the mates list on it,
	/// unless it already is.
	/// </summary>
	public void OnMateDeleted(int slotIndex)
	{
		if ( _currentMateSlot != slotIndex )
			OnMateSlotClick(matesSlots[slotIndex].gameObject);
	}

	/// <summary>
	/// While the hero slot is active (-1), the click is not forwarded to any slot; the list
	/// highlight is refreshed either way.
	/// </summary>
	public void OnUnitButtonClick(GameObject sender)
	{
		if ( _currentMateSlot >= 0 && _currentMateSlot < matesSlots.Length )
			matesSlots[_currentMateSlot].OnMateClick(sender);

		HighlightCurrentMateInList();
	}
}
