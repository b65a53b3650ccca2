/*
 * Serves as a shared screen frame: other code reparents objects under its top-center, corner and
 * panel anchors, points its header buttons at a listener method, adjusts the background and shows
 * account cash. Setting up a button both assigns its target and reveals it. UpdateCash copies the
 * account cash into every label set. OnShopClick opens the lobby's shop screen when a LobbyUI
 * exists.
 */
using System;
using UnityEngine;
using SelroVan.Leagues;

public class Frame : MonoBehaviour
{
	public Transform topCeneter;
	public ButtonReference leftButton;
	public ButtonReference leftButton2;
	public ButtonReference rightButton;
	public UIWidget background;
	public UIPanel panel;
	public GameObject cashAddedEffect;
	public Transform[] corners = null;
	public GameObject cashOverlay;
	public CashLabelsSet[] cashLabelsSets;

	[Serializable]
	public class CashLabelsSet
	{
		public UILabel[] cashLabels;
	}

	public void AttachToCorner(int index, GameObject obj)
	{
		// A bad index, a missing corner array or a null object is ignored without any message.
		if (corners == null || index < 0 || index >= corners.Length || obj == null)
		{
			return;
		}

		Transform parent = corners[index];
		if (parent == null)
		{
			return;
		}

		Utils.ParentTo(obj, parent);
	}

	public void AttachToCenter(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		Utils.ParentTo(obj, topCeneter);
	}

	public void AttachToPanel(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		Utils.ParentTo(obj, panel.transform);
	}

	public void AddOnFinishedListener(MonoBehaviour listener, string method)
	{
		if (listener == null || String.IsNullOrEmpty(method))
		{
			return;
		}

		// Requires a UITweener on topCeneter. Each call appends another delegate, so repeated
		// calls make the method run repeatedly when the tween finishes.
		var topCenterTween = topCeneter.GetComponent<UITweener>();
		topCenterTween.onFinished.Add(new EventDelegate(listener, method));
	}

	public void SetLeftButtonListener(GameObject listener, string method)
	{
		SetButtonClickListenert(leftButton, listener, method);
	}

	public void SetLeftButtonListener2(GameObject listener, string method)
	{
		SetButtonClickListenert(leftButton2, listener, method);
	}

    public void SetRightButtonListener(GameObject listener, string method)
	{
		SetButtonClickListenert(rightButton, listener, method);
	}

	private void SetButtonClickListenert(ButtonReference button, GameObject listener, string method)
	{
		// On invalid input the button keeps its previous target and visibility.
		if (listener == null || String.IsNullOrEmpty(method))
		{
			return;
		}

		button.target = listener;
		button.targetFunction = method;
		UIUtils.SetActive(button.gameObject, true);
	}

	public void SetBackgroundAlpha(float alpha)
	{
		if (background != null)
		{
			background.alpha = alpha;
		}
	}

	public void SetBackgroundVisible(bool visible)
	{
		if (background != null)
		{
			// Hides both the GameObject and the widget component.
			background.gameObject.SetActive(visible);
			background.enabled = visible;
		}
	}

	public void ShowCashPanel()
	{
        UIUtils.SetActive(cashOverlay, true);
        UpdateCash();
	}

	public void UpdateCash(bool withEffect = false)
	{
        if (cashOverlay == null)
        {
            return;
        }

        var cashValue = ServerRequest.account.cash;
        for (var r = 0; r < cashLabelsSets.Length; r++)
		{
			var cashLabels = cashLabelsSets[r].cashLabels;
			// Label c shows cashValue[c], so each set needs no more labels than the account has
			// cash values, and every set shows the same values.
			for (var c = 0; c < cashLabels.Length; c++)
			{
				UIUtils.UpdateCashLabel(cashLabels[c], cashValue[c], withEffect, c);
			}
		}
	}

    public void OnShopClick()
    {
        // The analytics event is sent even when no lobby exists.
        SingletonCrossScene<AnalyticsHelper>.Instance().OnGuiClick("ShopPlus");
        if (SingletonOneScene<LobbyUI>.IsExists())
        {
            SingletonOneScene<LobbyUI>.Instance().ActivateScreen(SingletonOneScene<LobbyUI>.Instance().GetComponentInChildren<ShopScreenUI>(true));
        }
    }
}
