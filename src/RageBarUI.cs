/*
 * Drives a two-layer rage bar clipped by UIPanel offsets. firstFill jumps straight to the new
 * value, while fill follows through an optional SmoothValue whose callback also toggles the
 * full-bar objects, the fire effect, the percent label and the max-reached callback. Without a
 * SmoothValue, fill is set directly as well.
 */
using UnityEngine;

public class RageBarUI : MonoBehaviour {
    public UILabel ragePercent;
    public UILabel ragePlus;
    private int oldRage;
    public UIPanel firstFill;
    public UIPanel fill;
    public GameObject[] onFillTurnOn;
    public float autoHideDelay;
    public GameObject rageFire;

    private bool _autoHide;
    private float _timer;
    private float _startClippingCenterY;
    private SmoothValue _smoothValue;
    private float _defaultDuration;
    private System.Action _onMaxPercentReachCallback;

    private void Awake() {
        if (this.fill != null) {
            // The panel's initial vertical clip offset is captured before any fill is set, because
            // SetFillPercent measures every fill from it.
            this._startClippingCenterY = this.fill.clipOffset.y;
           this.SetFillPercent(this.firstFill, 0f);
            this.SetFillPercent(this.fill, 0f);
        }
        this.oldRage = 0;
        // _smoothValue is still unset here, so this call takes the direct path and sets both
        // layers to 0 immediately.
        this.SetRageProgress(0f, false);
        this._smoothValue = base.GetComponent<SmoothValue>();
        if (this._smoothValue != null) {
            // Captures the Inspector duration so RestoreFillDuration can undo
            // SetCustomFillDuration.
            this._defaultDuration = this._smoothValue.duration;
            this._smoothValue.Init(new System.Action<float>(this.OnValueChange));
        }
    }

    private void Update() {
    }

    public void SetRageProgress(float rage, bool force = false) {
        this.SetFillPercent(this.firstFill, rage);
        // force snaps both layers and the SmoothValue start to the value, so the next animation
        // starts from it.
        if (force || this._smoothValue == null) {
            if (this._smoothValue != null) {
                this._smoothValue.SetStartValue(rage);
            }
            this.SetFillPercent(this.fill, rage);
        }
        else {
            this._smoothValue.SetTargetValue(rage);
        }
    }

    private void ShowRagePlusEffect(float rage) {
        int num = (int)rage;
        int num2 = num - this.oldRage;
        if (num2 > 0) {
            this.ragePlus.text = string.Format("+{0}", num2);
            UIUtils.SetActive(this.ragePlus.gameObject, true, false);
            UIUtils.PlayTweens(this.ragePlus.gameObject, true, true, false, 0);
        }
        this.oldRage = num;
    }

    public void SetCustomFillDuration(float duration) {
        if (this._smoothValue != null) {
            this._smoothValue.duration = duration;
        }
    }

    public void RestoreFillDuration() {
        if (this._smoothValue != null) {
            this._smoothValue.duration = this._defaultDuration;
        }
    }

    public void Show(bool autoHide) {
        UIUtils.SetActive(base.gameObject, true, false);
    }

    public void Hide(bool withAnim = false) {
    }

    public bool IsVisible() {
        UIPanel component = base.gameObject.GetComponent<UIPanel>();
        // With a UIPanel, the bar also needs alpha above 0.01 to count as visible; otherwise only
        // activeSelf is checked.
        return (!(component != null)) ? base.gameObject.activeSelf : (component.alpha > 0.01f && base.gameObject.activeSelf);
    }

    public bool IsAnimationEnded() {
        return this._smoothValue == null || this._smoothValue.IsEnd();
    }

    public void OnHideFinish() {
        UIUtils.SetActive(base.gameObject, false, false);
    }

    public void OnRagePlusHide() {
        UIUtils.SetActive(this.ragePlus.gameObject, false, false);
    }

    public void SetRageFireVisible(bool visible) {
        if (this.rageFire != null) {
            UIUtils.SetActive(this.rageFire, visible, false);
        }
    }

    public void SetOnMaxPercentReachCallback(System.Action onMaxPercentReach) {
        this._onMaxPercentReachCallback = onMaxPercentReach;
    }

    private void SetFillPercent(UIPanel panel, float percent) {
        if (panel == null || percent < 0f) {
            return;
        }
        Vector4 baseClipRegion = panel.baseClipRegion;
        // Slides the clip window by the clip height: offset = start - height + height * percent /
        // 100, so 0 shifts it a full height and 100 returns it to start. For example, height 200,
        // start 0 and 25 percent give -150. Negative percents are ignored.
        float num = this._startClippingCenterY - baseClipRegion.w;
        num += baseClipRegion.w * (percent / 100f);
        Vector2 clipOffset = panel.clipOffset;
        clipOffset.y = num;
        panel.clipOffset = clipOffset;
}

    private void OnValueChange(float value) {
        this.SetFillPercent(this.fill, value);
        bool flag = value >= 100f;
        foreach (GameObject go in this.onFillTurnOn) { 
            UIUtils.SetActive(go, flag, false);
        }
        if (this.ragePercent != null) {
            int num = (int)value;
            // The number is shown only strictly between 0 and 100, so an empty or full bar hides
            // it.
            UIUtils.SetActive(this.ragePercent.gameObject, num > 0 && num < 100, true);
            if (this.ragePercent.enabled) {
                UIUtils.UpdateCashLabel(this.ragePercent, (int)value, true, -1);
            }
        }

        this.SetRageFireVisible(flag);

        // Invoked on every value update at or above 100, not just on the first crossing.
        if (flag && this._onMaxPercentReachCallback != null) {
            this._onMaxPercentReachCallback();
        }
    }
}
