/*
 * Scene object that registers with Quality on Start and unregisters on OnDestroy, as a
 * level-dependent or weather-dependent object according to its type. On each notification it
 * activates or deactivates its GameObject, using the flag for the current Unity level or the
 * weather flag.
 */
using UnityEngine;

public class QualityDependedObject : MonoBehaviour
{
    public enum Type
    {
        Default,
        Weather
    }

    public Type type;
	/// <summary>
	/// One flag per Unity quality level index; true keeps the object active at that level.
	/// </summary>
	public bool[] availabilityFlags;

	void Awake()
	{

	}

	void Start()
	{
		if (!Quality.IsExists())
			return;
		if (type == Type.Default)
		{
			Quality.Instance().AddQualityDependedObject(this);
		}
		else if (type == Type.Weather)
		{
			Quality.Instance().AddWeatherDependedObject(this);
		}
		
		OnQualityLevelChange();
	}

	void OnDestroy()
	{
		if (!Quality.IsExists())
			return;
		if (type == Type.Default)
		{
			Quality.Instance().RemoveQualityDependedObject(this);
		}
		else if (type == Type.Weather)
		{
			Quality.Instance().RemoveWeatherDependedObject(this);
		}
	}

	/// <summary>
	/// Keeps existing flags and pads new slots with true. For example, 3 flags with 5 levels give
	/// the old 3 plus two true entries.
	/// </summary>
	public void ResizeIfNeeded()
	{
		if (availabilityFlags == null || availabilityFlags.Length != QualitySettings.names.Length)
		{
			bool[] buff = new bool[QualitySettings.names.Length];
			for (int i = 0; i < buff.Length; i++)
			{
				if (availabilityFlags != null && i < availabilityFlags.Length)
				{
					buff[i] = availabilityFlags[i];
				}
				else
				{
					buff[i] = true;
				}
			}
			availabilityFlags = buff;
		}
	}

	/// <summary>
	/// Acts in play mode only. A level index past the end of the flags leaves the object as it is.
	/// </summary>
	public virtual void OnQualityLevelChange()
	{
		if (!Quality.IsExists())
			return;
		if (Application.isPlaying)
		{
			if (type == Type.Default)
			{
				int qual = QualitySettings.GetQualityLevel();
				if (qual < availabilityFlags.Length) {
					gameObject.SetActive(availabilityFlags[qual]);
				}
			}
			else
			{
				gameObject.SetActive(Quality.IsWeatherEnabled());
			}
		}
	}
}
