/*
 * Shows the current arena wave number in a popup. Awake creates the popup under popupsRoot and
 * finds its text label, and Init hides the counter outside arenas. Each QuestChanged call reads
 * the ArenaWave parameter and shows the popup again when a new positive wave appears.
 */
using UnityEngine;

public class WavesCounterUI : MonoBehaviour
{
	public Transform popupsRoot;
	public PopupFxUI popupFx;

	private SelroVan.QuestEvents.QuestEventManager _questEventManager;

	private UILabel _waveLabel;
	/// <summary>
	/// Starts at -1 so the first positive wave is always shown.
	/// </summary>
	private int _currentWave = -1;
    
	private void Awake()
	{
		if (popupFx == null)
		{
			Log.Error("Missing fields!");
			return;
		}
				
		// The field now holds the instance, not the prefab.
		popupFx = Utils.InstatiateAndParent<PopupFxUI>(popupFx, popupsRoot, false);
		Transform text = popupFx.transform.FindChild("Text");
		_waveLabel = text != null ? text.GetComponent<UILabel>() : null;
	}

	public bool Init(SelroVan.QuestEvents.QuestEventManager questEventManager)
	{
		_questEventManager = questEventManager;

		if (!_questEventManager.IsArena())
		{
			gameObject.SetActive(false);
			return false;
		}

		UIUtils.SetActive(gameObject, true, false);
		
		return true;
	}

	public void QuestChanged()
	{
		if (_questEventManager == null)
		{
			return;
		}

		int wave = _questEventManager.GetGlobalParameterValueByName("ArenaWave");

		if (wave > 0 && wave != _currentWave)
		{
			_currentWave = wave;

			if (_waveLabel != null)
			{
				_waveLabel.text = wave.ToString();
				popupFx.gameObject.SetActive(true);
			}
		}
	}
}
