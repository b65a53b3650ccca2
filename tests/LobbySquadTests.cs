/*
 * Drives the lobby's squad, upgrade and mission-config screens on the offline account and checks
 * the account fields each action writes. It covers mate and armour choice, the units that reach
 * both the client and server battle boards, paid rest and level-ups, slot and armour unlocks, and
 * an armour's free deck. Labels are read through a helper that returns null for missing or hidden
 * ones, so hidden labels can be asserted as null.
 */
using System.Linq;
using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The lobby's squad screens as the host builds them, played by clicks on the offline account.</summary>
public class LobbySquadTests : LobbyTest
{
    /// <summary>
    /// Reads ServerRequest on each use, so it always follows the account the lobby holds.
    /// </summary>
    static AccountData Account => ServerRequest.account;

    /// <summary>The text of a label under an active object.</summary>
    static string Text(string name, string label)
    {
        Transform t = GameObject.Find(name)?.transform.Find(label);
        // Null when the object is missing or the label is inactive in the hierarchy, so a hidden
        // label compares as null.
        return t != null && t.gameObject.activeInHierarchy ? t.GetComponent<UILabel>().text : null;
    }

    static string Mate(int index) { return LocalizationUtils.LocalizeText("mate_name_" + index); }

    static string Level(int level) { return LocalizationUtils.LocalizeText("label_unit_level", level); }

    [Fact]
    public void SquadConfigTakesTheChosenMateAndArmour()
    {
        // Passing true finds the config screen even while it is inactive.
        var config = LobbyUI.Instance().GetComponentsInChildren<MissionConfigScreenUI>(true)[0];
        // Picks the first mission that allows mates and forces none, so both slots are free to
        // choose.
        config.Setup(MissionsDB.Iterator().First(m => !m.noMates && m.forcedMateId == 0).id);
        LobbyUI.Instance().ActivateScreen(config);
        Run(0.5f);
        Assert.Equal((Mate(1), Mate(0)), (Text("Mate1Info", "Name"), Text("Mate2Info", "Name")));

        // the first mate goes to the first slot and leaves the second
        Click("Mate1", "Mate1Button");
        Assert.Equal((Mate(0), null), (Text("Mate1Info", "Name"), Text("Mate2Info", "Name")));
        Click("Hero", "PowerArmor");
        // PrepareToPlay returns true here and gives the mate and armour the battle will use.
        Assert.True(config.GetComponentInChildren<SquadConfigScreen>().PrepareToPlay(out var mates, out var armour));
        Assert.Equal((AccountData.PlayerUnits.Mate1, AccountData.ArmorType.PowerArmor), (mates.Single(), armour));
    }

    /// <summary>The second mission (its forced mate takes one of the two slots) started with the Terminator and a mate: the
    /// server's board and the client's have the Terminator's unit, the mate and the forced mate on the hero's team.</summary>
    [Fact]
    public void TheChosenArmourAndMateAndTheForcedMateGoIntoTheBattle()
    {
        Account.unlockedArmors[(int)AccountData.ArmorType.Terminator] = true;
        // The Terminator gets a copy of the power armour deck, so its deck is complete when the
        // mission starts.
        foreach (AccountData.DeckCard card in Account.GetDeck(AccountData.ArmorType.PowerArmor).cards)
            Account.GetDeck(AccountData.ArmorType.Terminator).Change(card.cardId, card.count);
        var config = LobbyUI.Instance().GetComponentsInChildren<MissionConfigScreenUI>(true)[0];
        config.Setup(2);
        LobbyUI.Instance().ActivateScreen(config);
        Run(1.5f);   // the unlocked armour's lock opens
        Assert.Null(GameObject.Find("Mate2"));
        Click("Terminator", "Mate1", "Mate2Button", "StartButton");
        Run(5);
        foreach (LevelData level in new[] { GameLogic.Instance().GetLevel(), BattleHudTests.Server().GetLevel() })
            Assert.Equal(new[] { (AccountData.PlayerUnits.Hero, 4, 26), (AccountData.PlayerUnits.Mate2, 9, 14), (AccountData.PlayerUnits.ForcedMate, 11, 14) },
                level.units.Where(u => u.team == 0).Select(u => (u.playerUnitType, u.dataId, u.health)));
    }

    [Fact]
    public void FinishingAMatesRestIsPaidAndHidesTheTimer()
    {
        AccountData.MateData mate = Account.GetMateData(AccountData.Mate.Mate1);
        // The rest ends 120000 ms, two minutes, after now, so the timer is showing.
        mate.timeWhenRested = SelroVan.DateTimeUtils.CurrentTimeInMillisUTC() + 120000;
        Click("SquadScreenTab");
        Assert.NotNull(Text("Rest", "RestTime"));

        Click("Mate1FinishRest", "MessageLeftButton");
        Assert.True(mate.IsRested());
        // The account starts with 500 in slot 0, and finishing the rest is checked to cost twice
        // instantRestPricesCoeff.
        Assert.Equal(500 - 2 * GameParameters.instantRestPricesCoeff, Account.cash[0]);
        Assert.Null(GameObject.Find("Mate1FinishRest"));
    }

