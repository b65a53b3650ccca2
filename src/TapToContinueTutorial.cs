/*
 * Shows messages one after another, each with its collider enabled, and advances when the current
 * one is no longer visible. It ends when the index reaches the message count or when there are no
 * messages.
 */
using UnityEngine;

public class TapToContinueTutorial : AbstractTutorial
{
	public GameObject startWhenObjectVisible;

	protected int _currentMessage;

	protected override bool NeedStartTutorial()
	{
		if (!base.NeedStartTutorial())
		{
			return false;
		}
		// Without an object to wait for, only the base condition applies.
		return startWhenObjectVisible == null ||
			startWhenObjectVisible.activeInHierarchy;
	}

	protected override void OnPrepare()
	{
		_currentMessage = 0;
		ShowCurrentMessage();
	}

	protected override void OnProcess()
	{
		if (!IsMessageVisible(_currentMessage))
		{
			_currentMessage++;
			ShowCurrentMessage();
		}
	}

	protected override bool NeedEndTutorial()
	{
		return messages == null || _currentMessage >= messages.Count;
	}

	protected override void OnEnd()
	{

	}

	protected void ShowCurrentMessage()
	{
		ShowMessage(_currentMessage);
		EnableMessageCollider(_currentMessage);
	}
}
