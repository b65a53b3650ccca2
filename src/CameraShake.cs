/*
 * Jitters the camera's world position around the point where Shake was called, with a random
 * offset that shrinks linearly to zero over the given duration, then puts position and rotation
 * back and disables itself. The component stays disabled between shakes, so IsEnd reports whether
 * one is running.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
    public float intensity = 0.3f;

    float _duration;
    float _timer;
    Vector3 _originPosition;
    Quaternion _originRotation;

	// Use this for initialization
    void Awake()
    {
        enabled = false;
        _duration = 0.0f;
        _timer = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
        if (_timer <= 0.0f)
        {
            enabled = false;
            return;
        }

        _timer -= Time.deltaTime;

        Transform trans = GetComponent<Camera>().transform;
        if (_timer > 0) {
            // E.g. a 1 s shake with 0.25 s left uses a radius of 0.3 * 0.25 = 0.075.
            float currentIntensity = intensity * (_timer / _duration);
            trans.position = _originPosition + Random.insideUnitSphere * currentIntensity;
        } else {
            trans.position = _originPosition;
            trans.rotation = _originRotation;
            enabled = false;
            _timer = 0.0f;
            _duration = 0.0f;
        }

	}

    public void Shake(float duration)
    {
        _timer = duration;
        _duration = duration;
        _originPosition = GetComponent<Camera>().transform.position;
        _originRotation = GetComponent<Camera>().transform.rotation;
        enabled = true;
    }

    public bool IsEnd() {
        return !enabled;
    }
}
