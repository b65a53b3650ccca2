/*
 * Merges mouse and touch input into per-frame MouseOrTouch records that track position, delta,
 * press, drag and one-frame clicks. Update first runs ProcessNGUI, so a press that starts over the
 * UI camera's layer blocks the press, click, drag, scroll and rotate queries until the button is
 * released. It then updates the mouse records, and on touch platforms the touch records and the
 * two-finger rotation. The query methods read the mouse records whenever mouse input is active and
 * the touch dictionary otherwise. Pinch and rotation are computed from the first two entries of
 * the touch dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InputManager : SingletonOneScene<InputManager>
{
    private const int DEFAULT_TOUCH_ID = 0;

    /// <summary>
    /// touchBegan stays true until the record's first processed frame, so a new touch starts with
    /// zero delta instead of a jump from the origin.
    /// </summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public bool pressStarted;
        public bool dragStarted;
        public bool click;
        public bool touchBegan = true;
    }

    /// <summary>
    /// Indexed by mouse button 0..2. Position, delta, press and drag queries read index 2, while
    /// IsClicked reads index 0.
    /// </summary>
    private MouseOrTouch[] _mouse = new MouseOrTouch[] { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
    /// <summary>
    /// Keyed by Unity fingerId. Entries are removed when a touch ends, or one frame later if that
    /// touch produced a click.
    /// </summary>
    private Dictionary<int, MouseOrTouch> _touches = new Dictionary<int, MouseOrTouch>();
    private Vector2 _lastTouchPosition;

    private bool _useMouse = true;
    private bool _useTouch = true;
    private bool _isEditor;

    private bool _uiProcessInput;
    private bool _uiProcessEnd;
    private Camera _uiCamera;

    private bool _allowRightMouseBtn = true;
    private bool _rotateGesture;
    private bool _rotateStarted;
    private Vector2 _startRotationVector;
    private float _currentRotationAngle;
    private float _overallPinch;

    public float mouseDragTreshold = 0.02f;
    public float touchDragTreshold = 0.03f;
    public float rotationGestureMinAngle = 10;
    public float touchPinchMin = 0.1f;

    public void Awake()
    {
        // Mobile players disable the mouse. Editors disable touch but keep the mouse. Other
        // platforms leave both on, so both mouse and touches are processed and the queries read
        // the mouse.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _useMouse = false;
            _useTouch = true;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            _isEditor = true;
            _useTouch = false;
        }

        // Without a UICamera, ProcessNGUI returns early and UI presses never block the queries.
        UICamera uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
        if (uiCamera != null)
        {
            _uiCamera = uiCamera.GetComponent<Camera>();
        }
    }

    public void Update()
    {
        ProcessNGUI();

        if (_useMouse || (_useTouch && _isEditor))
        {
            ProcessMouse();
        }
        if (_useTouch)
        {
            ProcessTouches();
            ProcessRotationGesture();
        }
    }

    public Vector2 GetPosition()
    {
        Vector2 result = Vector2.zero;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = _mouse[2].pos;
        }
        else
        {
            // Takes the first entry the dictionary enumerates and returns zero when no finger is
            // down.
            foreach (KeyValuePair<int, MouseOrTouch> item in _touches)
            {
                result = item.Value.pos;
                break;
            }
        }
        return result;
    }

    public bool IsPressed()
    {
        if (_uiProcessInput)
        {
            return false;
        }
        bool result = false;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = _mouse[2].pressStarted;
        }
        else
        {
            MouseOrTouch touch;
            // Only the finger with id 0 counts, so a press by a second finger alone is not
            // reported.
            if (_touches.TryGetValue(DEFAULT_TOUCH_ID, out touch))
            {
                result = touch.pressStarted;
            }
        }
        return result;
    }

    public bool IsCameraMoveButtonPressed()
    {
        return true;
    }

    public bool IsClicked()
    {
        if (_uiProcessInput)
        {
            return false;
        }
        bool result = false;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = _mouse[0].click;
        }
        else
        {
            MouseOrTouch touch;
            if (_touches.TryGetValue(DEFAULT_TOUCH_ID, out touch))
            {
                result = touch.click;
            }
        }
        return result;
    }

    public bool IsDrag()
    {
        if (_uiProcessInput)
        {
            return false;
        }
        bool result = false;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = _mouse[2].dragStarted;
        }
        else
        {
            MouseOrTouch touch;
            if (_touches.TryGetValue(DEFAULT_TOUCH_ID, out touch))
            {
                result = touch.dragStarted;
            }
        }
        return result;
    }

    public Vector2 GetDelta()
    {
        Vector2 result = Vector2.zero;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = _mouse[2].delta;
        }
        else
        {
            foreach (KeyValuePair<int, MouseOrTouch> item in _touches)
            {
                result = item.Value.delta;
                break;
            }
        }
        return result;
    }

    public bool IsScrolled()
    {
        if (_uiProcessInput)
        {
            return false;
        }
        bool result;
        float delta = GetScrollDelta();
        if (Mathf.Abs(delta) > float.Epsilon)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public float GetScrollDelta()
    {
        float result = 0;
        if (_useMouse || (_useTouch && _isEditor))
        {
            result = Input.GetAxis("Mouse ScrollWheel");
        }
        else
        {
            result = GetPinchDelta();
            // Pinch is reported only after the absolute pinch accumulated during this multi-touch
            // reaches touchPinchMin, which keeps small finger jitter from zooming.
            if (_overallPinch < touchPinchMin)
            {
                result = 0f;
            }
        }
        return result;
    }

    public bool IsRotating()
    {
        return !_uiProcessInput && _rotateStarted;
    }

    public float GetRotationAngle()
    {
        return _currentRotationAngle;
    }

    public bool IsUseMouse()
    {
        return _useMouse;
    }

    public int GetTouchCount()
    {
        return _touches.Count;
    }

    /// <summary>
    /// The release is handled in two steps. On the frame the button goes up, _uiProcessEnd is set
    /// while _uiProcessInput stays true. Both are cleared on the following frame, so the click
    /// produced by that release is still hidden from the queries.
    /// </summary>
    private void ProcessNGUI()
    {
        if (_uiCamera == null)
        {
            return;
        }

        if (_uiProcessEnd)
        {
            _uiProcessEnd = false;
            _uiProcessInput = false;
        }

        if (_uiProcessInput)
        {
            if (!Input.GetMouseButton(0))
            {
                _uiProcessEnd = true;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 inputPos;
                inputPos.x = Input.mousePosition.x;
                inputPos.y = Input.mousePosition.y;
                inputPos.z = 0;

                // Only colliders on the UI camera's own layer are hit, so presses over scene
                // objects on other layers are not claimed by the UI.
                int mask = 1 << _uiCamera.gameObject.layer;
                RaycastHit hit;
                Ray ray = _uiCamera.ScreenPointToRay(inputPos);
                if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, mask))
                {
                    _uiProcessInput = true;
                }
            }
        }
    }

    public void AllowRightMouseButton(bool value)
    {
        _allowRightMouseBtn = value;
    }

    public bool GetRightMouseButtonUp()
    {
        if (_allowRightMouseBtn)
        {
            return (Input.GetMouseButtonUp(1));
        }
        return false;
    }

    private void ProcessMouse()
    {
        _mouse[0].pos = Input.mousePosition;
        // The delta is measured against _lastTouchPosition, which ProcessTouches also writes.
        _mouse[0].delta = _mouse[0].pos - _lastTouchPosition;
        _lastTouchPosition = _mouse[0].pos;
        for (int i = 0; i < _mouse.Length; i++)
        {
            // All three button records share the same position and delta; only their press and
            // release flags differ.
            _mouse[i].pos = _mouse[0].pos;
            _mouse[i].delta = _mouse[0].delta;
            ProcessMouseOrTouch(_mouse[i], Input.GetMouseButtonDown(i), Input.GetMouseButtonUp(i));
        }
    }

    private void ProcessTouches()
    {
        int touchCount = Input.touchCount;
        // Touches that clicked on the previous frame are removed first, so a click is visible for
        // exactly one frame.
        List<int> toClear = new List<int>();
        foreach (KeyValuePair<int, MouseOrTouch> item in _touches)
        {
            if (item.Value.click)
            {
                toClear.Add(item.Key);
            }
        }
        foreach (int id in toClear)
        {
            _touches.Remove(id);
        }
        for (int i = 0; i < touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            MouseOrTouch mouseOrTouch = GetOrCreateTouch(touch.fingerId);

            // A record in its first frame counts as a fresh press even if Unity already reports it
            // as Moved.
            bool began = (touch.phase == TouchPhase.Began) || mouseOrTouch.touchBegan;
            bool ended = (touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled);
            mouseOrTouch.touchBegan = false;
            if (began)
            {
                mouseOrTouch.delta = Vector2.zero;
            }
            else
            {
                mouseOrTouch.delta = touch.position - mouseOrTouch.pos;
            }
            mouseOrTouch.pos = touch.position;
            _lastTouchPosition = mouseOrTouch.pos;

            ProcessMouseOrTouch(mouseOrTouch, began, ended);

            // An ended touch that clicked is kept for one more frame so IsClicked can see it;
            // otherwise it is dropped now.
            if (ended && !mouseOrTouch.click)
            {
                _touches.Remove(touch.fingerId);
            }
        }

        // The accumulated pinch grows only while at least two fingers are down and resets as soon
        // as fewer remain.
        if (touchCount > 1)
        {
            _overallPinch += Mathf.Abs(GetPinchDelta());
        }
        else
        {
            _overallPinch = 0f;
        }
    }

    private void ProcessMouseOrTouch(MouseOrTouch obj, bool pressed, bool unpressed)
    {
        bool isMouse = (obj == _mouse[DEFAULT_TOUCH_ID]) || (obj == _mouse[1]) || (obj == _mouse[2]);
        // The threshold is a fraction of screen width. At 1920 pixels, mouse drag starts past 0.02
        // × 1920 = 38.4 pixels of total movement and touch drag past 57.6.
        float dragTreshold = isMouse ? mouseDragTreshold : touchDragTreshold;
        dragTreshold *= Screen.width;
        // The click flag is cleared at the start of each call, so it lasts only for the frame the
        // release happened.
        obj.click = false;
        if (pressed)
        {
            obj.pressStarted = true;
            obj.dragStarted = false;
            obj.totalDelta = Vector2.zero;
        }
        else
        {
            // Movement accumulates only while the pointer moves. Once totalDelta exceeds the
            // threshold, dragStarted latches until release.
            float length = obj.delta.sqrMagnitude;
            if (System.Math.Abs(length) > float.Epsilon)
            {
                obj.totalDelta += obj.delta;
                length = obj.totalDelta.magnitude;
                if (!obj.dragStarted && dragTreshold < length)
                {
                    obj.dragStarted = true;
                }
            }
        }
        if (unpressed)
        {
            // A release counts as a click only if the press never turned into a drag.
            if (obj.pressStarted && !obj.dragStarted)
            {
                obj.click = true;
            }
            obj.pressStarted = false;
            obj.dragStarted = false;
            obj.totalDelta = Vector2.zero;
        }
    }

    private void ProcessRotationGesture()
    {
        // The first frame with two touches stores the start vector between them. Later frames
        // measure the angle to it, and rotation is reported once that angle exceeds
        // rotationGestureMinAngle. It stays reported until fewer than two touches remain.
        if (_touches.Count < 2)
        {
            _rotateGesture = false;
            _rotateStarted = false;
        }
        else
        {
            MouseOrTouch touch1 = _touches.ElementAt(0).Value;
            MouseOrTouch touch2 = _touches.ElementAt(1).Value;
            if (!_rotateGesture)
            {
                _startRotationVector = touch2.pos - touch1.pos;
                _rotateGesture = true;
            }
            else
            {
                Vector2 currentVec = touch2.pos - touch1.pos;
                // Vector2.Angle is unsigned (0..180), so the sign is restored below from the cross
                // product.
                _currentRotationAngle = Vector2.Angle(_startRotationVector, currentVec);
                if (!_rotateStarted)
                {
                    _rotateStarted = Mathf.Abs(_currentRotationAngle) > rotationGestureMinAngle;
                }
                // Both vectors have z = 0, so only the z component of the cross product is
                // non-zero. It is negative when the current vector turned clockwise from the start
                // vector, and the angle is then negated.
                Vector3 cross = Vector3.Cross(_startRotationVector, currentVec);
                if (cross.z < 0)
                {
                    _currentRotationAngle = -_currentRotationAngle;
                }
            }
        }
    }

    private MouseOrTouch GetOrCreateTouch(int id)
    {
        MouseOrTouch mot;
        if (!_touches.TryGetValue(id, out mot))
        {
            mot = new MouseOrTouch();
            mot.touchBegan = true;
            _touches[id] = mot;
        }
        return mot;
    }

    private float GetPinchDelta()
    {
        if (_touches.Count < 2)
        {
            return 0f;
        }

        MouseOrTouch touch1 = _touches.ElementAt(0).Value;
        MouseOrTouch touch2 = _touches.ElementAt(1).Value;
        float result = 0;
        // Pinch needs both fingers dragging. v2 rebuilds last frame's separation by subtracting
        // each delta. If the screen-relative separation grows from 0.28 to 0.30, the result is
        // 0.02 × 10 = 0.2, positive for spreading and negative for pinching.
        if (touch1.dragStarted && touch2.dragStarted)
        {
            Vector2 v1 = touch1.pos - touch2.pos;
            Vector2 v2 = (touch1.pos - touch1.delta) - (touch2.pos - touch2.delta);
            v1 = ConvertToRelative(v1);
            v2 = ConvertToRelative(v2);
            result = v1.magnitude - v2.magnitude;
            result *= 10f;
        }
        return result;
    }

    private static Vector2 ConvertToRelative(Vector2 pixel)
    {
        // x and y are scaled separately by width and height, so equal pixel distances weigh
        // differently on non-square screens.
        return new Vector2(pixel.x / Screen.width, pixel.y / Screen.height);
    }
}
