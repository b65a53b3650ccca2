using UnityEngine;
using TutorialIndex = TutorialManager.TutorialSequence.TutorialIndex;

/// <summary>
/// Scene content for the scene set-ups (placeholder content, as a scene would hold it): the
/// TutorialManager of the tutorial mission and of the lobby, with the steps of each sequence in the
/// order they are polled. A message's text key is "tutorial_STEP_N", N being the index the step shows; its header is
/// "tutorial_header".
/// </summary>
public static class TutorialSetup
{
	/// <summary>The lobby objects the lobby's tutorial steps point at.</summary>
	public class LobbyObjects
	{
		public GameObject craftButton;
		public CraftScreen craftScreen;
		public GameObject extremeCraftLevel;
		public GameObject deckButton;
		public GameObject deckEditorScreen;
		public GameObject deckGrid;
		public GameObject cardsGrid;
		public GameObject cardScreen;
		public GameObject playButton;
		public GameObject openMapButton;
		public GameObject openMissionConfigButton;
		public GameObject playDialog;
		public GameObject chaptersAndMapScreen;
		public MissionInfoUI missionInfo;
		public MissionConfigScreenUI configScreen;
		/// <summary>Null leaves out the disassemble and evolve sequences.</summary>
		public GameObject disassembleButton;
		public GameObject evolveButton;
	}

	/// <summary>
	/// The tutorial mission's steps: move (a tap-to-continue welcome, the cheapest move card, the move
	/// to moveCell facing directionCell), effort (attack with a card cheaper than the enemies' effort),
	/// equip and trigger-card chain, and overwatch. Call once the scene's GameLogic and GameUI exist.
	/// </summary>
	public static TutorialManager ForTutorialMission(Transform parent, Transform hintRoot, GameUI gameUI, Cell moveCell, Cell directionCell)
	{
		TutorialManager manager = CreateManager(parent, hintRoot);

		var bestMoveCard = Step<ChooseCardTutorial>(manager, "choose_move", 1);
		bestMoveCard.cardType = ChooseCardTutorial.CardType.BestMoveCard;
		var move = Step<MoveTutorial>(manager, "move", 3);
		move.fixedCell = moveCell;
		move.fixedDirectionCell = directionCell;
		Sequence(manager, TutorialIndex.None, Step<TapToContinueTutorial>(manager, "welcome", 2), bestMoveCard,
			Action(manager, ChooseCardActionTutorial.ActionType.Move), move);

		Sequence(manager, TutorialIndex.Effort, Step<EffortTutorial>(manager, "effort", 0),
			Step<TapToContinueEffortIconAnimTutorial>(manager, "effort_icon", 1), Card(manager, ChooseCardTutorial.CardType.Use, -1),
			Action(manager, ChooseCardActionTutorial.ActionType.Use), Step<AttackTutorial>(manager, "attack", 2));

		var slot = Step<ChooseEquipSlotTutorial>(manager, "equip_slot", 1);
		slot.slotToEquip = gameUI.equipSlots[0];
		slot.slotToDisable = gameUI.equipSlots[1];
		var chain = Step<AttackTutorial>(manager, "chain", 4);
		chain.triggerCardsExplain = true;
		Sequence(manager, TutorialIndex.EquipDefenceAndChain, Card(manager, ChooseCardTutorial.CardType.Equip, -1),
			Action(manager, ChooseCardActionTutorial.ActionType.Equip), slot, Step<TriggerTutorial>(manager, "trigger", 0),
			Card(manager, ChooseCardTutorial.CardType.Any, 0), Action(manager, ChooseCardActionTutorial.ActionType.Use), chain);

		Sequence(manager, TutorialIndex.None, Step<OverwatchTutorial>(manager, "overwatch", 1));
		manager.gameObject.SetActive(true);
		return manager;
	}

