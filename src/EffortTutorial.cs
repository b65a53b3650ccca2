/*
 * Checks once, when the base start condition turns true, whether the current unit has used no
 * cards yet and holds a usable weapon card whose effort is below that of the weakest aggroed
 * enemy. If so, CanAttackSomeone picks a card and a target from those candidates, and both are
 * stored. OnPrepare then writes the chosen card's hand index into every ChooseCardTutorial in the
 * same sequence.
 */
using System.Collections.Generic;

using SelroVan;
using SelroVan.GameData;

public class EffortTutorial : AbstractTutorial
{
	ServerUnit _unitForAttack;
	CardData _cardForAttack;

	/// <summary>
	/// True means the next start check runs the full evaluation. It is re-armed whenever the base
	/// condition fails.
	/// </summary>
	bool _needRecheckStartTutorialCondition = true;

	protected override bool NeedStartTutorial()
	{
		if (!base.NeedStartTutorial())
		{
			// Re-arm so the full check runs again the next time the base condition holds.
			_needRecheckStartTutorialCondition = true;
			return false;
		}
		return CanAttackAndSkipTurn();
	}

	protected override void OnPrepare()
	{
		TutorialManager.TutorialSequence owner = _owner.GetTutorialSequence(this);
		if (owner == null)
		{
			End();
			return;
		}
		foreach (AbstractTutorial abstractTutorial in owner.tutorials)
		{
			if (abstractTutorial.GetType() == typeof(ChooseCardTutorial))
			{
				var unit = SingletonOneScene<GameLogic>.Instance().GetCurrentUnit();
				var cttutorial = (ChooseCardTutorial)abstractTutorial;
				// IndexOf yields -1 if the chosen card is no longer in the hand.
				cttutorial.cardIndex = unit.GetHand().IndexOf(_cardForAttack);
			}
		}
	}

	protected override void OnProcess()
	{
	}

	protected override bool NeedEndTutorial()
	{
		return true;
	}

	protected override void OnEnd()
	{
	}

	bool CanAttackAndSkipTurn()
	{
		// After one evaluation this returns false until NeedStartTutorial re-arms the flag.
		if (!_needRecheckStartTutorialCondition)
		{
			return false;
		}
		_needRecheckStartTutorialCondition = false;

		var currentUnit = SingletonOneScene<GameLogic>.Instance().GetCurrentUnit();
		if (currentUnit == null)
		{
			return false;
		}
		var serverUnit = currentUnit.GetServerUnit();
		if (serverUnit.HasUsedCards())
		{
			return false;
		}
		var levelData = serverUnit.GetLevelData();
		ServerUnit minEffortTargetUnit = null;
		foreach (var enemy in levelData.units)
		{
			if (enemy.team == serverUnit.team ||
				!enemy.IsMovable() ||
				!levelData.IsUnitAggred(enemy))
			{
				continue;
			}
			// Keeps the lowest-effort enemy. On ties, the first one in levelData.units stays.
			if (minEffortTargetUnit == null || enemy.GetEffort() < minEffortTargetUnit.GetEffort())
			{
				minEffortTargetUnit = enemy;
			}
		}
		if (minEffortTargetUnit == null)
		{
			return false;
		}
		var minEffort = minEffortTargetUnit.GetEffort();
		var availableHandCard = new List<CardData>();
		foreach (var card in serverUnit.GetHand())
		{
			// Strict less-than: with minEffort 3, a weapon of effort 2 qualifies but one of effort
			// 3 does not. A card that appears twice is added once.
			if (card.IsWeapon() && card.IsUse() && card.effort < minEffort && !availableHandCard.Contains(card))
			{
				availableHandCard.Add(card);
			}
		}
		if (availableHandCard.Count == 0)
		{
			return false;
		}

		CardData forCard = null;
		ServerUnit forUnit = null;
		CanAttackSomeone(availableHandCard, true, out forCard, out forUnit);
		_unitForAttack = forUnit;
		_cardForAttack = forCard;
		return _unitForAttack != null && _cardForAttack != null;
	}
}
