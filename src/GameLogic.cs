using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Photon;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using SelroVan.QuestEvents;

/// <summary>
/// The level scene's controller. It starts the (local) game through ServerRequest, keeps the
/// client's copy of the battle (a LevelData loaded like the server's and kept in step by the
/// server events), makes the scene units, and turns the player's choices into card logics and
/// requests. Server events wait until the running logic and game actions are done; the AI's
/// cards (chosen by the server's AI user) are played on the scene from their events.
/// </summary>
public class GameLogic : SingletonOneScene<GameLogic>, IPhotonListener
{
    /// <summary>UseCardRequest actions.</summary>
    public enum CardAction : byte
    {
        None,
        Move,
        Use,
        Equip,
        Reload
    }

    /// <summary>Animation events passed to the running logic.</summary>
    public enum Events
    {
        Hit,
        HitCollider,
        HitSpawnBullet,
        Jump,
        Death
    }

    /// <summary>The countdown before a PvP battle's first turn, once the opponent is in.</summary>
    public const float PVP_START_SECONDS = 3f;

    public GameUI gameUi;
    public CameraMovement cameraMovement;
    public CellMap cellMap;
    /// <summary>Unit prefabs by Unit.dataId; others load from Resources "Units/&lt;data id&gt;".</summary>
    public Unit[] unitPrefabs = new Unit[0];
    public int pvpOldLegendaryLadderPlace;

    public GameObject lastCenterCameraOnObject { get; private set; }

    private LevelData _level;
    private LogicProcessor _processor;
    private readonly List<Unit> _units = new List<Unit>();
    private readonly List<AbstractEvent> _events = new List<AbstractEvent>();
    private Unit _currentUnit;
    private bool _gameFromSave;
    private bool _gameEnded;
    private int _winnerTeam = -1;
    /// <summary>The player's drop left the client's hand before the server's answer.</summary>
    private bool _isDropSent;
    private int _clickFrame = -1;
    private Cell _clickedCell;

    private void Awake()
    {
        if (gameUi == null)
        {
            gameUi = FindObjectOfType<GameUI>();
        }
        if (cameraMovement == null)
        {
            cameraMovement = FindObjectOfType<CameraMovement>();
        }
        if (cellMap == null)
        {
            cellMap = FindObjectOfType<CellMap>();
        }
        _processor = new LogicProcessor(cameraMovement);

        ServerRequest.SetPhotonListener(this);
        ServerRequest.CheckLocalGameCreated();
        LoadLevel();
        _level.gameEventListener = OnLevelGameEvent;
        if (cellMap != null)
        {
            cellMap.Bind(_level.map);
        }
    }

    private void Start()
    {
        ServerRequest.SendGameReady();
        if (ServerRequest.isPvp && gameUi != null)
        {
            gameUi.ShowWaitingOpponentDialog();
        }
    }

    private void OnDestroy()
    {
        // Out of the battle the connection's controller listens again (there is none in the offline build), and the
        // battle's back actions (the HUD's, left subscribed by a chosen, equipped or used card) and popups go with it.
        ServerRequest.SetPhotonListener(FindObjectOfType<ConnectionLogic>());
        HardwareButtonController buttons = FindObjectOfType<HardwareButtonController>();
        if (buttons != null)
        {
            buttons.Reset();
        }
    }

