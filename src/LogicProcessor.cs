using System.Collections.Generic;
using SelroVan.Events;
using SelroVan.Operations;

/// <summary>
/// Runs the battle's queued game actions (camera moves, spawns, messages, ...) and the card logic
/// the player or a server event started. A queued action holds the logic back unless it is
/// passable; parallel actions run next to the one at the head.
/// </summary>
public class LogicProcessor
{
    private readonly List<AbstractGameAction> _actions = new List<AbstractGameAction>();
    private readonly List<AbstractLogic> _inputLocks = new List<AbstractLogic>();
    private readonly CameraMovement _camera;
    private AbstractLogic _logic;

    public LogicProcessor(CameraMovement camera)
    {
        _camera = camera;
    }

    /// <summary>
    /// Queues an action at the given place: -1 at the end (before the actions kept last), 0 runs
    /// it next.
    /// </summary>
    public void AddGameAction(AbstractGameAction action, int position)
    {
        int end = _actions.FindIndex(a => a.alwaysLast);
        if (end < 0 || action.alwaysLast)
        {
            end = _actions.Count;
        }
        _actions.Insert(position < 0 || position > end ? end : position, action);
    }

    public void StartLogic(AbstractLogic logic)
    {
        _logic = logic;
    }

    public AbstractLogic GetLogic()
    {
        return _logic;
    }

    public bool IsWorking()
    {
        return _logic != null || _actions.Exists(a => !a.isPassable);
    }

    public void Update()
    {
        // Leading parallel actions run together with the first other action.
        for (int i = 0; i < _actions.Count; i++)
        {
            AbstractGameAction action = _actions[i];
            bool parallel = action.isParallel;
            if (!action.Update())
            {
                _actions.RemoveAt(i--);
            }
            if (!parallel)
            {
                break;
            }
        }

        if (_logic == null || _actions.Exists(a => !a.isPassable))
        {
            return;
        }
        _logic.Update();
        if (_logic.IsEnd())
        {
            EndLogic();
        }
    }

    /// <summary>Drops the running logic if it allows it; true when it did.</summary>
    public bool Cancel()
    {
        if (_logic == null || !_logic.CanBeCanceled())
        {
            return false;
        }
        EndLogic();
        return true;
    }

    /// <summary>Asks the running logic to stop at its next safe point; true when it can.</summary>
    public bool Stop()
    {
        if (_logic == null || !_logic.CanBeStopped())
        {
            return false;
        }
        _logic.Stop();
        return true;
    }

    public void SendEvent(GameLogic.Events eventId, object args)
    {
        if (_logic != null)
        {
            _logic.OnEvent(eventId, args);
        }
    }

    public void OnServerResponse(AbstractResponse response)
    {
        if (_logic != null)
        {
            _logic.OnServerResponse(response);
        }
    }

    public void OnServerEvent(AbstractEvent e)
    {
        if (_logic != null)
        {
            _logic.OnServerEvent(e);
        }
    }

    /// <summary>Camera input stays locked while any logic holds a lock.</summary>
    public void SetCameraInputLock(AbstractLogic logic, bool locked)
    {
        if (locked && !_inputLocks.Contains(logic))
        {
            _inputLocks.Add(logic);
        }
        if (!locked)
        {
            _inputLocks.Remove(logic);
        }
        if (_camera != null)
        {
            _camera.SetLockInput(_inputLocks.Count > 0);
        }
    }

    private void EndLogic()
    {
        AbstractLogic logic = _logic;
        _logic = null;
        logic.Clear();
        SetCameraInputLock(logic, false);
        if (GameLogic.Instance().gameUi != null)
        {
            GameLogic.Instance().gameUi.LogicEnded();
        }
        GameLogic.Instance().OnLogicEnded();
    }
}
