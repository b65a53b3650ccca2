// Stands in for the game's servers (the Photon applications "WarhammerLoginServer" and "SelroVan"): it is not
// that server. It lives in this process, reached through the Photon stand-in under one address, and answers the
// client's calls the way the client's own offline play computes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.GameEvents;
using SelroVan.GameOperations;
using SelroVan.Operations;
using SelroVan.Rating;
using SelroVan.Utils;
using WarhammerCommon.Protocol;

/// <summary>
/// Login: no error, this server's own address as the game server. Authorization: the account as the online build
/// starts one (<see cref="ServerRequest.account"/>, which the operations compute on, as offline play does), with the
/// daily reward once a day when the account's days allow one; the account is kept in a file of the persistent
/// folder between runs. Other operations run their ExecuteLocal; battle operations run on a
/// <see cref="ServerGameLogic"/> with the AI as the opponent. PvP search finds no human, so only the play-with-bot
/// answer starts a battle (on the first main mission: the data holds no PvP map), after the client's start countdown,
/// with a clock on the player's turns. Ratings are kept in a table filled by the requests and the skulls arena's ends.
/// </summary>
public class GameServer : IPhotonServer
{
    /// <summary>The event parameter holding a protocol message (the client's ProtocolConverter reads it).</summary>
    const byte MESSAGE_KEY = 127;

    /// <summary>The file of the persistent folder that keeps the player's account between runs.</summary>
    const string ACCOUNT_FILE = "game_server_account";

    public readonly string address;

    static Dictionary<OperationCodes, Type> s_OperationTypes;

    readonly HashSet<PhotonPeer> _peers = new HashSet<PhotonPeer>();
    readonly Dictionary<int, Dictionary<int, long>> _ratings = new Dictionary<int, Dictionary<int, long>>();
    AccountData _account;
    DateTime _dailyRewardDate;
    ServerGameLogic _game;
    /// <summary>The battle's mission, played again on a restart.</summary>
    MissionData _mission;
    PhotonPeer _searchingPeer;
    /// <summary>The PvP start countdown or turn clock: one timer, run under the server's lock.</summary>
    Timer _clock;
    /// <summary>The player's running PvP turn: when it started and how long it may last, in ms (0: no clock runs).</summary>
    long _turnStart, _turnTime;
    /// <summary>The player reserved time for a QTE: the turn does not end before its card is played.</summary>
    bool _qteReserved;

    GameServer(string address)
    {
        this.address = address;
    }

    /// <summary>Starts a server reachable under <paramref name="address"/>.</summary>
    public static GameServer Start(string address)
    {
        GameServer server = new GameServer(address);
        PhotonPeer.RegisterServer(address, server);
        return server;
    }

    /// <summary>Leaves the address without a server; a PvP start countdown or turn clock stops.</summary>
    public void Stop()
    {
        PhotonPeer.RegisterServer(address, null);
        lock (this)
        {
            _clock?.Dispose();
            _clock = null;
        }
    }

    /// <summary>A new day in the game for the player's account: one more day in game, the daily reward drawn again.</summary>
    public void NewDay()
    {
        _account.daysInGame++;
        _dailyRewardDate = DateTime.MinValue;
    }

    /// <summary>Drops every connection, as a lost link does (the clients see a connection error).</summary>
    public void DropConnections()
    {
        foreach (PhotonPeer peer in _peers.ToList())
        {
            peer.Disconnect();
        }
    }

    /// <summary>
    /// Sends an event to every client: a server message (MessageFromServerEvent), or EventId.Disconnect, which sends
    /// them back to the connection scene.
    /// </summary>
    public void SendToAll(AbstractEvent e)
    {
        foreach (PhotonPeer peer in _peers.ToList())
        {
            SendEvent(peer, e);
        }
    }

    public bool OnConnect(PhotonPeer peer, string application)
    {
        return _peers.Add(peer);
    }