    /// <summary>
    /// The client's copy of the battle, built from the same files as the local server's: the
    /// saved battle when there is one, else the level export and its quests.
    /// </summary>
    private void LoadLevel()
    {
        string scene = ApplicationWrapper.loadedLevelName;
        _level = new LevelData();
        _level.questEventManager = new QuestEventManager(ServerRequest.account, _level);
        Stream saved = Utils.OpenPersistentFileInput(scene + "_saved_game");
        _gameFromSave = saved != null;
        if (_gameFromSave)
        {
            var reader = new BinaryReader(saved);
            if (GameUtils.LoadSavedGame(reader, _level).isHeroRevived && gameUi != null)
            {
                gameUi.SetReviveButtonVisible(false);   // the battle's one revive is spent
            }
            reader.ReadInt32();     // turn index, random number and difficulty: the server's
            reader.ReadInt32();
            reader.ReadInt32();
            _level.questEventManager.Load(saved);
            saved.Close();
            return;
        }
        using (Stream level = Utils.LoadBinary("/Export/" + scene))
        {
            var reader = new BinaryReader(level);
            _level.Load(reader, reader.ReadByte());
        }
        // the player's squad, as the server makes it (the tutorial mission plays its level file's hero)
        MissionData mission = ServerRequest.missionData;
        if (mission == null || mission.id != GameParameters.tutorialMissionId)
        {
            foreach (ServerUnit hero in _level.units.FindAll(u => u.IsMainHero() && u.team == ServerRequest.recievedTeam))
            {
                ServerGameLogic.AddSquad(_level, hero, ServerRequest.account, mission);
            }
        }
        Stream events = Utils.LoadBinary("/Export/" + scene + "_events");
        if (events != null)
        {
            _level.questEventManager.Load(events);
            events.Close();
        }
    }

    private void Update()
    {
        ServerRequest.LocalUpdate();
        _processor.Update();

        while (_events.Count > 0 && !_processor.IsWorking())
        {
            AbstractEvent next = _events[0];
            _events.RemoveAt(0);
            HandleEvent(next);
        }
    }

    #region Server

    void IPhotonListener.OnServerEvent(AbstractEvent e)
    {
        OnServerEvent(e, false);
    }

    /// <summary>Queues a server event, or handles it now (spawns replayed by a game action).</summary>
    public void OnServerEvent(AbstractEvent e, bool immediately)
    {
        if (immediately)
        {
            HandleEvent(e);
        }
        else
        {
            _events.Add(e);
        }
    }

    void IPhotonListener.OnServerResponse(AbstractResponse response)
    {
        _processor.OnServerResponse(response);
        // The local game is over on the server's side (and its save with it): a restart loads the level again.
        if (response.code == OperationCodes.RestartGame || response.code == OperationCodes.AbortGame)
        {
            DeleteSave();
        }
        if (response.code == OperationCodes.RestartGame)
        {
            ServerRequest.OnGameRestarted();
        }
        else if (response.code == OperationCodes.AbortGame)
        {
            ServerRequest.OnGameAborted();
        }
        if (gameUi != null && ServerRequest.isPvp && response.code == OperationCodes.ClientReady)
        {
            gameUi.ShowPvpStartTimer(PVP_START_SECONDS);
        }
        else if (gameUi != null && response.code == OperationCodes.PlayerReadyForTurn)
        {
            // the turn's time already gone on the server's clock
            gameUi.StartTimer(((PlayerReadyForTurnResponse)response).currentTimerValueMs);
        }
    }

    void IPhotonListener.OnPhotonStateChanged(PhotonClientState state)
    {
    }

