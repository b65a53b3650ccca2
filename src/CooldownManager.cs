using UnityEngine;

/// <summary>Keeps the cooldown timers of the screens; before the game restarts every running timer is stopped.</summary>
public class CooldownManager : MonoBehaviour
{
    /// <summary>Stops every cooldown timer shown (they stop counting and hide).</summary>
    public void ResetAllCooldownListeners()
    {
        foreach (CooldownUI timer in FindObjectsOfType<CooldownUI>())
        {
            timer.SetIsUpdating(false);
            UIUtils.SetActive(timer.timeContainer, false);
        }
    }
}
