/*
 * Shows the time left until a stored end time and hides the timer once that time passes or display
 * is turned off.
 */
using UnityEngine;


public class CooldownUI : MonoBehaviour
{
	public GameObject timeContainer;
	public UILabel timeLabel;
	public UISprite timeIcon;

	private bool _isUpdatingRestTime;
	private long _timeWhenIsOver;

	private bool _needShowRestTimer = true;

	public void SetTimeWhenIsOver( long t )
	{
		_timeWhenIsOver = t;
	}

	public void SetIsUpdating( bool updating )
	{
		_isUpdatingRestTime = updating;
	}

	public void SetNeedShowRestTimer( bool needShow )
	{
		_needShowRestTimer = needShow;
	}
	
	/// <summary>
	/// Without forceUpdate this runs only while updating is on. For end time 100 and now 40, 60 is
	/// shown and updating continues; at or past the end the container hides and updating stops.
	/// </summary>
	public void UpdateTime( bool forceUpdate = false )
	{
		if (!forceUpdate && !_isUpdatingRestTime)
			return;
		
		long now = GameUtils.CurrentTime();

		long time = _timeWhenIsOver - now;
		if (time > 0 && _needShowRestTimer)
		{
			UIUtils.SetActive(timeContainer, true);
			UIUtils.UpdateTimeLabel(timeLabel, timeIcon, time, true);
			_isUpdatingRestTime = true;
		}
		else
		{
			UIUtils.SetActive(timeContainer, false);
			_isUpdatingRestTime = false;
		}
	}
}