    private void HandleEvent(AbstractEvent e)
    {
        _processor.OnServerEvent(e);
        switch (e.id)
        {
            case EventId.GameReady:
                OnGameReady((GameReadyEvent)e);
                break;
            case EventId.SpawnedUnit:
                OnSpawnedUnit((SpawnedUnitEvent)e);
                break;
            case EventId.Spawn:
                OnSpawn((SpawnEvent)e);
                break;
            case EventId.UnitTurn:
                OnUnitTurn((UnitTurnEvent)e);
                break;
            case EventId.UnitChangedDirection:
                OnUnitChangedDirection((UnitChangedDirectionEvent)e);
                break;
            case EventId.CardUsed:
                OnCardUsed((CardUsedEvent)e, -1);
                break;
            case EventId.OverwatchUsed:
                var overwatch = (OverwatchUsedEvent)e;
                if (gameUi != null)
                {
                    gameUi.ShowPopupOverwatchFx(null);
                }
                // the server shot the mover on the cell of its path it had reached; the client's copy stands at the end
                ServerUnit mover = _currentUnit != null ? _currentUnit.GetServerUnit() : null;
                CellData end = mover != null ? mover.GetCell() : null;
                if (mover != null)
                {
                    mover.SetCell(_level.map.GetCellData(overwatch.cardUsedEvent.targetI, overwatch.cardUsedEvent.targetJ));
                }
                OnCardUsed(overwatch.cardUsedEvent, overwatch.currentAmmoCapacity);
                if (mover != null && !mover.IsDead())
                {
                    mover.SetCell(end);
                }
                break;
            case EventId.CardsDropped:
                OnCardsDropped((CardsDroppedEvent)e);
                break;
            case EventId.UnitPassedTurn:
                if (_currentUnit != null)
                {
                    _currentUnit.GetServerUnit().EndTurn();
                }
                SetUnitControlsVisible(false);
                break;
            case EventId.UnitDied:
                OnUnitDied(((UnitDiedEvent)e).cardUsedEvent);
                break;
            case EventId.KillUnits:
                foreach (int id in ((KillUnitsEvent)e).unitIds)
                {
                    ServerUnit unit = _level.FindUnit(id);
                    if (unit != null && !unit.IsDead())
                    {
                        unit.Kill(null);
                    }
                    ShowDeath(FindUnit(id));
                }
                break;
            case EventId.RemoveStatus:
                var remove = (RemoveStatusEvent)e;
                ServerUnit owner = _level.FindUnit(remove.unitId);
                if (owner != null)
                {
                    owner.GetStatuses().RemoveAll(s => s.id == remove.statusId);
                }
                break;
            case EventId.HeroRevived:
                OnHeroRevived();
                break;
            case EventId.TurnTimeEnded:
                // the server ends the turn next
                if (gameUi != null)
                {
                    gameUi.StopTimer();
                }
                break;
            case EventId.GameEnded:
                OnGameEnded(((GameEndedEvent)e).winnerTeamId);
                break;
            case EventId.MissionCompleted:
                var completed = (MissionCompletedEvent)e;
                pvpOldLegendaryLadderPlace = completed.originalLadderPlace;
                _level.questEventManager.SetReward(completed.reward);
                break;
        }

        // Events this one set off come next, after the logic it may have started.
        var gameEvent = e as AbstractGameEvent;
        if (gameEvent != null && gameEvent.triggeredEvents != null)
        {
            _events.InsertRange(0, gameEvent.triggeredEvents);
        }
    }

    /// <summary>The messages of the client's quests (hero dialogs, popups, rewards) are shown in turn.</summary>
    private void OnLevelGameEvent(SelroVan.GameEvents.GameEvent e)
    {
        if (e is SelroVan.GameEvents.GameMessageEvent || e is SelroVan.GameEvents.GamePopupMessageEvent
            || e is SelroVan.GameEvents.GameRewardMessageEvent || e is SelroVan.GameEvents.GameCurrentWaveMessageEvent)
        {
            _processor.AddGameAction(new GameMessageGameAction(e), -1);
        }
        else if (e.id == SelroVan.GameEvents.GameEventType.UnitActionPointsAdded && gameUi != null)
        {
            gameUi.UnitRecievedActionPoints(((SelroVan.GameEvents.GameEventWithValue)e).value);
        }
    }

    private void OnGameReady(GameReadyEvent e)
    {
        ServerRequest.recievedTeam = e.team;
        if (e.teamsHumanity != null)
        {
            ServerRequest.recievedTeamsHumanity = e.teamsHumanity;
        }
        if (ServerRequest.precalculatedChallengeRewards != null)
        {
            // the challenges' rewards the server drew for the player: the victory screen counts them up
            _level.questEventManager.SetPrecalculatedChallengeRewarsdForUser(ServerRequest.account.id, ServerRequest.precalculatedChallengeRewards);
        }
        // The units of the board follow this event; the battle starts once they are in.
        _processor.AddGameAction(new CallFuncGameAction(ServerRequest.OnGameReady), -1);
    }

