/*
 * Stores configurable keyboard and joystick key codes per action and answers whether a KeyBind
 * went down this frame. It also turns the action stick into discrete grid steps. Update switches
 * isJoystickPriority on when any joystick button or axis passes the dead zone. While it is on,
 * Update accumulates stick input into actionMoveOffset and publishes a step in
 * actionMoveOffsetRet. It switches the mode off again when InputManager reports pointer activity.
 * GetActionJoysticRotation turns the published step into a 0..360 angle, GetDeltaRotation adjusts
 * an angle by camera orientation, and GetCellOffsetI/J map an angle to one grid axis.
 */
using UnityEngine;

public class KeyboardManager : SingletonOneScene<KeyboardManager>
{
    /// <summary>
    /// Each value except KeyNone has its own case in IsKeyBindPressed; KeyNone always yields false.
    /// </summary>
    public enum KeyBind
    {
        KeyNone,
        KeySubmit,
        KeyCancel,
        KeySettings,
        KeyEndTurn,
        KeyDropCards,
        KeyUse,
        KeyMove,
        KeyEquip,
        KeyReload,
        KeySlot0,
        KeySlot1,
        KeyNextUnit,
        KeyPrevUnit,
    }

    public bool useKeybord = true;
    public bool useJoystick = true;

    // key codes
    /* Gameplay */
    public KeyCode settings = KeyCode.Escape;
    public KeyCode settingsJoy = KeyCode.JoystickButton9;

    /* Gameplay */
    public KeyCode submit = KeyCode.Return;//{13, "Return"}
    public KeyCode submitAlt = KeyCode.Space;//{32, "Space"}
    public KeyCode submitJoy = KeyCode.JoystickButton2;
    /// <summary>
    /// Holds cancelAlt while IgnoreAltCancelKey(true) has replaced it.
    /// </summary>
    private KeyCode _tempStore;

    /* Gameplay */
    public KeyCode cancel = KeyCode.Escape;
    public KeyCode cancelAlt = KeyCode.Backspace;//{8, "Backspace"}
    public KeyCode cancelJoy = KeyCode.JoystickButton1;

    public KeyCode endTurn = KeyCode.T;
    public KeyCode endTurnJoy = KeyCode.JoystickButton5;
    public KeyCode dropCards = KeyCode.C;
    public KeyCode dropCardsJoy = KeyCode.JoystickButton4;
    public KeyCode gotoUnitNext = KeyCode.Tab;
    public KeyCode gotoUnitNextJoy = KeyCode.JoystickButton5;
    public KeyCode gotoCurrentUnit = KeyCode.Home;
    public KeyCode gotoUnitPrev = KeyCode.LeftShift;
    public KeyCode gotoUnitPrevJoy = KeyCode.JoystickButton4;
    public KeyCode gotoCurrentUnitJoy = KeyCode.Home;

    public KeyCode selectCard0 = KeyCode.Alpha1;
    public KeyCode selectCard1 = KeyCode.Alpha2;
    public KeyCode selectCard2 = KeyCode.Alpha3;
    public KeyCode selectCard3 = KeyCode.Alpha4;
    public KeyCode selectCard4 = KeyCode.Alpha5;
    public KeyCode selectCard5 = KeyCode.Alpha6;
    public KeyCode equipSlot0 = KeyCode.F1;
    public KeyCode equipSlot1 = KeyCode.F2;
    public KeyCode selectCardPrevJoy = KeyCode.JoystickButton6;
    public KeyCode selectCardNextJoy = KeyCode.JoystickButton7;

    public KeyCode hintCardsReload = KeyCode.R;

    /* Cards */
    public KeyCode moveKey = KeyCode.M;
    public KeyCode equipKey = KeyCode.U;
    public KeyCode useKey = KeyCode.U;
    public KeyCode reloadKey = KeyCode.R;
    public KeyCode moveKeyJoy = KeyCode.JoystickButton2;
    public KeyCode equipKeyJoy = KeyCode.JoystickButton3;
    public KeyCode useKeyJoy = KeyCode.JoystickButton3;
    public KeyCode reloadKeyJoy = KeyCode.JoystickButton0;

    // camera movement axis
    public string cameraMoveHorizontalAxis = "Horizontal";
    public string cameraMoveVerticalAxis = "Vertical";
    public string cameraRotateHorizontalAxis = "HorizontalRotate";
    public string cameraRotateVerticalAxis = "VerticalRotate";
    public string cameraMoveHorizontalAxisJoy = "Axis2X";
    public string cameraMoveVerticalAxisJoy = "Axis2Y";
    public string cameraRotateHorizontalAxisJoy = "Axis3X";
    public string cameraRotateVerticalAxisJoy = "Axis3Y";

    public string actionMoveHorizontalAxis = "Axis1X";
    public string actionMoveVerticalAxis = "Axis1Y";

