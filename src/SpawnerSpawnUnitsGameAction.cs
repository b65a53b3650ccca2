/*
 * Passable action that applies a batch of spawn events and can play a camera presentation of the
 * new units. The presentation needs the spawner to request a track or spawn animation and combat
 * camera zoom to be on. The first update applies every event through the game logic and collects
 * the unit ids. ShowUnitsController then runs each update until it reports done, with unit stats
 * hidden meanwhile. A null or empty list leaves the state None, so the action ends on its first
 * update.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan.Events;
using SelroVan.GameData;

public class SpawnerSpawnUnitsGameAction : AbstractGameAction
{
    private enum State
    {
        None,
        Spawn,
        UpdateSpawnCamera
    }

    private List<SpawnEvent> _spawnEvents;
    private State _state;
    private ShowUnitsController _showUnitsController;

    public SpawnerSpawnUnitsGameAction(List<SpawnEvent> spawnEvents)
    {
        _spawnEvents = spawnEvents;

        if (_spawnEvents != null && _spawnEvents.Count > 0)
        {
            _state = State.Spawn;
        }

        SetPassable(true);
    }

    protected override bool OnUpdate()
    {
        var isWorking = true;

        switch (_state)
        {
            case State.None:
                isWorking = false;
                break;

            case State.Spawn:
                SpawnUnits();
                break;

            case State.UpdateSpawnCamera:
                isWorking = _showUnitsController.Update();
                if (!isWorking)
                {
                    SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(true);
                    _state = State.None;
                }

                break;
        }

        return isWorking;
    }

    private void SpawnUnits()
    {
        var spawnedUnitIds = new List<int>();
        var levelData = SingletonOneScene<GameLogic>.Instance().GetLevel();

        // The spawner of the first event is used for the whole batch.
        var spawnerData = levelData.spawners[_spawnEvents[0].spawnerId];
        var spawner = SingletonOneScene<GameLogic>.Instance()
            .FindSpawner(spawnerData.questObjectId);

        foreach (var spawnEvent in _spawnEvents)
        {
            SingletonOneScene<GameLogic>.Instance().OnServerEvent(spawnEvent, true);
            spawnedUnitIds.Add(spawnEvent.unitId);
        }

        _state = State.None;

        // Without a presentation the state stays None and the action ends on the next update.
        if (spawner.playTrackOnSpawn || spawner.playSpawnAnimation)
        {
            if (SettingsUI.IsCombatCameraZoom())
            {
                _showUnitsController = new ShowUnitsController();
                _showUnitsController.Init(spawnedUnitIds, spawner.playTrackOnSpawn, spawner.playSpawnAnimation);

                SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(false);
                _state = State.UpdateSpawnCamera;
            }
        }
    }
}
