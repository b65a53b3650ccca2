/*
 * Drives a second camera that renders the main camera's view mirrored in the plane y = 0 into a
 * render texture. Update mirrors the pose, OnPreCull flips the projection, and OnPreRender and
 * OnPostRender invert culling and switch the GROUND_CLIP_ON shader keyword around this camera's
 * own render. GetCamera finds the Camera on first use, records its culling mask and assigns the
 * target texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReflectionCamera : MonoBehaviour
{
	public Camera mainCamera;
	public RenderTexture renderTexture;

	private Camera _thisCamera;
	private Matrix4x4 _matrix;

	private int _cullingMask;

	private bool _skyboxOnly;

	/// <summary>
	/// True limits rendering to the Skybox layer; false restores the mask recorded by GetCamera.
	/// </summary>
	public bool skyboxOnly
	{
		get
		{
			return (_skyboxOnly);
		}
		set
		{
			_skyboxOnly = value;
			if (GetCamera() != null)
            {
				_thisCamera.cullingMask = 
					_skyboxOnly ? 
					(1 << LayerMask.NameToLayer("Skybox")) :
					_cullingMask;
            }
		}
	}

	void Awake()
	{
		if (GetCamera() == null)
		{
			return;
		}

		// Безопастность окрыляет
		_skyboxOnly = false;
	}

	// Use this for initialization
	void Start () 
	{
		// Подстраиваемся под главную камеру
		if (GetCamera() != null)
		{
			// Aspect is copied once, at start.
			_thisCamera.aspect = mainCamera.aspect;
		}

		_cachedTransform = gameObject.transform;
		_mainCameraCachedTransform = mainCamera.transform;
	}

    private Transform _cachedTransform;
    private Transform _mainCameraCachedTransform;

	// Update is called once per frame
	void Update () 
	{
		if (GetCamera() == null)
		{
			return;
		}

		// Устанавливаем параметры камеры

		// Позиция 
		Vector3 position = _cachedTransform.position;
        Vector3 cameraPos = _mainCameraCachedTransform.position;
        position.x = cameraPos.x;
        // Example: a main camera at (3, 2, 5) puts this one at (3, -2, 5).
        position.y = cameraPos.y * -1.0f;
        position.z = cameraPos.z;
        _cachedTransform.position = position;

        // Угол поворота.

        /* 
         * поворот по Y - Рыскание - yaw
         * поворот по X - Тангаж - pitch
        */
        Vector3 euler = _mainCameraCachedTransform.eulerAngles;
        // Negating pitch and roll while keeping yaw mirrors the view, so a 30 degree downward
        // pitch becomes 30 degrees upward.
        euler.x *= -1.0f;
        euler.z *= -1.0f;

        _cachedTransform.eulerAngles = euler;
	}

	void OnPreCull()
	{
		if (GetCamera() == null)
		{
			return;
		}

		// Resetting first gives the Y flip a fresh matrix each frame, so flips don't compound.
		_thisCamera.ResetWorldToCameraMatrix();
		_thisCamera.ResetProjectionMatrix();

		_thisCamera.projectionMatrix = _thisCamera.projectionMatrix * Matrix4x4.Scale(new Vector3(1, -1, 1));
	}

	void OnPreRender()
	{
		if (GetCamera() == null)
		{
			return;
		}

		// The flipped projection reverses triangle winding, so culling is inverted for this render
		// and restored in OnPostRender.
		GL.invertCulling = true;
		Shader.EnableKeyword("GROUND_CLIP_ON");
	}

	void OnPostRender()
	{
		if (GetCamera() == null)
		{
			return;
		}

		GL.invertCulling = false;
		Shader.DisableKeyword("GROUND_CLIP_ON");
	}

	private Camera GetCamera()
	{
		if (_thisCamera == null)
		{
			_thisCamera = GetComponent<Camera>();
			if (_thisCamera != null)
			{
				_cullingMask = _thisCamera.cullingMask;
				_thisCamera.targetTexture = renderTexture;
			}
		}

		return (_thisCamera);
	}
}