    private void OnSpawnedUnit(SpawnedUnitEvent e)
    {
        if (FindUnit(e.unitId) != null)
        {
            return;
        }
        ServerUnit serverUnit = _level.FindUnit(e.unitId) ?? AddServerUnit(e.unitId, e.unitDataId, e.team, e.unitLevel, e.cellI, e.cellJ);
        serverUnit.direction = (ServerUnit.Direction)e.direction;

        Unit prefab = System.Array.Find(unitPrefabs, p => p != null && p.dataId == e.unitDataId)
            ?? Resources.Load<Unit>("Units/" + e.unitDataId);
        if (prefab == null)
        {
            Debug.LogError("GameLogic: no prefab for unit data " + e.unitDataId);
            return;
        }
        Unit unit = ((GameObject)Instantiate(prefab.gameObject)).GetComponent<Unit>();
        AddUnit(unit, serverUnit, cellMap != null ? cellMap.GetCell(e.cellI, e.cellJ) : null);
    }

    private void OnSpawn(SpawnEvent e)
    {
        ServerUnit serverUnit = _level.FindUnit(e.unitId);
        // the event names the spawner by its index in the level, the scene by its quest object id
        SpawnerData data = _level.spawners[e.spawnerId];
        Spawner spawner = FindSpawner(data.questObjectId);
        Unit unit = spawner != null ? spawner.Spawn(e.unitIndex, e.unitId, e.cellIndex, e.cellI, e.cellJ) : null;
        if (serverUnit == null)
        {
            // the client's copy of the unit the level's Spawn made on the server
            int[] spawned = data.units[e.unitIndex];
            serverUnit = AddServerUnit(e.unitId, spawned[0], spawned[1], e.unitLevel, e.cellI, e.cellJ);
            serverUnit.direction = ServerUnit.Direction.Down;
        }
        if (unit != null && serverUnit != null)
        {
            AddUnit(unit, serverUnit, unit.GetCell());
        }
    }

    /// <summary>The client's copy of a unit the server brought onto the board, on its cell.</summary>
    private ServerUnit AddServerUnit(int unitId, int unitDataId, int team, int unitLevel, int cellI, int cellJ)
    {
        ServerUnit serverUnit = new ServerUnit(_level, unitId, unitDataId, team, ServerUnit.UnitType.Normal);
        serverUnit.unitLevel = unitLevel;
        serverUnit.SetCell(_level.map.GetCellData(cellI, cellJ));
        _level.units.Add(serverUnit);
        return serverUnit;
    }

    private void AddUnit(Unit unit, ServerUnit serverUnit, Cell cell)
    {
        _units.Add(unit);
        unit.Setup(serverUnit, cell);
    }

    private void OnUnitTurn(UnitTurnEvent e)
    {
        ServerRequest.unitTurnIndex = e.unitTurnIndex;
        foreach (ServerUnit u in _level.units)
        {
            if (!u.IsDead() && u.IsMovable())
            {
                u.ShiftEffort(e.effortChange);
            }
        }
        ServerUnit serverUnit = _level.FindUnit(e.unitId);
        // a resumed battle's turn goes on as saved: the unit's last turn is this one
        if (serverUnit.lastTurnIndex != e.unitTurnIndex)
        {
            serverUnit.StartTurn();
        }
        serverUnit.GetHand().Clear();
        serverUnit.AddCards(e.cardsInHand);

        if (_currentUnit != null && _currentUnit.GetHUD() != null)
        {
            _currentUnit.GetHUD().SetIsCurrentUnit(false);
        }
        _currentUnit = FindUnit(e.unitId);
        if (ServerRequest.isPvp && gameUi != null)
        {
            // the turn clock runs on the player's own turns, from the server's time once the client is ready
            gameUi.StopTimer();
            if (IsOurTeam(serverUnit.team))
            {
                gameUi.PrepareTimer(e.isAFK);
                ServerRequest.PlayerReadyForTurn();
            }
        }
        UpdateUnitsHUD();
        if (gameUi != null)
        {
            gameUi.UpdateUnitsQueue(e.unitsQueue);
            gameUi.SetUnit(_currentUnit);
            gameUi.ResetUnitUI();
        }
        if (_currentUnit == null)
        {
            return;
        }
        if (_currentUnit.GetHUD() != null)
        {
            _currentUnit.GetHUD().SetIsCurrentUnit(true);
        }
        _processor.AddGameAction(new CameraGameAction(_currentUnit.gameObject, true), -1);
        SetUnitControlsVisible(!_currentUnit.IsControllerByAi());
    }