    [Fact]
    public void AMateLevelsUpOnHisUpgradeScreenAndKeepsTheUpgradeChosen()
    {
        Click("SquadScreenTab", "Mate1Upgrades", "SquadSlot1Unlock");
        // The confirmation shows the level-up price as "† 100".
        Assert.Equal(LocalizationUtils.LocalizeText("dialog_text_confirm_mate_levelup", 0, "† 100"), Text("MessageBox", "MessageText"));
        Click("MessageLeftButton");
        // The level rises to 2, and 500 less the 100 paid leaves 400 credits.
        Assert.Equal((Level(2), "400"), (Text("Unit", "Level"), Text("SquadUpgradeScreen", "Credits")));

        Click("SquadSlot1B", "SquadScreenTab");
        // Upgrade ids above 16 hold only 18, the mate's upgrade chosen in slot 1.
        Assert.Equal(new[] { 18 }, Account.upgrades.Where(id => id > 16));
        Assert.Equal(Level(2), Text("SquadMate1", "Level"));
    }

    [Fact]
    public void ArmourAndGeneSlotsOpenAtLevelTwoForCredits()
    {
        Click("UpgradesScreenTab", "ArmorUpgrade", "ArmorSlot1Unlock");
        // Below level 2 the slot is refused with a popup and stays locked.
        Assert.Equal(LocalizationUtils.LocalizeText("dialog_text_low_level", 2), Text("Popup", "PopupText"));
        Assert.False(Account.IsUpgradeSlotUnlocked(1));

        Account.level = 2;
        Click("ArmorSlot1Unlock", "MessageLeftButton", "ArmorSlot1B");
        Click("UpgradesScreenTab", "GeneUpgrade", "GeneSlot1Unlock", "MessageLeftButton", "GeneSlot1B", "UpgradesScreenTab");
        Assert.True(Account.IsUpgradeSlotUnlocked(1) && Account.IsUpgradeSlotUnlocked(13));
        // Upgrades 2 and 14 are chosen in armour slot 1 and gene slot 13, and the two unlocks
        // bring 500 down to 300.
        Assert.Equal(new[] { 2, 14 }, Account.upgrades.OrderBy(id => id));
        Assert.Equal(300, Account.cash[0]);
    }

    [Fact]
    public void UnlockingAnArmourAsksThenWantsTheCashThenOpensItsLock()
    {
        Click("UpgradesScreenTab", "ArmorUpgrade", "Terminator", "MessageLeftButton");
        // The unlock needs 500, which the account lacks, so the armour stays locked.
        Assert.Equal(LocalizationUtils.LocalizeText("dialog_text_insufficient_founds", "† 500"), Text("MessageBox", "MessageText"));
        Assert.False(Account.IsArmorUnlocked(AccountData.ArmorType.Terminator));

        // Exactly the price, so the purchase leaves 0.
        Account.cash[0] = GameParameters.armorUnlockPrice;
        Click("MessageMiddleButton", "Terminator");
        Assert.Equal(LocalizationUtils.LocalizeText("dialog_text_unlock_armor"), Text("MessageBox", "MessageText"));
        Click("MessageLeftButton");
        Run(1.5f);   // the lock's animation, then the armour is chosen
        Assert.True(Account.IsArmorUnlocked(AccountData.ArmorType.Terminator));
        // Once unlocked, the lock object is gone and the armour shows as selected.
        Assert.Equal((0, "selected", null), (Account.cash[0], Text("Terminator", "Selected"), Text("Terminator", "ArmorLock/ArmorLock(Clone)")));
    }

    [Fact]
    public void AnArmourUnlockedInTheMissionConfigGetsItsFreeDeckAndStartsTheMission()
    {
        Account.cash[0] = GameParameters.armorUnlockPrice;
        Click("MissionsTab", "Select", "Terminator", "MessageLeftButton");
        Run(1.5f);
        Click("Back", "Select");   // the config opens again and checks each unlocked armour's deck
        // The free deck fills the Terminator's deck to the maximum, so its Disable mark is hidden
        // and the mission can start.
        Assert.Equal(GameParameters.maxDeckSize, Account.GetDeck(AccountData.ArmorType.Terminator).GetCardsCount());
        Assert.Null(Text("Terminator", "Disable"));
        Click("Terminator", "StartButton");
        Run(2f);
        Assert.Equal("Chapter1_Mission1", SceneManager.GetActiveScene().name);
    }
}
