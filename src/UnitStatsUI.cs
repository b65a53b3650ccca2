/*
 * Keeps a floating stats panel over one unit. Each LateUpdate projects the owner's position plus
 * offset through the main camera into the UI camera, snaps the panel to whole local units, scales
 * it between minScale and maxScale by distance, and lowers widget depth for farther panels.
 * Health, effort, cards and defence go through four SmoothValue components created in Awake: the
 * Update* methods set their targets, and the On*ValueChange callbacks write integer text and the
 * health bar clip. Awake caches each child widget's original alpha and depth, and SetIsCurrentUnit
 * and the depth pass work from those caches. LateUpdate disables the component until SetOwner
 * supplies an owner.
 */
using UnityEngine;


public class UnitStatsUI : MonoBehaviour
{
	public bool followUnit = true;

	[HideInInspector]
	public Vector3 offset;

	[HideInInspector]
	public Vector3 minScale;

	[HideInInspector]
	public Vector3 maxScale;

	[SerializeField]
	private float minDistToCamera = 14.7f;

	[SerializeField]
	private float maxDistToCamera = 25f;

	public Color allyColor;

	public Color enemyColor;

	public Color healthColor;

	public Color allyBackColor;

	public UILabel health;

	public string newHealth;

	public UILabel effort;

	public UILabel cards;

	public UILabel defence;

	public UITiledSlicedSprite healthBar;

	public UIWidget back;

	public UILabel statusLabel;

	public float valueChangeDuration = 0.5f;

	public float disabledAlpha = 0.3f;

	private Unit _owner;

	private Camera _uiCamera;

	private UIWidget[] _widgets;

	/// <summary>
	/// Original alpha of each widget, at the same index as _widgets. SetIsCurrentUnit multiplies
	/// from these, so repeated calls never compound.
	/// </summary>
	private float[] _widgetsAlpha;

	private int _initClipWidth;

	private SmoothValue _healthSmoothValue;

	private SmoothValue _effortSmoothValue;

	private SmoothValue _cardsSmoothValue;

	private SmoothValue _defenceSmoothValue;

	private HUDTextColorTemplate _colorTemplate;

	/// <summary>
	/// Alpha factor used when this is the current unit. SetIsEnemy sets it to 0.9 for enemies and 1
	/// for allies, and it takes effect on the next SetIsCurrentUnit call.
	/// </summary>
	private float _enabledAlpha = 1f;

	/// <summary>
	/// Original depth of each widget. LateUpdate offsets from it every frame instead of
	/// accumulating.
	/// </summary>
	private int[] _widgetsDepth;

	private Camera _camera;

	private void Awake()
	{
		// Save widgets
		_widgets = GetComponentsInChildren<UIWidget>();

		_widgetsDepth = new int[_widgets.Length];
		_widgetsAlpha = new float[_widgets.Length];

		for (var i = 0; i < _widgets.Length; i++)
		{
			_widgetsAlpha[i] = _widgets[i].color.a;
			_widgetsDepth[i] = _widgets[i].depth;
		}

		// Find UI camera
		UICamera uiCamera = FindObjectOfType(typeof(UICamera)) as UICamera;
		if (uiCamera != null)
		{
			_uiCamera = uiCamera.gameObject.GetComponent<Camera>();
		}

		// Setup health clip
		if (healthBar != null)
		{
			// Full clip width, treated as 100% health by OnHealthValueChange.
			_initClipWidth = healthBar.clippedWidth;
		}

		// Setup state

		SetIsCurrentUnit(false);

		// Create smooth values

		_healthSmoothValue = gameObject.AddComponent<SmoothValue>();
		_healthSmoothValue.Init(OnHealthValueChange);

		_effortSmoothValue = gameObject.AddComponent<SmoothValue>();
		_effortSmoothValue.Init(OnEffortValueChange);

		_cardsSmoothValue = gameObject.AddComponent<SmoothValue>();
		_cardsSmoothValue.Init(OnCardsValueChange);

		_defenceSmoothValue = gameObject.AddComponent<SmoothValue>();
		_defenceSmoothValue.Init(OnDefenceValueChange);

		// Setup smooth values

		_healthSmoothValue.duration = valueChangeDuration;
		_effortSmoothValue.duration = valueChangeDuration;
		_cardsSmoothValue.duration = valueChangeDuration;
		_defenceSmoothValue.duration = valueChangeDuration;

		_colorTemplate = GetComponent<HUDTextColorTemplate>();

		_camera = Camera.main;
	}

