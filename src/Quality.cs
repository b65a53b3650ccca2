/*
 * Central graphics-quality switch. It keeps the current level, a minimum level for each
 * post-effect feature and a user toggle per feature, and pushes them onto cameras, a reflection
 * camera, shader keywords and registered scene objects. Setting qualityLevel applies the level
 * through QualitySettings and notifies registered objects. It then turns each feature whose
 * default flag is set on or off by availability. LoadPreferences overlays the toggles saved in
 * PlayerPrefs, and SavePreferences writes them back under the same keys. Awake must fill both
 * feature dictionaries before the level is first set, and allocate the toggle array before
 * preferences load.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quality : SingletonOneScene<Quality>
{

	/// <summary>
	/// Values are the level indices passed to QualitySettings, so their order must match the
	/// project's quality list; Max is only an end marker, not a level.
	/// </summary>
	public enum QualityLevel : int
	{
		VeryLow = 0,
		Low, 
		Medium,
		High,
		VeryHigh,
		Max
	}

	/// <summary>
	/// Each value indexes _featureValues and names its PlayerPrefs key through ToString; Max is the
	/// count used to size and loop over them.
	/// </summary>
	public enum Feature : int
	{
		SSAO = 0, 
		Bloom, 
		Fog,
		Reflections,
		Noise,
		HeatAir,
		Antialiasing,
		Contrast,
		Weather,

		Max
	}

	/// <summary>
	/// Extra cameras whose effect components follow feature changes in addition to Camera.main;
	/// QualityDependentCamera adds to this list at runtime.
	/// </summary>
	[SerializeField]
	private List<Camera> cameras = new List<Camera>();

	
	#region Accessors
	public static QualityLevel qualityLevel {
		get
		{
			return Instance()._qualityLevel;
		}
		// Order matters: the Unity level is set before the notification loop, so
		// QualityDependedObject reads the new index from QualitySettings, and features are
		// re-derived afterwards. Registered objects are notified only in play mode.
		set
		{

			Quality q = Instance();

            q._qualityLevel = value;
			QualitySettings.SetQualityLevel((int) value, true);

			if (Application.isPlaying)
			{
				foreach (QualityDependedObject qdo in Instance()._qualityDependedObjects)
				{
					qdo.OnQualityLevelChange();
				}
			}

			// Only features whose _featuresDefaults entry is true are touched here; Noise is
			// false, so a level change leaves its component as it was. Example at Medium (2): Fog,
			// Reflections and Weather turn on, while Bloom, SSAO, Contrast, Antialiasing and
			// HeatAir, which need High (3), turn off.
			if (q._featuresDefaults[Feature.SSAO])
			{
				SetSSAO(IsFeatureAvailable(Feature.SSAO));
			}
			
			if (q._featuresDefaults[Feature.Bloom])
			{
				SetBloom(IsFeatureAvailable(Feature.Bloom));
			}

			if (q._featuresDefaults[Feature.Fog])
			{
				SetFog(IsFeatureAvailable(Feature.Fog));
			}

			if (q._featuresDefaults[Feature.Noise])
			{
				SetNoise(IsFeatureAvailable(Feature.Noise));
			}

			if (q._featuresDefaults[Feature.Reflections])
			{
				reflections = IsFeatureAvailable(Feature.Reflections);
			}

			if (q._featuresDefaults[Feature.HeatAir])
			{
				SetHeatAir(IsFeatureAvailable(Feature.HeatAir));
			}

			if (q._featuresDefaults[Feature.Antialiasing])
			{
				SetAA(IsFeatureAvailable(Feature.Antialiasing));
			}

			if (q._featuresDefaults[Feature.Contrast])
			{
				SetContrast(IsFeatureAvailable(Feature.Contrast));
			}

			if (q._featuresDefaults[Feature.Weather])
			{
				weather = IsFeatureAvailable(Feature.Weather);
			}

        }
	}

    private QualityLevel _qualityLevel;
	
	/// <summary>
	/// Compares the level's integer with the feature's minimum in _features. For example Bloom
	/// needs High (3), so VeryLow to Medium give false and High or VeryHigh give true. Indexing
	/// throws for a feature with no entry; Awake adds all nine.
	/// </summary>
	public static bool IsFeatureAvailable(Feature feature)
	{
		int levelInt = (int)qualityLevel;
		return levelInt >= (int)Instance()._features[feature];
	}

	/// <summary>
	/// When the feature is unavailable at the current level the call does nothing, leaving the
	/// stored toggle and the components unchanged. Otherwise it records the toggle without saving
	/// it and applies it at once.
	/// </summary>
	public static void ActivateFeatue(Feature feature, bool value)
    {
        if (IsFeatureAvailable(feature))
        {
            Instance()._featureValues[(int) feature] = value;
            switch (feature)
            {
                case Feature.Antialiasing:
                    SetAA(value);
                    break;
                case Feature.Bloom:
                    SetBloom(value);
                    break;
                case Feature.Contrast:
                    SetContrast(value);
                    break;
                case Feature.Fog:
                    SetFog(value);
                    break;
                case Feature.HeatAir:
                    SetHeatAir(value);
                    break;
                case Feature.Noise:
                    SetNoise(value);
                    break;
                case Feature.Reflections:
                    reflections = value;
                    break;
                case Feature.SSAO:
                    SetSSAO(value);
                    break;
                case Feature.Weather:
                    weather = value;
                    break;
            }
        }
    }

	/// <summary>
	/// True only when the level allows the feature and the user toggle is on.
	/// </summary>
	public static bool IsFeatureActive(Feature feature)
	{
		return IsFeatureAvailable(feature) && Instance()._featureValues[(int)feature];
	}

	/// <summary>
	/// Maps to QualitySettings.vSyncCount: 1 waits for every vertical blank and 0 turns vsync off.
	/// Reading treats any nonzero count as on.
	/// </summary>
	public static bool vsync {
		get
		{
			return QualitySettings.vSyncCount != 0;
		}
		set {
			QualitySettings.vSyncCount = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Each Set* helper enables or disables one effect component type on all tracked cameras.
	/// </summary>
	private static void SetSSAO(bool value)
	{
		ActivateAllCamerasComponent<SSAOEffect>(value);
	}

	private static void SetBloom(bool value)
	{	
		ActivateAllCamerasComponent<Bloom>(value);
	}

	private static void SetNoise(bool value)
	{
		ActivateAllCamerasComponent<NoiseExtendedEffect>(value);
	}

	private static void SetFog(bool value)
	{
		ActivateAllCamerasComponent<GlobalFog>(value);
	}

	private static void SetHeatAir(bool value)
	{
		ActivateAllCamerasComponent<HeatAir>(value);
	}

	private static void SetAA(bool value)
	{
		ActivateAllCamerasComponent<Antialiasing>(value);
	}

	private static void SetContrast(bool value)
	{
		ActivateAllCamerasComponent<ContrastEnhance>(value);
	}

	/// <summary>
	/// Reflections are expressed through the cached ReflectionCamera's skyboxOnly flag, inverted.
	/// Without that camera the getter reports false and the setter does nothing.
	/// </summary>
	private static bool reflections {
		get
		{
			if (Instance()._cachedReflectionCamera != null)
				return !Instance()._cachedReflectionCamera.skyboxOnly;
			else
				return false;
		}
		set
		{
			Quality q = Instance();
			if (q._cachedReflectionCamera != null)
				q._cachedReflectionCamera.skyboxOnly = !value;
		}
	}

	/// <summary>
	/// Ignored when no Quality exists. Reloading preferences re-applies the saved toggles to all
	/// cameras, the new one included, and replaces any toggles changed since the last save.
	/// </summary>
	public static void AddCamera(Camera camera)
	{
		if (!IsExists())
			return;

		Quality q = Instance();
		if (q.cameras == null)
			q.cameras = new List<Camera>(1);
		q.cameras.Add(camera);
		LoadPreferences();
	}
	#endregion

	#region Camera

	/// <summary>
	/// Camera.main is handled first, then each registered camera; a camera present in both is
	/// simply set twice with the same value.
	/// </summary>
	private static void ActivateAllCamerasComponent<T>(bool value)
	{
		ActivateCameraComponent<T>(Camera.main, value);
		if(Instance().cameras!=null)
		for (int i = 0; i < Instance().cameras.Count; i++)
		{
			ActivateCameraComponent<T>(Instance().cameras[i], value);
		}
	}

	/// <summary>
	/// A null camera, a missing component, or a component that is not a MonoBehaviour is skipped
	/// silently.
	/// </summary>
	private static void ActivateCameraComponent<T>(Camera cam, bool value)
	{
		if (cam == null)
			return;

		MonoBehaviour c = cam.GetComponent<T>() as MonoBehaviour;
		if (c != null)
			c.enabled = value;
	}
	#endregion
	#region WeatherEffects

	/// <summary>
	/// Setting the flag also activates or deactivates every weather-registered object and switches
	/// the global shader keywords.
	/// </summary>
	static bool weather {
		get
		{
			return Instance()._weather;
		}
		set
		{
			Instance()._weather = value;
				foreach (var dependedObj in Instance()._weatherDependedObjects)
				{
					dependedObj.gameObject.SetActive(weather);
				}

			// Exactly one of RAIN_ON and RAIN_OFF is enabled at a time, so shaders built with both
			// variants select one.
			if (Instance()._weather)
			{
                Shader.EnableKeyword("RAIN_ON");
                Shader.DisableKeyword("RAIN_OFF");
			}
			else
			{
                Shader.DisableKeyword("RAIN_ON");
                Shader.EnableKeyword("RAIN_OFF");
			}
			
		}
	}

	public static bool IsWeatherEnabled() {return weather; }

	#endregion
	#region Logic
	/// <summary>
	/// User toggles indexed by (int)Feature. Awake allocates the array, so LoadPreferences and
	/// ActivateFeatue rely on Awake having run.
	/// </summary>
	private bool[] _featureValues;
	private ReflectionCamera _cachedReflectionCamera;
	/// <summary>
	/// Minimum level each feature needs; the second dictionary says whether a level change
	/// re-derives the feature from availability.
	/// </summary>
	private Dictionary<Feature, QualityLevel> _features = new Dictionary<Feature, QualityLevel>();
	private Dictionary<Feature, bool> _featuresDefaults = new Dictionary<Feature, bool>();

	private bool _weather = true;

	/// <summary>
	/// Objects switched by level; the second list holds objects switched by the weather flag.
	/// </summary>
	private List<QualityDependedObject> _qualityDependedObjects = new List<QualityDependedObject>();
	private List<QualityDependedObject> _weatherDependedObjects = new List<QualityDependedObject>();

	void Awake()
	{
		// The project must define exactly five Unity levels, one per QualityLevel value below Max.
		// A mismatch is only logged, and start-up continues.
		if (QualitySettings.names.Length != 5)
		{
			Debug.LogError("Unity quality levels do not match Quality.QualityLevel struct");
		}
		// Both dictionaries are filled before the level is set below, because the qualityLevel
		// setter indexes _featuresDefaults and IsFeatureAvailable indexes _features.
		_featuresDefaults.Add(Feature.Fog, true);
		_featuresDefaults.Add(Feature.SSAO, true);
		_featuresDefaults.Add(Feature.Reflections, true);
		_featuresDefaults.Add(Feature.Noise, false);
		_featuresDefaults.Add(Feature.Bloom, true);
		_featuresDefaults.Add(Feature.HeatAir, true);
		_featuresDefaults.Add(Feature.Antialiasing, true);
		_featuresDefaults.Add(Feature.Contrast, true);
		_featuresDefaults.Add(Feature.Weather, true);

		_features.Add(Feature.Fog, QualityLevel.Low);
		_features.Add(Feature.Noise, QualityLevel.Low);
		_features.Add(Feature.Reflections, QualityLevel.Medium);
		_features.Add(Feature.Weather, QualityLevel.Medium);
		_features.Add(Feature.Bloom, QualityLevel.High);
		_features.Add(Feature.SSAO, QualityLevel.High);
		_features.Add(Feature.Contrast, QualityLevel.High);
		_features.Add(Feature.Antialiasing, QualityLevel.High);
		_features.Add(Feature.HeatAir, QualityLevel.High);

		// The reflection camera is looked up first, so the level and the saved preferences below
		// reach it.
		Camera mainCamera = Camera.main;
		if (mainCamera != null)
		{
			_cachedReflectionCamera = Camera.main.GetComponentInChildren<ReflectionCamera>();
		}

		// Adopts the level Unity starts with, which runs the full setter once; LoadPreferences
		// then replaces it with the saved level.
		int qual = QualitySettings.GetQualityLevel();
        qualityLevel = (QualityLevel) qual;
		_featureValues = new bool[(int) Feature.Max];

		LoadPreferences();
	}



	/// <summary>
	/// Called from QualityDependedObject.Start and OnDestroy. Duplicates are not filtered, and
	/// Remove drops only the first match.
	/// </summary>
	public void AddQualityDependedObject(QualityDependedObject obj)
	{
		_qualityDependedObjects.Add(obj);
	}

	public void RemoveQualityDependedObject(QualityDependedObject obj)
	{
		_qualityDependedObjects.Remove(obj);
	}

	public void AddWeatherDependedObject(QualityDependedObject obj)
	{
		_weatherDependedObjects.Add(obj);
	}

	public void RemoveWeatherDependedObject(QualityDependedObject obj)
	{
		_weatherDependedObjects.Remove(obj);
	}

	/// <summary>
	/// When nothing is saved the defaults are level Low, vsync on and every feature on. Each toggle
	/// is forced off when its feature is unavailable at the loaded level. All nine are then applied
	/// explicitly, overriding what the level setter did.
	/// </summary>
	public static void LoadPreferences()
	{
		qualityLevel = (QualityLevel) PlayerPrefs.GetInt("gr_quality_level", (int)QualityLevel.Low);
		vsync = PlayerPrefs.GetInt("gr_vsync", 1) == 1;
		for (int i = 0; i < (int)Feature.Max; i++)
		{
			Feature feature = (Feature) i;
			// Keys are the enum names, e.g. "SSAO" or "HeatAir".
			Instance()._featureValues[i] = IsFeatureAvailable(feature) && PlayerPrefs.GetInt(feature.ToString(), 1) == 1;
		}
		SetSSAO(Instance()._featureValues[(int)Feature.SSAO]);
		SetBloom(Instance()._featureValues[(int)Feature.Bloom]);
		SetFog(Instance()._featureValues[(int)Feature.Fog]);
		reflections = Instance()._featureValues[(int)Feature.Reflections];
		SetAA(Instance()._featureValues[(int)Feature.Antialiasing]);
		SetHeatAir(Instance()._featureValues[(int)Feature.HeatAir]);
		SetNoise(Instance()._featureValues[(int)Feature.Noise]);
		SetContrast(Instance()._featureValues[(int)Feature.Contrast]);
		weather = Instance()._featureValues[(int)Feature.Weather];
	}
	 /// <summary>
	 /// An unavailable feature is written as 0, so it loads as off later even if the level has
	 /// since been raised.
	 /// </summary>
	 public static void SavePreferences()
	{
		PlayerPrefs.SetInt("gr_quality_level", (int) qualityLevel);
		PlayerPrefs.SetInt("gr_vsync", vsync ? 1 : 0);
		for (int i = 0; i < (int)Feature.Max; i++)
		{
			Feature feature = (Feature) i;
			PlayerPrefs.SetInt(feature.ToString(), 
			                   (IsFeatureAvailable(feature) && Instance()._featureValues[(int)feature] ? 1 : 0));
		}
	}
	#endregion
}
