/*
 * Wraps a UIToggle tied to one Quality.Feature: it reports that feature, forwards the value and
 * startsActive to the toggle, and tints the first child label.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class VFXToggle : MonoBehaviour
{
	[SerializeField]
	private Quality.Feature featureType;

	private UIToggle _toggle;
	private UILabel _label;

	public bool IsFeatureType(Quality.Feature featureType)
	{
		return featureType == this.featureType;
	}

	public Quality.Feature GetFeatureType()
	{
		return featureType;
	}

	public void SetColor(Color c)
	{
		var label = GetLabel();
		if (label != null)
		{
			label.color = c;
		}
	}

	public void SetStartsActive(bool value)
	{
		GetToggle().startsActive = value;
	}

	public void SetValue(bool value)
	{
		GetToggle().value = value;
	}

	public bool GetValue()
	{
		return GetToggle().value;
	}

	/// <summary>
	/// Fetched on first use and cached. RequireComponent ensures a UIToggle exists on the object.
	/// </summary>
	private UIToggle GetToggle()
	{
		if (_toggle == null)
		{
			_toggle = GetComponent<UIToggle>();
		}

		return _toggle;
	}

	/// <summary>
	/// If no child label exists, this stays null and is searched again on each call, and SetColor
	/// does nothing.
	/// </summary>
	private UILabel GetLabel()
	{
		if (_label == null)
		{
			_label = GetComponentInChildren<UILabel>();
		}

		return _label;
	}
}
