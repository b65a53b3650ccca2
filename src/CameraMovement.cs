/*
 * Moves a map camera in two parts: rootTransform, a pivot that pans, turns and follows cell
 * height, and the camera, whose local Y sets zoom and which looks at the pivot. Update gives way
 * to a running scripted animation, spline path, shake or smooth restore; otherwise it reads keys,
 * mouse and gestures, then steps momentum, rotation, pan, zoom and height before aiming the
 * camera. Panning is held inside the bounding box and any added level colliders, and the last
 * point inside them is kept so the pivot can glide back. SaveTransform keeps one camera pose until
 * RestoreTransform clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMovement : MonoBehaviour
{
    #region Private fields

    // Gesture enums
    private enum GestureState { None, Zoom, Rotating };
    
    // Vectors for move
    private enum MoveDirections { North, East };

    // Main camera trasform
    private Transform _mainCameraTranform;
	
	// Direction of move with mouse close to screen edje
	private Vector3 _mouseMovementDirection;
	
	// Direction of move with keyboard buttons
	private Vector3 _keyboardMovementDirection;
    
    //Мышь
    private Vector3 _mousePos;
    
    //Целевая высота камеры при зуме
    private float _targetZoomY;
    
    //Зум работает от колёсика мыши или другого устройства ввода
    private bool _zoomByMouseScroll;

    //Стартовая высота камеры
    private float _defaultZoomY;

    //Стартовое направление
    private float _defaultRotation;
   
    //Counter
    private float _zoomCurrentTime;

    //Move vectors
    private Vector3[] _moveDirections;

    //Текущее состояние жестов для взаимодействия
    private GestureState _gestureState;
	#endregion

	#region Public fields
    /// <summary>
    /// Duration handed to the pan mover in MoveTo and also to the zoom mover in InputGoToZoom.
    /// </summary>
    public float moveTime = 0.15f;
    public float rotationTime = 0.15f;
    public float restoreTime = 0.15f;
    /// <summary>
    /// Duration of each glide that lifts or lowers the pivot to a new cell height in UpdateHeight.
    /// </summary>
    public float heightTime = 0.05f;
    /// <summary>
    /// maxZoom is smaller than minZoom, so clamps order the pair with Mathf.Min and Mathf.Max
    /// before calling Mathf.Clamp.
    /// </summary>
    public float maxZoom = 8.0f;
    /// <summary>
    /// Both limits are local Y heights of the camera, applied to _targetZoomY by keyboard and
    /// scroll zoom.
    /// </summary>
    public float minZoom = 20.75f;
	#endregion

	#region Inspector fields
	/// <summary>
	/// Its transform is cached on first use by GetMainCameraTransform, which Awake already calls,
	/// so it has to be assigned before Awake runs.
	/// </summary>
	public Camera mainCamera;
	/// <summary>
	/// Optional; its Renderer bounds, tested at ground height, limit panning, and SetBoxPosition
	/// recentres it on the pivot after MoveTo and UpdateMove.
	/// </summary>
	public GameObject boundingBox;
    /// <summary>
    /// Pivot that pans and turns; every pan goes through its Translate, so move vectors are in its
    /// local space.
    /// </summary>
    public Transform rootTransform;
    #endregion

	#region Inspector parameters

    /// <summary>
    /// Cleared while a smooth MoveTo runs so input cannot pan against the glide; UpdateMove sets it
    /// again when the glide ends.
    /// </summary>
    private bool _updateInput = true;
    
    public float scrollBrakeMul = 2.0f;
    
    //Ограничиваем движение камеры
    private bool _needMoveBox = true;
    
    //Для перемещения цели камеры
    private float _mouseMovementAcceleration = 1.1f; // Acceleration of  moving
    
    //Зум чувствительность
    private float _scrollSensivity = 35.0f; // Zooming speed when scrolling
    
    //Порог перемещения для изменения направления камеры
    private float _mouseMovementThreshold = 0.00001f; // Min dist of moving
    
    //Краевое перемещение камеры мышью
    private float _mouseMovementStartV = 0.1f; // Edge move speed
    
    //Вращение камеры мышью
    private float _mouseRotationV = 0.2f; // Rotation speed
    
    //Вращение камеры с помощью клавиатуры
    private float _keyboardRotationV = 2.0f; //speed
    
    //Перемещение камеры с помощью клавиатуры
    private float _keyboardMovementMaxV = 0.25f; // max move speed
    /// <summary>
    /// Drag scale: a delta of (0, 40), negated by the inversion flag below, pans by -40 * 0.025 =
    /// -1 unit along North.
    /// </summary>
    private float _middleMouseMovementV = 0.025f; // speed
    
    //Перемещение с помощью средней кнопки мыши
    private bool _inverseMiddleMouseMovement = true;
    /// <summary>
    /// Window for UpdateScrollZoom: each frame lerps from the current height with t = elapsed /
    /// 0.5, so the step grows, e.g. t = 0.2 after 0.1 s, until t reaches 1 and the height lands on
    /// the target.
    /// </summary>
    private float _zoomIterationTime = 0.5f; // iteration speed
    #endregion

    #region Monobehaviour functions

    /// <summary>
    /// SaveTransform here stores the starting camera pose and sets _saved, so later calls from
    /// StartSplineMove or StartTrackMove keep that pose until RestoreTransform runs.
    /// </summary>
    private void Awake()
    {
        // if bounds to move then disconnect it from map rotation
        if (boundingBox != null)
        {
            boundingBox.transform.parent = null;
        }
        
		// Create components and instantiate fields
        _momentum = new Momentum(0.8f);
        _splineMovement = GetComponent<CameraSplineMovement>();
        // The animator is searched for in the whole scene, while spline and shake must sit on this
        // GameObject; each may be missing and every use below checks for null.
        _mecanimMovement = FindObjectOfType(typeof(CameraMecanimMovement)) as CameraMecanimMovement;
        _shakeMovement = GetComponent<CameraShake>();

        // rotate camera towards target
        UpdateLookAt();
        
		// Save start transform
        SaveTransform();
        
		// Init movers
        _mover = new SmoothMovement();
        _rotator = new SmoothMovement();
        _restorer = new SmoothMovement();
        _zoomMover = new SmoothMovement();
        _heightMover = new SmoothMovement();
        _levelBounds = new List<Collider>();

		// zoom and moving
		_lastPositionInZoomRange = GetMainCameraTransform().localPosition;
		_moveDirections = new Vector3[4];
        // North and East are this object's forward and right flattened to the ground; South and
        // West use their negatives.
        _moveDirections[(int)MoveDirections.North] = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
        _moveDirections[(int)MoveDirections.East] = new Vector3(transform.right.x, 0.0f, transform.right.z);
		for (int i = 0; i < 2; ++i)
		{
			// Moved into rootTransform's local space because Translate works in local space, then
			// normalised so a tilted axis keeps unit length, e.g. with an unrotated root, forward
			// (0, -0.6, 0.8) flattens to (0, 0, 0.8) and becomes (0, 0, 1).
			_moveDirections[i] = rootTransform.InverseTransformVector(_moveDirections[i]);
			_moveDirections[i].Normalize();
		}
        // The start height becomes both the zoom target and the default that the go-to-unit key
        // returns to; likewise the root's start yaw below.
        _targetZoomY = GetMainCameraTransform().localPosition.y;
        _defaultZoomY = _targetZoomY;
        _defaultRotation = rootTransform.rotation.eulerAngles.y;
    }
    
    //Проверяем обновление
    private void Update()
    {
        if (_mecanimMovement != null)
        {
            // A running scripted animation owns the camera: LookAt is switched off until
            // RestoreTransform clears the flag, and nothing else runs. Spline, shake and restore
            // likewise take the frame in that order.
            if (!_mecanimMovement.IsEnd())
            {
                // mecanim movement animation will move and rotate camera
				_stopUpdateLookAt = true;
                return;
            }
        }
        
        if (_splineMovement != null)
        {
            if (_splineMovement.IsMove())
            {
                return;
            }
        }

        if (_shakeMovement != null)
        {
            if (!_shakeMovement.IsEnd())
            {
                return;
            }
        }

        if (_isRestores)
        {
            UpdateRestore();
            return;
        }

        // Accelerate mouse screen movement
        if (_mouseMovementDirection.sqrMagnitude > _mouseMovementThreshold &&
			_mouseMovementDirection.sqrMagnitude < _keyboardMovementMaxV * _keyboardMovementMaxV && !_needReturnToBox)
        {
            // Edge scrolling speeds up while its length is above the threshold, below the 0.25 cap
            // and the pivot is not waiting to return to the box: each frame it grows by 1.1 *
            // deltaTime, e.g. 0.1 becomes 0.1022 at 0.02 s, and is cut back to 0.25 if it passes.
            _mouseMovementDirection += _mouseMovementDirection * _mouseMovementAcceleration * Time.deltaTime;
			if (_mouseMovementDirection.sqrMagnitude > _keyboardMovementMaxV * _keyboardMovementMaxV)
			{
				_mouseMovementDirection = _mouseMovementDirection.normalized * _keyboardMovementMaxV;
			}
        }
                
        // Input runs first so momentum and the movers act on this frame's requests; LookAt comes
        // last to aim at the pivot's final position.
        UpdateInput();
        UpdateMomentum();
        UpdateRotate();
        UpdateMove();
        UpdateZoomMove();
        UpdateHeight();
        UpdateLookAt();
    }

    //Возвращаем направление
    public Vector3 GetMoveDirection(int num)
    {
		return _moveDirections[num];
    }

    //Перемещение к объекту
	public void MoveTo(GameObject obj, bool force = false, bool dropVelocity = true)
	{
		if (obj == null)
			return;
		
		MoveTo(obj.transform.position, force, dropVelocity);
	}

    //Перемещение по точке
	public void MoveTo(Vector3 position, bool force = false, bool dropVelocity = true)
    {
        // Start moving to target position
        _lastPositionInBox = Vector3.zero;
        // Vector3.zero stands for no remembered in-box point, so a new target cancels a pending
        // glide back; momentum is cleared so inertia does not carry past it.
        _momentum.Reset();
        _isMove = !force;
        // A smooth move disables input until UpdateMove sees the mover finish; a forced move
        // leaves input on.
        _updateInput = !_isMove;
        if (force)
        {
            // Forced: the pivot jumps, the box is recentred on it and height following resumes at
            // once.
            rootTransform.position = position;
            SetBoxPosition(rootTransform.position);
            _needMoveBox = true;
            _stopUpdateHeight = false;
        }
        else
        {
			_mover.Prepare(rootTransform, position, rootTransform.rotation, moveTime, false, dropVelocity);
            // Height following pauses so the height mover does not fight the pan; UpdateMove turns
            // it back on.
            _stopUpdateHeight = true;
        }
    }

    //Вращение
    public void Rotate(float degree, bool addToCurrent = true, bool force = false)
    {
        // While _isRotate is set further requests are dropped; UpdateRotate clears it from the
        // rotator's return value.
        if (_isRotate) {
            return;
        }
        _isRotate = true;
        if (addToCurrent)
        {
            // With addToCurrent the angle is an offset, e.g. 30 at yaw 90 targets 120; otherwise
            // it is an absolute yaw.
            degree += rootTransform.rotation.eulerAngles.y;
        }
        degree = Utils.ClampAngle(degree);
        Quaternion targetRotation = Quaternion.Euler(new Vector3(0, degree, 0));
        if (!force) {
			_rotator.Prepare(rootTransform, rootTransform.position, targetRotation, rotationTime, false);
        }
        else {
            rootTransform.rotation = targetRotation;
        }
    }

    //Начало движения по сплайну
    public void StartSplineMove(int splineId, Transform trans = null)
    {
        if (_splineMovement != null)
        {
            // The camera pose is saved before the spline takes over so RestoreTransform can bring
            // it back.
            SaveTransform();
            _splineMovement.StartMove(splineId, trans);
        }
    }

    //движения камеры
    public void StartTrackMove(Unit[] units, bool foeDead = false, bool qte = false, float attackAngle = 0)
    {
        if (_mecanimMovement != null)
        {
            SaveTransform();
            _mecanimMovement.SetRotationAngle(attackAngle);
            _mecanimMovement.Prepare(units, foeDead, qte);
            _mecanimMovement.Play(mainCamera);
        }
    }

    //Старт движения камерой по пути
    public void StartTrackMove(Transform[] positions, int trackId)
    {
        if (_mecanimMovement != null)
        {
            SaveTransform();
            _mecanimMovement.Prepare(positions, trackId);
            _mecanimMovement.Play(mainCamera);
        }
    }

    //Путь движения камеры
	public void StartShowTrackMove(Transform[] positions, int trackId, UnitAnimation.UnitType unitType, bool oneEnemy)
	{
		if (_mecanimMovement != null)
		{
			SaveTransform();
			_mecanimMovement.Prepare(positions, trackId, oneEnemy);
			_mecanimMovement.SetEnemyUnitType(unitType);
			_mecanimMovement.Play(mainCamera);
		}
	}

    //Устанавливаем параметр гибели врага
    public void SetParamFoeDead(bool dead)
    {
        if (_mecanimMovement != null)
        {
            _mecanimMovement.SetParamFoeDead(dead);
        }
    }

	//Устанавливаем параметры рентгена и стороны удара
	public void SetParamXRayAndDamageSide(bool val, int damageSide)
	{
		if (_mecanimMovement != null)
		{
			_mecanimMovement.SetParamXRayAndDamageSide(val, damageSide);
		}
	}

    //Покачивание
    public void Shake(float duration)
    {
        if (_shakeMovement != null)
        {
            _shakeMovement.Shake(duration);
        }
    }

    //Сохраняем трансформацию
    public void SaveTransform()
    {
        if (_saved) {
            return;
        }

        // During a smooth restore the earlier saved pose is kept and the restorer stopped, so the
        // next restore still targets the original pose.
        if (!_isRestores) {
            _savedPosition = GetMainCameraTransform().localPosition;
            _savedRotation = GetMainCameraTransform().localRotation;
        }
        else {
            _restorer.Stop();
        }
        _saved = true;
    }

    //Восстановление трансформации
    public void RestoreTransform(bool smooth = false)
    {
        // Without a saved pose this does nothing; a restore consumes the save and lets LookAt,
        // paused by a scripted animation, run again.
        if (!_saved) {
            return;
        }

        _saved = false;
		_stopUpdateLookAt = false;
        // A smooth restore sets _isRestores, after which Update steps only the restorer until it
        // reports done.
        if (!smooth)
        {
            GetMainCameraTransform().localPosition = _savedPosition;
            GetMainCameraTransform().localRotation = _savedRotation;
        }
        else
        {
            _isRestores = true;
			_restorer.Prepare(GetMainCameraTransform(), _savedPosition, _savedRotation, restoreTime, true);
        }
    }
    
    //Блокируем перемещение камера
    public void SetLockInput(bool val)
    {
        _lockInput = val;
    }

    //проверяем блокируется ли камера
    public bool IsInputLocked()
    {
        return _lockInput;
    }

    //процесс движения камеры
	public bool IsMove()
	{
        // True while the pan glide, spline, scripted animation or smooth restore is running;
        // rotation, zoom and shake are not counted.
        return _isMove || 
               (_splineMovement != null && _splineMovement.IsMove()) || 
               (_mecanimMovement != null && !_mecanimMovement.IsEnd()) || 
               _isRestores;
	}

    public bool IsRestores()
    {
        return _isRestores;
    }

    //Добавление бокса, которого нельзя покинуть, т.е. эти границы
    public void AddLevelBound(Collider bound)
    {
        // Null and repeated colliders are ignored. Once any is added, IsInsideBox also requires
        // the point to lie in at least one of them.
        if (bound == null || _levelBounds.Contains(bound))
        {
            return;
        }

        _levelBounds.Add(bound);
    }

    //местоположение на север
    public void OnDirectionNorth()
    {
        ApplyDirection(_moveDirections[(int)MoveDirections.North]);
    }

    //местоположение на восток
    public void OnDirectionEast()
    {
        ApplyDirection(_moveDirections[(int)MoveDirections.East]);
    }

    //местоположение на юг
    public void OnDirectionSouth()
    {
        ApplyDirection(-_moveDirections[(int)MoveDirections.North]);
    }

    //местоположение на запад
    public void OnDirectionWest()
    {
        ApplyDirection(-_moveDirections[(int)MoveDirections.East]);
    }

    //Применить местоположение
    private void ApplyDirection(Vector3 v)
    {
		// Calls accumulate, e.g. two North calls give 0.2 * North; Update then accelerates it and
		// OnDirectionReset zeroes it.
		_mouseMovementDirection += v * _mouseMovementStartV;
    }

    //Сброс
    public void OnDirectionReset()
    {
        _mouseMovementDirection = Vector3.zero;
    }

    #endregion

    #region Update functions

    //Обновление восстановления
    private void UpdateRestore()
    {
        if (!_isRestores) {
            return;
        }
        _isRestores = _restorer.Update();
    }

    //Обновление движения
    private void UpdateMove()
    {
        if (!_isMove) {
            return;
        }

		bool isMove = _mover.Update();
        // The box only follows when _needMoveBox is set; InputGoToPosition clears it so its glides
        // leave the box in place.
        SetBoxPosition(rootTransform.position);
        if (!isMove)
        {
            // Finished: input, box following and height following are switched back on.
            _isMove = false;
            _updateInput = true;
            _needMoveBox = true;
            _stopUpdateHeight = false;
        }
    }

    //Обновление зума камеры
    private void UpdateZoomMove()
    {
        if (!_isZoomMove) {
            return;
        }
        _isZoomMove = _zoomMover.Update();
    }

    //Обновление вращения
    private void UpdateRotate()
    {
        if (!_isRotate) {
            return;
        }
        _isRotate = _rotator.Update();
    }

    //Обновление высоты камеры
    private void UpdateHeight()
    {
        // Skipped during a restore and during a smooth pan; the height mover is stepped before a
        // new glide may be prepared.
        if (_isRestores || _stopUpdateHeight) {
            return;
        }

        _heightMover.Update();
        Vector3 position = rootTransform.position;
        position.y = 99999.0f;
        // A ray cast straight down from high above the pivot's XZ, hitting only the Cell layer,
        // finds the cell under the pivot.
        Ray ray = new Ray(position, Vector3.down);
        int layerMask = 1 << LayerMask.NameToLayer("Cell");
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
			// The cell object's own transform Y is used, not the hit point, and a glide starts
			// only when it differs from the last one, e.g. moving from a cell at 0 onto one at 1.5
			// prepares a 0.05 s glide to 1.5.
			float height = hit.collider.gameObject.transform.position.y;
			if (Mathf.Abs(height - _oldHeight) > float.Epsilon)
			{
				_oldHeight = height;
				Vector3 targetPosition = rootTransform.position;
				targetPosition.y = height;
				_heightMover.Prepare(rootTransform, targetPosition, rootTransform.rotation, heightTime, false, false);
            }
        }
    }
    
    //Обновление зума колёсиком мыши
    private void UpdateScrollZoom()
    {
        Vector3 position = GetMainCameraTransform().localPosition;
        if (_zoomByMouseScroll)
		{
			_zoomCurrentTime += Time.deltaTime;
			float t = _zoomCurrentTime / _zoomIterationTime;
			if (t >= 1.0f)
			{
				_zoomByMouseScroll = false;
				t = 1.0f;
			}
            position.y = Mathf.Lerp(position.y, _targetZoomY, t);
            GetMainCameraTransform().localPosition = position;
        }
    }

    //Обновление клавиатуры
    private void UpdateKeyboardInput()
    {
		//Use Hot key "Q" to GotoCurrentUnit
		KeyboardManager keyboardManager = SingletonOneScene<KeyboardManager>.Instance();
        // Go-to-unit key: glides to the current unit, turns back to the start yaw and eases zoom
        // to the start height.
        if (Input.GetKeyUp(keyboardManager.gotoCurrentUnit) || Input.GetKeyUp(keyboardManager.gotoCurrentUnitJoy))
        {
			Unit unit = SingletonOneScene<GameLogic>.Instance().GetCurrentUnit();
			MoveTo(unit.gameObject);
			Rotate(_defaultRotation, false);
            _zoomByMouseScroll = true;
            _zoomCurrentTime = 0;
            _targetZoomY = _defaultZoomY;
        }
        else
        {
			float keyboardMovementV = Input.GetAxis(keyboardManager.cameraMoveVerticalAxis);
			float keyboardMovementH = Input.GetAxis(keyboardManager.cameraMoveHorizontalAxis);

			// With the joystick enabled and both movement axes idle, the second stick's axes are
			// read instead.
			if (keyboardMovementV == 0.0f && keyboardMovementH == 0.0f && keyboardManager.useJoystick)
			{
				keyboardMovementV = Input.GetAxis("Axis2Y");
				keyboardMovementH = Input.GetAxis("Axis2X");
			}

			// Outside bounds the smoothed axes are scaled by the raw ones, so panning stops the
			// moment the key is released instead of easing out.
			if (!IsInsideBox(rootTransform.position))
			{
				keyboardMovementV *= Mathf.Abs(Input.GetAxisRaw(keyboardManager.cameraMoveVerticalAxis));
				keyboardMovementH *= Mathf.Abs(Input.GetAxisRaw(keyboardManager.cameraMoveHorizontalAxis));
			}
			// E.g. V = 1 and H = 1 give (North + East) * 0.25, about 0.354 long; any keyboard
			// motion above the threshold cancels edge scrolling.
			_keyboardMovementDirection = (keyboardMovementV * _moveDirections[(int)MoveDirections.North] + keyboardMovementH * _moveDirections[(int)MoveDirections.East]) * _keyboardMovementMaxV;
			if (_keyboardMovementDirection.sqrMagnitude > _mouseMovementThreshold)
			{
				_mouseMovementDirection = Vector3.zero;
			}

			if (keyboardManager.useKeybord || keyboardManager.useJoystick)
			{
				float horizontalRotation = Input.GetAxis(keyboardManager.cameraRotateHorizontalAxis);
				if (horizontalRotation == 0.0f && keyboardManager.useJoystick)
				{
					horizontalRotation = Input.GetAxis(keyboardManager.cameraRotateHorizontalAxisJoy);
				}
				// Requests a forced turn of 2 degrees per frame at full axis, added to the current
				// yaw.
				Rotate(horizontalRotation * _keyboardRotationV, true, true);
			}

			if (keyboardManager.useKeybord)
			{
				// Camera Zoom control
				float verticalRotation = Input.GetAxis(keyboardManager.cameraRotateVerticalAxis);
				if (verticalRotation == 0.0f && keyboardManager.useJoystick)
				{
					verticalRotation = Input.GetAxis(keyboardManager.cameraRotateVerticalAxisJoy);
				}
				if (_zoomMover.IsMove()) {
					_zoomMover.Stop();
				}
				// A held full axis lowers the target by 0.35 per frame, clamped to the 8 to 20.75
				// range, and UpdateScrollZoom eases toward it.
				_targetZoomY -= verticalRotation * _scrollSensivity * 0.01f;
				_targetZoomY = Mathf.Clamp(_targetZoomY, Mathf.Min(minZoom, maxZoom), Mathf.Max(minZoom, maxZoom));
				_zoomCurrentTime = 0.0f;
				_zoomByMouseScroll = true;
			}
        }
    }

    //Обновление мыши
    private void UpdateMouseRotation()
    {
        // The delta is taken every frame, button or not, so the first held frame does not jump; 50
        // pixels turn 10 degrees.
        Vector3 deltaMousePos = Input.mousePosition - _mousePos;
        _mousePos = Input.mousePosition;
        if (Input.GetMouseButton(1))
        {
            Rotate(deltaMousePos.x * _mouseRotationV, true, true);
        }
    }

    //обновление местоположения камеры
    private void UpdateInput()
    {
        // Always check for rotation in any case
        UpdateMouseRotation();
        // The rotation above always runs; everything below stops while input is disabled or
        // locked.
        if (!_updateInput || _lockInput) {
            return;
        }

        // Movements
        UpdateKeyboardInput();

        // Zoom
        UpdateScrollZoom();

        // Events - move, zoom and rotation
        bool mouseMouseMovement = _mouseMovementDirection.sqrMagnitude > _mouseMovementThreshold;
        bool mouseKeyboardMovement = _keyboardMovementDirection.sqrMagnitude > _mouseMovementThreshold;
        bool scroll = SingletonOneScene<InputManager>.Instance().IsScrolled();
        bool rotattion = SingletonOneScene<InputManager>.Instance().IsRotating();
        bool draggedPressed = SingletonOneScene<InputManager>.Instance().IsPressed() && SingletonOneScene<InputManager>.Instance().IsDrag();
        bool eventReceived = draggedPressed || scroll || rotattion || mouseKeyboardMovement || mouseMouseMovement;

        // Init 
        if (_gestureState == GestureState.None && rotattion) {
            // A gesture only starts from None, rotation taking precedence over scroll; any other
            // frame with fewer than two touches resets to None.
            _gestureState = GestureState.Rotating;
        }
        else if (_gestureState == GestureState.None && scroll) {
            _gestureState = GestureState.Zoom;
        }
        else if (SingletonOneScene<InputManager>.Instance().GetTouchCount() < 2) {
            _gestureState = GestureState.None;
        }

        // When a rotate gesture ends the yaw snaps to a multiple of 90 in the gesture's direction,
        // e.g. at yaw 100 a positive angle gives 1 - 0.111 = 0.889, Rotate(80) to 180; a negative
        // one gives Rotate(-10) to 90.
        if (!rotattion && _startRotateByGesture)
        {
            float angle = rootTransform.rotation.eulerAngles.y;
            float angleRot = SingletonOneScene<InputManager>.Instance().GetRotationAngle();
            float angleAdd = angle / 90.0f;
            angleAdd -= Mathf.Floor(angleAdd);
            angleAdd = (angleRot < 0) ? -angleAdd : 1.0f - angleAdd;
            Debug.Log("Current angle " + angle + " fractional " + angleAdd * 90.0f);
            Rotate(90 * angleAdd);
            _startRotateByGesture = false;
        }

        if (_gestureState != GestureState.Zoom && !_isZoomMove && !_lastPositionInZoomRange.Equals(Vector3.zero) && _needReturnInZoomRange)
        {
            InputGoToZoom(_lastPositionInZoomRange, false);
            _needReturnInZoomRange = false;
            return;
        }

        if (!eventReceived)
        {
            // No input this frame: if the pivot left the bounds and no glide is running, it glides
            // back to the last in-box point.
            if (!_isMove && !_lastPositionInBox.Equals(Vector3.zero) && _needReturnToBox)
            {
                InputGoToPosition(_lastPositionInBox, false);
                _needReturnToBox = false;
            }
            return;
        }

        // Move map
		bool mouseMove = draggedPressed && SingletonOneScene<InputManager>.Instance().GetTouchCount() < 2;
        // One-finger or mouse drag pans; a running glide is stopped by forcing a move to the
        // current position, which also re-enables input.
        if (mouseMove)
        {
            if (_isMove)
			{
                InputGoToPosition(rootTransform.position, true);
			}
            Vector2 delta = SingletonOneScene<InputManager>.Instance().GetDelta();
            if (_inverseMiddleMouseMovement) {
                delta *= -1.0f;
            }
            Vector3 shift = ((delta.y * _moveDirections[(int)MoveDirections.North]) + (delta.x * _moveDirections[(int)MoveDirections.East])) * _middleMouseMovementV;
            MoveByVector(shift);
        }
        else if (mouseKeyboardMovement || mouseMouseMovement)
        {
            if (_isMove)
			{
                InputGoToPosition(rootTransform.position, true);
			}
			// The edge direction wins when set, though keyboard movement has already zeroed it in
			// UpdateKeyboardInput.
			MoveByVector(mouseMouseMovement ? _mouseMovementDirection : _keyboardMovementDirection);
        }

        // Zoom
        if (_gestureState == GestureState.Zoom)
        {
            if (_zoomMover.IsMove()) {
                _zoomMover.Stop();
            }

            // Плавный зум колёсиком мыши
            _targetZoomY -= SingletonOneScene<InputManager>.Instance().GetScrollDelta() * _scrollSensivity;
            _targetZoomY = Mathf.Clamp(_targetZoomY, Mathf.Min(minZoom, maxZoom), Mathf.Max(minZoom, maxZoom));
            _zoomCurrentTime = 0.0f;
            _zoomByMouseScroll = true;
        }

        // Rotate
        if (_gestureState == GestureState.Rotating)
        {
            if (_rotator.IsMove()) {
                _rotator.Stop();
            }

            // The yaw is set directly to the yaw at gesture start plus the gesture angle, so the
            // angle is read as a total, not a per-frame step.
            if (!_startRotateByGesture)
            {
                _startRotationAngle = rootTransform.rotation.eulerAngles.y;
                _startRotateByGesture = true;
            }
            float angleRot = SingletonOneScene<InputManager>.Instance().GetRotationAngle();
            float angleSetup = _startRotationAngle + angleRot;
            Quaternion targetRotation = Quaternion.Euler(new Vector3(0, angleSetup, 0));
            rootTransform.rotation = targetRotation;
        }
    }

    //Перемещение вектором
    private void MoveByVector(Vector3 move)
	{
        _momentum.AddMove(move);

        // Outside bounds, a step that moves farther from the last in-box point is divided by 10
        // times its current distance (never by less than 1), so it slows down further out; very
        // small results are dropped.
        if (!IsInsideBox(rootTransform.position))
        {
            // The step is tried and undone to see whether it leads away from the last in-box
            // point.
            float distOld = Vector3.Distance(rootTransform.position, _lastPositionInBox);
            rootTransform.Translate(move);
            float distNew = Vector3.Distance(rootTransform.position, _lastPositionInBox);                
            rootTransform.Translate(-move);

            // E.g. 3 units out, a 0.2 step is divided by 30 to about 0.0067, whose square is below
            // 1E-04, so it is dropped; at 0.5 out it is divided by 5 and kept.
            if (distNew > distOld)
            {
                if (distOld < 1E-08f) {
                    distOld = 1E-08f;
                }
				move /= Mathf.Max(distOld * 10.0f, 1.0f);
                if (move.sqrMagnitude < 1E-04f) {
                    move = Vector3.zero;
                }
            }
        }
		rootTransform.Translate(move);

        // An out-of-bounds result flags a glide back, which UpdateInput starts once input stops.
        if (IsInsideBox(rootTransform.position))
        {
            _lastPositionInBox = rootTransform.position;
        }
        else
        {
            _needReturnToBox = true;
        }
    }

    //Обновление инерции камеры
    private void UpdateMomentum()
    {
        _momentum.Update(0.0f);
        // Inertia only drifts the pivot when no glide runs, input is on, momentum remains, nothing
        // is pressed and no edge or key movement is active.
        if (_isMove || !_updateInput || !_momentum.IsMomentumLeft() ||
			SingletonOneScene<InputManager>.Instance().IsPressed() || 
			_mouseMovementDirection.sqrMagnitude > _mouseMovementThreshold ||
			_keyboardMovementDirection.sqrMagnitude > _mouseMovementThreshold)
        {
            return;
        }

        Vector3 momentum = _momentum.val;
        Vector3 positionOld = rootTransform.position;
        rootTransform.Translate(momentum);

        // A drift step that leaves the bounds is undone and momentum cleared, so inertia never
        // carries the pivot out.
        if (!IsInsideBox(rootTransform.position))
        {
            rootTransform.position = positionOld;
            _momentum.Reset();
        }
        else
        {
            _lastPositionInBox = rootTransform.position;
        }
    }

    //Повернуть камеру на цель
    private void UpdateLookAt()
    {
        if (_stopUpdateLookAt)
        {
            return;
        }

        GetMainCameraTransform().LookAt(rootTransform);
    }

    //Ограничение на перемещение за пределы видимости
    private void SetBoxPosition(Vector3 position)
    {
        if (boundingBox == null || !_needMoveBox)
        {
            return;
        }

        position.y = 0.0f;
        boundingBox.transform.position = position;
    }

    //Проверка на то, что камера внутри границ
    private bool IsInsideBox(Vector3 position)
    {
        // Y is zeroed here and in SetBoxPosition, so containment is tested in XZ at ground height.
        position.y = 0.0f;
        bool isInside = true;
        if (boundingBox != null) {
			isInside = boundingBox.GetComponent<Renderer>().bounds.Contains(position);
		}

        if (isInside && _levelBounds.Count > 0)
        {
            isInside = false;
            foreach (Collider bound in _levelBounds)
            {
                if (bound.bounds.Contains(position))
                {
                    isInside = true;
                    break;
                }
            }
        }

        return isInside;
    }

    //Перейти на местоположение
    private void InputGoToPosition(Vector3 position, bool force)
	{
        // MoveTo zeroes _lastPositionInBox; it is saved and put back so the return target
        // survives, and input stays on even for a smooth glide.
        Vector3 lastPosition = _lastPositionInBox;
        _needMoveBox = false;
		MoveTo(position, force);
        _lastPositionInBox = lastPosition;
        _updateInput = true;
    }

    //Запуск зума
    private void InputGoToZoom(Vector3 position, bool force)
	{
        Vector3 oldLastPosition = _lastPositionInZoomRange;
        _isZoomMove = !force;
        if (!force)
        {
			_zoomMover.Prepare(GetMainCameraTransform(), position, GetMainCameraTransform().localRotation, moveTime, true);
        }
        else
        {
            GetMainCameraTransform().localPosition = position;
        }
		_lastPositionInZoomRange = oldLastPosition;
    }

    //Получить трансформацию камеры 
	private Transform GetMainCameraTransform() {
		if (_mainCameraTranform == null) {
			_mainCameraTranform = mainCamera.transform;
		}
		return _mainCameraTranform;
	}

    #endregion

    #region Movers

    private SmoothMovement _mover;
    private bool _isMove;

    private SmoothMovement _rotator;
    private bool _isRotate;
    private bool _startRotateByGesture;
    private float _startRotationAngle;
    private bool _needRestoreRotate;
    private bool _lockInput;
    private Vector3 _lastPositionInBox;
    private bool _needReturnToBox;

    private Momentum _momentum;
    private CameraSplineMovement _splineMovement;
    private CameraMecanimMovement _mecanimMovement;

    private CameraShake _shakeMovement;

    private Vector3 _savedPosition;
    private bool _saved;
    private Quaternion _savedRotation;
    private bool _isRestores;
    private SmoothMovement _restorer;

    private SmoothMovement _zoomMover;
    private bool _isZoomMove;
    private Vector3 _lastPositionInZoomRange;
    private bool _needReturnInZoomRange;
    private List<Collider> _levelBounds;

    private SmoothMovement _heightMover;
    /// <summary>
    /// Starts at 0, so the first cell found at another height starts a glide.
    /// </summary>
    private float _oldHeight;
    private bool _stopUpdateHeight;
    /// <summary>
    /// Set by a running scripted animation and cleared only by RestoreTransform.
    /// </summary>
    private bool _stopUpdateLookAt;
    #endregion

}
