using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3D character models the lobby screens show (hero, mates, mission NPCs): one made per unit, kept and
/// handed out again.
/// </summary>
public class CharactersModelsManager : SingletonOneScene<CharactersModelsManager>
{
    [Serializable]
    public class Model
    {
        public int unitDataId;
        public GameObject prefab;
    }

    public List<Model> models = new List<Model>();

    private readonly Dictionary<long, GameObject> _made = new Dictionary<long, GameObject>();

    /// <summary>The model of a unit on a layer; with perLevel each level of the unit has a model of its own
    /// (mates of different levels side by side). Null for a unit without a model.</summary>
    public GameObject GetModel(int unitDataId, int layer, int level = 0, bool perLevel = false)
    {
        long key = perLevel ? ((long)unitDataId << 32) | (uint)level : unitDataId;
        if (!_made.TryGetValue(key, out GameObject model) || model == null)
        {
            Model entry = models.Find(m => m.unitDataId == unitDataId);
            if (entry == null || entry.prefab == null)
            {
                return null;
            }
            model = (GameObject)Instantiate(entry.prefab);
            model.name = entry.prefab.name + (perLevel ? " " + level : "");
            model.transform.parent = transform;
            _made[key] = model;
        }
        foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
        return model;
    }

    /// <summary>Destroys the unit's models (a new look is made on the next GetModel).</summary>
    public void DestroyModel(int unitDataId)
    {
        foreach (long key in new List<long>(_made.Keys))
        {
            if (key != unitDataId && (key >> 32) != unitDataId)
            {
                continue;
            }
            if (_made[key] != null)
            {
                Destroy(_made[key]);
            }
            _made.Remove(key);
        }
    }
}
