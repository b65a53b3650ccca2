/*
 * Each LateUpdate, stretches this object's LineRenderer between the world positions of two
 * assigned objects. Frames where either object is missing or destroyed are skipped.
 */
using UnityEngine;

public class fxPointToPoint : MonoBehaviour {
	[SerializeField]
	private GameObject StartPointObject;
	[SerializeField]
	private GameObject EndPointObject;
	private LineRenderer linerenderer;   
	private Vector3[] points = new Vector3[2];  
	// Use this for initialization
	void Start () {
		linerenderer = this.gameObject.GetComponent(typeof(LineRenderer)) as LineRenderer; 
	}
	
	/// <summary>
	/// LateUpdate runs after the Update calls, so the line uses this frame's endpoint positions.
	/// </summary>
	void  LateUpdate() {
		if(StartPointObject&&EndPointObject){
		   points[0] = StartPointObject.transform.position;
		   points[1] = EndPointObject.transform.position;
	       linerenderer.SetPosition(0, points[0]);
	       linerenderer.SetPosition(1, points[1]);
		}
	}
}
