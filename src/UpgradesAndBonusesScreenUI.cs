/*
 * Hub screen that switches to the armor or gene upgrade screen on the matching action; it needs no
 * preparation.
 */
using UnityEngine;


public class UpgradesAndBonusesScreenUI : SwitchableScreen
{
    public SwitchableScreen armorUpgradeScreen;
    
    public SwitchableScreen geneUpgradeScreen;

    #region SwitchableScreen methods
    
    protected override void Prepare()
    {
    }

    #endregion

    #region Actions
    
    public void OnOpenArmorUpgrade()
    {
        ActivateScreen(armorUpgradeScreen);
    }
    
    public void OnOpenGeneUpgrade()
    {
        ActivateScreen(geneUpgradeScreen);
    }

    #endregion
}
