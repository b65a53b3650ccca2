using UnityEngine;

/// <summary>
/// The unit's weapon bones (0 left hand, 1 right hand, 2 back, 3 root) and the weapons it wears
/// on its model.
/// </summary>
public class WeaponHolder : MonoBehaviour
{
    public Transform[] bones = new Transform[4];
    public GameObject[] weapons = new GameObject[0];

    public Transform GetBone(int index)
    {
        return index >= 0 && index < bones.Length ? bones[index] : null;
    }

    public void SetWeaponsVisible(bool visible)
    {
        foreach (GameObject weapon in weapons)
        {
            if (weapon != null)
            {
                weapon.SetActive(visible);
            }
        }
    }
}
