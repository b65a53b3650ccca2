/*
 * Action that counts its delay down by frame time, then invokes the stored delegate once and ends.
 */
using System;
using UnityEngine;

public class CallFuncGameAction : AbstractGameAction
{
    private Action _function;
    private float _delay;

    public CallFuncGameAction(Action function, float delay = 0f)
    {
        _function = function;
        _delay = delay;
    }

    protected override bool OnUpdate()
    {
        _delay -= Time.deltaTime;
        if (_delay > 0f) return true;

        _function();

        return false;
    }
}
