/*
 * Snapshots the intensity, color and shadow mode of the Light on this GameObject into serialized
 * fields with Grab, and writes them back with Restore. Calling Restore before any Grab applies
 * whatever values were serialized.
 */
using UnityEngine;

public class LightSerializer : MonoBehaviour {
    [SerializeField]
    private float _defaultIntensity;
    [SerializeField]
    private Color _defaultColor;
    [SerializeField]
    private LightShadows _defaultShadows;

	public float defaultIntensity { get { return _defaultIntensity; } }
	public Color defaultColor { get { return _defaultColor; } }
	public LightShadows defaultShadows { get { return _defaultShadows; } }

	public void Grab() {
		Light light = GetComponent<Light>();

		// With no Light attached, the stored values stay as they were.
		if(light != null) {
            _defaultIntensity = light.intensity;
            _defaultColor = light.color;
            _defaultShadows = light.shadows;
		}
	}

    public void Restore() {
        Light light = GetComponent<Light>();

        // With no Light attached, nothing is written.
        if (light != null) {
            light.intensity = _defaultIntensity;
            light.color = _defaultColor;
            light.shadows = _defaultShadows;
        }
    }
}
