/*
 * Tracks the UICardScroll a card belongs to. If none is assigned, the nearest parent scroll is
 * used, and that automatic lookup is repeated when a press ends.
 */
using UnityEngine;

public class UIDragScrollCard : MonoBehaviour
{
	public UICardScroll scrollView;

	Transform mTrans;
	UICardScroll mScroll;
	bool mAutoFind = false;

	void OnEnable () {
		mTrans = transform;

		if (mAutoFind || mScroll == null){
			FindScrollView();
		}
	}

	void FindScrollView()
	{
		UICardScroll view = NGUITools.FindInParents<UICardScroll>(mTrans);

		// mAutoFind is set only when the field was empty or already equals the parent found, so a
		// different scroll assigned explicitly is kept.
		if (scrollView == null) {
			scrollView = view;
			mAutoFind = true;
		}
		else if (scrollView == view) {
			mAutoFind = true;
		}

		mScroll = scrollView;
	}

	void Start() { FindScrollView(); }

	void OnPress (bool pressed)
	{
		if (mAutoFind && mScroll != scrollView) {
			mScroll = scrollView;
			mAutoFind = false;
		}

		if (scrollView && base.enabled && NGUITools.GetActive(gameObject)) {
			if (!pressed && mAutoFind) {
				scrollView = NGUITools.FindInParents<UICardScroll>(mTrans);
				mScroll = scrollView;
			}
		}
	}

	void OnDrag (Vector2 delta) {
	}
}
