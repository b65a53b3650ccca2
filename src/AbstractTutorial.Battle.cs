using System.Collections.Generic;
using SelroVan;
using SelroVan.GameData;

/// <summary>
/// The battle side of a tutorial step: the game UI, the unit whose turn it is and the card logic it runs.
/// Outside a battle (no GameLogic) these give null.
/// </summary>
public abstract partial class AbstractTutorial
{
	protected GameUI _gameUI;

	partial void InitBattle()
	{
		_gameUI = SingletonOneScene<GameLogic>.IsExists() ? SingletonOneScene<GameLogic>.Instance().gameUi : null;
	}

	/// <summary>A battle step starts on our unit's turn and, unless told otherwise, while no card logic runs.</summary>
	partial void CheckBattleStart(ref bool canStart)
	{
		if (!SingletonOneScene<GameLogic>.IsExists())
		{
			return;
		}
		GameLogic gameLogic = SingletonOneScene<GameLogic>.Instance();
		Unit unit = gameLogic.GetCurrentUnit();
		canStart = unit != null && gameLogic.IsOurTeam(unit.GetServerUnit().team) &&
			(!checkNoGameActions || !gameLogic.LogicProcessorIsWorking());
	}

	protected Unit GetCurrentUnit()
	{
		return SingletonOneScene<GameLogic>.IsExists() ? SingletonOneScene<GameLogic>.Instance().GetCurrentUnit() : null;
	}

	protected MoveLogic GetMoveLogic()
	{
		return GetCurrentLogic() as MoveLogic;
	}

	protected UseCardLogic GetUseLogic()
	{
		return GetCurrentLogic() as UseCardLogic;
	}

	private AbstractLogic GetCurrentLogic()
	{
		return SingletonOneScene<GameLogic>.IsExists() ? SingletonOneScene<GameLogic>.Instance().GetLogicProcessor().GetLogic() : null;
	}

	/// <summary>
	/// Finds the first of the cards that the current unit can hit a living enemy with from where it
	/// stands: facing as it does, or turned any way when anyDirection is set.
	/// </summary>
	protected bool CanAttackSomeone(List<CardData> cards, bool anyDirection, out CardData forCard, out ServerUnit forUnit)
	{
		forCard = null;
		forUnit = null;
		Unit current = GetCurrentUnit();
		if (current == null)
		{
			return false;
		}
		ServerUnit unit = current.GetServerUnit();
		foreach (CardData card in cards)
		{
			foreach (ServerUnit enemy in unit.GetLevelData().units)
			{
				if (!card.IsValidTarget(unit, enemy) || enemy.team == unit.team)
				{
					continue;
				}
				for (int d = 0; d < 4; ++d)
				{
					var direction = anyDirection ? (ServerUnit.Direction)d : unit.direction;
					CellData enemyCell = null;
					if (GameUtils.CanAttack(unit, unit.GetCell(), enemy, card, direction, ref enemyCell))
					{
						forCard = card;
						forUnit = enemy;
						return true;
					}
					if (!anyDirection)
					{
						break;
					}
				}
			}
		}
		return false;
	}
}
