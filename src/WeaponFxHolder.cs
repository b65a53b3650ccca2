using UnityEngine;

/// <summary>
/// Effects and sounds of a weapon: muzzle effects played at point (or effectPoint), the shot
/// sound, looping additional sounds and the weapon's own hit effects per body type.
/// </summary>
public class WeaponFxHolder : MonoBehaviour
{
    [System.Serializable]
    public class HitEffect
    {
        public EffectsManager.UnitType unitType;
        public GameObject effect;
    }

    public Transform point;
    public Transform effectPoint;
    public GameObject[] effects = new GameObject[0];
    public AudioClip shotSound;
    public AudioClip[] additionalSounds = new AudioClip[0];
    public HitEffect[] hitEffects = new HitEffect[0];
    public bool playHitInRoot;
    public bool randomizeHitEffect = true;
    public bool rotateHitEffect = true;
    /// <summary>Effects stretched to the target (beams, flames) scale their z by this per metre.</summary>
    public Transform distanceScaledEffect;

    private AudioSource[] _additionalSources;

    /// <summary>
    /// Spawns the effect with the given index at the effect point, turned the way the unit
    /// faces.
    /// </summary>
    public GameObject PlayEffect(int index, Transform unit)
    {
        if (index < 0 || index >= effects.Length || effects[index] == null)
        {
            return null;
        }
        Transform at = effectPoint != null ? effectPoint : (point != null ? point : transform);
        Quaternion rotation = unit != null ? unit.rotation : at.rotation;
        GameObject fx = SpawnObjectManager.IsExists()
            ? SpawnObjectManager.Instance().Spawn(effects[index], at.position, rotation)
            : (GameObject)Instantiate(effects[index], at.position, rotation);
        Utils.ParentTo(fx, at);
        return fx;
    }

    public void PlayShotSound()
    {
        if (shotSound != null && SoundManager.IsExists())
        {
            SoundManager.Instance().PlayOneShotSoundAtPosition(shotSound, transform.position);
        }
    }

    public void PlayAdditionalSound(int index)
    {
        AudioSource source = GetAdditionalSource(index);
        if (source == null)
        {
            return;
        }
        source.loop = true;
        source.Play();
    }

    public void StopAdditionalSound(int index)
    {
        AudioSource source = GetAdditionalSource(index);
        if (source != null)
        {
            source.Stop();
        }
    }

    /// <summary>Stretches the distance-scaled effect to reach the current target's hit point.</summary>
    public void UpdateDistanceToTarget()
    {
        if (distanceScaledEffect == null || !GameLogic.IsExists())
        {
            return;
        }
        Unit target = GameLogic.Instance().GetCurrentTarget();
        if (target == null)
        {
            return;
        }
        Transform hit = target.GetHitPoint() != null ? target.GetHitPoint() : target.GetTransform();
        Vector3 scale = distanceScaledEffect.localScale;
        scale.z = Vector3.Distance(distanceScaledEffect.position, hit.position);
        distanceScaledEffect.localScale = scale;
    }

    public GameObject GetOnHitEffect(EffectsManager.UnitType unitType)
    {
        foreach (HitEffect hit in hitEffects)
        {
            if (hit.unitType == unitType)
            {
                return hit.effect;
            }
        }
        return null;
    }

    private AudioSource GetAdditionalSource(int index)
    {
        if (index < 0 || index >= additionalSounds.Length || additionalSounds[index] == null)
        {
            return null;
        }
        if (_additionalSources == null)
        {
            _additionalSources = new AudioSource[additionalSounds.Length];
        }
        if (_additionalSources[index] == null)
        {
            _additionalSources[index] = gameObject.AddComponent<AudioSource>();
            _additionalSources[index].clip = additionalSounds[index];
        }
        return _additionalSources[index];
    }
}
