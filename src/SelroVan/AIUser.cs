/*
 * Lets the server play a team on its own. A GameReady event fixes the team. Each UnitTurn event
 * for a unit of that team points a lazily created Brain at the unit and executes the operation the
 * Brain thinks up.
 */
using SelroVan.AI;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.GameOperations;
using SelroVan.Operations;
using ExitGames.Client.Photon;

namespace SelroVan
{
    public class AIUser : AbstractUser
    {
        private Brain brain;
        private readonly ServerGameLogic _serverLogic;
        /// <summary>
        /// Stays 0 until a GameReady event arrives, so earlier turn events are matched against team
        /// 0.
        /// </summary>
        private int _team = 0;

        public AIUser(ServerGameLogic serverLogic)
        {
            _serverLogic = serverLogic;
        }

        public override AccountData GetAccountData()
        {
            return null;
        }

        public override bool IsAi()
        {
            return true;
        }

        public override void SendServerEvent(AbstractEvent e)
        {
            if (e.id == EventId.UnitTurn)
            {
                UnitTurnEvent unitTurnEvent = (UnitTurnEvent)e;
                var unit = _serverLogic.GetLevel().FindUnit(unitTurnEvent.unitId);
                if (unit != null && unit.team == _team)
                {
                    if (brain == null)
                        brain = new Brain(_serverLogic.GetLevel());

                    brain.SetUnit(unit);

                    PlayerReadyForTurn operation = new PlayerReadyForTurn(GameUtils.CurrentTime());

                    MakeMove();
                }
            }
            if (e.id == EventId.GameReady)
            {
                var ready = (GameReadyEvent) e;
                _team = ready.team;
            }
        }

        /// <summary>
        /// Needs the brain that a prior UnitTurn event creates; the operation from Think(false)
        /// goes straight to ServerRequest.
        /// </summary>
        public void MakeMove()
        {
            AbstractGameOperation operations = brain.Think(false);
            ServerRequest.ExecuteGameOperation(operations);
        }
    }
}
