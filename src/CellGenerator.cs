/*
 * Holds grid generation settings and rebuilds the neighbour links of the generated cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellGenerator : MonoBehaviour {

	public GameObject cellPrefab;
    public GameObject checkerTilePrefab;

    public float cellSize = 1.0f;
    public int cellNumX = 10;
    public int cellNumZ = 10;

    public int checkerGenerateSizeX = 10;
    public int checkerGenerateSizeZ = 10;
    
    private GameObject _root = null;
    private List<Cell> _cells = null;
    private Cell[,] _cellMap = null;

    public void FindNeighbours()
    {
        if (_root == null)
        {
            return;
        }

        // Clearing first drops links left from earlier runs.
        foreach (var cell in _cells)
        {
            cell.neighbours.Clear();
        }

        // Tests every ordered pair, so 100 cells give 9,900 checks; each match is added both ways
        // and AddNeighbour drops the repeat when the reversed pair comes up.
        foreach (var cell1 in _cells)
        {
            foreach (var cell2 in _cells)
            {
                if (cell2 == cell1)
                {
                    continue;
                }

                if (cell1.CanBeNeighbour(cell2))
                {
                    cell1.AddNeighbour(cell2);
                    cell2.AddNeighbour(cell1);
                }
            }
        }
    }
}
