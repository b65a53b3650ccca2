/*
 * Swaps which of two effect components is enabled on each left mouse press, starting with only the
 * first enabled.
 */
using UnityEngine;

public class ImageEffectSwitcher : MonoBehaviour
{

    public MonoBehaviour firsteffect;
    public MonoBehaviour secondEffect;

    void Awake()
    {
        firsteffect.enabled = true;
        secondEffect.enabled = false;
    }


    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            firsteffect.enabled = !firsteffect.enabled;
            secondEffect.enabled = !secondEffect.enabled;
        }
    }
}