    public void OnDisconnect(PhotonPeer peer)
    {
        _peers.Remove(peer);
        if (_searchingPeer == peer)
        {
            _searchingPeer = null;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void OnOperationRequest(PhotonPeer peer, OperationRequest request)
    {
        OperationCodes code = (OperationCodes)request.OperationCode;
        if (code == OperationCodes.Login)
        {
            byte[] message = new MessageSerializer().Serialize(new WarhammerCommon.Login.LoginResponse { GameServerAdress = address });
            peer.SendEvent(new EventData { Parameters = { { MESSAGE_KEY, message } } });
            return;
        }
        AbstractOperation operation;
        AbstractResponse response;
        try
        {
            operation = (AbstractOperation)Activator.CreateInstance(OperationType(code), true);
            Serializer.FromData(request.Parameters, operation);
            response = Execute(peer, operation, request.Parameters);
            if (_account != null)
            {
                using (Stream file = File.Create(AccountPath())) _account.Write(file);
            }
        }
        catch (Exception e)
        {
            peer.SendResponse(new OperationResponse { OperationCode = request.OperationCode, ReturnCode = 1, DebugMessage = e.Message });
            return;
        }
        response.requestUID = operation.requestUID;
        peer.SendResponse(new OperationResponse { OperationCode = request.OperationCode, Parameters = Serializer.ToData(response) });
    }

    AbstractResponse Execute(PhotonPeer peer, AbstractOperation operation, Dictionary<byte, object> parameters)
    {
        switch (operation.operationCode)
        {
            case OperationCodes.Authorize:
                // the account this stand-in keeps for the player (a client that dropped it, as a kick does, gets it back);
                // the first one is the one kept in the persistent folder, else the game's shipped starting account (cards and decks)
                ServerRequest.account = _account = ServerRequest.account ?? _account ?? SavedAccount() ?? StartingAccount();
                return new AuthorizationResponse { isDailyRewardAvailable = _dailyRewardDate != DateTime.Today && DailyRewardsDB.Iterator().Any(IsAvailable) };
            case OperationCodes.GetDailyReward:
                _dailyRewardDate = DateTime.Today;
                return operation.ExecuteLocal();
            case OperationCodes.ResetAccountProgress:
                // the account kept for the player is dropped: the next authorization starts with a new one
                _account = null;
                Utils.DeletePersistentFile(ACCOUNT_FILE);
                return new ResetAccountProgressResponse(true);
            case OperationCodes.StartGame:
                // the battle is played with the request's squad, armour and difficulty
                StartGameRequest start = (StartGameRequest)operation;
                ServerRequest.account.selectedMates = start.selectedMates;
                ServerRequest.account.selectedArmor = start.selectedArmor;
                if (start.isPvp)
                {
                    _searchingPeer = peer;
                }
                else
                {
                    StartBattle(peer, MissionsDB.Get(start.missionId), null, start.difficulty);
                }
                return new AbstractResponse(OperationCodes.StartGame);
            case OperationCodes.AbortMatchMaking:
                PhotonPeer searching = _searchingPeer;
                _searchingPeer = null;
                if ((bool)parameters[0] && searching != null)
                {
                    StartBattle(searching, MissionsDB.Iterator().First(m => m.isMainMission), new GameReadyEvent.OpponentData { name = "Bot", pvpRating = ServerRequest.account.pvpRating, selectedArmor = ServerRequest.account.selectedArmor, upgrades = new int[0], deck = new int[0] }, 0);
                }
                return new AbortMatchMakingResponse { isAborted = searching != null };
            case OperationCodes.IncrementRatingCounter:
                foreach (RatingCounterIncrement increment in ((IncrementRatingCounterRequest)operation).increments)
                {
                    Counter(increment.counterId)[ServerRequest.account.id] = Counter(increment.counterId).GetValueOrDefault(ServerRequest.account.id) + increment.delta;
                }
                return new AbstractResponse(OperationCodes.IncrementRatingCounter);
            case OperationCodes.GetRatingByCounter:
                return new GetRatingByCounterResponse(RatingOf(((GetRatingByCounterRequest)operation).columns[0].counterId));
        }
        AbstractGameOperation gameOperation = operation as AbstractGameOperation;
        if (gameOperation == null)
        {
            return operation.ExecuteLocal();
        }
        OperationCodes code = operation.operationCode;
        bool playerActs = _turnTime > 0 && (code == OperationCodes.UseCard || code == OperationCodes.DropCards || code == OperationCodes.EndTurn || code == OperationCodes.ChangeUnitDirection);
        if (playerActs)
        {
            _game.GetUsers()[_game.GetCurrentUnit().team].isAFK = false;
        }
        AbstractResponse response = gameOperation.Execute(_game);
        if (response is PlayerReadyForTurnResponse ready)
        {
            ready.currentTimerValueMs = _turnTime > 0 ? GameUtils.CurrentTime() - _turnStart : 0;
        }
        if (playerActs && _qteReserved && code == OperationCodes.UseCard)
        {
            _qteReserved = false;
            RunClock();
        }
        if (code == OperationCodes.ClientReady && _game.isPvp)
        {
            // a PvP battle starts when the client's countdown ends
            Schedule((long)(GameLogic.PVP_START_SECONDS * 1000), _game.Start);
        }
        else if (code == OperationCodes.ClientReady)
        {
            _game.Start();
        }
        else if (code == OperationCodes.RestartGame)
        {
            // a new battle of the mission, at the request's difficulty, waits for the ClientReady of the scene the client
            // loads again (the client keeps the GameReady it has, so the random number goes on)
            int randomNumber = _game.randomNumber;
            StartBattle(peer, _mission, null, _game.difficulty, true);
            _game.randomNumber = randomNumber;
        }
        return response;
    }

    /// <summary>A unit's turn starts: the clock runs on the player's PvP turns, for the time the client's timer shows
    /// (a turn for two actions, half a turn more for each further one; the AFK time for an AFK player).</summary>
    void OnUnitTurn(UnitTurnEvent e)
    {
        ServerUnit unit = _game.GetLevel().FindUnit(e.unitId);
        _qteReserved = false;
        _turnTime = 0;
        if (_game.isPvp && _game.GetUsers()[unit.team] is RemoteUser)
        {
            _turnStart = GameUtils.CurrentTime();
            _turnTime = e.isAFK ? GameParameters.pvpAfkTurnTime : GameParameters.pvpTurnTime + (unit.GetActionsCount() - 2) * GameParameters.pvpTurnTime / 2;
        }
        RunClock();
    }

    /// <summary>The battle's events that move the clock: action points won (half a turn each, as the client's timer
    /// counts them, unless the player is AFK) and a reserved QTE.</summary>
    void OnGameEvent(GameEvent e)
    {
        if (_turnTime == 0)
        {
            return;
        }
        if (e.id == GameEventType.UnitActionPointsAdded && !_game.GetUsers()[_game.GetCurrentUnit().team].isAFK)
        {
            _turnTime += GameParameters.pvpTurnTime / 2 * ((GameEventWithValue)e).value;
            RunClock();
        }
        else if (e.id == GameEventType.PlayerReserverQteTime)
        {
            _qteReserved = true;
        }
    }

    /// <summary>The battle ended: no clock; the skulls taken in the skulls arena go to the player's skulls rating (counter 0).</summary>
    void OnGameEnded()
    {
        _turnTime = 0;
        RunClock();
        SelroVan.QuestEvents.QuestEventManager quests = _game.GetLevel().questEventManager;
        if (quests.IsSkullsArena())
        {
            Counter(0)[ServerRequest.account.id] = Counter(0).GetValueOrDefault(ServerRequest.account.id) + quests.GetGlobalParameterValueByName("Total_counter");
        }
    }

    /// <summary>Sets the timer to the end of the player's turn (none when no clock runs).</summary>
    void RunClock()
    {
        Schedule(_turnTime == 0 ? Timeout.Infinite : Math.Max(0, _turnStart + _turnTime - GameUtils.CurrentTime()), TurnTimeEnded);
    }

    /// <summary>Runs the action after the time (ms), under the server's lock, if this is still the server's clock and the battle and
    /// its turn are the same.</summary>
    void Schedule(long milliseconds, Action action)
    {
        ServerGameLogic game = _game;
        int turn = game.GetUnitTurnIndex();
        _clock?.Dispose();
        Timer clock = null;
        clock = _clock = new Timer(_ =>
        {
            lock (this)
            {
                if (_clock == clock && _game == game && !game.IsGameEnded() && game.GetUnitTurnIndex() == turn)
                {
                    action();
                }
            }
        }, null, milliseconds, Timeout.Infinite);
    }

    /// <summary>The player's time is up (after the reserved QTE's card, if any): the turn ends, and the player is AFK
    /// on the next turn, until acting again.</summary>
    void TurnTimeEnded()
    {
        if (_qteReserved)
        {
            return;
        }
        _turnTime = 0;
        _game.Send(new TurnTimeEndedEvent());
        _game.GetUsers()[_game.GetCurrentUnit().team].isAFK = true;
        _game.EndTurn();
    }

    static string AccountPath()
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, ACCOUNT_FILE);
    }

