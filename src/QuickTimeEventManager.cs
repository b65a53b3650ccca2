using UnityEngine;

/// <summary>
/// Runs the tap challenge of a rage attack: shows the QuickTimeEventUI and keeps the reached bonus
/// percent (0-100) once its time is up.
/// </summary>
public class QuickTimeEventManager : SingletonOneScene<QuickTimeEventManager>
{
    public QuickTimeEventUI ui;
    public float maxPercent = 200f;
    public float duration = 3f;

    private bool _running;
    private int _result = -1;

    /// <summary>Starts a challenge; without a UI it ends at once with no bonus.</summary>
    public void StartQuickTimeEvent()
    {
        _result = -1;
        _running = ui != null;
        if (_running)
        {
            ui.Prepare(maxPercent, duration);
        }
        else
        {
            _result = 0;
        }
    }

    public void OnQuickTimeEventEnd(float percent)
    {
        _result = Mathf.RoundToInt(percent);
        _running = false;
        if (ui != null)
        {
            ui.Unpause();
        }
    }

    public bool IsRunning()
    {
        return _running;
    }

    /// <summary>The bonus percent of the last challenge, -1 while none has ended.</summary>
    public int GetResult()
    {
        return _result;
    }
}
