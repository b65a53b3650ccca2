/*
 * Builds the battle scene's interface in code. BattleGui creates the GameUI root inactive and
 * fills GameUI's fields one by one with objects made by the helpers below. It then marks the
 * prefab holder and the root, and activates the root. Each helper builds one piece and returns the
 * component or object GameUI keeps: a card face, an equipment slot, a unit panel, a used-cards
 * area, the victory screen, difficulty, the tap challenge, the menu or the game messages. Clicks
 * are wired by method name, either through Button's target and method or through Message, which
 * adds a UIButtonMessage aimed at another object. Templates go under the prefabs transform instead
 * of the GUI. AnimationEvent calls a method by name a set delay after its object is enabled.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle scene's GUI: GameUI with the HUD the code drives (hand, big card with its action buttons, equipment
/// slots, targets, end turn, drop cards, objectives, unit panels, in-battle menu, victory and defeat dialogs) and the
/// prefabs it instantiates (a card, a hand slot, a unit panel, a unit's stats).
/// </summary>
public static partial class Scenes
{
    /// <summary>Builds the GUI hidden, so that GameUI wakes with its inspector values set, then shows it.</summary>
    static GameUI BattleGui(Transform prefabs)
    {
        // Unity delays Awake for a component added to an inactive object, so GameUI's Awake
        // doesn't run here. It runs at root.SetActive(true), after every field has been set.
        GameObject root = New("GameUI", null);
        root.SetActive(false);
        // A separate root object, not under GameUI. It holds the Camera and the UICamera that the
        // host's click and show commands work through.
        new GameObject("UICamera", typeof(Camera)).AddComponent<UICamera>();
        GameUI ui = root.AddComponent<GameUI>();
        Transform t = root.transform;

        // The card face and the small-card container are made under prefabs rather than in the
        // HUD. The container gets a Holder child and a UIButton.
        ui.cardPrefab = CardPrefab(prefabs);
        ui.smallCardContainerPrefab = New("SmallCard", prefabs).AddComponent<SmallCardContainer>();
        ui.smallCardContainerPrefab.cardHolder = New("Holder", ui.smallCardContainerPrefab.transform).transform;
        ui.smallCardContainerPrefab.gameObject.AddComponent<UIButton>();

        // the current unit: its panel, actions, hand, equipment
        ui.currentUnitUI = UnitPanel("CurrentUnit", t);
        ui.unitControls = New("UnitControls", t);
        Transform controls = ui.unitControls.transform;
        ui.actionsLeftLabel = Label("ActionsLeft", controls, "").GetComponent<UILabel>();
        ui.cardsPanel = New("Cards", controls).transform;
        ui.unitUICardsRoot = New("EquipmentCard", controls).transform;
        // The big card starts hidden. It holds the close button, the back description and the four
        // action buttons, and each button calls the GameUI method named next to it.
        ui.bigCardContainer = Hidden(New("BigCard", ui.cardsPanel));
        ui.bigCardButtonClose = Button("CloseCardButton", ui.bigCardContainer.transform, "Close", ui, "OnCancelCardClick");
        ui.bigCardBackDescription = New("BackDescription", ui.bigCardContainer.transform);
        ui.bigCardBackDescriptionLabel = Label("Text", ui.bigCardBackDescription.transform, "").GetComponent<UILabel>();
        Transform actions = New("Actions", ui.bigCardContainer.transform).transform;
        ui.moveButton = Button("MoveButton", actions, "Move", ui, "OnMoveClick");
        ui.useButton = Button("UseButton", actions, "Use", ui, "OnUseClick");
        ui.equipButton = Button("EquipButton", actions, "Equip", ui, "OnEquipClick");
        ui.reloadButton = Button("ReloadButton", actions, "Reload", ui, "OnReloadClick");
        ui.currentUseCardPanel = New("CurrentCard", ui.cardsPanel);
        // The use-type label starts on the key card_use_type_0.
        ui.currentUseCardType = Localized(Label("UseType", ui.currentUseCardPanel.transform, ""), "card_use_type_0");
        ui.currentUseCardContainer = New("Card", ui.currentUseCardPanel.transform);
        ui.currentUseCardCancel = Button("CancelButton", ui.currentUseCardPanel.transform, "Cancel", ui, "OnCancelLogicClick");
        // Two slots, indexes 0 and 1. Each sends its clicks to GameUI's OnEquipSlotClick.
        ui.equipSlots = Enumerable.Range(0, 2).Select(i => EquipSlot(i, controls, ui)).ToArray();
        ui.equipHintDialog = Hidden(Label("EquipHint", controls, "Choose a slot"));
        ui.reloadHintDialog = Hidden(Label("ReloadHint", controls, "Choose a weapon to reload"));
        ui.equipConfirmDialog = Dialog("EquipConfirm", controls, "Replace the equipped card?", ui, "OnEquipConfirmClick", "OnEquipCancelClick");
        ui.dropCardsButton = Button("DropCardsButton", controls, "Drop cards", ui, "OnDropCardsClick");
        ui.dropCardsHintDialog = Hidden(Label("DropCardsHint", controls, "Choose two cards to drop"));
        // Starts hidden and calls the same OnDropCardsClick as DropCardsButton.
        ui.dropCardsConfirmDialog = Hidden(Button("DropCardsConfirm", controls, "Drop these cards", ui, "OnDropCardsClick"));
        ui.endTurn = New("EndTurn", controls);
        ui.endTurnButton = Button("EndTurnButton", ui.endTurn.transform, "End turn", ui, "OnEndTurnClick");
        // Normal and NoActionsLeft are children of the end-turn button, so they show and hide with
        // it. NoActionsLeft starts hidden.
        ui.endTurnNormal = New("Normal", ui.endTurnButton.transform);
        ui.endTurnHighlight = Hidden(Label("NoActionsLeft", ui.endTurnButton.transform, "No actions left"));
        // Placed under the root t rather than controls, so hiding UnitControls does not hide this
        // dialog.
        ui.endTurnConfirmDialog = Dialog("EndTurnConfirm", t, "End the turn with actions left?", ui, "OnEndTurnConfirmClick", "OnEndTurnCancelClick");
        // Four hidden target icons, Target0 to Target3. Each is clickable and sends OnTargetClick
        // to GameUI, and its enemy and ally marks are labels.
        ui.targetsIcons = Enumerable.Range(0, 4).Select(i =>
        {
            var icon = Hidden(New("Target" + i, controls)).AddComponent<TargetSelectionUI>();
            icon.gameObject.AddComponent<UIButton>();
            Message(icon.gameObject, ui.gameObject, "OnTargetClick");
            icon.imageEnemySelected = Label("Selected", icon.transform, "selected");
            icon.imageAllySelected = Label("AllySelected", icon.transform, "selected");
            return icon;
        }).ToArray();

        // the panels around: objectives, units, control panel, menu
        ui.mainQuestContainer = New("Objective", t);
        ui.mainQuestLabel = Label("Text", ui.mainQuestContainer.transform, "").GetComponent<UILabel>();
        ui.missionObjectivesButton = Button("ObjectivesButton", ui.mainQuestContainer.transform, "Objectives", ui, "OnObjectivesClick");
        ui.enemyKilledPanel = New("EnemiesKilled", t);
        ui.enemyKilledCounter = Label("Counter", ui.enemyKilledPanel.transform, "").GetComponent<UILabel>();
        // the skulls arena: its skulls and the stop that takes the reward; PvP: the turn timer, the wait for the
        // opponent and the start countdown
        ui.skullsPanel = Hidden(New("Skulls", t));
        ui.skullsCounter = Label("SkullsCounter", ui.skullsPanel.transform, "").GetComponent<UILabel>();
        // Made with no target. Message then wires it so that a click sends OnArenaStopClick to
        // GameUI.
        ui.rewardButton = Hidden(Button("RewardButton", t, "Take the reward", null, null));
        Message(ui.rewardButton, ui.gameObject, "OnArenaStopClick");
        ui.timerPanel = Hidden(New("TurnTimer", t));
        ui.timerLabel = Label("Time", ui.timerPanel.transform, "").GetComponent<UILabel>();
        ui.waitingOpponentAndTimerDialog = Hidden(New("WaitingOpponent", t));
        ui.waitingOpponentAndTimerLabel = Label("Text", ui.waitingOpponentAndTimerDialog.transform, "").GetComponent<UILabel>();
        ui.missinObjectives = Hidden(New("Objectives", t)).AddComponent<MissionObjectivesUI>();
        // Four objective rows, each with a text label and a done mark. The window starts hidden,
        // and its Close button calls OnBackClick on MissionObjectivesUI.
        ui.missinObjectives._objectives = Enumerable.Range(0, 4).Select(i =>
        {
            var o = New("Objective" + i, ui.missinObjectives.transform).AddComponent<ObjectiveUI>();
            o.textLabel = Label("Text", o.transform, "").GetComponent<UILabel>();
            o.completeMark = Label("Done", o.transform, "done");
            return o;
        }).ToArray();
        Button("CloseButton", ui.missinObjectives.transform, "Close", ui.missinObjectives, "OnBackClick");
        ui.unitsInfoRoot = New("Units", t);
        // UnitsPanel is called once per panel, so Squad and Queue each get their own Unit template
        // under prefabs.
        ui.unitsInfoPanels = new[] { UnitsPanel("Squad", ui.unitsInfoRoot.transform, prefabs), UnitsPanel("Queue", ui.unitsInfoRoot.transform, prefabs) };
        ui.controlPanelRoot = New("ControlPanel", t);
        Transform panel = ui.controlPanelRoot.transform;
        Button("MenuButton", panel, "Menu", ui, "OnMenuClick");
        Button("RotateButton", panel, "Rotate", ui, "OnRotateClick");
        ui.gameSpeedButton = Button("GameSpeedButton", panel, "Speed", ui, "ChangeSpeed");
        // The Glow child's highlight is the Fast label. That label is a sibling of Glow under the
        // speed button and starts hidden.
        New("Glow", ui.gameSpeedButton.transform).AddComponent<GameButtonUI>().highlight = Hidden(Label("Fast", ui.gameSpeedButton.transform, "fast"));
        ui.gameSpeedLabel = Hidden(Label("GameSpeed", panel, "")).GetComponent<UILabel>();
        // GameSpeed and AIHasteManager both sit on the root, and the haste manager gets the same
        // GameSpeed that GameUI holds.
        ui.gameSpeedController = root.AddComponent<GameSpeed>();
        root.AddComponent<AIHasteManager>().gameSpeed = ui.gameSpeedController;
        ControlPanelUI controlPanel = ui.controlPanelRoot.AddComponent<ControlPanelUI>();
        // ControlPanelUI gets two toggles and a rotation angle of 90 through SetSerialized, each
        // named by its field. Their clicks call methods on ControlPanelUI itself, not on GameUI.
        SetSerialized(controlPanel, "gridButton", Toggle("GridButton", panel, "Grid", controlPanel, "OnGridButtonClick"));
        SetSerialized(controlPanel, "hasteAIButton", Toggle("HasteAIButton", panel, "Haste AI", controlPanel, "OnHasteAIButtonClick"));
        SetSerialized(controlPanel, "cameraRotateAngle", 90f);
        Button("RotateLeftButton", panel, "Rotate left", controlPanel, "OnCameraRotateLeftClick");
        Button("RotateRightButton", panel, "Rotate right", controlPanel, "OnCameraRotateRightClick");
        ui.rageBar = Hidden(New("RageBar", t)).AddComponent<RageBarUI>();
        ui.rageBar.ragePercent = Label("Percent", ui.rageBar.transform, "").GetComponent<UILabel>();
        ui.rageBar.ragePlus = Hidden(Label("Plus", ui.rageBar.transform, "")).GetComponent<UILabel>();
        ui.rageBar.rageFire = Hidden(Label("Full", ui.rageBar.transform, "Rage!"));
        // An empty array, not null: no objects are listed to switch on when the bar fills.
        ui.rageBar.onFillTurnOn = new GameObject[0];
        ui.rageBar.gameObject.AddComponent<SmoothValue>().duration = 0.3f;
        QuickTimeEvent(t);
        ui.menuDialog = Menu(t);
        ui.popupsRoot = New("Popups", t).transform;
        ui.popupYourTurnFx = Popup("YourTurn", prefabs, "Your turn");
        ui.popupEnemyTurnFx = Popup("EnemyTurn", prefabs, "Enemy turn");
        ui.popupOverwatchFx = Popup("Overwatch", prefabs, "Overwatch!");
        ui.popupRageFx = Popup("RageAttack", prefabs, "Rage attack!");
        ui.gameMessage = GameMessages(t, ui);
        // A second card template, separate from ui.cardPrefab because it also carries
        // TriggerCardTween. Both used-card areas share it.
        CardUI usedCard = CardPrefab(prefabs);
        usedCard.gameObject.AddComponent<TriggerCardTween>();
        ui.usedCardsUI = UsedCards("UsedCards", t, usedCard, prefabs);
        ui.enemyUsedCardsUI = UsedCards("EnemyUsedCards", t, usedCard, prefabs);

        // the ends: victory, defeat, revive, difficulty
        ui.victoryDialog = Hidden(Label("Victory", t, "Victory"));
        Button("OkButton", ui.victoryDialog.transform, "OK", ui, "OnExitClick");
        Button("RestartButton", ui.victoryDialog.transform, "Restart", ui, "OnRestartClick");
        ui.popupVictoryFx = Popup("VictoryFx", prefabs, "Victory!");
        ui.popupDefeatFx = Popup("DefeatFx", prefabs, "Defeat!");
        ui.defeatDialog = Hidden(Label("Defeat", t, "Defeat"));
        // Made with no Button target. Message wires it to OnReviveClick on GameUI, as with the
        // reward button.
        ui.reviveButton = Button("ReviveButton", ui.defeatDialog.transform, "Revive", null, null);
        Message(ui.reviveButton, ui.gameObject, "OnReviveClick");
        ui.restartButton = Button("RestartButton", ui.defeatDialog.transform, "Restart", ui, "OnRestartClick");
        ui.abandonButton = Button("ExitButton", ui.defeatDialog.transform, "Exit", ui, "OnExitClick");
        ui.difficultyButton = Button("DifficultyButton", ui.defeatDialog.transform, "Change difficulty", ui, "OnDifficultyClick");
        ui.difficultyDialog = Difficulty(Hidden(New("Difficulty", t)));
        // The revive dialog is a hidden label carrying ReviveDialogUI. UseRuneButton is a label
        // that also acts as a button: it sends OnReviveButtonClick to GameUI, and its GameButtonUI
        // points back at that same label.
        ReviveDialogUI revive = Hidden(Label("ReviveDialog", t, "Revive the hero with a revive rune?")).AddComponent<ReviveDialogUI>();
        revive.runesCountLabel = Label("Runes", revive.transform, "").GetComponent<UILabel>();
        revive.reviveHintLabel = Label("Hint", revive.transform, "").GetComponent<UILabel>();
        GameObject useRune = Label("UseRuneButton", revive.transform, "");
        Message(useRune, ui.gameObject, "OnReviveButtonClick");
        revive.leftButton = useRune.AddComponent<GameButtonUI>();
        revive.leftButton.label = useRune.GetComponent<UILabel>();
        useRune.AddComponent<UIButton>();
        Button("CloseButton", revive.transform, "Close", revive, "Close");
        ui.useReviveRuneDialog = revive.gameObject;
        // The victory screen gets the same card template that GameUI instantiates.
        ui.victoryChallengeScreen = VictoryScreen(t, prefabs, ui.cardPrefab);

        Placeholders.Mark(prefabs.gameObject);
        Placeholders.Mark(root);
        // Activation runs GameUI's Awake with every field set. Pieces made with Hidden stay
        // inactive until the code shows them.
        root.SetActive(true);
        // Runs after activation, so it names the cards GetCardsUI returns once GameUI is awake.
        // They become Card0, Card1 and so on by index, names the host's click command can match.
        for (int i = 0; i < ui.GetCardsUI().Length; i++) ui.GetCardsUI()[i].name = "Card" + i;
        return ui;
    }

    /// <summary>
    /// Returns the same object it deactivated, so calls can nest, as in Hidden(Label(...)).
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>A button whose highlight (an "on" mark) shows a setting.</summary>
    static GameButtonUI Toggle(string name, Transform parent, string text, MonoBehaviour target, string method)
    {
        // The highlight is an "on" label under the button and starts hidden.
        GameButtonUI button = Button(name, parent, text, target, method).AddComponent<GameButtonUI>();
        button.highlight = Hidden(Label("On", button.transform, "on"));
        return button;
    }

    /// <summary>A click on the object sends the method by name with the object to the target.</summary>
    static void Message(GameObject go, GameObject target, string method)
    {
        // The target receives functionName and can be a different object from the one clicked.
        // Each call adds another UIButtonMessage.
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = method;
    }

    /// <summary>A popup that shows its text for a moment.</summary>
    static PopupFxUI Popup(string name, Transform parent, string text)
    {
        // The popup's label is the UILabel on the same object that Label made.
        PopupFxUI popup = Hidden(Label(name, parent, text)).AddComponent<PopupFxUI>();
        popup.label = popup.GetComponent<UILabel>();
        return popup;
    }

    static GameObject Dialog(string name, Transform parent, string text, MonoBehaviour target, string yes, string no)
    {
        // A hidden label holding the question, with Yes and No buttons under it. Each button calls
        // its own method on the target.
        GameObject dialog = Hidden(Label(name, parent, text));
        Button("YesButton", dialog.transform, "Yes", target, yes);
        Button("NoButton", dialog.transform, "No", target, no);
        return dialog;
    }

    /// <summary>A label whose text the code localizes by a key (the key's last part is the number it puts there).</summary>
    static UILabel Localized(GameObject label, string key)
    {
        label.AddComponent<UILocalize>().key = key;
        return label.GetComponent<UILabel>();
    }
    /// <summary>A card's face: name, header (type, effort), description labels, overlays.</summary>
    static CardUI CardPrefab(Transform parent)
    {
        // Each call builds a new template under parent. BattleGui calls this twice, once for
        // ui.cardPrefab and once for the used-card template.
        CardUI card = New("CardUI", parent).AddComponent<CardUI>();
        Transform t = card.transform;
        card.nameLabel = Localized(Label("Name", t, ""), "card_name_0");
        card.secondNameLabel = Localized(Hidden(Label("SecondName", t, "")), "card_second_name_0");
        card.backsideText = Localized(Hidden(Label("BackText", t, "")), "card_backside_0");
        // Both headers get a localized type label and a plain effort label. The loop stores Header
        // as normalHeader and BigHeader as bigHeader.
        foreach (string header in new[] { "BigHeader", "Header" })
        {
            GameObject h = New(header, t);
            Localized(Label("LabelType", h.transform, ""), "card_type_0");
            Label("LabelEffort", h.transform, "");
            if (header == "Header") card.normalHeader = h; else card.bigHeader = h;
        }
        card.descriptionLabel = Keyed("Description", t, "card_description_0");
        // Damage-only uses one label and damage-with-text uses two. Hints and armor types are
        // empty arrays, not null.
        card.descriptionTypeDamage = new[] { Label("Damage", t, "").GetComponent<UILabel>() };
        card.descriptionTypeDamageAndText = new[] { Label("DamageLine", t, "").GetComponent<UILabel>(), Label("Text", t, "").GetComponent<UILabel>() };
        card.descriptionHints = new CardHintUI[0];
        card.armorTypes = new UISprite[0];
        card.noActionsOverlay = Hidden(Label("NoActions", t, "No actions left"));
        card.noAmmoOverlay = Hidden(Label("NoAmmo", t, "No ammo"));
        card.dimmer = Hidden(Label("Dimmed", t, "chosen"));
        // The card's picture is a UITexture with no texture set here.
        card.image = New("Image", t).AddComponent<UITexture>();
        return card;
    }

    /// <summary>
    /// An equipment slot: its normal and two-handed looks (the card's image, ammo, borders); a tap on the look
    /// goes through the slot to GameUI.OnEquipSlotClick.
    /// </summary>
    static EquipSlotUI EquipSlot(int index, Transform parent, GameUI ui)
    {
        GameObject go = New("EquipSlot" + index, parent);
        // The slot object sends OnEquipSlotClick to GameUI. Each look below sends OnSlotClick to
        // this slot, so a tap on a look is routed through the slot.
        Message(go, ui.gameObject, "OnEquipSlotClick");
        EquipSlotUI slot = go.AddComponent<EquipSlotUI>();
        // The index is set before the two looks are built. Slot 0 gets Slot0 and BigSlot0 as
        // children.
        slot.index = index;
        slot.normalSlot = SlotVisual("Slot" + index, slot);
        slot.bigSlot = SlotVisual("BigSlot" + index, slot);
        return slot;
    }

    static EquipSlotUI.EquipSlotVisual SlotVisual(string name, EquipSlotUI slot)
    {
        // Every look has the same children. The highlighted border and the hidden Empty dimmer are
        // labels, and the normal border and the ammo panel are bare objects.
        Transform t = New(name, slot.transform).transform;
        t.gameObject.AddComponent<UIButton>();
        Message(t.gameObject, slot.gameObject, "OnSlotClick");
        return new EquipSlotUI.EquipSlotVisual
        {
            root = t.gameObject,
            icon = New("Icon", t).AddComponent<UITexture>(),
            iconBack = New("Back", t).AddComponent<UISprite>(),
            normalBorder = New("Border", t),
            highlightedBorder = Label("Highlight", t, "highlighted"),
            dimmer = Hidden(Label("Empty", t, "empty")),
            ammoPanel = New("Ammo", t),
            ammoLabel = New("Count", t).AddComponent<UISprite>(),
            ammoType = New("Type", t).AddComponent<UISprite>(),
        };
    }

    /// <summary>A unit's panel: name and stats (health, effort, cards, defence).</summary>
    static UnitInfoUI UnitPanel(string name, Transform parent)
    {
        UnitInfoUI info = New(name, parent).AddComponent<UnitInfoUI>();
        info.nameLabel = Label("Name", info.transform, "").GetComponent<UILabel>();
        info.unitStatsUI = UnitStats("Stats", info.transform);
        // followUnit is off for every panel UnitPanel makes, including the Unit templates under
        // prefabs.
        info.unitStatsUI.followUnit = false;
        return info;
    }

    static UnitStatsUI UnitStats(string name, Transform parent)
    {
        UnitStatsUI stats = New(name, parent).AddComponent<UnitStatsUI>();
        stats.health = Label("Health", stats.transform, "").GetComponent<UILabel>();
        stats.effort = Label("Effort", stats.transform, "").GetComponent<UILabel>();
        stats.cards = Label("Cards", stats.transform, "").GetComponent<UILabel>();
        stats.defence = Label("Defence", stats.transform, "").GetComponent<UILabel>();
        return stats;
    }

    static UnitsInfoPanel UnitsPanel(string name, Transform parent, Transform prefabs)
    {
        UnitsInfoPanel panel = New(name, parent).AddComponent<UnitsInfoPanel>();
        panel.unitsUIGrid = panel.gameObject.AddComponent<UIGrid>();
        // Each panel gets its own Unit template, made under prefabs rather than in the panel.
        SetSerialized(panel, "unitInfoPrefab", UnitPanel("Unit", prefabs));
        return panel;
    }

    /// <summary>Where the cards a side plays fly in, one after the other.</summary>
    static UsedCardsUI UsedCards(string name, Transform parent, CardUI cardPrefab, Transform prefabs)
    {
        UsedCardsUI used = New(name, parent).AddComponent<UsedCardsUI>();
        used.cardPrefab = cardPrefab;
        used.usedCard1 = New("First", used.transform).transform;
        used.usedCard2 = New("Second", used.transform).transform;
        // The second slot sits 100 units below the first, and the first stays at its default
        // position.
        used.usedCard2.localPosition = new Vector3(0, -100, 0);
        // The Chain! popup is made hidden under prefabs, not under the used-cards object.
        used.chainFx = Hidden(Label("ChainFx", prefabs, "Chain!")).AddComponent<PopupFxUI>();
        return used;
    }

    /// <summary>
    /// The victory screen: the mission's challenges (each completed one turns gold), the hero's XP skulls and level,
    /// the credits and parts, then the reward cards; Continue goes on, and the last one fades out of the battle.
    /// </summary>
    static VictoryChallengesScreenUI VictoryScreen(Transform parent, Transform prefabs, CardUI cardPrefab)
    {
        VictoryChallengesScreenUI screen = Hidden(New("VictoryScreen", parent)).AddComponent<VictoryChallengesScreenUI>();
        Transform t = screen.transform;
        screen.headerLabel = Label("Header", t, "").GetComponent<UILabel>();
        screen.challengesParent = New("Challenges", t).transform;
        screen.challengesScrollView = screen.challengesParent.gameObject.AddComponent<UIScrollView>();
        screen.challengePrefab = Challenge(prefabs);
        screen.xpSkullGrid = New("Xp", t).AddComponent<UIGridCentered>();
        // A single XpSkull template in the centered grid, with a hidden "*" label under it.
        screen.xpSkulls = new[] { New("XpSkull", screen.xpSkullGrid.transform) };
        Hidden(Label("Skull", screen.xpSkulls[0].transform, "*"));
        screen.xpSkullProgressController = screen.xpSkullGrid.gameObject.AddComponent<SmoothValue>();
        screen.xpSkullEffectPrefab = New("XpEffect", prefabs);
        screen.levelLabel = Label("Level", t, "").GetComponent<UILabel>();
        screen.levelUp = Hidden(New("LevelUp", t)).AddComponent<LevelUpUI>();
        screen.levelUp.levelLabel = Label("Text", screen.levelUp.transform, "").GetComponent<UILabel>();
        screen.levelUp.panel = screen.levelUp.gameObject.AddComponent<UIPanel>();
        screen.levelUp.effectPrefab = New("LevelUpEffect", prefabs);
        // One second after the level-up effect is enabled, AnimationEvent calls OnEnd on the
        // LevelUpUI.
        AnimationEvent.Add(screen.levelUp.effectPrefab, 1f, screen.levelUp, "OnEnd");
        // Two labels in this order: Credits first, then Parts.
        screen.cashLabels = new[] { "Credits", "Parts" }.Select(n => Label(n, t, "").GetComponent<UILabel>()).ToArray();
        screen.cardPrefab = cardPrefab;
        screen.cardsWindow = Hidden(New("RewardCards", t));
        screen.cardsScrollViewPrefab = Hidden(New("Scroll", screen.cardsWindow.transform));
        New("Grid", screen.cardsScrollViewPrefab.transform).AddComponent<UIGridCentered>();
        screen.cardContainer = New("RewardCard", prefabs);
        screen.cardContainer.AddComponent<TweenPosition>().duration = 0.2f;
        // The booster container and the card container are the same template object.
        screen.boosterContainer = screen.cardContainer;
        screen.fadePanel = Hidden(New("Fade", t));
        // the tutorial mission's hint on the skulls, shown once the challenges are counted; Continue closes it
        screen.skullsTutorial = Hidden(Label("SkullsTutorial", t, "Skulls count your squad's experience. Press Continue."));
        // PvP: the player's rating shield, moved to the new rating, and the victory's credits
        screen.pvpRatingParent = screen.pvpRatingHolder = Hidden(New("PvpRating", t));
        screen.pvpAvatarPrefab = Avatar("Shield", prefabs);
        screen.pvpRewardLabel = Hidden(Label("PvpReward", t, "")).GetComponent<UILabel>();
        // Half a second after the fade panel is shown, OnFadeAnimationFinished runs on the screen.
        AnimationEvent.Add(screen.fadePanel, 0.5f, screen, "OnFadeAnimationFinished");
        // Continue has no Button target. Message sends OnContinueClick to the screen.
        Message(Button("ContinueButton", t, "Continue", null, null), screen.gameObject, "OnContinueClick");
        return screen;
    }

    /// <summary>A challenge's plate: its text, a mark when it is done, its rewards (credits, cards).</summary>
    static VictoryChallengeUI Challenge(Transform prefabs)
    {
        VictoryChallengeUI c = New("Challenge", prefabs).AddComponent<VictoryChallengeUI>();
        Transform t = c.transform;
        // The plate moves with a 0.2 s TweenPosition, the same duration as the reward card.
        c.gameObject.AddComponent<TweenPosition>().duration = 0.2f;
        c.text = Label("Text", t, "").GetComponent<UILabel>();
        c.background = New("Plate", t).AddComponent<UISprite>();
        c.background.gameObject.AddComponent<Animation>();
        c.completeEffectPrefab = New("CompleteEffect", prefabs);
        // Both events have no receiver, so they go up through the effect's instance and its
        // parents, 0.3 and 0.5 s after it is shown.
        AnimationEvent.Add(c.completeEffectPrefab, 0.3f, null, "OnEnableCompleteIcon");
        AnimationEvent.Add(c.completeEffectPrefab, 0.5f, null, "OnEndCompleteAnimation");
        c.completeIconEffectPrefab = New("CompleteIconEffect", prefabs);
        c.mainMissionIcons = CompleteIcons("MainIcons", t);
        c.additionalMissionIcons = CompleteIcons("Icons", t);
        c.rewardsContainer = New("Rewards", t).AddComponent<UIGrid>();
        // One reward row per type, Credits then Cards. Each row is named after its type and has a
        // Value label.
        c.rewardsUI = new[] { VictoryChallengeUI.RewardUI.RewardType.Credits, VictoryChallengeUI.RewardUI.RewardType.Cards }.Select(type =>
        {
            GameObject root = New(type.ToString(), c.rewardsContainer.transform);
            return new VictoryChallengeUI.RewardUI { type = type, root = root, valueLabel = Label("Value", root.transform, "").GetComponent<UILabel>() };
        }).ToArray();
        return c;
    }

    static VictoryChallengeUI.CompleteIconUI CompleteIcons(string name, Transform parent)
    {
        GameObject root = New(name, parent);
        return new VictoryChallengeUI.CompleteIconUI
        {
            completeIcon = Label("Done", root.transform, "done"),
            completeIconBack = New("DoneBack", root.transform),
            incompleteIconBack = New("Back", root.transform),
        };
    }

    /// <summary>Plays the part of an animation's event: the time after the object shows, the method runs on the receiver (else up its parents).</summary>
    class AnimationEvent : MonoBehaviour
    {
        public float delay;
        public MonoBehaviour receiver;
        public string method;
        /// <summary>
        /// Set only in Add, from whether the receiver passed in was null.
        /// </summary>
        public bool upwards;    // a missing receiver would be filled with a blank one

        public static void Add(GameObject go, float delay, MonoBehaviour receiver, string method)
        {
            AnimationEvent e = go.AddComponent<AnimationEvent>();
            e.delay = delay;
            e.receiver = receiver;
            e.method = method;
            // A null receiver switches to sending upwards. A set receiver gets the message
            // directly.
            e.upwards = receiver == null;
        }

        /// <summary>
        /// Schedules Fire every time the object is enabled, so an object shown again fires again.
        /// </summary>
        void OnEnable() { Invoke("Fire", delay); }

        void Fire()
        {
            // SendMessageUpwards calls the method on this object and then on each parent.
            // SendMessage calls it on every script of the receiver's object.
            if (upwards) SendMessageUpwards(method);
            else receiver.SendMessage(method);
        }
    }

    /// <summary>The difficulty choice: a level other than the battle's asks to restart the mission with it.</summary>
    static DifficultyScreen Difficulty(GameObject go)
    {
        DifficultyScreen screen = go.AddComponent<DifficultyScreen>();
        GameObject tabs = New("Levels", go.transform);
        // Three toggles under Levels, Easy, Normal and Hard, calling OnEasyClick, OnNormalClick
        // and OnHardClick on the screen. Their objects also become the tab controller's tabs.
        GameObject[] levels = new[] { "Easy", "Normal", "Hard" }.Select(n => Toggle(n + "Button", tabs.transform, n, screen, "On" + n + "Click").gameObject).ToArray();
        TabsControllerUI controller = tabs.AddComponent<TabsControllerUI>();
        SetSerialized(controller, "tabs", levels);
        SetSerialized(screen, "tabsController", controller);
        // The restart question starts hidden. Its buttons call OnRestartLevelClick and
        // OnRestartLevelCancel on the screen.
        GameObject restart = Hidden(Label("RestartDialog", go.transform, "Restart the mission at this difficulty?"));
        Button("RestartLevelButton", restart.transform, "Restart", screen, "OnRestartLevelClick");
        Button("CancelButton", restart.transform, "Cancel", screen, "OnRestartLevelCancel");
        SetSerialized(screen, "restartGameDialog", restart);
        return screen;
    }

    /// <summary>The rage attack's tap challenge: tap the button fast to fill up to four sectors of bonus.</summary>
    static void QuickTimeEvent(Transform parent)
    {
        QuickTimeEventManager manager = New("QuickTimeEvent", parent).AddComponent<QuickTimeEventManager>();
        // The manager stays active, while the tap UI under it starts hidden.
        QuickTimeEventUI ui = Hidden(New("TapChallenge", manager.transform)).AddComponent<QuickTimeEventUI>();
        manager.ui = ui;
        ui.percentLabel = Label("Percent", ui.transform, "").GetComponent<UILabel>();
        ui.percentSectorReachedLabel = Label("Bonus", ui.transform, "").GetComponent<UILabel>();
        ui.clickButton = Button("TapButton", ui.transform, "Tap!", ui, "OnClick");
        // Four sector sprites and four full marks, with indexes 0 to 3 in both arrays.
        ui.percentSectors = Enumerable.Range(0, 4).Select(i => New("Sector" + i, ui.transform).AddComponent<UISprite>()).ToArray();
        ui.percentSectorsFull = Enumerable.Range(0, 4).Select(i => New("Full" + i, ui.transform).AddComponent<UISprite>()).ToArray();
    }

    /// <summary>The in-battle menu: resume, restart, abort, settings, difficulty, help, quit, each tab with its screen.</summary>
    static IngameMenu Menu(Transform parent)
    {
        IngameMenu menu = Hidden(New("Menu", parent)).AddComponent<IngameMenu>();
        Transform t = menu.transform;
        Button("ResumeButton", t, "Resume", menu, "OnResumeGameClick");
        GameObject tabs = New("Tabs", t);
        string[] names = { "Restart", "Abort", "Settings", "Difficulty", "Help", "Quit" };
        // Restart and Abort become OnRestartMissionClick and OnAbortMissionClick, and Quit becomes
        // OnQuitGameClick. The others map directly, as with OnSettingsClick.
        GameObject[] tabButtons = names.Select(n => Button(n + "Tab", tabs.transform, n, menu, "On" + (n == "Restart" || n == "Abort" ? n + "Mission" : n == "Quit" ? "QuitGame" : n) + "Click")).ToArray();
        foreach (GameObject b in tabButtons) b.AddComponent<GameButtonUI>();
        var tabsController = tabs.AddComponent<TabsControllerUI>();
        SetSerialized(tabsController, "tabs", tabButtons);
        SetSerialized(menu, "tabsController", tabsController);
        SetSerialized(menu, "tabsGameObject", tabs);
        SetSerialized(menu, "missionButtonsGrid", tabs.AddComponent<UIGrid>());
        // One hidden screen per tab, in the order of names. So screens[0] is Restart, [2]
        // Settings, [3] Difficulty, [4] Help and [5] Quit, and the lines below index into them.
        GameObject[] screens = names.Select(n => Hidden(New(n + "Screen", t))).ToArray();
        Button("RestartConfirm", screens[0].transform, "Restart the mission", menu, "OnRestartMissionConfirmed");
        Button("AbortConfirm", screens[1].transform, "Abort the mission", menu, "OnAbortMissionConfirmed");
        Button("QuitConfirm", screens[5].transform, "Quit the game", menu, "OnQuitGameConfirmed");
        // A second DifficultyScreen, built inside the menu's Difficulty screen and separate from
        // the defeat dialog's.
        Difficulty(screens[3]);
        SetSerialized(menu, "switchableScreens", screens);
        SetSerialized(menu, "settingsScreens", new[] { New("Graphics", screens[2].transform), New("Sound", screens[2].transform) });
        SetSerialized(menu, "helpScreens", new[] { New("Controls", screens[4].transform), New("Cards", screens[4].transform) });
        return menu;
    }

    /// <summary>The hero's dialog of the level's game messages: a tap on it goes on to the next.</summary>
    static GameMessagesManager GameMessages(Transform parent, GameUI ui)
    {
        GameMessagesManager messages = New("GameMessages", parent).AddComponent<GameMessagesManager>();
        // The manager's own transform is its popups root.
        messages.popupsRoot = messages.transform;
        messages.heroDialog = Hidden(New("HeroDialog", messages.transform)).AddComponent<GameMessageUI>();
        messages.heroDialog.nameLabel = Label("Name", messages.heroDialog.transform, "").GetComponent<UILabel>();
        messages.heroDialog.textLabel = Label("Text", messages.heroDialog.transform, "").GetComponent<UILabel>();
        // A tap anywhere on the dialog calls GameUI's OnNextGameMessageClick through the button's
        // onClick.
        messages.heroDialog.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(ui, "OnNextGameMessageClick"));
        // its window fades in, then the name and text show
        messages.heroDialog.background = New("Background", messages.heroDialog.transform).AddComponent<UISprite>();
        TweenAlpha fade = messages.heroDialog.background.gameObject.AddComponent<TweenAlpha>();
        fade.duration = 0.5f;
        // Made disabled so the tween doesn't play as soon as it is built. When it finishes, it
        // calls OnEndAnimateBackground on the dialog.
        fade.enabled = false;
        fade.onFinished.Add(new EventDelegate(messages.heroDialog, "OnEndAnimateBackground"));
        return messages;
    }
}
