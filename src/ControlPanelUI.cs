/*
 * Shows or hides the in-game control panel with its grid and haste-AI buttons, forwards their
 * clicks to SettingsUI, and rotates the game camera by a fixed angle in either direction. The
 * requested visibility is kept in _showControlPanel, so OnControlPanelShown can hide the panel
 * again when it was asked to stay hidden.
 */
using UnityEngine;

public class ControlPanelUI : MonoBehaviour
{
	[SerializeField] private GameButtonUI gridButton;
	[SerializeField] private GameButtonUI hasteAIButton;
	[SerializeField] private GameObject controlPanel;
	[SerializeField] private float cameraRotateAngle;

	private bool _showControlPanel;

	public void OnGridButtonClick()
	{
		SettingsUI.OnGridButtonClick(gridButton);
	}
	
	public void OnHasteAIButtonClick()
	{
		SettingsUI.OnHasteAIButtonClick(hasteAIButton);
	}

	public void ShowControlPanel()
	{
		SetControlPanelVisible(true);
	}

	public void HideControlPanel()
	{
		SetControlPanelVisible(false);
	}
	
	private void SetControlPanelVisible( bool visible )
	{
		_showControlPanel = visible;
		
		UIUtils.SetActive(controlPanel, visible);
		UIUtils.SetActive(gridButton.gameObject, visible);
		UIUtils.SetActive(hasteAIButton.gameObject, visible);
		
		// Button highlights reflect the current SettingsUI state each time the panel is shown.
		if (visible && gridButton != null)
		{
			gridButton.SetHighlight(SettingsUI.IsVisibleGrid());
		}
		
		if (visible && hasteAIButton != null)
		{
			hasteAIButton.SetHighlight(SettingsUI.IsHasteAI());
		}
	}

	/// <summary>
	/// Left rotates by +cameraRotateAngle and right by its negative; nothing happens while
	/// GameLogic has no camera movement.
	/// </summary>
	public void OnCameraRotateLeftClick()
	{
		if (SingletonOneScene<GameLogic>.Instance().GetCameraMovement() != null)
		{
			SingletonOneScene<GameLogic>.Instance().GetCameraMovement().Rotate(cameraRotateAngle);
		}
	}

	public void OnCameraRotateRightClick()
	{
		if (SingletonOneScene<GameLogic>.Instance().GetCameraMovement() != null)
		{
			SingletonOneScene<GameLogic>.Instance().GetCameraMovement().Rotate(-cameraRotateAngle);
		}
	}

	public void OnControlPanelShown()
	{
		if (!_showControlPanel)
		{
			SetControlPanelVisible(false);
		}
	}
}
