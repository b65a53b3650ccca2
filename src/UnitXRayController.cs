/*
 * Plays an x-ray hit effect. The unit's listed meshes are switched to black material copies, the
 * renderers under meshRoot move to the XRay layer, and a skull model follows the unit's first
 * three bones. The component is turned on by StartXRay and runs until the unit's animation stops
 * reporting a damage reaction. EndXRay then restores materials and layers, hides the skull, and
 * clears the damager and weapon. Those two must therefore be set with SetDamagerAndWeapon before
 * each StartXRay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitXRayController : MonoBehaviour
{
    public GameObject skullPrefab;
    public GameObject[] meshesToHide;
    public GameObject meshRoot;
    public Material blackMaterial;
    public Transform[] bones;
    public Vector3[] skullBonesLocalPositions;
    public Vector3[] skullBonesLocalRotations;

    private Unit _owner;
    private List<Material> _oldMaterials = new List<Material>();
    private bool _isEnd = false;
    private Transform[] _skullBones;
    private Weapon _damageWeapon;
    private Unit _damager;

    void Awake()
    {
        _owner = GetComponent<Unit>();
        // The skull field is replaced by its own instance, which is parented to the unit. From
        // here on, skullPrefab refers to that copy.
        skullPrefab = GameObject.Instantiate(skullPrefab) as GameObject;
        skullPrefab.transform.parent = transform;

        _skullBones = new Transform[3];
        // Skull bones 0, 1 and 2 are matched with bones[0], bones[1] and bones[2] by UpdateBones.
        _skullBones[0] = Utils.FindChildRecursively(skullPrefab.transform, "Skull_Head");
        _skullBones[1] = Utils.FindChildRecursively(skullPrefab.transform, "Skull_Neck");
        _skullBones[2] = Utils.FindChildRecursively(skullPrefab.transform, "Skull_Spine2");

        skullPrefab.SetActive(true);

        // The skull object stays active with its renderers, Animator and UnitAnimation switched
        // off. The component starts disabled, so Update and LateUpdate do nothing until StartXRay.
        SetSkullVisible(false);

        UnitMecanimAnimation unitMecanimAnimation = skullPrefab.GetComponent<UnitMecanimAnimation>();
        if (unitMecanimAnimation != null)
        {
            unitMecanimAnimation.SetUnit(_owner);
            unitMecanimAnimation.chestPoint = bones[0];
        }

        enabled = false;

        Utils.PrewarmObject(skullPrefab);
    }

    void Update()
    {
        if (_isEnd)
        {
            enabled = false;
            return;
        }

        UpdateBones();

        if (!_owner.GetAnimation().IsTakeDamage())
        {
            EndXRay();
        }
    }

    void LateUpdate()
    {
        // The Animator applies its pose between Update and LateUpdate, so this second pass puts
        // the skull on the pose for the current frame.
        UpdateBones();
    }

    public void SetDamagerAndWeapon(Unit damager, Weapon damageWeapon)
    {
        _damager = damager;
        _damageWeapon = damageWeapon;
    }

    public void StartXRay()
    {
        if (_owner == null || _owner.GetAnimation() == null)
            return;

        SetXRayMaterials();
        SetRenderersLayer(LayerMask.NameToLayer("XRay"));
        SingletonOneScene<XRayManager>.Instance().StartXRay();

        UnitAnimation unitAnimation = skullPrefab.GetComponent<UnitAnimation>();
        if (unitAnimation != null && unitAnimation.GetEvents() != null)
        {
            unitAnimation.GetEvents().ResetEvents();
        }

        SetSkullVisible(true);
        // The bones are set right away so the skull does not show its default pose on the first
        // visible frame.
        UpdateBones();

        if (unitAnimation != null)
        {
            unitAnimation.SetDamageWeapon(_damageWeapon);
            unitAnimation.SetDamageSide(_damager);
        }

        enabled = true;
        _isEnd = false;
    }

    private void EndXRay()
    {
        RestoreMaterials();
        SetRenderersLayer(LayerMask.NameToLayer("Default"));
        SingletonOneScene<XRayManager>.Instance().EndXRay();
        SetSkullVisible(false);

        _damageWeapon = null;
        _damager = null;

        enabled = false;
        _isEnd = true;
    }

    private void SetXRayMaterials()
    {
        // A non-empty list means the black materials are already on. Saving again would store
        // black copies as the originals.
        if (_oldMaterials.Count > 0)
        {
            Debug.LogWarning("xRay material already set");
            return;
        }

        foreach (GameObject item in meshesToHide)
        {
            Renderer r = item.GetComponent<Renderer>();
            _oldMaterials.AddRange(r.sharedMaterials);

            // Each material slot gets its own new copy of blackMaterial. For example, renderers
            // with 2 and 3 slots add 5 originals to _oldMaterials.
            Material[] materials = new Material[r.materials.Length];
            for (int i = 0; i < r.materials.Length; i++)
            {
                materials[i] = Instantiate(blackMaterial) as Material;
            }

            r.materials = materials;
        }
    }

    private void RestoreMaterials()
    {
        if (_oldMaterials.Count <= 0)
        {
            Debug.LogWarning("Can't find materials to restore");
            return;
        }

        foreach (GameObject item in meshesToHide)
        {
            Renderer r = item.GetComponent<Renderer>();

            Material[] materials = new Material[r.sharedMaterials.Length];

            // The saved materials are taken from the front in the same order they were stored: 2
            // for the first renderer, then 3. meshesToHide and each renderer's slot count must
            // therefore match what they were at start.
            _oldMaterials.CopyTo(0, materials, 0, materials.Length);
            _oldMaterials.RemoveRange(0, materials.Length);

            r.sharedMaterials = materials;
        }
        _oldMaterials.Clear();
    }

    private void UpdateBones()
    {
        // Nothing is copied unless at least three source bones are set. The offset arrays may be
        // shorter, and missing entries are skipped.
        if (bones.Length >= _skullBones.Length)
        {
            for (int i = 0; i < _skullBones.Length; i++)
            {
                _skullBones[i].position = bones[i].position;
                _skullBones[i].rotation = bones[i].rotation;

                if (skullBonesLocalPositions != null && i < skullBonesLocalPositions.Length)
                {
                    // Translate and Rotate act in the bone's own space by default, so the offsets
                    // apply after the world position and rotation have been copied.
                    _skullBones[i].Translate(skullBonesLocalPositions[i]);
                }

                if (skullBonesLocalRotations != null && i < skullBonesLocalRotations.Length)
                {
                    _skullBones[i].Rotate(skullBonesLocalRotations[i]);
                }
            }
        }
    }

    private void SetRenderersLayer(int layer)
    {
        // Iterating a Transform visits only its direct children, so meshRoot itself and deeper
        // descendants keep their layer.
        foreach (Transform item in meshRoot.transform)
        {
            if (item.GetComponent<Renderer>() != null)
            {
                item.gameObject.layer = layer;
            }
        }
    }

    private void SetSkullVisible(bool val)
    {
        if (skullPrefab == null)
            return;

        if (val == true)
        {
            skullPrefab.SetActive(false); // Forse update visual components
            skullPrefab.SetActive(true);
        }

        foreach (Transform item in skullPrefab.transform)
        {
            if (item.GetComponent<Renderer>() != null)
            {
                item.GetComponent<Renderer>().enabled = val;
            }
        }

        RenderersList renderersList = skullPrefab.GetComponent<RenderersList>();
        if(renderersList!=null)
        {
            foreach (Renderer renderer in renderersList.renderers)
            {
                renderer.enabled = val;
            }
        }

        // The skull root must have an Animator. It is switched on and off together with the
        // renderers so the skull does not animate while hidden.
        Animator animator = skullPrefab.GetComponent<Animator>();
        animator.enabled = val;

        UnitAnimation unitAnimation = skullPrefab.GetComponent<UnitAnimation>();
        if (unitAnimation != null)
        {
            unitAnimation.enabled = val;
        }
    }
}
