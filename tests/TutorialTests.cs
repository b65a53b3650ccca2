using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using TutorialIndex = TutorialManager.TutorialSequence.TutorialIndex;

public class TutorialTests : EngineTest
{
    [Fact]
    public void TheFirstStartsTutorialMissionLeadsByItsHintsToVictoryAndTheLobbyWithTheTutorialPassed()
    {
        Constants.IS_OFFLINE_BUILD = true;
        Scenes.Register(true);
        SceneManager.LoadScene("LaunchGameScene");
        Run(6);
        UICamera.Click(GameObject.Find("SkipButton"));
        Run(3);
        HintUI hint = Object.FindObjectOfType<TutorialManager>().GetHintWindow();
        foreach (string key in new[] { "welcome_0", "welcome_1", "choose_move_0", "action_move_0" })
        {
            Assert.Equal(Localization.Get("tutorial_" + key), hint.text.text);
            // a welcome message holds the input until a tap on it closes it; a step holding the input is done by a tap there
            if (key.StartsWith("welcome")) Assert.Equal(hint.closeCollider.gameObject, UICamera.fixedInputHandler);
            UICamera.Click(key.StartsWith("welcome") ? hint.closeCollider.gameObject : UICamera.fixedInputHandler);
            Run(0.5f);
        }
        Assert.Equal(Localization.Get("tutorial_move_0"), hint.text.text);

        // on through each hint (null: tap where it holds the input) or a button between them: the move, equip,
        // the chained attack from the slot, the turn ended with an action left, the overwatch shot at the cultist's run,
        // then on the next turn the effort step's cheap attack from the hand
        (string key, string tap)[] steps = { ("move_0", "cell 0,1"), ("move_1", "cell 0,1"), ("move_2", "cell 0,2"),
            ("choose_equip_0", null), ("action_equip_0", null), ("equip_slot_0", null), (null, "EndTurnButton"),
            ("choose_any_0", null), ("action_use_0", null), ("chain_0", "Target0"), ("chain_1", "Target0"),
            ("chain_2", "Close"), ("chain_3", "Close"), (null, "EndTurnButton"), (null, "YesButton"), ("overwatch_0", "Close"),
            ("effort_icon_0", "Close"), ("choose_use_0", null), ("action_use_0", null), ("attack_0", "Target0"), ("attack_1", "Target0") };
        foreach (var (key, tap) in steps)
        {
            for (int i = 0; i < 300 && (key != null ? !hint.IsEnabled() || hint.text.text != Localization.Get("tutorial_" + key) : GameObject.Find(tap) == null); i++)
                Run(0.1f);
            if (key != null) Assert.Equal(Localization.Get("tutorial_" + key), hint.text.text);
            if (tap != null && tap.StartsWith("cell"))
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(GameObject.Find(tap).transform.position);
                Input.ClickMouseButton(0);
            }
            else UICamera.Click(tap == null ? UICamera.fixedInputHandler : tap == "Close" ? hint.closeCollider.gameObject : GameObject.Find(tap));
            Run(0.5f);
        }
        Run(3);
        Assert.True(Utils.IsTutorialCompleted((int)TutorialIndex.EquipDefenceAndChain) && Utils.IsTutorialCompleted((int)TutorialIndex.Effort));

        // unless the attacks killed him: a sure last shot from the slot (full rage, its tap challenge left alone) at the
        // cultist left with 1 health; then victory, the skulls hint, Continue to the lobby with the tutorial passed
        if (!GameLogic.Instance().IsPlayerWinner())
        {
            LevelData level = BattleHudTests.Server().GetLevel();
            Unit hero = GameLogic.Instance().GetCurrentUnit();
            hero.GetServerUnit().AddRage(100);
            level.FindUnit(hero.id).AddRage(100);
            level.units.Find(u => u.team != hero.GetServerUnit().team).health = 1;
            foreach (string name in new[] { "EquipSlot0", "UseButton", "Target0", "Target0" }) { UICamera.Click(GameObject.Find(name)); Run(0.5f); }
        }
        for (int i = 0; i < 200 && Object.FindObjectOfType<LobbyLogic>() == null; i++)
        {
            Run(0.1f);
            if (GameObject.Find("ContinueButton") != null) UICamera.Click(GameObject.Find("ContinueButton"));
        }
        Assert.True(ConnectionLogic.IsTutorialPassed() && Object.FindObjectOfType<LobbyLogic>() != null);
    }

    public override void Dispose()
    {
        Constants.IS_OFFLINE_BUILD = false;
        base.Dispose();
    }
}

