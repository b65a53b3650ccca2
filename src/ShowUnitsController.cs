/*
 * Collects the units found for the given ids, then starts a camera track over them, their spawn
 * animation, or both. After that the controller is polled every frame. Init must come before
 * Update. Update reports true while the camera is still moving or, when animation was asked for,
 * while any collected unit is still spawning.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows freshly spawned units: a camera track over them and/or their spawn animation. Update
/// reports true while either still plays.
/// </summary>
public class ShowUnitsController
{
    private const int SPAWN_TRACK_ID = 0;

    private readonly List<Unit> _units = new List<Unit>();
    private CameraMovement _camera;
    private bool _playAnimation;

    public void Init(List<int> unitIds, bool playTrack, bool playAnimation)
    {
        GameLogic logic = GameLogic.Instance();
        foreach (int id in unitIds)
        {
            Unit unit = logic.FindUnit(id);
            if (unit != null)
            {
                _units.Add(unit);
            }
        }
        _playAnimation = playAnimation;
        // Ids that match no unit are dropped. If none are left, nothing starts, and Update reports
        // false because _camera stays null.
        if (_units.Count == 0)
        {
            return;
        }

        _camera = playTrack ? logic.GetCameraMovement() : null;
        if (_camera != null)
        {
            Transform[] points = _units.ConvertAll(u => u.GetTransform()).ToArray();
            UnitAnimation animation = _units[0].GetAnimation();
            // The track uses the first unit's animation type, or Default when that unit has no
            // animation. The last flag is true only when exactly one unit is shown.
            _camera.StartShowTrackMove(points, SPAWN_TRACK_ID,
                animation != null ? animation.unitType : UnitAnimation.UnitType.Default, _units.Count == 1);
        }
        if (playAnimation)
        {
            foreach (Unit unit in _units)
            {
                if (unit.GetAnimation() != null)
                {
                    unit.GetAnimation().Spawn();
                }
            }
        }
    }

    public bool Update()
    {
        bool working = _camera != null && _camera.IsMove();
        if (_playAnimation)
        {
            working |= _units.Exists(u => u != null && u.GetAnimation() != null && u.GetAnimation().IsSpawn());
        }
        return working;
    }
}
