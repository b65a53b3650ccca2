/*
 * Narrows the camera viewport to a centred 4:3 area. It runs once in Update, then disables itself,
 * and runs again on every UI screen resize.
 */
using UnityEngine;

public class ViewportRectAnchor : MonoBehaviour 
{
	public enum Side
	{
		Center
	}

	public Side side = Side.Center;

    private Rect _initialRect;

    private void Awake()
    {
        if (GetComponent<Camera>() != null)
        {
            _initialRect = GetComponent<Camera>().rect;
        }

        UICamera.onScreenResize += ScreenSizeChanged;
    }

    private void OnDestroy()
    {
        UICamera.onScreenResize -= ScreenSizeChanged;
    }

    private void ScreenSizeChanged()
    {
        Update();
    }

	private void Update()
	{
		Camera cam = GetComponent<Camera>();
        if (cam == null)
        {
            return;
        }

        // At 1920x1080 the width is 1440, the border 240 and the fraction 0.125, so x grows by
        // 0.125 and width shrinks by 0.25; screens narrower than 4:3 clamp to zero.
        var scaleHeight = Mathf.Ceil((float)Screen.height / 3.0f * 4.0f);
        var borderSize = (Screen.width - scaleHeight) * 0.5f;

        Rect r = _initialRect;

        borderSize = Mathf.Clamp01(borderSize / Screen.width);
        r.x += borderSize;
        r.width -= borderSize * 2.0f;

		cam.rect = r;
        enabled = false;
	}
}
