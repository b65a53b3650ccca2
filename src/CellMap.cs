using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

/// <summary>
/// The level's grid of scene cells: binds them to the level's cell data, finds cells by index or
/// ground point, and shows the plain grid as the settings say.
/// </summary>
public class CellMap : MonoBehaviour
{
    private List<Cell> _cells;

    private List<Cell> Cells
    {
        get
        {
            if (_cells == null)
            {
                _cells = new List<Cell>(GetComponentsInChildren<Cell>(true));
            }
            return _cells;
        }
    }

    private void Start()
    {
        UpdateGrid();
    }

    /// <summary>Links every scene cell with the level's data cell of the same index.</summary>
    public void Bind(CellMapData map)
    {
        foreach (Cell cell in Cells)
        {
            CellData data = map.GetCellData(cell.i, cell.j);
            if (data != null)
            {
                cell.SetData(data);
            }
        }
    }

    public Cell GetCell(int i, int j)
    {
        return Cells.Find(c => c.i == i && c.j == j);
    }

    public Cell FindCell(Vector3 position)
    {
        return Cells.Find(c => c.IsInside(position));
    }

    /// <summary>The cell under a screen point, through the ground plane of the grid.</summary>
    public Cell FindCell(Vector2 screenPoint, Camera camera)
    {
        if (camera == null)
        {
            return null;
        }
        Ray ray = camera.ScreenPointToRay(screenPoint);
        Plane plane = new Plane(Vector3.up, transform.position);
        float enter;
        return plane.Raycast(ray, out enter) ? FindCell(ray.GetPoint(enter)) : null;
    }

    /// <summary>Drops every highlight, leaving the plain grid.</summary>
    public void ClearHighlight()
    {
        foreach (Cell cell in Cells)
        {
            cell.SetMaterial(Cell.Materials.None);
        }
    }

    public void UpdateGrid()
    {
        bool visible = SettingsUI.IsVisibleGrid();
        foreach (Cell cell in Cells)
        {
            cell.VisibleGrid = visible;
        }
    }
}