    /// <summary>
    /// Axis values below 0.01 are treated as zero. Steps are spaced at least 0.2 seconds apart. The
    /// first push uses multiplier 30, so a tilt of 0.05 gives 1.5 and steps at once. Later pushes
    /// use 0.25, so a full tilt of 1.0 needs five frames (0.25, 0.5, 0.75, 1.0, 1.25) to exceed 1.
    /// </summary>
    private float actionMoveSensorIgnore = 0.01f;
    private float actionMoveDelay = 0.2f;
    private float actionMoveMulFirst = 30.0f;
    private float actionMoveMulSecond = 0.25f;

    public bool isJoystickPriority = false;
    private Vector2 actionMoveOffset;
    /// <summary>
    /// Non-zero only on the frame a step fires, because Update zeroes it first whenever joystick
    /// priority is on.
    /// </summary>
    private Vector2 actionMoveOffsetRet;
    private float actionMoveTime;
    private float actionMoveMulCurrent;

    public bool IsKeyBindPressed(KeyBind keyBind)
    {
        bool result = false;
        // Reads the bindings from the singleton instance, not from this object.
        KeyboardManager inst = SingletonOneScene<KeyboardManager>.Instance();
        switch (keyBind)
        {
            case KeyBind.KeyNone:
                break;

            case KeyBind.KeySubmit:
                // GetKeyDown is true only on the frame the key goes down, so holding a key reports
                // it once.
                result = Input.GetKeyDown(inst.submit) || Input.GetKeyDown(inst.submitAlt) || Input.GetKeyDown(inst.submitJoy);
                break;

            case KeyBind.KeyCancel:
                result = Input.GetKeyDown(inst.cancel) || Input.GetKeyDown(inst.cancelAlt) || Input.GetKeyDown(inst.cancelJoy);
                break;

            case KeyBind.KeySettings:
                result = Input.GetKeyDown(inst.settings) || Input.GetKeyDown(inst.settingsJoy);
                break;

            case KeyBind.KeyEndTurn:
                result = Input.GetKeyDown(inst.endTurn) || Input.GetKeyDown(inst.endTurnJoy);
                break;

            case KeyBind.KeyDropCards:
                result = Input.GetKeyDown(inst.dropCards) || Input.GetKeyDown(inst.dropCardsJoy);
                break;

            case KeyBind.KeyUse:
                result = Input.GetKeyDown(inst.useKey) || Input.GetKeyDown(inst.useKeyJoy);
                break;

            case KeyBind.KeyMove:
                result = Input.GetKeyDown(inst.moveKey) || Input.GetKeyDown(inst.moveKeyJoy);
                break;

            case KeyBind.KeyEquip:
                result = Input.GetKeyDown(inst.equipKey) || Input.GetKeyDown(inst.equipKeyJoy);
                break;

            case KeyBind.KeyReload:
                result = Input.GetKeyDown(inst.reloadKey) || Input.GetKeyDown(inst.reloadKeyJoy);
                break;

            case KeyBind.KeySlot0:
                result = Input.GetKeyDown(inst.equipSlot0);
                break;

            case KeyBind.KeySlot1:
                result = Input.GetKeyDown(inst.equipSlot1);
                break;

            case KeyBind.KeyNextUnit:
                result = Input.GetKeyDown(inst.gotoUnitNext) || Input.GetKeyDown(inst.gotoUnitNextJoy);
                break;

            case KeyBind.KeyPrevUnit:
                result = Input.GetKeyDown(inst.gotoUnitPrev) || Input.GetKeyDown(inst.gotoUnitPrevJoy);
                break;
        }
        return result;
    }

    public void IgnoreAltCancelKey(bool ignore)
    {
        if (ignore)
        {
            // While ignoring, both cancel slots hold the primary key, so the alternative key no
            // longer cancels. Passing false restores the value saved here or in Awake. Two true
            // calls in a row save the already replaced value.
            _tempStore = cancelAlt;
            cancelAlt = cancel;
        }
        else
        {
            cancelAlt = _tempStore;
        }
    }

