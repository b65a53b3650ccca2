using UnityEngine;

/// <summary>
/// Turns a hit on a unit into blood splatters on its body: cast from the damager's position, or
/// without a damager from the hit side around the unit.
/// </summary>
public class UnitsBloodManager : SingletonOneScene<UnitsBloodManager>
{
    private Transform _damager;

    public void GenerateBloodSplatters(GameObject unit, Vector3 damagerPosition, int damageSide)
    {
        UnitColliders colliders = unit != null ? unit.GetComponentInChildren<UnitColliders>() : null;
        if (colliders == null)
        {
            return;
        }

        if (_damager == null)
        {
            _damager = new GameObject("BloodDamagerPoint").transform;
            _damager.parent = transform;
        }
        _damager.position = damagerPosition != Vector3.zero
            ? damagerPosition
            : unit.transform.position + Quaternion.Euler(0, Utils.ConvertDamageSideToAngle(damageSide), 0) * unit.transform.forward * 2f;
        SkinnedBloodSplatters.Instance().GenerateBloodSplatters(colliders, _damager);
    }
}
