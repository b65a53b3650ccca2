/*
 * Keeps the attached Light on only in the editor outside play mode, and off otherwise.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class EditorLight : MonoBehaviour
{
    private Light _light;

    private void Start()
    {
        _light = GetComponent<Light>();
        _light.enabled = Application.isEditor && !Application.isPlaying;
    }
}