    public float GetActionJoysticRotation()
    {
        if (actionMoveOffsetRet.magnitude > 0)
        {
            // Measures the angle clockwise from up: (1,0) gives 90, (0,-1) gives 180 and (-1,0)
            // gives 270. Without a step this frame the method returns -1.
            float angle = Vector2.Angle(Vector2.up, actionMoveOffsetRet);
            if (actionMoveOffsetRet.x < 0)
            {
                angle = 360 - angle;
            }
            while (angle < 0)
                angle += 360;
            while (angle >= 360)
                angle -= 360;
            return angle;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// The signs of the x and z components of mf and mr select one of four cases, each adding a
    /// fixed offset to jr + cr. With jr 90 and cr 30, the first case gives 165 and the fourth gives
    /// 345. Any other sign pattern, including a zero component, logs an error and returns 0.
    /// </summary>
    public float GetDeltaRotation(float jr, float cr, Vector3 mf, Vector3 mr)
    {
        float result = 0;
        if (mf.x > 0 && mf.z > 0 && mr.x > 0 && mr.z < 0)
        {
            result = jr + cr + 45;
        }
        else if (mf.x > 0 && mf.z < 0 && mr.x < 0 && mr.z < 0)
        {
            result = jr + cr + 180 - 45;
        }
        else if (mf.x < 0 && mf.z > 0 && mr.x > 0 && mr.z > 0)
        {
            result = jr + cr - 45;
        }
        else if (mf.x < 0 && mf.z < 0 && mr.x < 0 && mr.z > 0)
        {
            result = jr + cr + 270 - 45;
        }
        else
        {
            Debug.LogError("KeyboardManager::GetDeltaRotation()... Unknow camera rotation scheme!");
        }

        // Wraps the sum into 0..360, so 380 becomes 20 and -30 becomes 330.
        while (result < 0)
            result += 360;
        while (result >= 360)
            result -= 360;

        return result;
    }

    /// <summary>
    /// Together with GetCellOffsetJ, each angle moves along exactly one grid axis: 90 gives I = 1
    /// and 270 gives I = -1.
    /// </summary>
    public int GetCellOffsetI(float angle)
    {
        int result = 0;
        if (angle > 45 && angle <= 135)
        {
            result = 1;
        }
        else if (angle > 225 && angle <= 315)
        {
            result = -1;
        }
        return result;
    }

    public int GetCellOffsetJ(float angle)
    {
        int result = 0;
        // 0 gives J = 1 and 180 gives J = -1. The -1 that GetActionJoysticRotation returns with no
        // input also falls into the J = 1 range.
        if (angle > 315 || angle <= 45)
        {
            result = 1;
        }
        else if (angle > 135 && angle <= 225)
        {
            result = -1;
        }
        return result;
    }

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.PS3
            || Application.platform == RuntimePlatform.PS4
            || Application.platform == RuntimePlatform.XBOX360
            )
        {
            useKeybord = false;
        }
        // Seeding _tempStore lets IgnoreAltCancelKey(false) restore the original key even without
        // an earlier true call.
        _tempStore = cancelAlt;
    }

    void Start()
    {
    }

    void Update()
    {
        if (useJoystick)
        {
            if (isJoystickPriority)
            {
                actionMoveOffsetRet = Vector2.zero;
                float x = Input.GetAxis(actionMoveHorizontalAxis);
                float y = Input.GetAxis(actionMoveVerticalAxis);
                if (Mathf.Abs(x) < actionMoveSensorIgnore)
                {
                    x = 0;
                }
                if (Mathf.Abs(y) < actionMoveSensorIgnore)
                {
                    y = 0;
                }
                // Releasing the stick resets the offset and the fast first multiplier, so the next
                // push steps immediately again.
                if (x == 0 && y == 0)
                {
                    actionMoveOffset.Set(0, 0);
                    actionMoveMulCurrent = actionMoveMulFirst;
                }
                else
                {
                    // Until actionMoveTime passes, input is ignored rather than accumulated.
                    if (actionMoveTime <= Time.time)
                    {
                        actionMoveOffset.x += x * actionMoveMulCurrent;
                        actionMoveOffset.y += y * actionMoveMulCurrent;
                        actionMoveMulCurrent = actionMoveMulSecond;
                        if (actionMoveOffset.magnitude > 1)
                        {
                            actionMoveOffsetRet = actionMoveOffset;
                            actionMoveOffset.Set(0, 0);
                            actionMoveTime = Time.time + actionMoveDelay;
                        }
                    }
                }
                InputManager inst = SingletonOneScene<InputManager>.Instance();
                // Pointer activity reported by InputManager clears the priority flag, handing
                // control back to mouse or touch.
                bool cancelJoyMode = inst.GetDelta() != Vector2.zero || inst.IsClicked() || inst.IsDrag() || inst.IsPressed() || inst.IsRotating() || inst.IsCameraMoveButtonPressed() || inst.IsScrolled();
                isJoystickPriority &= !(cancelJoyMode);
            }
            else
            {
                // The |= keeps the flag set once any joystick button is held or any stick axis
                // reaches the dead zone; it is cleared only in the branch above.
                isJoystickPriority |= Input.GetKey(KeyCode.JoystickButton0)
                    || Input.GetKey(KeyCode.JoystickButton1)
                    || Input.GetKey(KeyCode.JoystickButton2)
                    || Input.GetKey(KeyCode.JoystickButton3)
                    || Input.GetKey(KeyCode.JoystickButton4)
                    || Input.GetKey(KeyCode.JoystickButton5)
                    || Input.GetKey(KeyCode.JoystickButton6)
                    || Input.GetKey(KeyCode.JoystickButton7)
                    || Input.GetKey(KeyCode.JoystickButton8)
                    || Input.GetKey(KeyCode.JoystickButton9)
                    || Mathf.Abs(Input.GetAxis("Axis1X")) >= actionMoveSensorIgnore
                    || Mathf.Abs(Input.GetAxis("Axis1Y")) >= actionMoveSensorIgnore
                    || Mathf.Abs(Input.GetAxis("Axis2X")) >= actionMoveSensorIgnore
                    || Mathf.Abs(Input.GetAxis("Axis2Y")) >= actionMoveSensorIgnore
                    || Mathf.Abs(Input.GetAxis("Axis3X")) >= actionMoveSensorIgnore
                    || Mathf.Abs(Input.GetAxis("Axis3Y")) >= actionMoveSensorIgnore;
            }
        }
    }
}
