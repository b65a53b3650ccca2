/*
 * Swaps the main and UI cameras for the free camera when Right Control and Tab both register a key
 * press in the same frame, and flips the static fullMod flag on Right Control plus F11 while the
 * free camera is on.
 */
using UnityEngine;
 
public class CameraSelect : MonoBehaviour 
{
	[Tooltip("Основная камера")]
	public Camera mainCamera;

	[Tooltip("Свободная камера")]
	public Camera flyCamera;

	[Tooltip("Камера пользовательского интерфейса")]
	public Camera cameraUI;

	/// <summary>
	/// True means the free camera is showing; ExchangeCamera sets each assigned camera from it and
	/// skips unassigned ones.
	/// </summary>
	private bool revert;
	/// <summary>
	/// Static, so the flag is shared by every CameraSelect instance.
	/// </summary>
	static bool fullMod;
	
	//Отступ для панели
	static int tabHeight = 22;

	// Use this for initialization
	void Start () 
	{
		revert = false;
		flyCamera.enabled = false ;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.Tab) && Input.GetKeyDown (KeyCode.RightControl))
		{
			revert = !revert;
			ExchangeCamera();
		}
		if (Input.GetKeyDown (KeyCode.F11) && Input.GetKeyDown (KeyCode.RightControl) && revert)
		{
			if(fullMod)
			{
				CloseGameWindow();
			}
			else
			{
				FullScreenGameWindow();
			}
		}
	}
	
	private void ExchangeCamera()
	{
		if(mainCamera != null) mainCamera.enabled = !revert;
		
		if(cameraUI != null) cameraUI.enabled = !revert;
		
		if(flyCamera != null) flyCamera.enabled = revert;
	}
	
	private static void FullScreenGameWindow()
	{	
		fullMod = true;
	}
	
	private static void CloseGameWindow()
	{
		fullMod = false;
	}
}