    private void OnUnitChangedDirection(UnitChangedDirectionEvent e)
    {
        if (_currentUnit == null)
        {
            return;
        }
        _currentUnit.GetServerUnit().direction = e.direction;
        Quaternion rotation = _currentUnit.GetTransform().rotation;
        Utils.SetDirection(ref rotation, e.direction);
        _currentUnit.GetTransform().rotation = rotation;
    }

    /// <summary>
    /// Brings the client copy in step with a played card and, for another player's (or the AI's)
    /// card, plays it on the scene. ammo is the slot's ammo an overwatch shot leaves, -1 otherwise.
    /// </summary>
    private void OnCardUsed(CardUsedEvent e, int ammo)
    {
        ServerUnit user = _level.FindUnit(e.unitId);
        CardData card = e.cardId > 0 ? CardsDB.Get(e.cardId) : null;
        if (user == null || card == null)
        {
            return;
        }

        ServerUnit.EquipmentSlot[] slots = user.GetEquipment();
        bool fromSlot = e.cardIndex >= ServerUnit.MAX_HAND;
        switch ((CardAction)e.action)
        {
            case CardAction.Move:
                // The event has no facing: the player's own move already turned its unit, an AI
                // unit faces along its last step.
                CellData to = _level.map.GetCellData(e.targetI, e.targetJ);
                Unit mover = FindUnit(e.unitId);
                if (mover != null && !mover.IsControllerByAi())
                {
                    user.direction = Utils.GetDirection(mover);
                }
                else if (to != null && user.GetCell() != null && to != user.GetCell())
                {
                    user.direction = GameUtils.GetDirection(user.GetCell(), to);
                }
                user.SetCell(to);
                break;
            case CardAction.Use:
                if (e.qtePercent >= 0)
                {
                    user.AddRage(-100);
                }
                if (fromSlot && card.ammoType != AmmoType.Infinity)
                {
                    slots[e.cardIndex - ServerUnit.MAX_HAND].ammoCapacity--;
                }
                if (ammo >= 0)
                {
                    slots[e.equipSlotIndex].ammoCapacity = ammo;
                }
                break;
            case CardAction.Equip:
                if (slots[e.equipSlotIndex].card != null)
                {
                    user.GetDeck().Add(slots[e.equipSlotIndex].card);
                }
                slots[e.equipSlotIndex].card = card;
                slots[e.equipSlotIndex].ammoCapacity = card.ammoCapacity;
                break;
            case CardAction.Reload:
                slots[e.equipSlotIndex].ammoCapacity = slots[e.equipSlotIndex].card.ammoCapacity;
                break;
        }
        if (e.cardIndex >= 0 && !fromSlot && e.cardIndex < user.GetHand().Count)
        {
            user.GetHand().RemoveAt(e.cardIndex);
            if ((CardAction)e.action != CardAction.Equip)
            {
                user.GetDeck().Add(card);
            }
        }
        if (e.cardIndex >= 0 && ammo < 0)
        {
            user.UseAction(card);
        }
        if (e.useCardProcessor != null && e.useCardProcessor.actions != null)
        {
            foreach (SelroVan.Actions.Action action in e.useCardProcessor.actions)
            {
                action.SetDataFromParameters(_level);
                action.Use(_level);
            }
        }
        if (e.cardIndex >= 0 && ammo < 0)
        {
            // the client's quests re-check after a card as the server's do (the objectives)
            _level.SendGameEvent(new SelroVan.GameEvents.GameUnitEvent(SelroVan.GameEvents.GameEventType.UnitUseCard, user));
        }

        Unit unit = FindUnit(e.unitId);
        if (unit == null)
        {
            return;
        }
        if (unit.IsControllerByAi() || ammo >= 0)
        {
            AbstractLogic logic = CreateLogic((CardAction)e.action);
            _processor.StartLogic(logic);
            logic.Prepare(e, false);
        }
        else
        {
            UpdateUnitsHUD();
            if (gameUi != null && unit == _currentUnit)
            {
                gameUi.ResetUnitUI();
            }
        }
    }

