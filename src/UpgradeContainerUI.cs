/*
 * Displays a pair of upgrade slots with their connectors and lock state, and forwards clicks and
 * hovers to a listener as the container plus a first-slot flag. SetUpgrades stores the two upgrade
 * ids and sets the slot images. SetLocked reads the first id, so it belongs after SetUpgrades. The
 * connector on/off pair shows whether the container is locked or available, and it is recomputed
 * after either flag changes.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

public class UpgradeContainerUI : MonoBehaviour
{
    public GameButtonUI slot1;
    public GameButtonUI slot2;

    public GameObject slot1Connector;
    public GameObject slot2Connector;
    public GameObject lockButton;
    public GameObject connectorOn;
    public GameObject connectorOff;
    public GameObject glow;
    public GameObject levelLock;

    public UILabel labelLevelRequirement;

    private int _upgrade1;
    private int _upgrade2;
    private IListener _listener;
    private bool _isLocked;
    private bool _isAvailable;
    private bool _isInsufficientLevel;

    public void SetListener(IListener listener)
    {
        _listener = listener;
    }

    public void SetLocked(bool locked)
    {
        if (locked)
        {
            // When locking, the level requirement shown is that of the first upgrade's slot.
            // Suitability chooses between the glow and the level lock: a suitable account sees the
            // glow with the level lock hidden.
            var id = _upgrade1;
            var data = UpgradesDB.Get(id);
            var slotData = UpgradeSlotsDB.Get(data);

            bool suitable = ServerRequest.account.IsSuitable(slotData, data.targetType);

            UIUtils.SetActive(glow, suitable);
            UIUtils.SetActive(levelLock, !suitable);

            labelLevelRequirement.text = slotData.level.ToString();
            
            UIUtils.SetActive(slot1Connector, false);
            UIUtils.SetActive(slot2Connector, false);
        }

        UIUtils.SetActive(lockButton, locked);
        UIUtils.SetActive(lockButton, locked);
        UIUtils.SetActive(connectorOn, locked);

        _isLocked = locked;
        UpdateConnector();
    }

    public void SetAvailable(bool isAvailable)
    {
        slot1.SetEnabled(isAvailable);
        slot2.SetEnabled(isAvailable);
        if (!isAvailable)
        {
            UIUtils.SetActive(slot1Connector, false);
            UIUtils.SetActive(slot2Connector, false);
        }
        _isAvailable = isAvailable;
        UpdateConnector();
    }

    private void UpdateConnector()
    {
        // On while locked or available, and off only when neither flag is set.
        bool active = _isLocked || _isAvailable;
        UIUtils.SetActive(connectorOn, active);
        UIUtils.SetActive(connectorOff, !active);
    }

    public void OnSelectSlot(GameObject slot)
    {
        if (_listener != null)
        {
            // Any object other than the second slot counts as the first slot.
            _listener.OnSelectSlot(this, slot != slot2.gameObject);
        }
    }

    public void OnMouseOverSlot(GameObject slot)
    {
        if (_listener != null)
        {
            _listener.OnMouseOverSlot(this, slot != slot2.gameObject);
        }
    }

    public void OnMouseOutSlot(GameObject slot)
    {
        if (_listener != null)
        {
            _listener.OnMouseOutSlot(this, slot != slot2.gameObject);
        }
    }

    public Vector3 GetSlotPosition(bool first)
    {
        return first ? slot1.transform.position : slot2.transform.position;
    }

    public void OnUnlockClick()
    {
        if (_listener != null)
        {
            // A SquadUpgradeScreenUI listener gets a level-up request instead of OnUnlockSlot.
            var squadUpgradeScreen = _listener as SquadUpgradeScreenUI;
            if (squadUpgradeScreen != null)
            {
                squadUpgradeScreen.OnLevelUpClick();
            }
            else
            {
                _listener.OnUnlockSlot(this);
            }
        }
    }

    public void SetUpgrades(int upgradeId1, int upgradeId2)
    {
        _upgrade1 = upgradeId1;
        SetupUpgradeButton(slot1, UpgradesDB.Get(upgradeId1));

        _upgrade2 = upgradeId2;
        SetupUpgradeButton(slot2, UpgradesDB.Get(upgradeId2));
    }

    private void SetupUpgradeButton(GameButtonUI slotButton, UpgradeData data)
    {
        // Direct cast: a slot button that is not an UpgradeButtonUI throws InvalidCastException
        // here.
        var btn = (UpgradeButtonUI) slotButton;
        btn.SetImage(data.imageName);
    }

    public int GetUpgrade(bool isFirstSlot)
    {
        return isFirstSlot ? _upgrade1 : _upgrade2;
    }

    public void UpdateSelection(List<int> selectedUpgrades)
    {
        // Each slot is highlighted and its connector shown when its upgrade id is in the
        // selection. Both slots can be selected together.
        bool isFirst = selectedUpgrades.Contains(_upgrade1);
        bool isSecond = selectedUpgrades.Contains(_upgrade2);

        slot1.SetHighlight(isFirst);
        slot2.SetHighlight(isSecond);
        
        UIUtils.SetActive(slot1Connector, isFirst);
        UIUtils.SetActive(slot2Connector, isSecond);
    }

    /// <summary>
    /// The bool is true for the first slot and false for the second.
    /// </summary>
    public interface IListener
    {
        void OnSelectSlot(UpgradeContainerUI container, bool first);

        void OnMouseOverSlot(UpgradeContainerUI container, bool first);

        void OnMouseOutSlot(UpgradeContainerUI container, bool first);

        void OnUnlockSlot(UpgradeContainerUI container);
    }
}