	/// <summary>
	/// The lobby's steps: craft (both parts, on the one craft screen visit), the deck editor (opened
	/// by its button), going to the next mission, then disassemble and evolve.
	/// </summary>
	public static TutorialManager ForLobby(Transform parent, Transform hintRoot, LobbyObjects o)
	{
		TutorialManager manager = CreateManager(parent, hintRoot);
		foreach (var part in new[] { CraftTutorial.TutorialPart.Part1, CraftTutorial.TutorialPart.Part2 })
		{
			var craft = Step<CraftTutorial>(manager, "craft" + (int)(part + 1), 7);
			craft.tutorialPart = part;
			craft.enterCraftScreenButton = o.craftButton;
			craft.craftScreen = o.craftScreen;
			craft.extremeCraftLevel = o.extremeCraftLevel;
			Sequence(manager, part == CraftTutorial.TutorialPart.Part1 ? TutorialIndex.ForgePart1 : TutorialIndex.ForgePart2, craft);
		}

		var deckButton = Step<PressButtonTutorial>(manager, "deck_button", 1);
		deckButton.button = o.deckButton;
		var deck = Step<DeckEditorTutorial>(manager, "deck", 2);
		deck.deckEditorScreen = o.deckEditorScreen;
		deck.deckButton = o.deckButton;
		deck.deckGrid = o.deckGrid;
		deck.cardsGrid = o.cardsGrid;
		deck.cardScreen = o.cardScreen;
		Sequence(manager, TutorialIndex.DeckEditor, deckButton, deck);

		var go = Step<GotoMissionTutorial>(manager, "goto_mission", 5);
		go.playButton = o.playButton;
		go.openMapButton = o.openMapButton;
		go.openMissionConfigButton = o.openMissionConfigButton;
		go.playDialog = o.playDialog;
		go.chaptersAndMapScreen = o.chaptersAndMapScreen;
		go.missionInfo = o.missionInfo;
		go.configScreen = o.configScreen;
		Sequence(manager, TutorialIndex.StartMission, go);

		if (o.disassembleButton != null)
		{
			foreach (var part in new[] { DisassembleEvolveTutorial.TutorialPart.Disassemble, DisassembleEvolveTutorial.TutorialPart.Evolve })
			{
				var step = Step<DisassembleEvolveTutorial>(manager, part.ToString().ToLowerInvariant(), 7);
				step.tutorialPart = part;
				step.enterScreenButton = o.disassembleButton;
				step.evolveButton = o.evolveButton;
				Sequence(manager, part == DisassembleEvolveTutorial.TutorialPart.Disassemble ? TutorialIndex.Disassemble : TutorialIndex.Evolve, step);
			}
		}
		manager.gameObject.SetActive(true);
		return manager;
	}

	/// <summary>
	/// An inactive manager (the caller's steps are added before it wakes) with its hint window and
	/// highlight prefabs: inactive objects copied under hintRoot. Tapping the hint's close collider hides it.
	/// </summary>
	static TutorialManager CreateManager(Transform parent, Transform hintRoot)
	{
		var go = New("Tutorials", parent);
		go.SetActive(false);
		TutorialManager manager = go.AddComponent<TutorialManager>();
		manager.hintWindowRoot = hintRoot.gameObject;

		HintUI hint = New("HintWindow", go.transform).AddComponent<HintUI>();
		hint.window = New("Window", hint.transform).AddComponent<UIWidget>();
		hint.header = New("Header", hint.window.transform).AddComponent<UILabel>();
		hint.text = New("Text", hint.window.transform).AddComponent<UILabel>();
		hint.arrowLeftUp = New("ArrowLeftUp", hint.window.transform).AddComponent<UIWidget>();
		hint.arrowLeftDown = New("ArrowLeftDown", hint.window.transform).AddComponent<UIWidget>();
		hint.arrowRightUp = New("ArrowRightUp", hint.window.transform).AddComponent<UIWidget>();
		hint.arrowRightDown = New("ArrowRightDown", hint.window.transform).AddComponent<UIWidget>();
		hint.closeCollider = New("Close", hint.window.transform).AddComponent<BoxCollider>();
		UIButtonMessage close = hint.closeCollider.gameObject.AddComponent<UIButtonMessage>();
		close.target = hint.gameObject;
		close.functionName = "OnHide";
		hint.gameObject.SetActive(false);
		manager.hintWindowPrefab = hint;

		manager.highlightPrefab = New("Highlight", go.transform).AddComponent<UIWidget>();
		manager.highlightPrefab.gameObject.SetActive(false);
		Placeholders.Mark(go);
		return manager;
	}

	static void Sequence(TutorialManager manager, TutorialIndex index, params AbstractTutorial[] steps)
	{
		var sequence = new TutorialManager.TutorialSequence { index = index };
		sequence.tutorials.AddRange(steps);
		manager.tutorialSequences.Add(sequence);
	}

	static T Step<T>(TutorialManager manager, string name, int messages) where T : AbstractTutorial
	{
		T step = New(typeof(T).Name, manager.transform).AddComponent<T>();
		for (int i = 0; i < messages; ++i)
		{
			step.messages.Add(new AbstractTutorial.Message { headerKey = "tutorial_header", textKey = "tutorial_" + name + "_" + i, arrow = HintUI.Arrow.LeftDown });
		}
		return step;
	}

	static ChooseCardTutorial Card(TutorialManager manager, ChooseCardTutorial.CardType type, int equipIndex)
	{
		var step = Step<ChooseCardTutorial>(manager, "choose_" + type.ToString().ToLowerInvariant(), 1);
		step.cardType = type;
		step.equipIndex = equipIndex;
		return step;
	}

	static ChooseCardActionTutorial Action(TutorialManager manager, ChooseCardActionTutorial.ActionType type)
	{
		var step = Step<ChooseCardActionTutorial>(manager, "action_" + type.ToString().ToLowerInvariant(), 1);
		step.actionType = type;
		return step;
	}

	static GameObject New(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}
}
