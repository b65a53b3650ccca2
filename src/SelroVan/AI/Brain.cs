using SelroVan.AI.New;
using SelroVan.GameData;
using SelroVan.GameOperations;

namespace SelroVan.AI
{
    /// <summary>
    /// Thinks for one AI unit at a time: picks the behaviour class by the unit's aiBehavior (a standing
    /// unit turns to its aggred behaviour once the level sees it aggred) and ends the turn when the
    /// behaviour has nothing to do.
    /// </summary>
    public class Brain
    {
        public enum BehaviorType { Agressive, Standing, DarkApostle, IronPriestRhino, RunePriestObelisk }

        private readonly LevelData _level;
        private ServerUnit _unit;

        public Brain(LevelData level)
        {
            _level = level;
        }

        public void SetUnit(ServerUnit unit)
        {
            _unit = unit;
        }

        /// <summary>forceEndTurn skips thinking and ends the turn.</summary>
        public AbstractGameOperation Think(bool forceEndTurn)
        {
            AbstractGameOperation operation = null;
            if (!forceEndTurn)
            {
                var behavior = Create(_unit.aiBehavior);
                behavior.SetUnit(_unit);
                if (_unit.aiBehavior == BehaviorType.Standing && _level.IsUnitAggred(_unit))
                {
                    behavior = Create(behavior.GetAggredBehaviorType());
                    behavior.SetUnit(_unit);
                }
                operation = behavior.Think();
            }
            return operation ?? new EndTurnRequest();
        }

        private AbstractBehavior Create(BehaviorType type)
        {
            switch (type)
            {
                case BehaviorType.Standing: return new StandingBehavior();
                case BehaviorType.DarkApostle:
                    var slot = _unit.GetEquipment()[0];
                    return new DarkApostleBehavior(slot.HasCard() ? slot.card.id : 0);
                case BehaviorType.IronPriestRhino: return new IronPriestRhinoBehavior();
                case BehaviorType.RunePriestObelisk: return new RunePriestObeliskBehavior();
                default: return new AgressiveBehavior();
            }
        }
    }
}
