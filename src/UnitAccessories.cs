/*
 * Shows or hides equipment pieces on a unit, working from a list of Accessory entries set up in
 * the inspector. Each entry is attached in one of two ways: it is copied onto a bone transform
 * (and, if symmetric, onto a second bone), or a named child of the unit's mesh is switched on and
 * given a material. The _equipped list holds which types are currently on. EquipAccessory and
 * RemoveAccessory check that list before looking up the entry by type. EquipAccessories first
 * removes everything, then applies a new list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitAccessories :MonoBehaviour
{
    [System.Serializable]
    public class Accessory
    {
        public Type type;
        public BindType bindType;
        public EquipType equipType;
        public GameObject mesh;
        public Transform bone;
        public GameObject symmetricMesh;
        public Transform symmetricBone;
        public string skinnedMeshName;
        public Material skinnedMeshMaterial;

        /// <summary>
        /// obj is the unit's mesh root. Bone attachment only needs it to be non-null, while skinned
        /// attachment searches it for skinnedMeshName.
        /// </summary>
        public void Equip(GameObject obj)
        {
            if (obj == null) return;

            switch (bindType)
            {
                case BindType.Bone:
                    EquipOnBone(mesh, bone);
                    if (equipType == EquipType.Symmetric) EquipOnBone(symmetricMesh, symmetricBone);
                    break;
                case BindType.Skinned:
                    // No instance is created here: a child that already exists under the mesh is
                    // switched on, given the material, and optionally given mesh's skinned mesh.
                    SetObjectActive(obj, skinnedMeshName, true, skinnedMeshMaterial, mesh);
                    break;
            }
        }

        public void Remove(GameObject obj)
        {
            if (obj == null) return;

            switch (bindType)
            {
                case BindType.Bone:
                    RemoveFromBone(mesh, bone);
                    if (equipType == EquipType.Symmetric) RemoveFromBone(symmetricMesh, symmetricBone);
                    break;
                case BindType.Skinned:
                    SetObjectActive(obj, skinnedMeshName, false);
                    break;
            }
        }

        /// <summary>
        /// The copy is named after the prefab, which drops Unity's "(Clone)" suffix. This lets
        /// RemoveFromBone find it again with bone.Find(obj.name). It is then snapped to the bone
        /// with zero offset, no rotation and unit scale.
        /// </summary>
        private void EquipOnBone(GameObject obj, Transform bone)
        {
            if (bone == null || obj == null) return;

            GameObject accessoryInstance = (GameObject) Object.Instantiate(obj);
            accessoryInstance.name = obj.name;
            accessoryInstance.transform.parent = bone;
            accessoryInstance.transform.localPosition = Vector3.zero;
            accessoryInstance.transform.localRotation = Quaternion.identity;
            accessoryInstance.transform.localScale = Vector3.one;
        }

        private void RemoveFromBone(GameObject obj, Transform bone)
        {
            if (bone == null || obj == null) return;

            // Transform.Find with a plain name searches only the bone's direct children, and it
            // returns the first match if several copies share the name.
            Transform objInstance = bone.Find(obj.name);
            if (objInstance == null) return;

            // Destroy is deferred to the end of the frame, so the copy is detached first. Without
            // this, a Find on the same bone later in the frame would still return the object being
            // destroyed.
            objInstance.SetParent(null);
            Destroy(objInstance.gameObject);
        }

        private void SetObjectActive(GameObject obj, string name, bool active, Material mat = null, GameObject mesh = null)
        {
            if (obj == null) return;

            Transform t = obj.transform.Find(name);
            if (t == null) return;

            t.gameObject.SetActive(active);

            // The material and mesh are applied only when switching on. Switching off just
            // deactivates the child.
            if (active && mat != null && t.GetComponent<Renderer>() != null)
            {
                t.GetComponent<Renderer>().sharedMaterial = mat;
                if (mesh)
                {
                    // The child's SkinnedMeshRenderer takes the sharedMesh from the
                    // SkinnedMeshRenderer on the mesh argument. This means one child slot can show
                    // different models.
                    SkinnedMeshRenderer skinnedMeshRenderer = t.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
                    SkinnedMeshRenderer smrWithMesh = mesh.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
                    skinnedMeshRenderer.sharedMesh = smrWithMesh.sharedMesh;
                }
            }
        }
    }

    public enum BindType
    {
        Bone,
        Skinned
    }

    public enum EquipType
    {
        Normal,
        Symmetric
    }

    public enum Type
    {
        ChestFirst,
        ChestSecond,
        ShoulderRightFirst,
        ShoulderRightSecond,
        ShoulderLeftFirst,
        ShoulderLeftSecond,
        BeltFirst,
        BeltSecond,
        WaistFirst,
        WaistSecond,
        BackFirst,
        BackSecond,
        LegRightFirst,
        LegRightSecond,
        LegLeftFirst,
        LegLeftSecond,
        RelicFirst,
        RelicSecond,
        RelicThird,
        ArmsFirst,
        ArmsSecond,
        UpperLegFirst,
        UpperLegSecond,
        VeteranAccessory
    }

    public GameObject mesh;
    public List<Accessory> accessoriesData;
    /// <summary>
    /// Types to equip at Awake. This list is separate from _equipped, which holds what is actually
    /// on.
    /// </summary>
    public List<Type> equippedAccesories;

    private List<Type> _equipped;

    void Awake()
    {
        // The list is created before the mesh check so it exists even when nothing gets equipped.
        // The public methods use it directly and rely on Awake having run.
        _equipped = new List<Type>();

        if (mesh == null)
            return;
        EquipAccessories(equippedAccesories);
    }
    
    public void EquipVeteransAccessory(bool isEnemy = false)
    {
    }

    public void EquipAccessories(List<Type> accessoriesList)
    {
        // Removes everything currently on before applying the new list; the loop runs over a copy
        // because RemoveAccessory may remove from _equipped, and Clear follows.
        foreach (var item in _equipped.ToArray())
        {
            RemoveAccessory(item);
        }
        _equipped.Clear();

        if (accessoriesList == null) 
            return;

        foreach (Type item in accessoriesList)
        {
            EquipAccessory(item);
        }

        if (accessoriesList.Count > 0)
            EquipVeteransAccessory();
    }

    /// <summary>
    /// Returns false when there is no mesh, when the type is already equipped, or when no entry
    /// matches. Otherwise it attaches the entry and records the type, so each type is on at most
    /// once.
    /// </summary>
    public bool EquipAccessory(Type accessoryType)
    {
        if (mesh == null)
            return false;

        if (_equipped.FindIndex(type => type == accessoryType) != -1)
            return false;

        Accessory accessory = GetAccessory(accessoryType);
        if (accessory == null)
            return false;

        accessory.Equip(mesh);
        _equipped.Add(accessoryType);
        return true;
    }

    public void RemoveAccessory(Type accessoryType)
    {
        // A type that is not in _equipped is ignored, so removing something that was never
        // equipped does nothing.
        if (mesh == null || _equipped.FindIndex(type => type == accessoryType) == -1)
            return;

        Accessory accessory = GetAccessory(accessoryType);
        if (accessory == null) 
            return;

        accessory.Remove(mesh);
        _equipped.Remove(accessoryType);
    }

    public void RemoveAllAccessories()
    {
        // The loop runs over a copy because RemoveAccessory deletes from _equipped as it goes.
        Type[] mas = _equipped.ToArray();
        foreach (Type type in mas)
        {
            RemoveAccessory(type);
        }
    }

    private Accessory GetAccessory(Type accessoryType)
    {
        if (accessoriesData == null)
        {
            return null;
        }

        // List.Find returns the first entry with a matching type, so a duplicate entry for the
        // same type is never used.
        Accessory accessory = accessoriesData.Find((Accessory obj) => { return obj.type == accessoryType;});

        if (accessory == null)
        {
            Debug.Log("UnitAccessories: Can't find " + accessoryType + " for object: " + gameObject.name);
        }

        return accessory;
    }
}
