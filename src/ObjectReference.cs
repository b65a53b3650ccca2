using UnityEngine;

/// <summary>A place in a screen for a shared prefab (lock, effect): the object is made as a child on Init or first use.</summary>
public class ObjectReference : MonoBehaviour
{
    public GameObject prefab;
    public bool activeOnCreate = true;

    private GameObject _instance;

    public GameObject instance
    {
        get
        {
            Init(); return _instance;
        }
    }

    public void Init()
    {
        if (_instance != null || prefab == null)
        {
            return;
        }
        _instance = (GameObject)Instantiate(prefab);
        _instance.transform.parent = transform;
        _instance.transform.localPosition = Vector3.zero;
        _instance.transform.localScale = Vector3.one;
        _instance.SetActive(activeOnCreate);
    }
}
