/*
 * After each enable, waits delay seconds, then moves toward ObjectToTarget at speed units per
 * second until it reaches the target's position, and then stops. Re-enabling resets the timer and
 * writes the position captured in Start back as the local position.
 */
using UnityEngine;

public class fxLockAtTarget : MonoBehaviour {
	[SerializeField]
	private GameObject ObjectToTarget;
	[SerializeField]
	private float delay=1f;
	private float loaclTime = 0f;
	[SerializeField]
	private float speed = 10f;
	private Vector3 startPosition;
	private bool targeting = false;
	// Use this for initialization
	void Start () {
		loaclTime=0f;
		targeting = false;
		startPosition = this.transform.position;
		this.transform.position = startPosition;
		Debug.Log("gavmo");
	}
	void OnEnable(){
		loaclTime = 0f;
		targeting = false;
		this.transform.localPosition = startPosition;
	}
	// Update is called once per frame
	void Update () {
		if(!targeting){
			loaclTime+=Time.deltaTime;
			if(loaclTime>=delay){
				this.transform.position = Vector3.MoveTowards(this.transform.position,ObjectToTarget.transform.position,Time.deltaTime*speed);
			}
			if(this.transform.position == ObjectToTarget.transform.position){
				targeting = true;
			}
		}
	}
}
