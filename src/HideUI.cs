/*
 * Toggle bound to the U key that hides or shows UI rendering, unit HUD stats, damage text and the
 * FPS counter together. Awake finds the UI root, UI camera and FPS counter once, and the component
 * disables itself when the scene has no UIRoot. _isActive starts from the root's active state, and
 * each key release flips every element to its opposite.
 */
using UnityEngine;

public class HideUI : MonoBehaviour {

	private GameObject _uiRoot;
	private Camera _uiCamera;

	private FPSCounter _fpsCounter;

	private bool _isActive;

	// Use this for initialization
	void Awake() {
		UIRoot root = (UIRoot)FindObjectOfType (typeof(UIRoot));
		if (root == null) {
			enabled = false;
			return;
		}
		
		_uiRoot = root.gameObject;
		
		UICamera uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
		if(uiCamera != null) {
			_uiCamera = uiCamera.gameObject.GetComponent<Camera>();
		}
		
		_fpsCounter = (FPSCounter)FindObjectOfType(typeof(FPSCounter));
		
		_isActive = _uiRoot.activeSelf;
	}
	
	// Update is called once per frame
	void Update() {
		if (Input.GetKeyUp(KeyCode.U)) {
			
			if (_uiCamera != null) {
				// The UI root itself is never deactivated; only the camera stops rendering it.
				_uiCamera.enabled = !_isActive;
			}

			// Units are searched on every press, so units spawned later are included.
			Unit[] units = (Unit[])FindObjectsOfType (typeof(Unit));
			foreach (var unit in units) {
				if (unit.GetHUD () != null) {
					unit.GetHUD ().SetStatsVisible (!_isActive);
				}

				var damageSpawner = unit.GetComponent<DamageTextSpawner>();
				if(damageSpawner != null) {
					damageSpawner.SetVisible(!_isActive);
				}
			}
			
			if (_fpsCounter != null) {
				_fpsCounter.enabled = !_isActive;
			}
			
			_isActive = !_isActive;
		}
	}
}