    static AccountData SavedAccount()
    {
        using (Stream stream = Utils.OpenPersistentFileInput(ACCOUNT_FILE)) return stream != null ? new AccountData(stream) : null;
    }

    static AccountData StartingAccount()
    {
        using (Stream stream = Utils.LoadBinary("/Export/fake_account_data")) return new AccountData(stream);
    }

    bool IsAvailable(DailyRewardData reward)
    {
        int days = ServerRequest.account.daysInGame;
        return days >= reward.requiredDays && (reward.expirationDays == 0 || days < reward.expirationDays);
    }

    /// <summary>A battle on the mission's level, the client's team against the AI; GameReady sends the client there (unless
    /// the client restarts the battle, as it reloads its scene itself).</summary>
    void StartBattle(PhotonPeer peer, MissionData mission, GameReadyEvent.OpponentData opponent, int difficulty, bool isRestart = false)
    {
        _mission = mission;
        _game = new ServerGameLogic(mission, opponent != null);
        _game.RegisterUser(new RemoteUser(this, peer), true);
        _game.RegisterUser(new AIUser(_game), false);
        _game.EndRegistration();
        using (Stream level = Utils.LoadBinary("/Export/" + mission.sceneName))
        using (Stream events = Utils.LoadBinary("/Export/" + mission.sceneName + "_events"))
        {
            _game.Init(level, events, difficulty, null);
        }
        _game.GetLevel().gameEventListener = OnGameEvent;
        if (isRestart)
        {
            return;
        }
        SendEvent(peer, new GameReadyEvent
        {
            missionId = mission.id,
            team = 0,
            teamsHumanity = _game.GetTeamsHumanity(),
            opponentData = opponent,
            randomNumber = _game.randomNumber,
            difficulty = _game.difficulty,
            precalculatedChallengeRewards = _game.GetPrecalculatedChallengeRewards()
        });
    }

