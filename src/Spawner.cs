using System;
using UnityEngine;
using QuestObjects;

/// <summary>
/// A level's spawn point for units: the unit prefabs it can make and the cells it puts them on.
/// Activating or deactivating it as a quest object allows or forbids spawning.
/// </summary>
public class Spawner : QuestObject
{
    [Serializable]
    public class SpawnUnit
    {
        public Unit unit;
        /// <summary>Resources path of the prefab when no unit is set.</summary>
        public string path;
    }

    [Serializable]
    public class SpawnCell
    {
        public Cell cell;
    }

    public SpawnUnit[] spawnUnits = new SpawnUnit[0];
    public SpawnCell[] spawnCells = new SpawnCell[0];
    public bool playTrackOnSpawn;
    public bool playSpawnAnimation;

    protected bool _canSpawn = true;

    public override void ActivateQuestObject(bool activate)
    {
        _canSpawn = activate;
    }

    /// <summary>
    /// Makes unit unitIndex on spawn cell cellIndex, or on the grid cell (cellI, cellJ) when no
    /// spawn cell is given. Null when spawning is off, the index is wrong or the cell is busy.
    /// </summary>
    public virtual Unit Spawn(int unitIndex, int _unitId, int cellIndex = -1, int cellI = -1, int cellJ = -1)
    {
        if (!_canSpawn || unitIndex < 0 || unitIndex >= spawnUnits.Length)
        {
            return null;
        }

        Unit prefab = spawnUnits[unitIndex].unit ?? Resources.Load<Unit>(spawnUnits[unitIndex].path);
        if (prefab == null)
        {
            return null;
        }

        Cell cell = null;
        if (cellIndex >= 0 && cellIndex < spawnCells.Length)
        {
            cell = spawnCells[cellIndex].cell;
        }
        else if (cellI >= 0)
        {
            CellMap map = FindObjectOfType<CellMap>();
            cell = map != null ? map.GetCell(cellI, cellJ) : null;
        }
        if (cell != null && cell.isBusy)
        {
            return null;
        }

        Unit unit = ((GameObject)Instantiate(prefab.gameObject, transform.position, transform.rotation)).GetComponent<Unit>();
        if (cell != null)
        {
            unit.SetCell(cell);
        }
        return unit;
    }
}
