using UnityEngine;

/// <summary>
/// Scene-wide x-ray mode of the damage close-up: while on, the listed scene objects are hidden and
/// the x-ray objects shown. Nested starts are counted.
/// </summary>
public class XRayManager : SingletonOneScene<XRayManager>
{
    public GameObject[] hideInXRay = new GameObject[0];
    public GameObject[] showInXRay = new GameObject[0];

    private int _count;

    public void StartXRay()
    {
        if (_count++ == 0)
        {
            Apply(true);
        }
    }

    public void EndXRay()
    {
        if (_count == 0)
        {
            return;
        }
        if (--_count == 0)
        {
            Apply(false);
        }
    }

    private void Apply(bool xRay)
    {
        foreach (GameObject go in hideInXRay)
        {
            if (go != null)
            {
                go.SetActive(!xRay);
            }
        }
        foreach (GameObject go in showInXRay)
        {
            if (go != null)
            {
                go.SetActive(xRay);
            }
        }
    }
}
