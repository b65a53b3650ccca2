/*
 * Shows a row of squad-mate buttons, each carrying a UnitInfoUI, and forwards their clicks to one
 * listener. Init must run first: it caches the UnitInfoUI of each button, reads five mate data ids
 * from the account, sets portraits and class icons, then refreshes stats. UpdateUnitsStats and the
 * enable and highlight helpers all work on the cached unitInfos array that Init fills.
 */
using UnityEngine;
using SelroVan.GameData;

public class MatesListUI : MonoBehaviour
{
    public interface IListener
    {
        void OnUnitButtonClick(GameObject sender);
    }

    [SerializeField]
    private ButtonReference[] unitButtons = new ButtonReference[0];

    /// <summary>
    /// Data ids for account player units 1 to 5, so element i belongs to unit value i + 1.
    /// </summary>
    private int[] matesDataIds;
    private UnitInfoUI[] unitInfos;

    private IListener _listener;

    public void Init(IListener listener)
    {
        _listener = listener;

        unitInfos = new UnitInfoUI[unitButtons.Length];
        for (int i = 0, size = unitInfos.Length; i < size; ++i)
        {
            unitInfos[i] = unitButtons[i].instance.GetComponent<UnitInfoUI>();
        }

        // The list must have at most five buttons, because button i reads matesDataIds[i] below.
        matesDataIds = new int[5];
        for (int i = 0; i < matesDataIds.Length; i++)
        {
            matesDataIds[i] = ServerRequest.account.GetPlayerUnitDataId((AccountData.PlayerUnits)(1 + i));
        }

        for (int i = 0; i < unitInfos.Length; ++i)
        {
            UnitInfoUI info = unitInfos[i];
            info.SetPortrait(SingletonOneScene<UnitsTexturesManager>.Instance().GetPortrait(matesDataIds[i]));
            info.SetClassIcon(SingletonOneScene<UnitsTexturesManager>.Instance().GetAtlasRef(matesDataIds[i]), SingletonOneScene<UnitsTexturesManager>.Instance().GetIconName(matesDataIds[i]));
        }

        UpdateUnitsStats();
    }

    public void UpdateUnitsStats()
    {
        for (int i = 0; i < unitInfos.Length; ++i)
        {
            UnitInfoUI info = unitInfos[i];
            // Stats and unlock state use Mate value i, while Init's data ids use PlayerUnits value
            // i + 1, so button i has to match both.
            info.SetUnitStats((AccountData.Mate)i);
            unitButtons[i].instance.SetEnabled(ServerRequest.account.IsMateUnlocked((AccountData.Mate)i));
        }
    }

    public void EnableUnitButton(int unitDataId, bool enable)
    {
        for (int i = 0, size = unitInfos.Length; i < size; ++i)
        {
            // Only the first button whose unit's owner data id matches is changed; a null button
            // at that match lets the search go on to later entries. With no match nothing changes.
            if (unitInfos[i] != null && unitInfos[i].GetOwnerDataId() == unitDataId && i < unitButtons.Length)
            {
                if (unitButtons[i] != null)
                {
                    unitButtons[i].instance.SetEnabled(enable);
                    break;
                }
            }
        }
    }

    public void HighlightUnitButtonByIndex(int index)
    {
        // Marks the row at index as current and clears all others; an index out of range clears
        // every row.
        for (int i = 0, size = unitInfos.Length; i < size; ++i)
        {
            if (unitInfos[i] != null)
            {
                unitInfos[i].SetIsCurrentUnit(i == index);
            }
        }
    }

    public void HighlightUnitButton(GameButtonUI btn)
    {
        // Highlights the button whose instance is btn and clears the rest; passing null clears
        // them all.
        for (int i = 0, size = unitButtons.Length; i < size; ++i)
        {
            if (unitButtons[i] != null)
            {
                unitButtons[i].instance.SetHighlight(btn == unitButtons[i].instance);
            }
        }
    }

    public void OnUnitButtonClick(GameObject sender)
    {
        // Clicks are dropped until Init supplies a listener.
        if (_listener != null)
        {
            _listener.OnUnitButtonClick(sender);
        }
    }
}
