/*
 * Tilts the object toward the mouse. Each frame the cursor position becomes a target yaw and
 * pitch, and the object turns a tenth of the remaining gap, so it eases toward the target.
 */
using UnityEngine;

public class MouseFollower : MonoBehaviour
{
	private Quaternion _startRotation;

	private float _horCurrentRotation;

	private float _vertCurrentRotation;

	private float _horTargetRotation;

	private float _vertTargetRotation;

	[SerializeField]
	private float horMaxRotation = 10f;

	[SerializeField]
	private float vertMaxRotation = 5f;

	private void Start()
	{
		_startRotation = base.transform.localRotation;
		_horCurrentRotation = 0f;
		_vertCurrentRotation = 0f;
	}

	private void LateUpdate()
	{
		// Maps the cursor to -1..1 on each axis. An x at three quarters of the width gives 0.5,
		// which is a 5 degree target with the default 10, and a first step of 0.5 degrees.
		float horRatio = 2f * Input.mousePosition.x / Screen.width - 1f;
		float vertRatio = 2f * Input.mousePosition.y / Screen.height - 1f;
		horRatio = Mathf.Clamp(horRatio, -1f, 1f);
		vertRatio = Mathf.Clamp(vertRatio, -1f, 1f);
		_horTargetRotation = horRatio * horMaxRotation;
		_vertTargetRotation = vertRatio * vertMaxRotation;
		float horDelta = (_horTargetRotation - _horCurrentRotation) * 0.1f;
		float vertDelta = (_vertTargetRotation - _vertCurrentRotation) * 0.1f;
		_horCurrentRotation += horDelta;
		_vertCurrentRotation += vertDelta;
		base.transform.Rotate(Vector3.up, horDelta);
		base.transform.Rotate(Vector3.right, vertDelta);
	}
}
