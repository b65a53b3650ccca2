using UnityEngine;

/// <summary>
/// Speeds the game up while an AI unit has the turn, when "haste AI" is on in the settings.
/// SetDirty makes it re-read the setting on the next frame.
/// </summary>
public class AIHasteManager : SingletonOneScene<AIHasteManager>
{
    public GameSpeed gameSpeed;

    private bool _dirty = true;
    private bool _aiTurn;
    private bool _haste;

    public void SetDirty()
    {
        _dirty = true;
    }

    private void Update()
    {
        Unit unit = GameLogic.IsExists() ? GameLogic.Instance().GetCurrentUnit() : null;
        bool aiTurn = unit != null && unit.IsControllerByAi();
        if (_dirty)
        {
            _haste = SettingsUI.IsHasteAI();
        }
        // GameUI puts the speed back to normal whenever it hides or shows the controls, so an AI
        // turn in haste asks for it again.
        bool again = aiTurn && _haste && gameSpeed != null && gameSpeed.IsSpeedNormal();
        if (!_dirty && aiTurn == _aiTurn && !again)
        {
            return;
        }

        _dirty = false;
        _aiTurn = aiTurn;
        if (gameSpeed == null)
        {
            return;
        }
        if (aiTurn && _haste)
        {
            gameSpeed.IncreaseSpeed();
        }
        else
        {
            gameSpeed.DecreaseSpeed();
        }
    }
}
