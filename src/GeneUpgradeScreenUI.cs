using UnityEngine;
using SelroVan.GameData;

/// <summary>
/// UpgradeScreenUI for the hero's genetic upgrades: on activation it sets up their slots and shows the cash.
/// </summary>
public class GeneUpgradeScreenUI : UpgradeScreenUI
{
    protected override void OnActivated()
    {
        base.OnActivated();
        Setup(UpgradeData.TargetType.HeroGenetic);
        UpdateCash(false);
    }
}