    private void OnCardsDropped(CardsDroppedEvent e)
    {
        ServerUnit unit = _currentUnit.GetServerUnit();
        if (!_isDropSent)
        {
            DropFromHand(unit, e.cardsDroppedIndexes);
        }
        _isDropSent = false;
        unit.AddCards(e.cardsDrawed);
        unit.AddActionPoints(-1);
        UpdateUnitsHUD();
        if (gameUi != null && !_currentUnit.IsControllerByAi())
        {
            gameUi.ResetUnitUI();
            // the drop had hidden End turn while the cards were chosen
            gameUi.EnableEndTurn();
        }
    }

    private void OnUnitDied(CardUsedEvent e)
    {
        ServerUnit serverUnit = _level.FindUnit(e.unitId);
        if (serverUnit != null && !serverUnit.IsDead())
        {
            serverUnit.Kill(null);
        }
        if (serverUnit != null)
        {
            // the client's quests count the death as the server's do (the kill counter, the objectives)
            _level.SendGameEvent(new SelroVan.GameEvents.GameUnitEvent(SelroVan.GameEvents.GameEventType.UnitDied, serverUnit));
        }
        ShowDeath(FindUnit(e.unitId));
        if (e.cardId > 0)
        {
            OnCardUsed(e, -1);
        }
    }

    private void ShowDeath(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        if (unit.GetAnimation() != null)
        {
            unit.GetAnimation().Death();
        }
        if (unit.GetHUD() != null)
        {
            unit.GetHUD().SetStatsVisible(false);
        }
        if (gameUi != null)
        {
            gameUi.KillUnitInfoUI(unit);
        }
        if (unit.GetCell() != null)
        {
            unit.GetCell().isBusy = false;
        }
    }

    private void OnHeroRevived()
    {
        Unit hero = _units.Find(u => u.IsMainHero());
        if (hero == null)
        {
            return;
        }
        hero.GetServerUnit().Revive();
        if (hero.GetAnimation() != null)
        {
            hero.GetAnimation().Reset();
        }
        if (hero.GetHUD() != null)
        {
            // his death took his stats and his entries in the squad panel and the turn queue
            hero.GetHUD().OnUnitSetup();
            hero.GetHUD().SetStatsVisible(true);
        }
        if (hero.GetHealth() != null)
        {
            hero.GetHealth().Restore();
        }
        _gameEnded = false;
        _winnerTeam = -1;
        if (gameUi != null)
        {
            gameUi.HideLevelEnd();
        }
        if (_currentUnit != null && _currentUnit.IsControllerByAi())
        {
            // the AI unit that killed the hero goes on with its turn: the controls stay the player's
            SetUnitControlsVisible(false);
        }
        UpdateUnitsHUD();
    }

    private void OnGameEnded(int winnerTeam)
    {
        DeleteSave();
        _gameEnded = true;
        _winnerTeam = winnerTeam;
        if (gameUi != null && ServerRequest.isPvp)
        {
            gameUi.StopTimer();
            gameUi.HidePvpStartTimer();
        }
        if (gameUi != null)
        {
            gameUi.ShowLevelEnd(IsPlayerWinner());
        }
    }

    /// <summary>A local battle left by quitting the game is saved; the level's next load goes on from there.</summary>
    private void OnApplicationQuit()
    {
        if (ServerRequest.isOfflinePlay && !_gameEnded)
        {
            ServerRequest.SaveGame();
        }
    }

    private void DeleteSave()
    {
        if (!_gameFromSave)
        {
            return;
        }
        ServerRequest.DeleteSavedGame();
        _gameFromSave = false;
    }

