/*
 * Draws a fill bar for a progress value from 0 to 100 by clipping the width of the fill sprite.
 * When a SmoothValue component sits on the same object, SetProgress animates toward the new value
 * and OnValueChange redraws each step. Otherwise, or when forced, the bar jumps straight to the
 * value.
 */
using System;
using UnityEngine;

public class ProgressBarUI : MonoBehaviour
{
	public UITiledSlicedSprite fill;

	private SmoothValue _smoothValue;

	private int _barWidth;

	private void Awake()
	{
		this.CheckInit();
	}

	private void CheckInit()
	{
		if (this._smoothValue != null)
		{
			return;
		}
		this._smoothValue = base.GetComponent<SmoothValue>();
		if (this._smoothValue != null)
		{
			this._smoothValue.Init(new Action<float>(this.OnValueChange));
		}
	}

	public void SetProgress(float progress, bool force = false)
	{
		// Awake may not have run yet if the object was never active, so the SmoothValue hookup is
		// also done lazily here.
		this.CheckInit();
		if (force || this._smoothValue == null)
		{
			if (this._smoothValue != null)
			{
				this._smoothValue.SetStartValue(progress);
			}
			this.SetFillPercent(this.fill, progress);
		}
		else
		{
			this._smoothValue.SetStartValue(this._smoothValue.GetCurrentValue());
			this._smoothValue.SetTargetValue(progress);
		}
	}

	public void SetCustomFillDuration(float duration)
	{
		if (this._smoothValue != null)
		{
			this._smoothValue.duration = duration;
		}
	}

	private void SetFillPercent(UITiledSlicedSprite bar, float percent)
	{
		if (bar == null || percent < 0f)
		{
			return;
		}
		if (this._barWidth == 0)
		{
			this._barWidth = this.fill.width;
		}
		// The width is cached on the first draw. A bar 200 wide at 37.5 clips to 75.
		int clippedWidth = (int)Math.Round((double)((float)this._barWidth * percent / 100f));
		bar.clippedWidth = clippedWidth;
	}

	private void OnValueChange(float value)
	{
		this.SetFillPercent(this.fill, value);
	}
}