	private void LateUpdate()
	{
		// The component turns itself off here. SetOwner turns it back on, but it stays off while
		// either camera is missing.
		if (!HasOwner() || _camera == null || _uiCamera == null)
		{
			enabled = false;
			return;
		}

		// Update position

		if (!followUnit)
		{
			return;
		}

		var unit = _owner;
		Vector3 globalUnitPos = unit.GetTransform().position + offset;
		Vector3 viewportPoint = _camera.WorldToViewportPoint(globalUnitPos);

		Vector3 globalPointOverOwner = _uiCamera.ViewportToWorldPoint(viewportPoint);

		transform.position = globalPointOverOwner;

		// Snaps x and y to whole units and zeroes z in the parent's space.
		var localPos = transform.localPosition;
		localPos.x = Mathf.RoundToInt(localPos.x);
		localPos.y = Mathf.RoundToInt(localPos.y);
		localPos.z = 0;
		transform.localPosition = localPos;

		// Update scale

		float dist = Mathf.Clamp(Mathf.Abs(globalPointOverOwner.z), minDistToCamera, maxDistToCamera);
		float distScale = (dist - maxDistToCamera) / (minDistToCamera - maxDistToCamera);

		if (globalPointOverOwner.z < 0)
		{
			distScale = 1.0f - distScale;
		}

		transform.localScale = maxScale * distScale + minScale * (1 - distScale);

		// Update depth
		var intDist = (int) Mathf.Clamp(Mathf.Abs(globalPointOverOwner.z), 0, maxDistToCamera);
		var widgetsCount = _widgets.Length;
		for (int i = 0, imax = _widgets.Length; i < imax; ++i)
		{
			_widgets[i].depth = _widgetsDepth[i] - intDist * widgetsCount;
		}
	}

	public void SetOwner(Unit owner)
	{
		_owner = owner;
		if (HasOwner())
		{
			enabled = true;
		}
	}

	public Unit GetOwner()
	{
		return _owner;
	}

	public void SetIsCurrentUnit(bool val)
	{
		float alpha = val ? _enabledAlpha : disabledAlpha;
		
		foreach (var t in _widgets)
		{
			Color c = t.color;
			// IndexOf locates the cached alpha for this widget.
			c.a = _widgetsAlpha[System.Array.IndexOf(_widgets, t)] * alpha;
			t.color = c;
		}
	}

	public void SetIsEnemy(bool val)
	{
		// Only RGB is replaced, so the alpha set by SetIsCurrentUnit is kept. The health label and
		// the ally background are then overridden with their own colours.
		Color c = val ? enemyColor : allyColor;

		for (var i = 0; i < _widgets.Length; i++)
		{
			Color t = _widgets[i].color;
			t.r = c.r;
			t.g = c.g;
			t.b = c.b;
			_widgets[i].color = t;
		}

		if (health != null)
		{
			health.color = healthColor;
		}

		if (back != null && !val)
		{
			back.color = allyBackColor;
		}

		_enabledAlpha = val ? 0.9f : 1f;
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);

		if (visible)
		{
			// Positions the panel immediately, so it does not appear for a frame at a stale spot.
			LateUpdate();
		}
	}

	public void UpdateHealth()
	{
		if (!HasOwner() || _owner.GetHealth() == null)
		{
			return;
		}

		var health = _owner.GetHealth();
		_healthSmoothValue.SetTargetValue(health.health);
		// Updating health also refreshes the status label through UpdateEffects.
		UpdateEffects();
	}

	public void UpdateEffort()
	{
		if (!HasOwner())
		{
			return;
		}

		_effortSmoothValue.SetTargetValue(_owner.GetEffort());
	}

	public void UpdateCards()
	{
		_cardsSmoothValue.SetTargetValue(_owner.GetHandSize());
	}

	public void UpdateDefence()
	{
		_defenceSmoothValue.SetTargetValue(_owner.defencePoints);
	}

	public void UpdateEffects()
	{
		if (statusLabel == null || !HasOwner())
		{
			return;
		}

		statusLabel.text = string.Empty;
	}

	#region Private functions

	private bool HasOwner()
	{
		return _owner != null;
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Truncates the smoothed value for the label and mirrors the text into newHealth. The bar
	/// width is the initial width times intVal / maxHealth, floored at 0. For example, an initial
	/// width of 200 with 30 of 120 health gives 50.
	/// </summary>
	private void OnHealthValueChange(float val)
	{
		var health = _owner.GetHealth();
		var intVal = (int)val;

		if (this.health != null)
		{
			this.health.text = intVal.ToString();
			newHealth = this.health.text;
		}

		if (healthBar != null)
		{
			float health01 = (float)intVal / health.maxHealth;
			int health01ClipWidth = (int)(_initClipWidth * health01);
			if (health01ClipWidth < 0)
			{
				health01ClipWidth = 0;
			}

			healthBar.clippedWidth = health01ClipWidth;
		}
	}

	private void OnEffortValueChange(float val)
	{
		if (effort != null)
		{
			effort.text = ((int)val).ToString();
		}
	}

	private void OnCardsValueChange(float val)
	{
		if (cards != null)
		{
			cards.text = ((int)val).ToString();
		}
	}

	private void OnDefenceValueChange(float val)
	{
		if (defence != null)
		{
			defence.text = ((int)val).ToString();
		}
	}

	#endregion
}
