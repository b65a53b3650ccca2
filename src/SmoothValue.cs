using System;
using UnityEngine;

/// <summary>
/// A number that moves to its target over a duration; every frame of the move reports the current value (a target
/// equal to the value is reported too).
/// </summary>
public class SmoothValue : MonoBehaviour
{
    public float duration = 0.5f;

    private Action<float> _onChange;
    float _from, _current, _target, _time = float.MaxValue;

    public void Init(Action<float> onChange)
    {
        _onChange = onChange;
    }

    /// <summary>Stops any move and puts the value at zero.</summary>
    public void Reset()
    {
        _from = _current = _target = 0f;
        _time = duration;
    }

    /// <summary>Puts the value here at once (no report); a later target is reached from here.</summary>
    public void SetStartValue(float value)
    {
        _from = _current = _target = value;
        _time = duration;
    }

    /// <summary>Starts a move from the current value.</summary>
    public void SetTargetValue(float value)
    {
        _from = _current;
        _target = value;
        _time = 0f;
    }

    public float GetCurrentValue()
    {
        return _current;
    }

    public float GetTargetValue()
    {
        return _target;
    }

    public bool IsEnd()
    {
        return _current == _target;
    }

    private void Update()
    {
        if (_time >= duration && _current == _target)
        {
            return;
        }
        _time += Time.deltaTime;
        _current = _time >= duration ? _target : Mathf.Lerp(_from, _target, _time / duration);
        if (_onChange != null)
        {
            _onChange(_current);
        }
    }
}
