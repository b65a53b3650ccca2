/*
 * Lets the player pick one of the account's mates for a slot and shows that mate's model through
 * the character camera. Prepare must run first. It stores the listener and slot, and caches each
 * mate's data id. OnMateClick matches a clicked button's owner id against that cache, and
 * GetCurrentModel uses it to fetch the model. SelectMate hides the old model, reports the choice
 * to the listener, then shows the new model and sets the delete and edit buttons; index 0 means no
 * mate, and an index from 1 up maps to array entry index minus one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SelectMateUI : MonoBehaviour
{
	public interface IListener
	{
		void OnMateSelected(int mateIndex, int slotIndex);
		void OnMateDeleted(int slotIndex);
	}

	public GameObject modelInterface;
	public GameObject characterCamera;
	public GameObject deleteBtn;
	public GameObject editButton;

	int[] matesDataIds;
	SquadConfigScreen _squadConfig;
	SquadUpgradeScreenUI _listener2; 

	// 0: not selected
	// 1-max: mates
	int _currentMateIndex = -1;

	IListener _listener;
	int _slotIndex;
	bool _allowNoneMate = true;

	public void Prepare(IListener listener, int slotIndex = 0)
	{
		// With no loaded account the method returns early, so the listener, slot and cached mate
		// ids are never set.
		if (ServerRequest.account == null)
			return;

		_listener = listener;
		_slotIndex = slotIndex;

		matesDataIds = new int[SelroVan.GameData.AccountData.MATES_COUNT];
		for (int i = 0; i < matesDataIds.Length; i++)
		{
			// Mate units are addressed as consecutive PlayerUnits values, so Mate1 + i is the i-th
			// mate; for example, i = 2 reads Mate1 + 2.
			matesDataIds[i] = ServerRequest.account.GetPlayerUnitDataId(SelroVan.GameData.AccountData.PlayerUnits.Mate1 + i);
		}
	}

	GameObject GetCurrentModel()
	{
		// Indices are 1-based, so mate 1 reads matesDataIds[0] and matesData[0]; callers only call
		// this when the index is above zero.
		var infantry = SingletonOneScene<CharactersModelsManager>.Instance().GetModel(
			matesDataIds[_currentMateIndex - 1], characterCamera.layer, ServerRequest.account.matesData[_currentMateIndex - 1].level, true);
		return infantry;
	}

	public void AllowNoneMate(bool allow)
	{
		_allowNoneMate = allow;
	}

	public void SelectMate(int mateIndex)
	{
		// Re-selecting the same index does nothing, so the listener is not notified again and the
		// model is not toggled.
		if (mateIndex == _currentMateIndex)
			return;

		// deactivate current model
		if (_currentMateIndex > 0)
		{
			UIUtils.SetActive(GetCurrentModel(), false);
		}

		_currentMateIndex = mateIndex;

		if (_listener != null)
		{
			_listener.OnMateSelected(_currentMateIndex, _slotIndex);
		}

		bool hasMate = _currentMateIndex > 0;

		if (hasMate)
		{
			UIUtils.SetActive(GetCurrentModel(), true);
		}

		// Delete is offered only while a mate is shown and AllowNoneMate has not forbidden an
		// empty slot.
		UIUtils.SetActive(deleteBtn, hasMate && _allowNoneMate);
		UIUtils.SetActive(editButton, hasMate);
	}

	private void AnimateColor(Light light, Color targetColor)
	{
		var tween = light.GetComponent<TweenColor>();

		tween.from = light.color;
		tween.to = targetColor;

		UIUtils.PlayTweens(light.gameObject, true);
	}

	public void SetVisible(bool isVisible)
	{
		UIUtils.SetActive(gameObject, isVisible);

		UIUtils.SetActive(characterCamera, isVisible);

		if (_currentMateIndex < 1)
			return;

		// Toggle model visible
		UIUtils.SetActive(GetCurrentModel(), isVisible);
	}

	public void OnMateClick(GameObject mateButton)
	{
		int mateDataId = -1;
		var unitInfoComponent = mateButton != null ? mateButton.GetComponent<UnitInfoUI>() : null;
		if (unitInfoComponent != null)
		{
			mateDataId = unitInfoComponent.GetOwnerDataId();
		}

		for (var i = 0; i < matesDataIds.Length; i++)
		{
			if (matesDataIds[i] == mateDataId)
			{
				// Array position i becomes mate index i + 1; a button whose id matches no cached
				// mate leaves the selection unchanged.
				SelectMate(i + 1);
				break;
			}
		}
	}

	public void OnDeleteMateClick()
	{
		// Clearing the selection also hides the current model and hides the delete and edit
		// buttons before the listener hears of the deletion.
		SelectMate(0);

		if (_listener != null)
		{
			_listener.OnMateDeleted(_slotIndex);
		}
	}
}
