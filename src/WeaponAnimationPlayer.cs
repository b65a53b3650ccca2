/*
 * Shows a copy of a weapon prefab on the unit's skeleton and hands it to the unit's animation.
 * Setting a weapon destroys the previous copy, hides the holder's own weapons, picks a bone from
 * the attach type and parents the copy there; Attack plays only once a copy exists.
 */
using UnityEngine;

public class WeaponAnimationPlayer : MonoBehaviour 
{
	public Unit unit;

	private Weapon _weaponInstance;

	public void SetWeaponAsCurrent(Weapon weapon)
	{
		if (unit == null)
		{
			return;
		}

		UnitAnimation anim = unit.GetAnimation();
		WeaponHolder weaponHolder = unit.GetWeaponHolder();

		if (anim == null || weaponHolder == null)
		{
			return;
		}

		if (_weaponInstance != null)
		{
			DestroyImmediate(_weaponInstance.gameObject);
			anim.SetWeapon(null);
		}

		weaponHolder.SetWeaponsVisible(false);

		// Bone 1 is used for attach types other than Left, Back or Root; only bones 0 and 1 get
		// AttachedToHand, with true for 0.
		int boneType = 1;

		switch(weapon.attachType)
		{
            case Weapon.AttachType.Left:
                boneType = 0;
                break;
            case Weapon.AttachType.Back:
                boneType = 2;
			    break;
            case Weapon.AttachType.Root:
                boneType = 3;
                break;
		}

		Transform weaponHolderBone = weaponHolder.GetBone(boneType);

		if(weaponHolderBone == null)
		{
			return;
		}

		_weaponInstance = Instantiate<Weapon>(weapon, Vector3.zero, Quaternion.identity);
		Utils.ParentTo(_weaponInstance.gameObject, weaponHolderBone);

        if (boneType == 0 || boneType == 1)
		    _weaponInstance.AttachedToHand(boneType == 0);

		anim.SetWeapon(_weaponInstance);
	}

    public void Attack()
    {
        if (unit == null || _weaponInstance == null)
        {
            return;
        }

        UnitAnimation anim = unit.GetAnimation();
        anim.Attack();
    }
}
