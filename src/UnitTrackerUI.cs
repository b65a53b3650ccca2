/*
 * Shows an edge-of-screen arrow pointing at the current unit while that unit is off-screen. Each
 * Update reads the current unit from GameLogic and hides the tracker when the unit is missing,
 * dead or inside the main camera's viewport. Otherwise it casts a ray from the screen centre
 * toward the unit and stops it at the screen border. It converts that point to a UI-camera
 * position, clamps it so the image stays inside the UI area, and rotates directionRoot toward it.
 * OnGoToUnit centres the camera on the unit and keeps the tracker hidden until the camera stops
 * moving.
 */
using UnityEngine;

public class UnitTrackerUI : MonoBehaviour
{
	public UISprite image;
	public GameObject directionRoot;

	private Camera _uiCamera;
	private UIRoot _uiRoot;
	/// <summary>
	/// Set by OnGoToUnit. While it is set and the camera is still moving, Update returns early and
	/// the tracker stays hidden.
	/// </summary>
	private bool _waitCameraMove;

	#region Unity functions

	private void Awake()
	{
		// Find UI camera
		UICamera uiCamera = FindObjectOfType(typeof(UICamera)) as UICamera;
		_uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		// Both the UI camera and UIRoot are needed. If either is missing, the component disables
		// itself.
		if (uiCamera != null && _uiRoot != null)
		{
			_uiCamera = uiCamera.gameObject.GetComponent<Camera>();
		}
		else
		{
			enabled = false;
		}

		SetVisible(false);
	}

	private void Update()
	{
		CameraMovement cameraMovement = GameLogic.Instance().GetCameraMovement();
		if (_waitCameraMove && cameraMovement != null && cameraMovement.IsMove())
		{
			return;
		}

		_waitCameraMove = false;

		// Update position
		var unit = GameLogic.Instance().GetCurrentUnit();
		if (unit == null || unit.IsDead())
		{
			SetVisible(false);
			return;
		}

		Vector3 globalUnitPos = unit.GetTransform().position;
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(globalUnitPos);
		if (viewportPoint.x >= 0 && viewportPoint.x <= 1 && viewportPoint.y >= 0 && viewportPoint.y <= 1)
		{
			SetVisible(false);
			return;
		}
		

		// For a unit behind the camera (z < 0), x and y are negated before the edge projection.
		if (viewportPoint.z < 0)
		{
			viewportPoint.x *= -1;
			viewportPoint.y *= -1;
		}

		float screenPixelWidth = viewportPoint.x * Camera.main.pixelWidth;
		float screenPixelHeight = viewportPoint.y * Camera.main.pixelHeight;

		// Border point in screen pixels along the ray from the screen centre.
		Vector2 intersect = ProjectToEdge(screenPixelWidth, screenPixelHeight);

		float angle = CalculateAngle(
				Camera.main.pixelWidth * 0.5f, Camera.main.pixelHeight * 0.5f,
				intersect.x, intersect.y);

		viewportPoint = Camera.main.ScreenToViewportPoint(intersect);
		viewportPoint.x = Mathf.Clamp01(viewportPoint.x);
		viewportPoint.y = Mathf.Clamp01(viewportPoint.y);
		Vector3 globalPointOverOwner = _uiCamera.ViewportToWorldPoint(viewportPoint);

		if (image != null)
		{
			transform.position = globalPointOverOwner;

			var localPos = transform.localPosition;
			localPos.x = Mathf.RoundToInt(localPos.x);
			localPos.y = Mathf.RoundToInt(localPos.y);
			localPos.z = 0;
			
			// Computes half the UI area in UIRoot units. When pixelSizeAdjustment is not 1, pixel
			// sizes are rescaled to activeHeight. For example, 1920x1080 with activeHeight 720
			// scales by 0.667 to 1280x720, giving halves of 640 and 360.
			Rect uiRect = _uiCamera.pixelRect;
			float uiWidth = uiRect.width;
			float uiHeight = uiRect.height;
			float sa = _uiRoot.pixelSizeAdjustment;
			if (sa != 1f && uiHeight > 1f)
			{
				float scale = _uiRoot.activeHeight / uiHeight;
				uiWidth *= scale;
				uiHeight *= scale;
			}
			uiWidth *= 0.5f;
			uiHeight *= 0.5f;
			
			// The margin is a full image width or height, so the image's centre stays at least
			// that far inside each edge.
			if (localPos.x - image.width < -uiWidth)
			{
				localPos.x = -uiWidth + image.width;
			}
			if (localPos.x + image.width > uiWidth)
			{
				localPos.x = uiWidth - image.width;
			}
			if (localPos.y - image.height < -uiHeight)
			{
				localPos.y = -uiHeight + image.height;
			}
			if (localPos.y + image.height > uiHeight)
			{
				localPos.y = uiHeight - image.height;
			}			
			localPos.x = Mathf.RoundToInt(localPos.x);
			localPos.y = Mathf.RoundToInt(localPos.y);
			transform.localPosition = localPos;

			if (directionRoot != null)
			{
				var rotation = Quaternion.Euler(new Vector3(0, 0, angle));
				directionRoot.transform.rotation = rotation;
			}

			SetVisible(true);
		}
	}

