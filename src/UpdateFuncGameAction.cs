/*
 * Calls the given function each update and keeps running while it returns true.
 */
using System;

public class UpdateFuncGameAction : AbstractGameAction
{
    private Func<bool> _updateFunction;

    public UpdateFuncGameAction(Func<bool> updateFuction)
    {
        _updateFunction = updateFuction;
    }

    protected override bool OnUpdate()
    {
        return _updateFunction();
    }
}
