/*
 * Represents one square cell of a grid in the scene and mirrors busy, shootable and jump-over
 * flags from the CellData it listens to. Neighbour lists come from position tests through
 * CanBeNeighbour and AddNeighbour, and on destruction the cell takes itself out of each
 * neighbour's list. SetMaterial picks a highlight material from the MaterialManager singleton and,
 * through SetVisible, decides whether the renderer shows, hiding busy cells unless asked not to.
 * Gizmos draw the flags and neighbour links, and ExecuteInEditMode makes Awake run in the editor
 * as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SelroVan.GameData;

[ExecuteInEditMode]
public class Cell : MonoBehaviour, CellData.IListener
{
    public enum Mask
    {
        OBSTACLE        = 0x01
    }

    /// <summary>
    /// Order matters: SetMaterial treats TargetNormal up to, but not including, TargetRange as
    /// target highlights.
    /// </summary>
    public enum Materials
    {
        None,
        MoveNormal,
        MoveSelected,
        MoveEnd,

        TargetNormal,
        TargetSelected,
        TargetSelectedFriend,
        TargetRadius,
        TargetRadiusFriend,
        TargetRange,

        ArrowUp,
        ArrowUpSelected,
        ArrowRight,
        ArrowRightSelected,
        ArrowDown,
        ArrowDownSelected,
        ArrowLeft,
        ArrowLeftSelected,
        
        ExtendedRange
    }


    public CellData data {get; private set;}

    /// <summary>
    /// Setting the flag reapplies the None material so the grid shows or hides at once; there is no
    /// getter.
    /// </summary>
    public bool VisibleGrid
    {
        set
        {
            visibleGrid = value;
            SetMaterial(Materials.None);
        }
    }

    private bool visibleGrid = false;

    /// <summary>
    /// Cached from the transform in Awake; neighbour and inside tests read this, not the live
    /// transform.
    /// </summary>
    public Vector3    position;
    public float      size;
    public List<Cell> neighbours;
    public bool       isBusy;

    /// <summary>
    /// Grid indices; IsNeighbour compares cells by these, not by reference.
    /// </summary>
    public int i;
    public int j;

    public bool isShootable = true;
    public bool canJumpOver = true;

    public IEnumerable<Cell> GetAllNeighbours()
    {
        return neighbours;
    }

    //============================================================================
    // Unity functions
    //============================================================================
    public void Awake()
    {
        position = transform.position;
        enabled = false;

        // Cells start hidden until a material is set.
        SetVisible(false);
    }
    
    //============================================================================
    public void OnDestroy()
    {
        if (neighbours != null)
        {
            // Removing this cell from each neighbour keeps destroyed cells out of other lists;
            // null entries are only logged.
            foreach (var neighbour in neighbours)
            {
                if (neighbour == null)
                {
                    Log.Debug("Cell null neighbour " + name + " Apllication " + ApplicationWrapper.loadedLevelName);
                }
                else
                {
                    neighbour.RemoveNeighbour(this);
                }
            }
        }
    }
    //============================================================================

    public void SetData(CellData data)
    {
        this.data = data;
        // Registering as listener lets later CellData changes reach the IListener methods below;
        // the copies that follow seed the current values.
        data.listener = this;
        isBusy = data.isBusy;
        isShootable = data.isShootable;
        canJumpOver = data.canJumpOver;
    }

    public void AddNeighbour(Cell neighbour)
    {
        // Rejects null, itself and any cell whose i and j are already listed, so adding the same
        // pair twice leaves one entry.
        if (neighbour == null || neighbour == this || IsNeighbour(neighbour))
        {
            return;
        }

        neighbours.Add(neighbour);
    }

    public void RemoveNeighbour(Cell neighbour)
    {
        neighbours.Remove(neighbour);
    }

    public bool IsNeighbour(Cell cell)
    {
        // Matches on i and j, so a different Cell object with equal indices also counts as
        // present.
        var val = neighbours.Find(obj => obj.i == cell.i && obj.j == cell.j);
        return val != null;
    }

    public bool CanBeNeighbour(Cell cell)
    {
        if (cell == null || cell == this)
        {
            return false;
        }

        // Tolerance for position comparisons, in world units.
        const float bias = 0.5f;
        var cellPosition = cell.position;

        bool bNeighbour = false;
        
        // Cell касаются друг друга по одной из сторон
        bool z_1 = position.x <= cellPosition.x + bias && position.x >= cellPosition.x - bias;
        // z_1 holds when x agrees within bias and x_1 when z agrees; the four offset flags test
        // that the other axis is one cell size away.
        bool x_1 = position.z <= cellPosition.z + bias && position.z >= cellPosition.z - bias;

        bool z_l1 = position.z - size < cellPosition.z + bias && position.z - size > cellPosition.z - bias;
        bool z_u1 = position.z + size < cellPosition.z + bias && position.z + size > cellPosition.z - bias;

        bool x_l1 = (position.x - size < cellPosition.x + bias) && position.x - size > cellPosition.x - bias;
        bool x_u1 = position.x + size < cellPosition.x + bias && position.x + size > cellPosition.x - bias;

        // Example with size 1 at the origin: (0,0,1) passes z_1 and z_u1, (1,0,0) passes x_1 and
        // x_u1, while the diagonal (1,0,1) fails both same-axis tests, so only edge-sharing cells
        // qualify.
        bNeighbour = (z_1 && z_l1) ||
               (z_1 && z_u1) ||
               (x_1 && x_l1) ||
               (x_1 && x_u1);

        return bNeighbour;
    }

    public bool IsInside(Vector3 pos)
    {
        var half = size * 0.5f;
        // Open square of side size around position in the XZ plane, y ignored; with size 1 at the
        // origin, x = 0.5 lies outside because the bounds are strict.
        return (pos.x > position.x - half && pos.x < position.x + half && pos.z > position.z - half && pos.z < position.z + half);
    }

	public void SetMaterial(Materials matId, bool alwaysShowBusy = false)
    {
        Material mat = null;
        switch (matId)
        {
            case Materials.None:
                mat = SingletonOneScene<MaterialManager>.Instance().cellGrid;
                if (mat == null)
                {
                    SetVisible(false);
                }
                break;

            case Materials.MoveNormal:
                mat = SingletonOneScene<MaterialManager>.Instance().cellMoveNormal;
                break;

            case Materials.MoveSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellMoveSelected;
                break;
            case Materials.MoveEnd:
                mat = SingletonOneScene<MaterialManager>.Instance().cellMoveEnd;
                break;

            case Materials.TargetNormal:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetNormal;
                break;

            case Materials.TargetSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetSelected;
                break;
            case Materials.TargetSelectedFriend:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetSelectedFriend;
                break;
            case Materials.TargetRadius:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetRadius;
                break;
            case Materials.TargetRadiusFriend:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetRadiusFriend;
                break;
            case Materials.TargetRange:
                mat = SingletonOneScene<MaterialManager>.Instance().cellTargetRange;
                break;
            case Materials.ArrowUp:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowUp;
                break;
            case Materials.ArrowUpSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowUpSelected;
                break;
            case Materials.ArrowRight:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowRight;
                break;
            case Materials.ArrowRightSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowRightSelected;
                break;
            case Materials.ArrowDown:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowDown;
                break;
            case Materials.ArrowDownSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowDownSelected;
                break;
            case Materials.ArrowLeft:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowLeft;
                break;
            case Materials.ArrowLeftSelected:
                mat = SingletonOneScene<MaterialManager>.Instance().cellArrowLeftSelected;
                break;
            case Materials.ExtendedRange:
                mat = SingletonOneScene<MaterialManager>.Instance().cellExtendedRange;
                break;
        }

        // sharedMaterial assigns the asset itself, so no per-cell material copy is made.
        GetComponent<Renderer>().sharedMaterial = mat;
        
        // With the grid off, None hides the cell; any other material shows it.
        if (!visibleGrid && matId == Materials.None)
        {
            SetVisible(false);
        } else
        {
            // Target highlights and alwaysShowBusy let a busy cell show; every other material
            // leaves busy cells hidden by SetVisible.
            bool isTarget = matId >= Materials.TargetNormal && matId < Materials.TargetRange;
            SetVisible(true, isTarget || alwaysShowBusy);
        }
    }

    void SetVisible(bool visible, bool showBusy = false)
    {
        // A busy cell is hidden whatever visible asks, unless showBusy is set.
        if (!showBusy && isBusy)
        {
            visible = false;
        }
        GetComponent<Renderer>().enabled = visible;
    }

    //============================================================================
    // Debug
    //============================================================================
    void OnDrawGizmos()
    {
        // Busy cells draw as a translucent red slab 0.2 high, free cells as a dark yellow wire
        // outline of the same size.
        if (isBusy)
        {
            Gizmos.color = new Color(1, 0, 0, 0.4f);
            var s = Vector3.one * size;
            s.y = 0.2f;

            Gizmos.DrawCube(position, s);
        } else
        {
            Gizmos.color = new Color(0.4f, 0.4f, 0);
            var s = Vector3.one * size;
            s.y = 0.2f;
            Gizmos.DrawWireCube(position, s);
        }

        if (isShootable == false)
        {
            Gizmos.color = Color.magenta;
            // Non-shootable marker is half the cell wide and 0.5 high; the jump-over marker below
            // is 0.3 wide and 0.6 high, so both rise above the 0.2 busy slab.
            var shootableSize = Vector3.one * size * 0.5f;
            shootableSize.y = 0.5f;
            Gizmos.DrawCube(position, shootableSize);
        }

        if (canJumpOver == false)
        {
            Gizmos.color = Color.yellow;
            var jumpOverSize = Vector3.one * size * 0.3f;
            jumpOverSize.y = 0.6f;
            Gizmos.DrawCube(position, jumpOverSize);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // Draws a yellow line to each listed neighbour when the cell is selected.
        foreach (var n in neighbours)
        {
            Gizmos.DrawLine(position, n.position);
        }
    }

    /// <summary>
    /// Called by CellData through its listener; this field feeds SetVisible and the gizmos.
    /// </summary>
    void CellData.IListener.SetBusy(bool isBusy)
    {
        this.isBusy = isBusy;
    }

    void CellData.IListener.SetShootable(bool isShootable)
    {
        this.isShootable = isShootable;
    }

    void CellData.IListener.SetCanJumpOver(bool canJumpOver)
    {
        this.canJumpOver = canJumpOver;
    }

}
