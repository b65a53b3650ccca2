/*
 * Checks once, each time the base start condition holds, whether the current unit has a trigger
 * card in hand and an equipped weapon with ammo that CanAttackSomeone can use on a target. The
 * whole tutorial lives in that start check; prepare, process and end do nothing.
 */
using System.Collections.Generic;

using SelroVan;
using SelroVan.GameData;

public class TriggerTutorial : AbstractTutorial
{
	bool _needRecheckStartTutorialCondition = true;

	protected override bool NeedStartTutorial()
	{
		if (!base.NeedStartTutorial())
		{
			_needRecheckStartTutorialCondition = true;
			return false;
		}
		return CanAttackAndHasTriggerCard();
	}

	protected override void OnPrepare()
	{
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

	bool CanAttackAndHasTriggerCard()
	{
		if (!_needRecheckStartTutorialCondition)
		{
			return false;
		}
		// Clearing it here makes later calls return false until the base condition fails again.
		_needRecheckStartTutorialCondition = false;

		var currentUnit = SingletonOneScene<GameLogic>.Instance().GetCurrentUnit();
		if (currentUnit == null)
		{
			return false;
		}
		var serverUnit = currentUnit.GetServerUnit();
		bool isHandHasTriggerCard = false;
		var availableHandCard = new List<CardData>();
		foreach (var card in serverUnit.GetHand())
		{
			// OR over the hand, so one trigger card is enough. An empty hand leaves the flag
			// false.
			isHandHasTriggerCard |= card.isTrigger;
		}
		// Candidates come from the equipment, not the hand. A card equipped twice is added once.
		foreach (var weaponCard in serverUnit.GetEquipment())
		{
			if (weaponCard.card != null &&
				weaponCard.card.IsWeapon() &&
				weaponCard.HasAmmo() &&
				!availableHandCard.Contains(weaponCard.card))
			{
				availableHandCard.Add(weaponCard.card);
			}
		}
		if (availableHandCard.Count == 0 || !isHandHasTriggerCard)
		{
			return false;
		}

		CardData forCard = null;
		ServerUnit forUnit = null;
		CanAttackSomeone(availableHandCard, false, out forCard, out forUnit);
		return forCard != null && forUnit != null;
	}
}
