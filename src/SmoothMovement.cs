/*
 * Moves and rotates a Transform toward a target over a fixed time, driven by repeated Update
 * calls. Prepare captures the start pose, the distance and the direction. Each Update advances a
 * timer and maps it through a quintic ease-out to a progress value. Position uses this progress,
 * and so does rotation when smoothing is on. Update returns true while either part still has work,
 * and false once both finish or after Stop.
 */
using System;
using UnityEngine;

public class SmoothMovement {

	public enum RotateDirection {
		SHORTEST = 0, CLOCKWISE = 1, ANTICLOCKWISE = 2
	}

	/// <summary>
	/// A remaining distance below this snaps the position to the destination.
	/// </summary>
	private float _breakDistance = 0.01f;
	/// <summary>
	/// A remaining rotation time below this snaps the rotation to its end.
	/// </summary>
	private float _rotationBreakTime = 0.0001f;

	private Transform _transform;
	private bool _local;
	private float _moveTime;

	private Vector3 _destination;
	private Vector3 _direction;
	private float _distance;
	private float _currentDistance;

	private Quaternion _destinationRotation;
	private Quaternion _startRotation;
	private float _currentRotateTime;


	private float _timer;
	private float _progress;

	private bool _useSmooth = true;

	private RotateDirection _rotateDirection = RotateDirection.SHORTEST;

	private bool _isMove;

	/// <summary>
	/// Ignored for a null transform or a non-positive time, which leaves any current movement
	/// untouched. The local flag picks local or world position and rotation for both the start
	/// values and the updates.
	/// </summary>
	public void Prepare(Transform transform, Vector3 destination, Quaternion rotation, float moveTime, bool local, bool dropVelocity = true) {
		if (transform == null || moveTime <= 0) {
			return;
		}

		_moveTime = moveTime;
		_local = local;

		_transform = transform;

		PrepareMove(destination, dropVelocity);
		PrepareRotation(rotation);

		_isMove = true;

		_timer = 0;
	}

	public void SetRotateDirection(RotateDirection direction) {
		_rotateDirection = direction;
	}

	public bool Update() {
		if (!_isMove) {
			return _isMove;
		}

		_timer += Time.deltaTime;
		// At half the time this gives 1 - 0.5^5 ≈ 0.97, so most of the motion happens early. Past
		// the duration it exceeds 1, and the snap checks clamp it.
		_progress = (float)Quint.EaseOut(_timer, 0, 1, _moveTime);

		bool moveEnd = UpdateMove();
		bool rotateEnd = UpdateRotation();

		// Both parts update every frame, and movement continues while either one is unfinished.
		_isMove = moveEnd || rotateEnd;
		return _isMove;
	}

	public bool IsMove() {
		return _isMove;
	}

	public void SetUseSmooth(bool useSmooth) {
		_useSmooth = useSmooth;
	}

	public void Stop() {
		_isMove = false;
	}

	private void PrepareMove(Vector3 destination, bool dropVelocity) {
		_destination = destination;

		// The direction comes from the current pose. A zero offset stays zero after normalizing,
		// and its distance of 0 makes UpdateMove do nothing.
		_direction = _destination;
		if (_local) {
			_direction -= _transform.localPosition;
		} else {
			_direction -= _transform.position;
		}
		_distance = _direction.magnitude;
		_currentDistance = 0;

		if (dropVelocity) {
		}
		_direction.Normalize();
	}

	private void PrepareRotation(Quaternion rotation) {
		_destinationRotation = rotation;
		if (_local) {
			_startRotation = _transform.localRotation;
		} else {
			_startRotation = _transform.rotation;
		}
		_currentRotateTime = 0;

		// A rotation already at its target is marked finished at once, so UpdateRotation returns
		// false.
		if (Quaternion.Equals(_startRotation, _destinationRotation)) {
			_currentRotateTime = _moveTime;
		}
	}

	private bool UpdateMove() {
		if (_distance <= 0) {
			return false;
		}

		// The transform moves by the change in eased distance, not to an absolute point, so other
		// movement applied during the move is kept. For a distance of 10 with progress 0.5 then
		// 0.8, the steps are 5 then 3.
		float newDistance = _distance * _progress;
		float step = newDistance - _currentDistance;

		_currentDistance = newDistance;

		// Near the end, or when progress overshoots 1, the remainder is folded into this step so
		// the object lands exactly on the destination.
		if (_distance - _currentDistance < _breakDistance) {
			step += _distance - _currentDistance;
			_currentDistance = _distance;
		}

		if (_local) {
			_transform.localPosition += _direction * step;
		} else {
			_transform.position += _direction * step;
		}

		// A distance of 0 marks the move finished for later calls.
		if (_currentDistance >= _distance) {
			_distance = 0;
		}
		return _distance > 0;
	}

	private bool UpdateRotation() {
		if (_currentRotateTime >= _moveTime) {
			return false;
		}
		// With smoothing on, rotation follows the eased progress. With it off, rotation runs
		// linearly on deltaTime over moveTime.
		if (_useSmooth) {
			_currentRotateTime = _moveTime * _progress;
		} else {
			_currentRotateTime += Time.deltaTime;
		}
		if (_moveTime - _currentRotateTime < _rotationBreakTime) {
			_currentRotateTime = _moveTime;
		}

		float progress = _currentRotateTime / _moveTime;

		Quaternion rotation = default(Quaternion);

		// Clockwise and anticlockwise turn only around Y, dropping X and Z, and interpolate Euler
		// angles. Every other mode slerps along the shortest path.
		switch (_rotateDirection) {
			case RotateDirection.CLOCKWISE:
			case RotateDirection.ANTICLOCKWISE:
				Vector3 startEulerAngel = _startRotation.eulerAngles;
				Vector3 endEulerAngel = _destinationRotation.eulerAngles;
				ConvertToRotateDirection(_rotateDirection, ref startEulerAngel, ref endEulerAngel);
				Vector3 newEulerAngel = default(Vector3);
				newEulerAngel.x = 0;
				newEulerAngel.y = Mathf.Lerp(startEulerAngel.y, endEulerAngel.y, progress);
				newEulerAngel.z = 0;
				rotation = Quaternion.Euler(newEulerAngel);
				break;
			default:
				rotation = Quaternion.Slerp(_startRotation, _destinationRotation, progress);
				break;
		}

		if (_local) {
			_transform.localRotation = rotation;
		} else {
			_transform.rotation = rotation;
		}
		return _currentRotateTime < _moveTime;
	}

	/// <summary>
	/// For clockwise, an end angle below the start is raised by 360 so the interpolation increases.
	/// A start of 350 and an end of 10 become 350 to 370.
	/// </summary>
	private void ConvertToRotateDirection(RotateDirection direction, ref Vector3 startEulerAngel, ref Vector3 endEulerAngel) {
		for (int i = 0; i < 3; i++) {
			if (direction == RotateDirection.CLOCKWISE) {
				if (endEulerAngel[i] < startEulerAngel[i] && Mathf.Abs(endEulerAngel[i] - startEulerAngel[i]) > float.Epsilon) {
					endEulerAngel[i] += 360;
				}
			} else {
				Debug.LogError("Anticlockwise not implemented");
			}
		}
	}
}
