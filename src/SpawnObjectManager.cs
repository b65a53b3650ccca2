/*
 * Pools copies of effect prefabs so they can be reused instead of being instantiated each time.
 * Every copy made through CreateCopy is recorded in its prefab's pool and in _prefabOf.
 * DestroyObject uses _prefabOf to tell a pooled copy, which it deactivates and parents under the
 * manager, from any other object, which it destroys. Spawn hands out the first inactive copy in
 * the prefab's pool and makes a new copy only when none is free.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of effect objects keyed by prefab. Spawn reuses an inactive pooled copy or makes a new
/// one; DestroyObject puts a pooled copy back (inactive) and destroys anything else.
/// </summary>
public class SpawnObjectManager : SingletonOneScene<SpawnObjectManager>
{
    private readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public void CreateObjectsPool(GameObject prefab, int count)
    {
        if (prefab == null)
        {
            return;
        }
        List<GameObject> pool = GetPool(prefab);
        // CreateCopy adds each new copy to the pool, so this loop tops the pool up to count. A
        // pool that already holds count or more copies is left as it is.
        while (pool.Count < count)
        {
            GameObject obj = CreateCopy(prefab, Vector3.zero, Quaternion.identity);
            obj.SetActive(false);
        }
    }

    public GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        foreach (GameObject pooled in GetPool(prefab))
        {
            if (pooled != null && !pooled.activeSelf)
            {
                // A returned copy was parented under the manager by DestroyObject, so it is
                // detached before being placed.
                pooled.transform.parent = null;
                pooled.transform.position = position;
                pooled.transform.rotation = rotation;
                pooled.SetActive(true);
                return pooled;
            }
        }
        return CreateCopy(prefab, position, rotation);
    }

    public void DestroyObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (_prefabOf.ContainsKey(obj))
        {
            obj.SetActive(false);
            obj.transform.parent = transform;
        }
        else
        {
            Destroy(obj);
        }
    }

    private List<GameObject> GetPool(GameObject prefab)
    {
        List<GameObject> pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            _pools[prefab] = pool;
        }
        // Unity's overloaded == makes destroyed copies compare equal to null, so they are dropped
        // from the pool on every read.
        pool.RemoveAll(o => o == null);
        return pool;
    }

    private GameObject CreateCopy(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject obj = (GameObject)Instantiate(prefab, position, rotation);
        GetPool(prefab).Add(obj);
        _prefabOf[obj] = prefab;
        return obj;
    }
}