    Dictionary<int, long> Counter(int counterId)
    {
        if (!_ratings.TryGetValue(counterId, out Dictionary<int, long> counter))
        {
            _ratings[counterId] = counter = new Dictionary<int, long>();
        }
        return counter;
    }

    SelroVan.Rating.Rating RatingOf(int counterId)
    {
        int place = 0;
        return new SelroVan.Rating.Rating
        {
            top = Counter(counterId).OrderByDescending(p => p.Value).Select(p => new RatingItem
            {
                place = ++place,
                accountId = p.Key,
                name = p.Key == ServerRequest.account.id ? ServerRequest.account.name : null,
                values = new Dictionary<int, long> { { counterId, p.Value } }
            }).ToList(),
            globalCounters = new Dictionary<int, long> { { counterId, Counter(counterId).Values.Sum() } }
        };
    }

    static void SendEvent(PhotonPeer peer, AbstractEvent e)
    {
        EventData data = new EventData();
        foreach (KeyValuePair<byte, object> pair in Serializer.ToData(e))
        {
            data.Parameters[pair.Key] = pair.Value;
        }
        peer.SendEvent(data);
    }

    /// <summary>The operation class for a code: every operation of the game's assembly, made once without an account.</summary>
    static Type OperationType(OperationCodes code)
    {
        if (s_OperationTypes == null)
        {
            AccountData account = ServerRequest.account;
            ServerRequest.account = null;
            s_OperationTypes = typeof(AbstractOperation).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(AbstractOperation)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToDictionary(t => ((AbstractOperation)Activator.CreateInstance(t, true)).operationCode);
            ServerRequest.account = account;
        }
        return s_OperationTypes[code];
    }

    /// <summary>The client's side of a battle: the logic's events go out over its connection.</summary>
    class RemoteUser : AbstractUser
    {
        readonly GameServer _server;
        readonly PhotonPeer _peer;

        public RemoteUser(GameServer server, PhotonPeer peer)
        {
            _server = server;
            _peer = peer;
        }

        public override AccountData GetAccountData()
        {
            return ServerRequest.account;
        }

        /// <summary>The client already has its GameReady (sent when the battle was made): the logic's own one stays here.</summary>
        public override void SendServerEvent(AbstractEvent e)
        {
            if (!(e is GameReadyEvent))
            {
                SendEvent(_peer, e);
            }
            if (e is UnitTurnEvent)
            {
                _server.OnUnitTurn((UnitTurnEvent)e);
            }
            else if (e is GameEndedEvent)
            {
                _server.OnGameEnded();
            }
        }

        public override bool IsAi()
        {
            return false;
        }
    }
}
