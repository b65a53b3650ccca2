/*
 * Shows message 0 and waits for a click on one button. A ButtonReference is resolved to its
 * instance, and an instance without a Collider is resolved to its GameButtonUI resize collider.
 * The tutorial ends on that click, or at once for an end-turn confirmation that is disabled in
 * settings.
 */
using UnityEngine;

public class PressButtonTutorial : AbstractTutorial
{
	public GameObject button;
	public bool isEndTurnConfirmation;
	protected bool _buttonClicked;

	protected override bool NeedStartTutorial()
	{
		// && binds tighter than ||, so a disabled end-turn confirmation starts the tutorial even
		// when the base condition fails.
		return base.NeedStartTutorial() && button.activeInHierarchy ||
			isEndTurnConfirmation && !SettingsUI.IsShowEndTurnConfirmation();
	}

	protected override void OnPrepare()
	{
		ButtonReference reference = button.GetComponent<ButtonReference>();
		if (reference != null)
		{
			button = reference.instance.gameObject;
			if (button.GetComponent<Collider>() == null)
			{
				GameButtonUI btnUI = button.GetComponent<GameButtonUI>();
				if (btnUI != null && btnUI.colliderToResize != null)
				{
					button = btnUI.colliderToResize.gameObject;
				}
			}
		}
		UICamera.genericEventHandler = gameObject;
		UICamera.fixedInputHandler = button;

		ShowMessage(0);
	}

	protected override void OnProcess()
	{

	}

	protected override bool NeedEndTutorial()
	{
		if (isEndTurnConfirmation && !SettingsUI.IsShowEndTurnConfirmation())
		{
			_buttonClicked = true;
		}
		return _buttonClicked;
	}

	protected override void OnEnd()
	{
		UICamera.genericEventHandler = null;
		UICamera.fixedInputHandler = null;
	}

	void OnClick()
	{
		// Compares against the button as resolved in OnPrepare.
		if (UICamera.lastObjectThatReceivedMessage == button)
		{
			_buttonClicked = true;
		}
	}
}
