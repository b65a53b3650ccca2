/*
 * Eases Time.timeScale between a normal speed and a raised speed. IncreaseSpeed and DecreaseSpeed
 * record a target and enable the component. Update then smooth-damps the scale toward that target
 * each frame, and disables itself once within 0.01, snapping to the exact target. ResetSpeed jumps
 * straight to normal speed with no easing.
 */
using UnityEngine;

public class GameSpeed : MonoBehaviour {

    public enum GameSpeedState {
        None = 0,
        Normal,
        Increased
    }

    private float _currentSpeed = 0f;
    private float _currentVelocity = 0f;
    private float _targetSpeed = 0f;
    private GameSpeedState _gameSpeedState = GameSpeedState.Normal;

    public float normalSpeed = 1f;
    public float maxSpeed = 2f;
    public float changeSpeedDuration = 0.3f;

    void Awake() {
        // Stays disabled until a speed change is requested, so Update runs only during a
        // transition.
        enabled = false;
    }

    void Update() {

        _currentSpeed = Mathf.SmoothDamp(_currentSpeed, _targetSpeed, ref _currentVelocity, changeSpeedDuration);
        Time.timeScale = _currentSpeed;
        enabled = !(Mathf.Abs(_currentSpeed - _targetSpeed) < 0.01f);

        if (!enabled) {
            Time.timeScale = _targetSpeed;
            _currentVelocity = 0f;
        }
    }

    public void IncreaseSpeed() {
        if (_gameSpeedState == GameSpeedState.Increased) {
            return;
        }
        _gameSpeedState = GameSpeedState.Increased;
        // Starts from the live time scale, so a change that interrupts an earlier one continues
        // from the current value.
        _currentSpeed = Time.timeScale;
        _targetSpeed = maxSpeed;
        enabled = true;
    }

    public void DecreaseSpeed() {
        if (_gameSpeedState == GameSpeedState.Normal) {
            return;
        }
        _gameSpeedState = GameSpeedState.Normal;
        _currentSpeed = Time.timeScale;
        _targetSpeed = normalSpeed;
        enabled = true;
    }

    public bool IsSpeedNormal() {
        return _gameSpeedState == GameSpeedState.Normal;
    }

    public int GetTargetSpeed() {
        // Truncates to int, so a target of 1.5 reads as 1. After ResetSpeed the target is 0, and
        // the current time scale is used instead.
        return _targetSpeed > 0 ? (int)_targetSpeed : (int)Time.timeScale;
    }

    public void ResetSpeed() {
        _gameSpeedState = GameSpeedState.Normal;
        Time.timeScale = normalSpeed;
        _targetSpeed = 0f;
        enabled = false;
    }

}
