/*
 * Settings panel that binds UI toggles to the static Quality settings. Awake seeds each toggle's
 * start state from the current level, vsync and feature availability. Each handler writes its
 * setting and goes through OnToggle, which saves preferences and then redraws every VFX toggle's
 * value and colour from Quality's state after each change.
 */
using UnityEngine;

public class QualityUI : MonoBehaviour {
    public UIToggle vsyncToggle;
    public UIToggle veryLowToggle;
    public UIToggle lowToggle;
    public UIToggle mediumToggle;
    public UIToggle highToggle;
    public UIToggle veryHighToggle;
    public VFXToggle[] vfxToggles = new VFXToggle[0];
    public Color fxEnabledColor;
    public Color fxDisabledColor;
    /// <summary>
    /// Quality toggles run from VeryLow to VeryHigh, and Awake uses the array index as the numeric
    /// Quality.qualityLevel, so this order must match the enum's order.
    /// </summary>
    private UIToggle[] _qualityToggles;

    private void Awake() {
        this._qualityToggles = new UIToggle[]
        {
            this.veryLowToggle,
            this.lowToggle,
            this.mediumToggle,
            this.highToggle,
            this.veryHighToggle
        };
        for (int i = 0; i < this._qualityToggles.Length; i++) {
            // Only the toggle whose index equals the level starts active; for example, level value
            // 2 marks mediumToggle.
            bool flag = i == (int)Quality.qualityLevel;
            this._qualityToggles[i].startsActive = flag;
        }
        this.vsyncToggle.startsActive = Quality.vsync;
        for (int j = 0; j < this.vfxToggles.Length; j++) {
            if (!(this.vfxToggles[j] == null)) {
                // A feature that is not available starts unchecked and is drawn in
                // fxDisabledColor.
                bool flag2 = Quality.IsFeatureAvailable(this.vfxToggles[j].GetFeatureType());
                this.vfxToggles[j].SetStartsActive(flag2);
                this.vfxToggles[j].SetColor(flag2 ? this.fxEnabledColor : this.fxDisabledColor);
            }
        }
    }

    public void OnQualityVeryLow() {
        // The level is set only when this toggle is checked; on an uncheck, only the feature pass
        // below runs.
        if (this.veryLowToggle.value) {
            this.SetQualityLevel(Quality.QualityLevel.VeryLow);
        }
        this.fixFpsDown();
    }

    public void OnQualityLow() {
        if (this.lowToggle.value) {
            this.SetQualityLevel(Quality.QualityLevel.Low);
        }
        this.fixFpsDown();
    }

    public void OnQualityMedium() {
        if (this.mediumToggle.value) {
            this.SetQualityLevel(Quality.QualityLevel.Medium);
        }
        this.fixFpsDown();
    }

    public void OnQualityHigh() {
        if (this.highToggle.value) {
            this.SetQualityLevel(Quality.QualityLevel.High);
        }
        this.fixFpsDown();
    }

    public void OnQualityVeryHigh() {
        if (this.veryHighToggle.value) {
            this.SetQualityLevel(Quality.QualityLevel.VeryHigh);
        }
        this.fixFpsDown();
    }

    /// <summary>
    /// Re-applies the current value of the toggle for each of these nine features, saving
    /// preferences and refreshing the toggles after each one.
    /// </summary>
    private void fixFpsDown() {
        this.OnToggle(Quality.Feature.Reflections);
        this.OnToggle(Quality.Feature.Fog);
        this.OnToggle(Quality.Feature.Bloom);
        this.OnToggle(Quality.Feature.Antialiasing);
        this.OnToggle(Quality.Feature.Noise);
        this.OnToggle(Quality.Feature.Weather);
        this.OnToggle(Quality.Feature.HeatAir);
        this.OnToggle(Quality.Feature.Contrast);
        this.OnToggle(Quality.Feature.SSAO);
    }

    private void SetQualityLevel(Quality.QualityLevel level) {
        Quality.qualityLevel = level;
        // Max stands for no single feature, so OnToggle skips activation and only saves and
        // refreshes.
        this.OnToggle(Quality.Feature.Max);
    }

    public void OnVSync() {
        Quality.vsync = this.vsyncToggle.value;
        this.OnToggle(Quality.Feature.Max);
    }

    public void OnSSAO() {
        this.OnToggle(Quality.Feature.SSAO);
    }

    public void OnBloom() {
        this.OnToggle(Quality.Feature.Bloom);
    }

    public void OnFog() {
        this.OnToggle(Quality.Feature.Fog);
    }

    public void OnReflections() {
        this.OnToggle(Quality.Feature.Reflections);
    }

    public void OnAA() {
        this.OnToggle(Quality.Feature.Antialiasing);
    }

    public void OnHeatAir() {
        this.OnToggle(Quality.Feature.HeatAir);
    }

    public void OnNoise() {
        this.OnToggle(Quality.Feature.Noise);
    }

    public void OnContrast() {
        this.OnToggle(Quality.Feature.Contrast);
    }

    public void OnWeather() {
        this.OnToggle(Quality.Feature.Weather);
    }

    private void OnToggle(Quality.Feature feature = Quality.Feature.Max) {
        // For a real feature, the first non-null toggle with that feature type supplies the on/off
        // value; if none matches, nothing is activated, but preferences are still saved.
        if (feature != Quality.Feature.Max) {
            for (int i = 0; i < this.vfxToggles.Length; i++) {
                if (!(this.vfxToggles[i] == null) && this.vfxToggles[i].GetFeatureType() == feature) {
                    Quality.ActivateFeatue(feature, this.vfxToggles[i].GetValue());
                    break;
                }
            }
        }
        Quality.SavePreferences();
        this.UpdateGraphicsLevel();
    }

    /// <summary>
    /// Pulls state back from Quality: vsync, each toggle's checked value from IsFeatureActive, and
    /// its colour from IsFeatureAvailable.
    /// </summary>
    private void UpdateGraphicsLevel() {
        this.vsyncToggle.value = Quality.vsync;
        for (int i = 0; i < this.vfxToggles.Length; i++) {
            if (!(this.vfxToggles[i] == null)) {
                Quality.Feature featureType = this.vfxToggles[i].GetFeatureType();
                this.vfxToggles[i].SetValue(Quality.IsFeatureActive(featureType));
                this.vfxToggles[i].SetColor(Quality.IsFeatureAvailable(featureType) ? this.fxEnabledColor : this.fxDisabledColor);
            }
        }
    }
}
