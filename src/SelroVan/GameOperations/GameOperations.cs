/*
 * Turns client requests into calls on a battle's ServerGameLogic. Each request class marks its
 * fields with [Data] codes. Execute first makes a default response that carries only the operation
 * code, then runs the subclass's ExecuteGame, which may replace that response with a richer one.
 * Last, it copies the request UID onto whichever response is returned. When a logic call gives
 * null, the default response stays, so the client gets only the code back.
 */
using System.Collections.Generic;
using SelroVan.Events;
using SelroVan.Operations;

namespace SelroVan.GameOperations
{
    /// <summary>
    /// A request played on the battle's ServerGameLogic (offline: ServerRequest.LocalUpdate runs it).
    /// The response carries no verdict: a refused request changes nothing and sends no event.
    /// </summary>
    public abstract class AbstractGameOperation : AbstractOperation
    {
        [Data(code = KEY_UNIT_TURN_INDEX, isOptional = true)]
        public int unitTurnIndex;

        protected AbstractGameOperation(OperationCodes code) : base(code)
        {
        }

        public AbstractResponse Execute(ServerGameLogic logic)
        {
            // Made before ExecuteGame runs, so a subclass that makes no response of its own still
            // returns one with the operation code.
            response = new AbstractResponse(operationCode);
            ExecuteGame(logic);
            // Set after ExecuteGame, so a response that a subclass put in its place carries the
            // request UID as well.
            response.requestUID = requestUID;
            return response;
        }

        protected abstract void ExecuteGame(ServerGameLogic logic);
    }

    public class UseCardRequest : AbstractGameOperation
    {
        /// <summary>
        /// Defaults to -1 when the client sends no unit.
        /// </summary>
        [Data(code = 0)] public int unitId = -1;
        [Data(code = 1)] public int cardIndex;
        [Data(code = 2)] public int cardId;
        /// <summary>1 move, 2 use, 3 equip, 4 reload.</summary>
        [Data(code = 3)] public byte action;
        [Data(code = 4, isOptional = true)] public int targetCellI;
        [Data(code = 5, isOptional = true)] public int targetCellJ;
        /// <summary>
        /// The -1 defaults of moveDirection and qtePercent reach UseCard unchanged when the client
        /// leaves them out.
        /// </summary>
        [Data(code = 6, isOptional = true)] public int moveDirection = -1;
        [Data(code = 7, isOptional = true)] public int equipSlot;
        [Data(code = 8, isOptional = true)] public int qtePercent = -1;
        [Data(code = 9, isOptional = true)] public int[] cardsInHand;

