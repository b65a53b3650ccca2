using UnityEngine;
using SelroVan.GameData;

/// <summary>
/// Reuses UpgradeScreenUI unchanged under its own type.
/// </summary>
public class GeneUpgradeScreenUI : UpgradeScreenUI
{
    protected override void OnActivated()
    {
        base.OnActivated();
        Setup(UpgradeData.TargetType.HeroGenetic);
    }
}
