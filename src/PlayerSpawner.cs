/*
 * Creates a player unit from a spawnUnits entry, using its assigned prefab or loading one from
 * Resources by path, and optionally places it on a spawn cell.
 */
using UnityEngine;

public class PlayerSpawner : Spawner
{
	public override Unit Spawn(int unitIndex, int _unitId, int cellIndex = -1, int cellI = -1, int cellJ = -1)
    {
        // Returns null when spawning is off, the index is out of range or the target cell is busy;
        // a prefab that cannot be loaded throws.
        if (!_canSpawn || unitIndex >= spawnUnits.Length || unitIndex < 0)
        {
            return null;
        }


		Unit unit = null;
		if (spawnUnits[unitIndex].unit == null)
		{
			unit = Resources.Load<Unit>(spawnUnits[unitIndex].path);
			if (unit == null)
			{
				throw new System.Exception("PlayerSpawner: " + name + " missing unit prefab!");
			}
		}
		else
		{
			unit = spawnUnits[unitIndex].unit;
		}

        GameObject obj = Object.Instantiate(unit.gameObject) as GameObject;
        Unit player = obj.GetComponent<Unit>();
			
        if (cellIndex != -1 && player != null)
        {
            Cell cell = spawnCells[cellIndex].cell;
            if (cell.isBusy)
            {
				Debug.LogError("Spawner: Cell is busy " + cell.name + " unitIndex " + unitIndex);
                return null;
            }
            player.SetCell(cell);
        }

        return player;
    }
}
