using UnityEngine;

/// <summary>
/// A weapon model carried by a unit: its animation set, the bone it hangs on, its effects holder
/// and the point bullets leave from.
/// </summary>
public class Weapon : MonoBehaviour
{
    public enum Type
    {
        None = -1,
        Gun,
        Melee,
        Energy,
        Flamer
    }

    public enum AnimationType
    {
        None,
        Bolter_1,
        Bolter_2,
        Pistol,
        Sword,
        Heavy
    }

    public enum AttachType
    {
        Right,
        Left,
        Back,
        Root
    }

    /// <summary>Weapon data id; the visual variants in the weapons_visual table refer to it.</summary>
    public int id;
    public Type type = Type.Gun;
    public AnimationType animationType = AnimationType.Bolter_1;
    public int animationStandType;
    public int animationDamageType;
    public AttachType attachType = AttachType.Right;
    public Transform spawnBulletPoint;
    public GameObject bulletPrefab;
    public float bulletSpeed = 40f;
    /// <summary>Model children shown per side: [0] in the right hand, [1] mirrored in the left.</summary>
    public GameObject[] handModels = new GameObject[0];
    /// <summary>Visual variants by weapons_visual id, as children named by that id.</summary>
    public Transform variantsRoot;

    private WeaponFxHolder _weaponFx;

    public WeaponFxHolder GetWeaponFx()
    {
        if (_weaponFx == null)
        {
            _weaponFx = GetComponentInChildren<WeaponFxHolder>();
        }
        return _weaponFx;
    }

    public Transform GetSpawnBulletPoint()
    {
        return spawnBulletPoint != null ? spawnBulletPoint : transform;
    }

    public void AttachedToHand(bool left)
    {
        for (int i = 0; i < handModels.Length; i++)
        {
            if (handModels[i] != null)
            {
                handModels[i].SetActive((i == 1) == left);
            }
        }
    }

    /// <summary>Shows the variant child named by the given weapons_visual id and hides the others.</summary>
    public void Setup(int visualId)
    {
        if (variantsRoot == null)
        {
            return;
        }
        foreach (Transform child in variantsRoot)
        {
            child.gameObject.SetActive(child.name == visualId.ToString());
        }
    }

    /// <summary>
    /// Fires a bullet from the spawn point toward the target; it is gone once it would have
    /// arrived.
    /// </summary>
    public GameObject SpawnBullet(Vector3 target, bool playShotSound)
    {
        if (playShotSound && GetWeaponFx() != null)
        {
            GetWeaponFx().PlayShotSound();
        }
        if (bulletPrefab == null)
        {
            return null;
        }

        Vector3 from = GetSpawnBulletPoint().position;
        GameObject bullet = (GameObject)Instantiate(bulletPrefab, from, Quaternion.LookRotation(target - from));
        Destroy(bullet, bulletSpeed > 0f ? Vector3.Distance(from, target) / bulletSpeed : 0f);
        return bullet;
    }
}
