/*
 * Camera action that either moves the camera to a point or plays a camera track on a transform,
 * optionally hiding unit controls and stats while it runs. It is a small state machine. Prepare
 * starts the move and hides UI, and WaitEnd polls until the camera stops. Track mode then restores
 * the camera transform and waits again in WaitRestore. Finish restores the hidden UI and can show
 * the team-turn popup. Without a CameraMovement the state stays None and the action ends on its
 * first update.
 */
using UnityEngine;

public class CameraGameAction : AbstractGameAction
{
    private enum Type
    {
        MoveToPosition,
        PlayTrack
    }

    private enum State
    {
        None,
        Prepare,
        WaitEnd,
        WaitRestore,
    }

    private CameraMovement _cameraMovement;
    private Type _type;

    private Vector3 _position;
    private Transform _transform;
    private int _trackId;

    private State _state;

    private bool _hideUI;
    private bool _hideStats;

    private bool _playTurnEffect;

    private CameraGameAction(Type type, bool playTurnEffect = false)
    {
        _cameraMovement = SingletonOneScene<GameLogic>.Instance().GetCameraMovement();
        _type = type;

        _playTurnEffect = playTurnEffect;

        if (_cameraMovement != null)
        {
            _state = State.Prepare;
        }
    }

    /// <summary>
    /// Only the object's position at construction is used; later movement of the object is ignored.
    /// </summary>
    public CameraGameAction(GameObject obj, bool playTurnEffect = false) : this(Type.MoveToPosition, playTurnEffect)
    {
        _position = obj.transform.position;
    }

    public CameraGameAction(Vector3 position) : this(Type.MoveToPosition)
    {
        _position = position;
    }

    public CameraGameAction(Transform transform, int trackId) : this(Type.PlayTrack)
    {
        _transform = transform;
        _trackId = trackId;
    }

    /// <summary>
    /// SetHideUI and SetHideStats take effect only if called before the first OnUpdate, because
    /// Prepare reads both flags then.
    /// </summary>
    public void SetHideUI(bool val)
    {
        _hideUI = val;
    }

    public void SetHideStats(bool val)
    {
        _hideStats = val;
    }

    protected override bool OnUpdate()
    {
        var isWorking = true;

        switch (_state)
        {
            case State.None:
                isWorking = false;
                break;

            case State.Prepare:
                Prepare();
                break;

            case State.WaitEnd:
                if (!_cameraMovement.IsMove())
                {
                    if (_type == Type.PlayTrack)
                    {
                        _cameraMovement.RestoreTransform(true);
                        _state = State.WaitRestore;
                    }
                    else
                    {
                        Finish();
                        isWorking = false;
                    }
                }

                break;

            case State.WaitRestore:
                if (!_cameraMovement.IsMove())
                {
                    Finish();
                    isWorking = false;
                }

                break;
        }

        return isWorking;
    }

    private void Prepare()
    {
        switch (_type)
        {
            case Type.MoveToPosition:
                _cameraMovement.MoveTo(_position, false, true);
                break;

            case Type.PlayTrack:
                _cameraMovement.StartTrackMove(new[] {_transform}, _trackId);
                break;
        }

        if (_hideUI)
        {
            // The flag is overwritten with SetUnitControlsVisible's result, so Finish re-shows
            // controls only when this call returned true.
            _hideUI = SingletonOneScene<GameLogic>.Instance().SetUnitControlsVisible(false, false);
            SingletonOneScene<GameLogic>.Instance().ResetGameSpeed(true);
        }

        if (_hideStats)
        {
            SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(false);
        }

        _state = State.WaitEnd;
    }

    private void Finish()
    {
        _state = State.None;

        // The turn popup needs both the game UI and a current unit; if either is missing it is
        // skipped.
        if (_playTurnEffect && SingletonOneScene<GameLogic>.Instance().gameUi != null && SingletonOneScene<GameLogic>.Instance().GetCurrentUnit() != null)
        {
            SingletonOneScene<GameLogic>.Instance().gameUi.ShowPopupTeamTurnFx(SingletonOneScene<GameLogic>.Instance().GetCurrentUnit().team);
        }

        if (_hideUI)
        {
            SingletonOneScene<GameLogic>.Instance().SetUnitControlsVisible(true, false);
        }

        if (_hideStats)
        {
            SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(true);
        }
    }
}
