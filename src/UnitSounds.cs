/*
 * Plays a footstep sound for this unit at its current position through the scene's SoundManager,
 * using the configured unit type.
 */
using UnityEngine;

public class UnitSounds : MonoBehaviour
{
    public SoundManager.UnitType soundUnitType;
    public SoundManager.ArmorType armorType;

    public void OnPlayStepSound()
    {
        SingletonOneScene<SoundManager>.Instance().PlayStepSound(soundUnitType, transform.position);
    }
}
