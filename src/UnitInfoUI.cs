/*
 * Fills a unit info panel. Name, class icon and portrait come from UnitsTexturesManager by unit
 * data id, and health and effort updates go through the optional UnitStatsUI. Setup binds the
 * panel to a live unit, while SetUnitStats and SetMainHeroStats fill health, level and name from
 * account data without binding an owner. GetOwnerDataId returns the id stored by Setup or
 * SetUnitStats, and GetOwner reads the unit back from UnitStatsUI.
 */
using UnityEngine;
using WarhammerCommon.RPS.MiniwarServer;
using SelroVan.GameData;

public class UnitInfoUI : MonoBehaviour
{
    public UITexture portrait;
    public UISprite classIcon;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel hpLabel;
    public GameObject currentUnitHighlight; // Если юнит - действующий
    public UnitStatsUI unitStatsUI;

    private bool _hasOwner;
    /// <summary>
    /// Stays -1 until Setup or SetUnitStats stores a data id; SetMainHeroStats leaves it unchanged.
    /// </summary>
    private int _ownerDataId = -1;

    public bool HasOwner()
    {
        return _hasOwner;
    }

    public void Setup(Unit unit)
    {
        _hasOwner = true;
        _ownerDataId = unit.GetServerUnit().dataId;
        // The static parts are filled before the stats child is bound, and Setup always marks the
        // stats child as the current unit.
        SetupWithUnitDataId(_ownerDataId);
    
        if (unitStatsUI != null)
        {
            unitStatsUI.SetOwner(unit);
            unitStatsUI.SetIsCurrentUnit(true);
            unitStatsUI.UpdateHealth();
            unitStatsUI.SetIsEnemy(unit.IsEnemy());
        }
    }
    
    /// <summary>
    /// Setup UnitInfo block with static data (which not depend on unit instance).
    /// </summary>
    /// <param name="unitDataId">Id of UnitData</param>
    public void SetupWithUnitDataId(int unitDataId)
    {
        string name = SingletonOneScene<UnitsTexturesManager>.Instance().GetUnitName(unitDataId);
        // An empty name from the manager clears the label instead of being localized.
        nameLabel.text = name.Length > 0 ? LocalizationUtils.LocalizeText(name) : string.Empty;
    
        // Icon and portrait are skipped here when unassigned. SetClassIcon, SetPortrait,
        // ShowClassIcon and ShowHeroPortrait have no such check and expect them assigned.
        if (classIcon != null)
        {
            classIcon.atlas = SingletonOneScene<UnitsTexturesManager>.Instance().GetAtlasRef(unitDataId);
            classIcon.spriteName = SingletonOneScene<UnitsTexturesManager>.Instance().GetIconName(unitDataId);
        }
    
        if (portrait != null)
        {
            portrait.mainTexture = SingletonOneScene<UnitsTexturesManager>.Instance().GetPortrait(unitDataId);
        }
    }

    public void UpdateHealth()
    {
        if (unitStatsUI != null)
        {
            unitStatsUI.UpdateHealth();
        }
    }

    public void UpdateEffort()
    {
        if (unitStatsUI != null)
        {
            unitStatsUI.UpdateEffort();
        }
    }

    public void SetIsCurrentUnit(bool isCurrent)
    {
        if (currentUnitHighlight != null)
        {
            UIUtils.SetActive(currentUnitHighlight, isCurrent);
        }
    }

    public void SetClassIcon(UIAtlas atlas, string spriteName)
    {
        classIcon.atlas = atlas;
        classIcon.spriteName = spriteName;
    }

    public void SetPortrait(Texture tex)
    {
        portrait.mainTexture = tex;
    }

    public void ShowClassIcon(bool show)
    {
        UIUtils.SetActive(classIcon.gameObject, show);
    }

    public void ShowHeroPortrait(bool show)
    {
        UIUtils.SetActive(portrait.gameObject, show);
    }

    public void SetUnitStats(AccountData.Mate mate)
    {

        var playerUnit = AccountData.MateToPlayerUnit(mate);
        var config = ServerRequest.account.GetMateData(mate);

        // The mate's level comes from its config, and health is derived from the base health and
        // both coefficients at that level. The prefix is NGUI colour markup around an asterisk.
        _ownerDataId = ServerRequest.account.GetPlayerUnitDataId(playerUnit);
        UnitData unit = UnitsDB.Get(_ownerDataId);
        hpLabel.text = "[AA903A]*[-]" + OperationsCalculator.GetUnitHealth(
            unit.health, config.level, unit.maxHealthCoeff1, unit.maxHealthCoeff2);

        LocalizationUtils.LocalizeLabelText(levelLabel, config.level);
        nameLabel.text = LocalizationUtils.LocalizeText("mate_name_" + (int) mate);
    }

    public void SetMainHeroStats(int armorType = -1)
    {
        var account = ServerRequest.account;

        // Without an account, the labels keep their previous text.
        if(account == null)
        {
            return;
        }

        var upgradeLevel = account.GetLevelOf(UpgradeData.TargetType.HeroPowerArmor);
        UnitData unit = UnitsDB.Get(account.GetPlayerUnitDataId(AccountData.PlayerUnits.Hero));
        hpLabel.text = "[AA903A]*[-]" + OperationsCalculator.GetUnitHealth(
            unit.health, upgradeLevel, unit.maxHealthCoeff1, unit.maxHealthCoeff2);


        LocalizationUtils.LocalizeLabelText(levelLabel, upgradeLevel);

        // A non-negative armorType picks the per-armor name key, for example 3 gives armor_type_3.
        // The default of -1 falls back to a fixed key.
        nameLabel.text = LocalizationUtils.LocalizeText(armorType > -1 ? ("armor_type_" + armorType) : "NPC_Ingvar");
    }

    /// <summary>
    /// Returns unit instance associated with current UI
    /// </summary>
    public Unit GetOwner()
    {
        return unitStatsUI != null ? unitStatsUI.GetOwner() : null;  
    }

    public int GetOwnerDataId()
    {
        return _ownerDataId;
    }

    void GoToUnit()
    {
        Unit unit = unitStatsUI != null ? unitStatsUI.GetOwner() : null;
        // Unity's object truth test rejects a destroyed unit as well as null.
        if (unit)
        {
            var gameLogic = SingletonOneScene<GameLogic>.Instance();
            if (gameLogic != null)
            {
                gameLogic.CenterCameraOnObject(unit.gameObject, false, true, true, false, false);
            }
        }
    }
}