        public UseCardRequest() : base(OperationCodes.UseCard)
        {
        }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            // UseCard gives null when the card was not used; the default response is then returned
            // without any card data.
            var used = logic.UseCard(unitId, cardIndex, cardId, action, targetCellI, targetCellJ, moveDirection, equipSlot, qtePercent);
            if (used != null)
                response = new UseCardResponse(used.useCardProcessor, action);
        }
    }

    public class EndTurnRequest : AbstractGameOperation
    {
        public EndTurnRequest() : base(OperationCodes.EndTurn) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.EndTurn();
        }
    }

    public class DropCardsRequest : AbstractGameOperation
    {
        [Data(code = 0)] public int[] cardsToDrop;

        public DropCardsRequest() : base(OperationCodes.DropCards) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            var drawn = logic.DropCards(cardsToDrop);
            // Only a non-null result replaces the default response, and the cards drawn are passed
            // to the client.
            if (drawn != null)
                response = new DropCardsResponse { cardsDrawed = drawn };
        }
    }

    public class ChangeUnitDirectionRequest : AbstractGameOperation
    {
        [Data(code = 0)] public ServerUnit.Direction direction;

        public ChangeUnitDirectionRequest() : base(OperationCodes.ChangeUnitDirection) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.ChangeDirection(direction);
        }
    }

    public class ClientReadyRequest : AbstractGameOperation
    {
        public ClientReadyRequest() : base(OperationCodes.ClientReady) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.OnClientReady();
        }
    }

    public class AbortGameRequest : AbstractGameOperation
    {
        public AbortGameRequest() : base(OperationCodes.AbortGame) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.AbortGame();
        }
    }

    /// <summary>Ends this battle; the client then builds a fresh one from the level files.</summary>
    public class RestartGameRequest : AbstractGameOperation
    {
        [Data(code = 0, isOptional = true)] public int difficulty = -1;

        public RestartGameRequest() : base(OperationCodes.RestartGame) { }

        /// <summary>The battle ends; it is played again at the difficulty asked for (-1: the same).</summary>
        protected override void ExecuteGame(ServerGameLogic logic)
        {
            if (difficulty >= 0)
            {
                // The new difficulty is set before AbortGame, so the new battle uses it.
                logic.difficulty = difficulty;
            }
            logic.AbortGame();
        }
    }

    public class ReviveMainHeroRequest : AbstractGameOperation
    {
        public ReviveMainHeroRequest() : base(OperationCodes.ReviveMainHero) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.ReviveHero();
        }
    }

    public class EndArenaGameRequest : AbstractGameOperation
    {
        public EndArenaGameRequest() : base(OperationCodes.EndArenaGame) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            logic.EndArenaGame();
        }
    }

    public class ReserveQteTimeRequest : AbstractGameOperation
    {
        public ReserveQteTimeRequest() : base(OperationCodes.ReserveQteTime) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            // The quests and listeners get the reserve event first; only after that is the network
            // event sent.
            logic.GetLevel().SendGameEvent(new SelroVan.GameEvents.GameEvent(SelroVan.GameEvents.GameEventType.PlayerReserverQteTime));
            logic.Send(new PlayerReservedQteTimeEvent());
        }
    }

    public class PlayerReadyForTurn : AbstractGameOperation
    {
        [Data(code = 0)] public long clientTime;

        public PlayerReadyForTurn() : base(OperationCodes.PlayerReadyForTurn) { }

        public PlayerReadyForTurn(long clientTime) : this()
        {
            this.clientTime = clientTime;
        }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            // Returns the client's timestamp unchanged and does not touch the battle.
            response = new PlayerReadyForTurnResponse { clientTime = clientTime };
        }
    }

    /// <summary>Answers with the whole battle as a saved game.</summary>
    public class ReconnectGameRequest : AbstractGameOperation
    {
        public ReconnectGameRequest() : base(OperationCodes.ReconnectGame) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            // Sends a save of the whole battle together with the pvp flag and whose turn it is,
            // enough for the client to rebuild the battle.
            response = new ReconnectGameResponse
            {
                savedGame = GameUtils.CreateSaveGame(logic),
                isPvp = logic.isPvp,
                turnIndex = logic.GetUnitTurnIndex()
            };
        }
    }

    /// <summary>Compares the client's units with the server's; the answer holds the server's units and
    /// names the first unit that differs.</summary>
    public class SyncGameRequest : AbstractGameOperation
    {
        [Data(code = 0)] public List<SyncGameResponse.UnitInfo> units;

        public SyncGameRequest() : base(OperationCodes.SyncGame) { }

        protected override void ExecuteGame(ServerGameLogic logic)
        {
            var sync = new SyncGameResponse();
            foreach (var unit in logic.GetLevel().units)
            {
                var info = new SyncGameResponse.UnitInfo(unit);
                sync.units.Add(info);
                // Only the first mismatch is recorded, but every server unit is still added. If
                // the server has units 3, 5 and 7 and the client sent only 3 and 7, the error
                // names unit 5. If units is null, the first server unit is named.
                if (sync.error.Length == 0 && (units == null || !units.Exists(u => info.Equals(u))))
                    sync.error = "Unit " + unit.id + " differs";
            }
            response = sync;
        }
    }
}
