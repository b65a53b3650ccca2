/*
 * Registers the attached camera with Quality so its effect components follow feature toggles.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class QualityDependentCamera : MonoBehaviour {

	void Awake()
	{
		Quality.AddCamera(GetComponent<Camera>());
	}
}
