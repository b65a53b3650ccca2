/*
 * Picks the hit effect prefab for a body type and weapon type, falling back to the body type's
 * generic entry, and finds the x-ray extra effect. CreatePoolForUnit asks SpawnObjectManager to
 * pre-create copies of a body type's hit effects, once per body type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's hit effects: per body type and weapon type, plus the x-ray close-up's additional
/// effect per weapon type. Pools them through SpawnObjectManager.
/// </summary>
public class EffectsManager : SingletonOneScene<EffectsManager>
{
    public enum UnitType
    {
        Flesh,
        Armor,
        Daemon,
        XRaySkull
    }

    [System.Serializable]
    public class HitEffect
    {
        public UnitType unitType;
        /// <summary>None matches every weapon type without its own entry.</summary>
        public Weapon.Type weaponType = Weapon.Type.None;
        public GameObject effect;
    }

    [System.Serializable]
    public class XRayEffect
    {
        public Weapon.Type weaponType;
        public GameObject effect;
    }

    public HitEffect[] hitEffects = new HitEffect[0];
    public XRayEffect[] xRayEffects = new XRayEffect[0];
    public int poolSize = 3;

    /// <summary>
    /// Holds the body types whose pools were already requested. A type is recorded even when no
    /// SpawnObjectManager exists at that moment, and a later call then does not pool it.
    /// </summary>
    private readonly HashSet<UnitType> _pooled = new HashSet<UnitType>();

    public void CreatePoolForUnit(UnitType unitType)
    {
        if (!_pooled.Add(unitType) || !SpawnObjectManager.IsExists())
        {
            return;
        }
        foreach (HitEffect hit in hitEffects)
        {
            if (hit.unitType == unitType && hit.effect != null)
            {
                SpawnObjectManager.Instance().CreateObjectsPool(hit.effect, poolSize);
            }
        }
    }

    /// <summary>
    /// An entry with the exact weapon type wins at once. Otherwise the last None entry of the body
    /// type is returned, or null. Example: with Flesh entries None→A and one weapon type→B, that
    /// type gets B and any other type gets A.
    /// </summary>
    public GameObject GetOnHitEffect(UnitType unitType, Weapon.Type weaponType)
    {
        GameObject fallback = null;
        foreach (HitEffect hit in hitEffects)
        {
            if (hit.unitType != unitType)
            {
                continue;
            }
            if (hit.weaponType == weaponType)
            {
                return hit.effect;
            }
            if (hit.weaponType == Weapon.Type.None)
            {
                fallback = hit.effect;
            }
        }
        return fallback;
    }

    public GameObject GetXRayAdditionalEffect(Weapon.Type weaponType)
    {
        foreach (XRayEffect fx in xRayEffects)
        {
            if (fx.weaponType == weaponType)
            {
                return fx.effect;
            }
        }
        return null;
    }
}
