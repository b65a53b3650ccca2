/*
 * Gives other code the unit's hit colliders, a chest aim point and a shooting accuracy radius. The
 * colliders come from a one-time scan of the mesh hierarchy.
 */
using UnityEngine;

public class UnitColliders : MonoBehaviour
{
    [SerializeField] private Transform mesh;
    [SerializeField] private Transform chest;
    [SerializeField] private float shootAccuracyRadius = 0.5f;

    private Collider[] _colliders;

    void Awake()
    {
        UpdateColliders();
    }

    public void UpdateColliders()
    {
        // The scan runs only once. After _colliders is filled, later calls do nothing, even if the
        // children have changed. The false argument leaves out colliders on inactive objects.
        if (_colliders != null || mesh == null) return;
        _colliders = mesh.GetComponentsInChildren<Collider>(false);
    }
    
    public bool IsUnitCollider(Collider c)
    {
        // Before the scan has run, or when no mesh is set, every collider is reported as not
        // belonging to the unit.
        if (_colliders == null)
            return false;
        
        for (int i = 0; i < _colliders.Length; i++)
        {
            if (_colliders[i] == c) return true;
        }

        return false;
    }

    public Vector3 GetChestPoint()
    {
        if (chest != null) return chest.position;

        Debug.LogError("Chest not found in unit " + gameObject.name);
        // When no chest transform is set, this logs an error and returns the world origin.
        return Vector3.zero;
    }

    public float GetShootAccuracyRadius()
    {
        return shootAccuracyRadius;
    }
}
