/*
 * Manages UnitInfoUI entries in a grid. CreateUnitInfoUI instantiates an entry from the prefab,
 * parents it under the grid and tracks it. Both KillUnitInfoUI overloads drop an entry from the
 * list and deactivate it. SortUnitsQueue hides every entry, then reactivates and renames the ones
 * whose owner id appears in the given turn order, and stores that order in PlayerPrefs.
 * LoadUnitsQueue replays the stored order through SortUnitsQueue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using SelroVan;
using SelroVan.GameData;

public class UnitsInfoPanel : MonoBehaviour
{
    [SerializeField]
    private UnitInfoUI unitInfoPrefab;
    public UIGrid unitsUIGrid;

    private List<UnitInfoUI> unitsUI = new List<UnitInfoUI>();

    public UnitInfoUI CreateUnitInfoUI(int index, string unitName)
    {
		if (unitInfoPrefab == null) { return null; }

        UnitInfoUI newUnitUI = UnityEngine.Object.Instantiate(unitInfoPrefab);
        // Appends the zero-padded index and the name; for example, index 7 and "Knight" give
        // "_007_Knight".
        newUnitUI.name += string.Format("_{0}_{1}", index.ToString("D3"), unitName);
        UIUtils.SetActive(newUnitUI.gameObject, true);
        Utils.ParentTo(newUnitUI.gameObject, unitsUIGrid.transform);
        unitsUI.Add(newUnitUI);

        if (unitsUIGrid)
        {
            unitsUIGrid.Reposition();
        }

        // This is the entry just added, the same object as newUnitUI.
        return unitsUI[unitsUI.Count - 1];
    }

    public void KillUnitInfoUI(UnitInfoUI unitInfoUI)
    {
        if (unitsUI.Contains(unitInfoUI))
        {
            unitsUI.Remove(unitInfoUI);
            unitInfoUI.gameObject.SetActive(false);

            if (unitsUIGrid)
            {
                unitsUIGrid.Reposition();
            }
        }
    }

    public void KillUnitInfoUI(Unit unit)
    {
        // Matches by owner. When no entry matches, the grid is still repositioned.
        UnitInfoUI unitInfoUI = unitsUI.Find(ui => ui.GetOwner() == unit);
        if(unitInfoUI != null)
        {
            unitsUI.Remove(unitInfoUI);
            // The entry is only deactivated here, not destroyed. The other overload also drops it
            // from the list and deactivates the object.
            unitInfoUI.gameObject.SetActive(false);
        }

        if (unitsUIGrid)
        {
            unitsUIGrid.Reposition();
        }
    }

    public void SortUnitsQueue(int[] unitsQueue)
    {
        if (SingletonOneScene<GameLogic>.Instance() == null)
        {
            return;
        }

        LevelData level = SingletonOneScene<GameLogic>.Instance().GetLevel();
        if (level == null)
        {
            return;
        }

        var units = level.units;
        foreach(var ui in unitsUI)
        {
            UIUtils.SetActive(ui.gameObject, false);
        }

        for (var i = 0; i < unitsQueue.Length; i++)
        {
            var unitId = unitsQueue[i];
            ServerUnit unit = units.Find(u => u.id == unitId);
            // Ids with no level unit or no entry are skipped, so those entries stay hidden.
            UnitInfoUI ui = unitsUI.Find(info => info.GetOwner().id == unitId);

            if (unit != null && ui != null)
            {
                // The name becomes effort then queue position, each padded to three digits; for
                // example, effort 5 at position 2 gives "005_002".
                ui.name = string.Format("{0:000}_{1:000}", unit.GetEffort(), i);
                UIUtils.SetActive(ui.gameObject, true);
            }
        }
        
        if (unitsUIGrid)
        {
            unitsUIGrid.Reposition();
        }

		// Reached only when GameLogic and a level exist. The whole given order is stored,
		// including unmatched ids.
		StoreUnitsQueue(unitsQueue);
    }

	private void StoreUnitsQueue(int[] unitsQueue)
	{
		PlayerPrefs.SetString("units_queue", Utils.IntArrayToString(unitsQueue.ToArray()));
		PlayerPrefs.Save();
	}

	public void LoadUnitsQueue()
	{
		var savedQueue = PlayerPrefs.GetString("units_queue");
		var units = Utils.StringToIntArray(savedQueue);
		SortUnitsQueue(units);
	}

	public List<UnitInfoUI> GetUnitsUI()
	{
		// Returns the live list, so changes made by the caller affect this panel.
		return this.unitsUI;
	}
}
