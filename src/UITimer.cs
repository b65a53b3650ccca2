/*
 * Shows a countdown as hours:minutes:seconds, recomputed every frame from the start time and
 * duration given to Show.
 */
using System;
using UnityEngine;

// Стандартный таймер
public class UITimer : MonoBehaviour
{
    public UILabel label;

    private long _startTime;
    private int _timeLeft;

    public void Show(long startTime, int timeLeft)
    {
        _startTime = startTime;
        _timeLeft = timeLeft;
        gameObject.SetActive(true);
    }

    public void Update()
    {
        // Clamped at zero. With 3725 seconds left, the label reads 01:02:05.
        int timeLeft = Math.Max(0, (int)(_timeLeft - (GameUtils.CurrentTime()/1000 - _startTime)));

        label.text = String.Format("{0:00}:{1:00}:{2:00}", timeLeft/3600, timeLeft%3600/60, timeLeft%3600%60);
    }

    public long GetStartTimer()
    {
        return _startTime;
    }
}
