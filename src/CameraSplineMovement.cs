/*
 * Plays one of the configured splines on this object's transform through the required
 * SplineInterpolator, once, with IsMove reporting progress. StartMove can temporarily place the
 * chosen spline at another transform's pose; the spline's own pose is saved first and put back in
 * OnMoveEnd when interpolation finishes.
 */
using UnityEngine;

[RequireComponent(typeof(SplineInterpolator))]
public class CameraSplineMovement : MonoBehaviour {
	public Spline[] splines;
	private SplineInterpolator _interpolator;
    private bool _isMove;
    private Transform _rootTransform;
    private Spline _currentSpline;
    private Quaternion _splineRotation = Quaternion.identity;
    private Vector3 _splinePosition = Vector3.zero;

	void Awake () {
		// cache interpolator. we need it ;))
		_interpolator = GetComponent<SplineInterpolator> ();
		// The interpolator is enabled for each move and disabled again in OnMoveEnd, the callback
		// given to StartInterpolation.
		enabled = false;
	}
	
    public void StartMove(int splineId, Transform trans = null)
    {
        // An unset array or out-of-range id leaves everything untouched, and IsMove keeps its
        // previous value.
        if (splines == null || splineId < 0 || splineId >= splines.Length)
        {
            return;
        }

        _currentSpline = splines[splineId];
        _splineRotation = _currentSpline.gameObject.transform.rotation;
        _splinePosition = _currentSpline.gameObject.transform.position;
        if (trans != null)
        {
            _currentSpline.gameObject.transform.rotation = trans.rotation;
            _currentSpline.gameObject.transform.position = trans.position;
        }
        _currentSpline.PrepareInterpolator(_interpolator, transform);
        _interpolator.enabled = true;
        _interpolator.StartInterpolation(OnMoveEnd, true, eWrapMode.ONCE);
        _isMove = true;
    }

    public bool IsMove() {
        return _isMove;
    }

    private void OnMoveEnd() {
        _isMove = false;

        _interpolator.enabled = false;
        if (_currentSpline != null) {
            _currentSpline.gameObject.transform.rotation = _splineRotation;
            // _splinePosition holds the spline's position saved in StartMove, so this puts the spline
            // back where it was.
            _currentSpline.gameObject.transform.position = _splinePosition;
        }
    }

}
