using UnityEngine;
using static SelroVan.AI.Brain;

/// <summary>
/// This script responsible to keep params which can be exposed to editor
/// </summary>
public class UnitParams : MonoBehaviour
{
    /// <summary>
    /// Values here are set in the editor and read by other unit code.
    /// </summary>
    public UnitsTypes.DataType dataId;
    public int creepGroup;
    public BehaviorType aiBehavior;
}
