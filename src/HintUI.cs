/*
 * Hint popup with a header, a text, a resizable window and four corner arrows, of which at most
 * one is visible. The window can be placed over a target widget, which copies that widget's
 * position and size and restarts the text's fade-in tween. AddOffset then shifts the window in
 * local space. SetEnabled shows or hides the whole popup, refreshing child anchors when shown and
 * deactivating the close collider when hidden.
 */
using UnityEngine;

public class HintUI : MonoBehaviour {
	
	public enum Arrow {
		None,
		LeftUp,
		LeftDown,
		RightUp,
		RightDown,
	}
	
	public UILabel header;
	public UILabel text;
	public UIWidget window;
	public Collider closeCollider;
	public UIWidget arrowLeftUp;
	public UIWidget arrowLeftDown;
	public UIWidget arrowRightUp;
	public UIWidget arrowRightDown;

	private void Awake() {
		// Each call first hides all four arrows, so after Awake every arrow is hidden.
		SetArrowVisible(Arrow.LeftUp, false);
		SetArrowVisible(Arrow.LeftDown, false);
		SetArrowVisible(Arrow.RightUp, false);
		SetArrowVisible(Arrow.RightDown, false);
	}

	public void SetHeaderAndText(string headerStr, string textStr){
		LocalizationUtils.SetLabelText(header, headerStr);
		LocalizationUtils.SetLabelText(text, textStr);
	}

	public void SetPositionAndSize(UIWidget widget){
		if (widget == null || window == null) {
			return;
		}
		
		window.transform.position = widget.transform.position;
		// The size is truncated to whole pixels, so a width of 120.7 becomes 120.
		StartAnimateSize((int)widget.localSize.x, (int)widget.localSize.y);
	}
	
	public void AddOffset(Vector2 offset){
		if(window == null) {
			return;
		}
		
		Vector3 position = window.transform.localPosition;
		position.x += offset.x;
		position.y += offset.y;
		window.transform.localPosition = position;
	}

	public void SetEnabled (bool val) {
		NGUITools.MarkParentAsChanged(gameObject);
		gameObject.SetActive(val);

		if(val) {
			UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>();
			if(anchors != null) {
				foreach (var anchor in anchors) {
					// Calling each anchor's Update right after activation places the children at
					// once.
					anchor.SendMessage("Update");
				}
			}
		} else {
			// closeCollider must be assigned; it is turned off on every hide.
			closeCollider.gameObject.SetActive(false);
		}
	}

	public void StartAnimateAlpha() {
		if(text == null) {
			return;
		}
		
		StartAnimateTextAlpha();
	}
	
	public bool IsEnabled() {
		return gameObject.activeSelf;
	}

	/// <summary>
	/// Passing None, or visible as false, leaves all arrows hidden.
	/// </summary>
	public void SetArrowVisible(Arrow arrow, bool visible) {
		arrowLeftUp.gameObject.SetActive(false);
		arrowLeftDown.gameObject.SetActive(false);
		arrowRightUp.gameObject.SetActive(false);
		arrowRightDown.gameObject.SetActive(false);

		UIWidget arrowWidget = null;
		switch(arrow) {
			case Arrow.LeftUp:
				arrowWidget = arrowLeftUp;
				break;
			case Arrow.LeftDown:
				arrowWidget = arrowLeftDown;
				break;
			case Arrow.RightUp:
				arrowWidget = arrowRightUp;
				break;
			case Arrow.RightDown:
				arrowWidget = arrowRightDown;
				break;
		}
		
		if(arrowWidget != null) {
			arrowWidget.gameObject.SetActive(visible);
		}
	}

	private void StartAnimateSize(int width, int height){
		window.width = width;
		window.height = height;
		
		StartAnimateTextAlpha();
	}

	private void StartAnimateTextAlpha() {
		TweenAlpha alphaTween = text.GetComponent<TweenAlpha>();
		
		// Without a TweenAlpha on the text, the text appears with no fade.
		if(alphaTween == null) {
			return;
		}

		alphaTween.ResetToBeginning();
		alphaTween.enabled = true;
	}

	public void OnHide() {
		gameObject.SetActive (false);
	}
}