	#endregion

	#region Arrow calculation

	/// <summary>
	/// Compares the ray's slope with height/width, which is the slope of the screen diagonal.
	/// Steeper rays hit the top or bottom edge; the rest hit a side. On 1920x1080, the point (2400,
	/// 600) gives relX 1440 and relY 60, a slope of 0.042 below 0.5625. Scale is then 960/1440, so
	/// the border point is (1920, 580). If relX is 0 with a nonzero relY, the slope is infinite and
	/// the top/bottom branch is taken.
	/// </summary>
	private Vector2 ProjectToEdge(float x2, float y2)
	{
		var cam = Camera.main;
		float x1 = cam.pixelWidth * 0.5f;
		float y1 = cam.pixelHeight * 0.5f;
		var aspectRatio = (float)cam.pixelHeight / cam.pixelWidth;

		// Inset from the border in pixels. At 0 the point lies exactly on the edge.
		float offset = 0;

		float relX = x2 - cam.pixelWidth * 0.5f;
		float relY = y2 - cam.pixelHeight * 0.5f;

		float slope = relY / relX;

		Vector2 intersect = new Vector2(0, 0);

		float scale = 0;

		if (slope > aspectRatio || slope < -aspectRatio)
		{
			scale = (y1 - offset) / relY;

			if (relY < 0)
			{
				intersect.y = offset;
				// A negative relY makes the scale negative. Negating it keeps the ray pointing
				// toward the unit; for example, relY -1080 gives scale -0.5, which becomes 0.5.
				scale *= -1;
			}
			else
			{
				intersect.y =  cam.pixelHeight - offset;
			}

			intersect.x = x1 + relX * scale;
		}
		else
		{
			scale = (x1 - offset) / relX;

			if (relX < 0)
			{
				intersect.x = offset;
				scale *= -1;
			}
			else
			{
				intersect.x =  cam.pixelWidth - offset;
			}

			intersect.y = y1 + relY * scale;
		}

		return intersect;
	}

	/// <summary>
	/// Atan covers only -90..90 degrees. Adding 180 when relX is negative covers the left half; for
	/// example, relX -100 and relY 0 gives 180. The result is used as the Z rotation of
	/// directionRoot.
	/// </summary>
	private float CalculateAngle(float x1, float y1, float x2, float y2)
	{
		float relX = x2 - x1;
		float relY = y2 - y1;

		float angleInRadian = Mathf.Atan(relY / relX);
		float angleInDegree = angleInRadian * 180 / Mathf.PI;

		if (relX < 0)
		{
			angleInDegree += 180;
		}

		return angleInDegree;
	}

	#endregion

	#region Callbacks

	private void OnGoToUnit()
	{
		var unit = GameLogic.Instance().GetCurrentUnit();
		GameLogic.Instance().CenterCameraOnObject(unit.gameObject, false, true, true, false, true);

		// Hide tracker
		SetVisible(false);
		// Hides the tracker until the camera move finishes (see Update).
		_waitCameraMove = true;
	}

	#endregion
	 
	#region Private functions
	
	/// <summary>
	/// Toggles only the image and the arrow, so Update keeps running and can show them again.
	/// </summary>
	private void SetVisible(bool visible)
	{
		if (image != null)
		{
			image.gameObject.SetActive(visible);
		}

		if (directionRoot != null)
		{
			directionRoot.SetActive(visible);
		}
	}

	#endregion
}