/// <summary>The lobby tutorials of the cards as the host's lobby runs them: the extreme craft, then the deck editor's.</summary>
public class LobbyTutorialTests : LobbyTest
{
    public LobbyTutorialTests() : base(TutorialIndex.ForgePart2, TutorialIndex.DeckEditor) { }

    [Fact]
    public void TheExtremeCraftsCardGoesIntoTheDeckByTheDeckEditorTutorialWhichIsNotRepeated()
    {
        HintUI hint = Object.FindObjectOfType<TutorialManager>().GetHintWindow();
        Click("CraftScreenTab", "3");
        foreach (string key in new[] { "craft2_2", "craft2_3" })   // the chances, then the rune
        {
            Assert.Equal(Localization.Get("tutorial_" + key), hint.text.text);
            Click("Close");
        }
        Assert.Equal(Localization.Get("tutorial_craft2_4"), hint.text.text);
        Click("CraftButton");
        Run(3);
        Click("Close");
        Assert.True(Utils.IsTutorialCompleted((int)TutorialIndex.ForgePart2));

        Assert.Equal(Localization.Get("tutorial_deck_button_0"), hint.text.text);
        Assert.Equal(GameObject.Find("DeckScreenTab"), UICamera.fixedInputHandler);
        Click("DeckScreenTab");
        Click("PowerArmorDeck");
        Run(1);
        Assert.Equal(Localization.Get("tutorial_deck_0"), hint.text.text);
        UICamera.Click(UICamera.fixedInputHandler);   // the deck's first card
        Run(0.5f);
        Assert.Equal(Localization.Get("tutorial_deck_1"), hint.text.text);
        Assert.Equal(GameObject.Find("Cell " + Constants.CRAFT_TUTORIAL_CARD2), UICamera.fixedInputHandler);   // the new card
        UICamera.Click(UICamera.fixedInputHandler);
        Run(0.5f);
        Click("LevelTile " + Constants.CRAFT_TUTORIAL_CARD2);
        Assert.False(hint.IsEnabled());
        Assert.True(Utils.IsTutorialCompleted((int)TutorialIndex.DeckEditor));
        AccountData.AccountDeck deck = ServerRequest.account.GetDeck(AccountData.ArmorType.PowerArmor);
        Assert.Equal(GameParameters.maxDeckSize, deck.GetCardsCount());

        SceneManager.LoadScene(LobbyLogic.SCENE_NAME);   // the lobby again: the finished tutorial does not start
        Run(3);
        TutorialManager manager = Object.FindObjectOfType<TutorialManager>();   // with every sequence done it stops
        Assert.True(manager == null || manager.tutorialSequences.TrueForAll(s => s.index != TutorialIndex.DeckEditor));
        Assert.Null(UICamera.fixedInputHandler);
    }
}

/// <summary>The go-to-mission tutorial as the host's lobby runs it: Play, the map, the mission, the squad, Start.</summary>
public class GotoMissionTutorialTests : LobbyTest
{
    public GotoMissionTutorialTests() : base(TutorialIndex.StartMission) { }

    [Fact]
    public void TheGoToMissionTutorialLeadsFromPlayToTheMissionsStart()
    {
        HintUI hint = Object.FindObjectOfType<TutorialManager>().GetHintWindow();
        Click("Play", "PlayMissions", "Select");
        Run(0.5f);
        Assert.Equal(Localization.Get("tutorial_goto_mission_3"), hint.text.text);
        Assert.Equal(hint.closeCollider.gameObject, UICamera.fixedInputHandler);   // its Select is hidden by the squad screen
        UICamera.Click(UICamera.fixedInputHandler);
        Run(0.5f);
        Assert.Equal(GameObject.Find("StartButton"), UICamera.fixedInputHandler);
        Click("StartButton");
        Run(3);
        Assert.Equal("Chapter1_Mission1", SceneManager.GetActiveScene().name);
    }
}
