/*
 * Subtracts frame time from the duration each update and ends once it reaches zero or below.
 */
using UnityEngine;

public class TimerGameAction : AbstractGameAction
{
    private float _duration;

    public TimerGameAction(float duration)
    {
        _duration = duration;
    }

    protected override bool OnUpdate()
    {
        _duration -= Time.deltaTime;
        return _duration > 0f;
    }
}