    #endregion

    #region Player commands

    public void UseCard(int cardIndex, bool asMove)
    {
        if (!CanCommand())
        {
            return;
        }
        CardData card = _currentUnit.GetCardFromHand(cardIndex);
        AbstractLogic logic = CreateLogic(asMove || card.IsMove() ? CardAction.Move : CardAction.Use);
        _processor.StartLogic(logic);
        logic.Prepare(_currentUnit, card, cardIndex, true);
    }

    public void UseEquip(int slot)
    {
        if (!CanCommand())
        {
            return;
        }
        var logic = new UseCardLogic();
        _processor.StartLogic(logic);
        logic.PrepareEquip(_currentUnit, slot, true);
    }

    public void EquipCard(int cardIndex, int slot, bool reload)
    {
        if (!CanCommand())
        {
            return;
        }
        var logic = new EquipOrReloadLogic();
        _processor.StartLogic(logic);
        logic.Prepare(_currentUnit, _currentUnit.GetCardFromHand(cardIndex), cardIndex, true);
        logic.SetSlotIndex(slot, reload);
    }

    public void DropCards(int[] cardIndexes)
    {
        if (CanCommand())
        {
            ServerRequest.DropCards(cardIndexes);
            // the HUD slides the hand as it is after the drop (GameUI.CardsRemoved): the cards go now, the drawn ones
            // come with the server's answer
            DropFromHand(_currentUnit.GetServerUnit(), cardIndexes);
            _isDropSent = true;
        }
    }

    /// <summary>As on the server: the dropped cards' effort is added and they leave the hand.</summary>
    private static void DropFromHand(ServerUnit unit, int[] cardIndexes)
    {
        foreach (int n in cardIndexes)
        {
            unit.AddEffort(unit.GetHand()[n].effort);
        }
        unit.DropCardsFromHand(cardIndexes);
    }

    public void PassTurn()
    {
        if (!CanCommand())
        {
            return;
        }
        CancelCurrentLogic();
        SetUnitControlsVisible(false);
        ServerRequest.EndTurn();
    }

    public void AbortGame()
    {
        _events.Clear();
        ServerRequest.AbortGame();
    }

    public bool CancelCurrentLogic()
    {
        return _processor.Cancel();
    }

    public bool StopCurrentLogic()
    {
        return _processor.Stop();
    }

    private bool CanCommand()
    {
        return !_gameEnded && _currentUnit != null && !_currentUnit.IsControllerByAi() && _processor.GetLogic() == null;
    }

    private static AbstractLogic CreateLogic(CardAction action)
    {
        switch (action)
        {
            case CardAction.Move: return new MoveLogic();
            case CardAction.Equip:
            case CardAction.Reload: return new EquipOrReloadLogic();
            default: return new UseCardLogic();
        }
    }

    #endregion

    #region Queries

    public LevelData GetLevel()
    {
        return _level;
    }

    public LogicProcessor GetLogicProcessor()
    {
        return _processor;
    }

    public bool LogicProcessorIsWorking()
    {
        return _processor != null && _processor.IsWorking();
    }

    public CameraMovement GetCameraMovement()
    {
        return cameraMovement;
    }

    public CellMap GetCellMap()
    {
        return cellMap;
    }

    public Unit GetCurrentUnit()
    {
        return _currentUnit;
    }

    /// <summary>The target chosen by the running card logic, if any.</summary>
    public Unit GetCurrentTarget()
    {
        var logic = _processor.GetLogic() as UseCardLogic;
        return logic != null ? logic.GetTarget() : null;
    }

    public List<Unit> GetUnits()
    {
        return _units;
    }

    public Unit FindUnit(int id)
    {
        return _units.Find(u => u != null && u.id == id);
    }

    public Spawner FindSpawner(int questObjectId)
    {
        return System.Array.Find(FindObjectsOfType<Spawner>(), s => s.questObjectId == questObjectId);
    }

    public bool IsOurTeam(int team)
    {
        return team == ServerRequest.recievedTeam;
    }

