/*
 * Runs a timed tapping minigame: the player clicks to push a value from a minimum of 100 toward a
 * maximum, the bar is split into equal sectors, and only whole sectors reached count. Prepare
 * starts a round and OnClick raises the value. Update's state machine ends the round after the
 * action duration, reports the reached sector to QuickTimeEventManager on a 0–100 scale, waits in
 * Pause until Unpause, and hides itself afterQteDuration later. An optional SmoothValue animates
 * the sector fill toward the target through OnChangeValue.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuickTimeEventUI : MonoBehaviour {
    public UILabel percentLabel;
    public UILabel percentSectorReachedLabel;
    public GameObject clickButton;
    public UISprite[] percentSectors;
    public UISprite[] percentSectorsFull;
    public float defaultPercentPerClick = 3f;
    public float afterQteDuration = 2f;
    public GameObject onClickEffect;

    /// <summary>
    /// Moves from None to QuickTimeEvent after Prepare, to Pause when time runs out, to Disappear
    /// after Unpause, and back to None, where Update deactivates the object.
    /// </summary>
    private QuickTimeEventUI.State _state;
    private float _minPercent = 100f;
    private float _maxPercent = 200f;
    private float _currentPercent;
    private float _currentSectorPercent;
    private float _actionDuration;
    private float _timer;
    private SmoothValue _smoothValue;
    private Queue<GameObject> _onClickEffectsPool = new Queue<GameObject>();
    /// <summary>
    /// Optional click counts per sector, stored only when the array's length equals
    /// percentSectors.Length; null means every click adds defaultPercentPerClick.
    /// </summary>
    private int[] _clicksPerSector;

    private void Awake() {
        this._smoothValue = base.GetComponent<SmoothValue>();
        if (this._smoothValue != null) {
            this._smoothValue.Init(new System.Action<float>(this.OnChangeValue));
        }
        if (this.onClickEffect != null) {
            // Ten click-effect instances are made up front, parented to the click button at its
            // origin, and reused in turn by OnClick.
            for (int i = 0; i < 10; i++) {
                GameObject EffectGO = UnityEngine.Object.Instantiate<GameObject>(this.onClickEffect);
                EffectGO.SetActive(false);
                EffectGO.transform.parent = clickButton.transform;
                EffectGO.transform.localPosition = Vector3.zero;
                _onClickEffectsPool.Enqueue(EffectGO);
            }
        }
    }

    private void Update() {
        if (this._state == QuickTimeEventUI.State.None) { 
            UIUtils.SetActive(base.gameObject, false, false);
            base.enabled = false;
            return;
        }
        switch (this._state) {
        case QuickTimeEventUI.State.QuickTimeEvent:
            this._timer += RealTime.deltaTime;
            if (this._timer > this._actionDuration) {
                UIUtils.SetActive(this.clickButton, false, false);
                this.StartLabelAnimation();
                this._timer = 0f;
                this._state = QuickTimeEventUI.State.Pause;
                if (SingletonOneScene<QuickTimeEventManager>.Instance() != null) {
                    // The manager receives the last fully reached sector, not the raw value,
                    // mapped into 0–100; for example, with min 100 and max 200, a sector value of
                    // 150 gives 50.
                    var percentConverted = this.ConvertPercent(this._currentSectorPercent);
                    SingletonOneScene<QuickTimeEventManager>.Instance().OnQuickTimeEventEnd(percentConverted);
                }
            }
            return;
        case QuickTimeEventUI.State.Pause:
            // Pause does nothing until Unpause switches to Disappear.
            break;
        case QuickTimeEventUI.State.Disappear:
            this._timer += RealTime.deltaTime;
            if (this._timer > this.afterQteDuration) {
                this._state = QuickTimeEventUI.State.None;
                return;
            }
        break;
        default:
        return;
        }
    }
    public void SetClicksPerSector(int[] clicksPerSector) {
        if (clicksPerSector == null) {
            return;
        }
        if (clicksPerSector.Length != this.percentSectors.Length) {
            Debug.LogError("Clicks per sector length not equal sectors length");
            return;
        }
        this._clicksPerSector = clicksPerSector;
    }
    /// <summary>
    /// maxPercent is the top of the scale. The value restarts at the fixed minimum of 100, and
    /// SmoothValue is snapped there so the fill does not animate down from the previous round.
    /// </summary>
    public void Prepare(float maxPercent, float actionDuration) {
        this._currentPercent = this._minPercent;
        this._currentSectorPercent = this._minPercent;
        this._maxPercent = maxPercent;
        this._actionDuration = actionDuration;
        this._timer = 0f;
        if (this._smoothValue != null) {
            this._smoothValue.Reset();
            this._smoothValue.SetStartValue(this._currentPercent);
        }
        this.ResetLabelAnimation();
        this.OnPercentChanged();
        this._state = QuickTimeEventUI.State.QuickTimeEvent;
        UIUtils.SetActive(base.gameObject, true, false);
        UIUtils.SetActive(this.clickButton, true, false);
        base.enabled = true;
        // Hides any click effects still showing from the previous round.
        foreach (var obj in this._onClickEffectsPool) {
            obj.SetActive(false);
        }
    }

    public void Unpause() {
        this._state = QuickTimeEventUI.State.Disappear;
    }

    public void OnClick() {
        var delta = this.GetPercentForClick();
        this._currentPercent += delta;
        this._currentPercent = Mathf.Clamp(this._currentPercent, this._minPercent, this._maxPercent);
        this.OnPercentChanged();
        // The queue rotates: the oldest effect moves to the back and is restarted by toggling it
        // off and on, so rapid clicks reuse it even while it is still playing.
        if (this._onClickEffectsPool.Count > 0) {
            GameObject onClickEffect = this._onClickEffectsPool.Dequeue();
            this._onClickEffectsPool.Enqueue(onClickEffect);
            onClickEffect.SetActive(false);
            onClickEffect.SetActive(true);
            AnimationPlayer animationPlayer = onClickEffect.GetComponent<AnimationPlayer>();
            if (animationPlayer != null) {
                animationPlayer.PlayAnimation(0);
            }
        }
    }

    private void OnPercentChanged() {
        if (this.percentLabel != null) {
            this.percentLabel.text = ((int)this._currentPercent).ToString();
        }
        if (this._smoothValue != null) {
            this._smoothValue.SetTargetValue(this._currentPercent);
        }
        else {
            this.SetSectorPercent(this._currentPercent);
        }
        // Sector math on the 0–100 scale: with 4 sectors, delta is 25. A value of 160 with max 200
        // converts to 60, giving procent 2.4 and floor 2, so the reached-sector value is 100 + 2 *
        // 25 * 100 / 100 = 150.
        float delta = 100f / (float)this.percentSectors.Length;
        float procent = this.ConvertPercent(this._currentPercent) / delta;
        int num = (int)this._currentSectorPercent;
        this._currentSectorPercent = this._minPercent + (float)Mathf.FloorToInt(procent) * (int)delta * (this._maxPercent - this._minPercent) / 100f;
        if (this.percentSectorReachedLabel != null) {
            this.percentSectorReachedLabel.text = ((int)this._currentSectorPercent).ToString();
        }
        // num holds the previous sector value, so the label tweens restart only when a new sector
        // threshold is crossed.
        if (num != (int)this._currentSectorPercent) {
            this.ResetLabelAnimation();
            this.StartLabelAnimation();
        }
    }

    private void ResetLabelAnimation() {
        if (this.percentLabel == null || this.percentSectorReachedLabel == null) { 
            return;
        }
        UIUtils.ResetTweens(this.percentLabel.gameObject, true, false);
        UIUtils.ResetTweens(this.percentSectorReachedLabel.gameObject, true, false);
    }

    private void StartLabelAnimation() {
        if (this.percentLabel == null || this.percentSectorReachedLabel == null) {
            return;
        }
        UIUtils.PlayTweens(this.percentLabel.gameObject, true, true, false, 0);
        UIUtils.PlayTweens(this.percentSectorReachedLabel.gameObject, true, true, false, 0);
    }

    private float ConvertPercent(float percent) {
        // Maps the raw value linearly onto 0–100 between min and max and clamps it; for example,
        // with min 100 and max 150, 125 becomes 50 and 170 becomes 100.
        percent = (percent - this._minPercent) / (this._maxPercent - this._minPercent) * 100f;
        return Mathf.Clamp(percent, 0f, 100f);
    }

    private void SetSectorEnabled(GameObject obj, bool enable, bool withAnim) {
        if (obj == null || obj.activeSelf == base.enabled) {
            return;
        }
        withAnim &= base.enabled;
        obj.SetActive(enable);
        if (withAnim) {
            UIUtils.PlayTweener(obj, true, true);
        }
    }

    private void SetSectorPercent(float percent) {
        if (this.percentSectors == null || this.percentSectors.Length == 0 ||
            this.percentSectorsFull == null || this.percentSectorsFull.Length != this.percentSectors.Length) { 
            return;
        }
        float delta = 100f / (float)this.percentSectors.Length;
        float procent = this.ConvertPercent(percent) / delta;
        for (int i = 0; i < this.percentSectors.Length; i++) {
            float index = (float)i;
            // With procent 2.4 and 4 sectors, sectors 0 and 1 count as full with their full
            // overlays on, and sector 2 gets fillAmount 0.4.
            if (procent > 0f && procent < index + 1f) {
                this.percentSectors[i].fillAmount = procent - index;
                this.SetSectorEnabled(this.percentSectorsFull[i].gameObject, false, false);
            }
            else if (procent >= index + 1f) {
                this.percentSectors[i].fillAmount = 1f;
                this.SetSectorEnabled(this.percentSectorsFull[i].gameObject, true, true);
            }
            else {
                this.percentSectors[i].fillAmount = 0f;
                this.SetSectorEnabled(this.percentSectorsFull[i].gameObject, false, false);
            }
        }
    }

    private void OnChangeValue(float value) {
        this.SetSectorPercent(value);
    }

    private float GetPercentForClick() {
        if (this._clicksPerSector == null) {
            return this.defaultPercentPerClick;
        }
        float delta = 100f / (float)this.percentSectors.Length;
        // The cost of a click depends on the sector the current value sits in, with the index
        // clamped to the table range; a count of zero or less falls back to 10.
        int index = (int)(this.ConvertPercent(this._currentPercent) / delta);
        index = Mathf.Clamp(index, 0, this._clicksPerSector.Length - 1);
        float clicks = (float)this._clicksPerSector[index];
        clicks = clicks <= 0f ? 10f: clicks;
        // A sector takes that many clicks: 4 sectors, 5 clicks and max 200 give 25 / 5 * 100 / 100
        // = 5 points per click.
        return delta / clicks * (this._maxPercent - this._minPercent) / 100f;
    }

    private enum State {
        None,
        QuickTimeEvent,
        Pause,
        Disappear
    }
}
