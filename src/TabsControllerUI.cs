/*
 * Keeps a row of tab buttons in step. Clicking a tab highlights it alone, and a tab can be hidden
 * or shown with the buttons after it shifted by an offset. The button array is resolved lazily
 * from the serialized tab objects on first use.
 */
using UnityEngine;

public class TabsControllerUI : MonoBehaviour
{
	[SerializeField] private GameObject[] tabs = new GameObject[0];
	
	private GameButtonUI[] _buttons = new GameButtonUI[0];

	private void InitButtons()
	{
		// Built once, on the first call while the cache is empty. A tab with neither component
		// leaves a null slot, which later loops skip.
		if (_buttons.Length == 0 && tabs.Length > 0)
		{
			_buttons = new GameButtonUI[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				GameButtonUI gui = tabs[i].GetComponent<GameButtonUI>();
				if (gui == null)
				{
					ButtonReference buttonRef = tabs[i].GetComponent<ButtonReference>();
					gui = buttonRef != null ? buttonRef.instance : null;
				}
				_buttons[i] = gui;
			}
		}
	}

	public void OnTabClick(int tabIndex)
	{
		InitButtons();
		for (int i = 0; i < _buttons.Length; i++)
		{
			if (_buttons[i] != null)
			{
				_buttons[i].SetHighlight(i == tabIndex);
			}
		}
	}

	public void EnableTab(int tabIndex, bool value, bool enableParent = false, Vector3 offset = default(Vector3))
	{
		InitButtons();
		if (_buttons[tabIndex] != null)
		{
			GameObject obj = _buttons[tabIndex].gameObject;
			if (enableParent && obj.transform.parent != null)
			{
				obj = obj.transform.parent.gameObject;
			}
			UIUtils.SetActive(obj, value, true);
			if (false == value && offset != Vector3.zero)
			{
				// Later slots that hold no button are skipped, as in OnTabClick.
				for (int i = tabIndex + 1; i < _buttons.Length; i++)
				{
					if (_buttons[i] != null)
					{
						_buttons[i].transform.localPosition += offset;
					}
				}
			}
		}
	}
}