    public bool IsPlayerWinner()
    {
        return _gameEnded && IsOurTeam(_winnerTeam);
    }

    public bool IsGameFromSave()
    {
        return _gameFromSave;
    }

    /// <summary>The cell tapped this frame (through the main camera), or null.</summary>
    public Cell GetClickedCell()
    {
        if (_clickFrame == Time.frameCount)
        {
            return _clickedCell;
        }
        _clickFrame = Time.frameCount;
        _clickedCell = null;
        InputManager input = InputManager.Instance();
        Camera camera = cameraMovement != null && cameraMovement.mainCamera != null ? cameraMovement.mainCamera : Camera.main;
        if (input != null && cellMap != null && input.IsClicked())
        {
            _clickedCell = cellMap.FindCell(input.GetPosition(), camera);
        }
        return _clickedCell;
    }

    #endregion

    #region Scene

    public void SendEvent(Events eventId, object args)
    {
        _processor.SendEvent(eventId, args);
    }

    /// <summary>
    /// Moves the camera to the object. remember makes it the object the unit cycling starts from;
    /// rotate turns the camera to the object's facing; highlight flashes its unit highlight.
    /// </summary>
    public void CenterCameraOnObject(GameObject obj, bool force, bool dropVelocity, bool remember = true, bool rotate = false, bool highlight = false)
    {
        if (obj == null || cameraMovement == null)
        {
            return;
        }
        cameraMovement.MoveTo(obj, force, dropVelocity);
        if (rotate)
        {
            cameraMovement.Rotate(obj.transform.rotation.eulerAngles.y, false, force);
        }
        if (remember)
        {
            lastCenterCameraOnObject = obj;
        }
        UnitHUD hud = highlight ? obj.GetComponent<UnitHUD>() : null;
        if (hud != null)
        {
            hud.SetHighlightVisible(true);
        }
    }

    /// <summary>Shows or hides the player's controls; true when the controls changed.</summary>
    public bool SetUnitControlsVisible(bool visible, bool hideGameSpeedButton = false)
    {
        return gameUi != null && gameUi.SetControlsVisible(visible, hideGameSpeedButton);
    }

    /// <summary>After a card logic of the player's unit its controls come back (an equip hides them).</summary>
    public void OnLogicEnded()
    {
        if (!_gameEnded && _currentUnit != null && !_currentUnit.IsControllerByAi() && gameUi != null && !gameUi.IsUnitControlsVisible())
        {
            SetUnitControlsVisible(true);
        }
    }

    public void SetUnitsHighlightVisible(bool visible)
    {
        foreach (Unit unit in _units)
        {
            if (unit != null && unit.GetHUD() != null)
            {
                unit.GetHUD().SetHighlightVisible(visible && unit == _currentUnit);
            }
        }
    }

    public void SetUnitsStatsVisible(bool visible)
    {
        foreach (Unit unit in _units)
        {
            if (unit != null && unit.GetHUD() != null)
            {
                unit.GetHUD().SetStatsVisible(visible && !unit.IsDead());
            }
        }
    }

    public void UpdateUnitsHUD()
    {
        foreach (Unit unit in _units)
        {
            if (unit == null || unit.GetServerUnit() == null)
            {
                continue;
            }
            if (unit.GetHealth() != null)
            {
                unit.GetHealth().SetHealth(unit.GetServerUnit().maxHealth, unit.GetServerUnit().health);
            }
            unit.UpdateHUD();
        }
        if (gameUi != null && _currentUnit != null)
        {
            UpdateRageProgress(_currentUnit);
        }
    }

    public void UpdateRageProgress(Unit unit)
    {
        if (gameUi != null && unit != null && unit.GetServerUnit() != null)
        {
            gameUi.SetRageProgress(unit.GetServerUnit().GetRagePercent());
        }
    }

    public void ResetGameSpeed(bool withEffect)
    {
        if (gameUi != null)
        {
            gameUi.ResetSpeed(withEffect);
        }
    }

    #endregion
}
