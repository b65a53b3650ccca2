using UnityEngine;

/// <summary>
/// Cinematic camera shots of the battle: an attack close-up around the units involved, or a track
/// over a list of points. The shot places the camera behind and above its focus, turned by the
/// attack angle (and to the damage side in x-ray), and ends after its duration.
/// </summary>
public class CameraMecanimMovement : MonoBehaviour
{
    public float attackDuration = 2f;
    public float qteExtraDuration = 3f;
    public float foeDeadExtraDuration = 1f;
    public float xRayExtraDuration = 1.5f;
    public float trackPointDuration = 1.5f;
    public float distance = 6f;
    public float height = 2.5f;
    /// <summary>Distance factor for shots of big enemies (every type but Default).</summary>
    public float bigEnemyDistanceScale = 1.6f;

    private Vector3[] _points = new Vector3[0];
    private Camera _camera;
    private float _duration;
    private float _timer;
    private bool _playing;
    private bool _isTrack;
    private float _angle;
    private float _distance;
    private bool _foeDead;
    private bool _xRay;
    private int _damageSide;

    public void SetRotationAngle(float angle)
    {
        _angle = angle;
    }

    public void Prepare(Unit[] units, bool foeDead, bool qte)
    {
        _points = new Vector3[units.Length];
        for (int i = 0; i < units.Length; i++)
        {
            _points[i] = units[i].GetTransform().position;
        }
        _isTrack = false;
        Reset(attackDuration + (qte ? qteExtraDuration : 0f));
        SetParamFoeDead(foeDead);
    }

    public void Prepare(Transform[] positions, int trackId, bool oneEnemy = false)
    {
        _points = new Vector3[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            _points[i] = positions[i].position;
        }
        _isTrack = true;
        Reset(trackPointDuration * (oneEnemy ? 1 : Mathf.Max(1, positions.Length)));
    }

    public void SetEnemyUnitType(UnitAnimation.UnitType unitType)
    {
        _distance = unitType == UnitAnimation.UnitType.Default ? distance : distance * bigEnemyDistanceScale;
    }

    /// <summary>A foe's death lengthens the shot once.</summary>
    public void SetParamFoeDead(bool dead)
    {
        if (dead && !_foeDead)
        {
            _duration += foeDeadExtraDuration;
        }
        _foeDead = dead;
    }

    public void SetParamXRayAndDamageSide(bool xRay, int damageSide)
    {
        if (xRay && !_xRay)
        {
            _duration += xRayExtraDuration;
        }
        _xRay = xRay;
        _damageSide = damageSide;
    }

    public void Play(Camera camera)
    {
        _camera = camera;
        _timer = 0f;
        _playing = _camera != null && _points.Length > 0;
        if (_playing)
        {
            Apply(0f);
        }
    }

    public bool IsEnd()
    {
        return !_playing;
    }

    private void Reset(float duration)
    {
        _duration = duration;
        _distance = distance;
        _foeDead = false;
        _xRay = false;
        _damageSide = 0;
    }

    private void Update()
    {
        if (!_playing)
        {
            return;
        }
        _timer += Time.deltaTime;
        if (_timer >= _duration)
        {
            _playing = false;
            return;
        }
        Apply(_timer / _duration);
    }

    /// <summary>Focus: the middle of an attack's units, or the track point reached by time t.</summary>
    private void Apply(float t)
    {
        Vector3 focus = Vector3.zero;
        if (_isTrack)
        {
            focus = _points[Mathf.Min(_points.Length - 1, (int)(t * _points.Length))];
        }
        else
        {
            foreach (Vector3 p in _points)
            {
                focus += p;
            }
            focus /= _points.Length;
        }
        float yaw = _angle + (_xRay ? Utils.ConvertDamageSideToAngle(_damageSide) : 0f);
        Transform cam = _camera.transform;
        cam.position = focus + Quaternion.Euler(0, yaw, 0) * new Vector3(0, height, -_distance);
        cam.LookAt(focus);
    }
}
