using UnityEngine;

/// <summary>
/// Base for timed effects: Play restarts the clock and, when useTimer is set, the object
/// deactivates itself after timeToDeath seconds.
/// </summary>
public class fxBaseAnimation : MonoBehaviour {
	//флаг используется ли таймер для остановки
	[SerializeField]
	private float timeToDeath=0f;
	[SerializeField]
	private bool useTimer=false;
	private float timeCount=0;
	public virtual void Play(){
		timeCount=0f;
	}
	public virtual void Hide(){
		
	}
	// Use this for initialization
		void Start () {
			timeCount=0f;
		}
		void OnEnable(){
			// Resets on every enable so a pooled effect gets its full lifetime again.
			timeCount=0;
		}
	// Update is called once per frame
	protected void Update () {
			if(!useTimer) return;
			timeCount+=Time.deltaTime;
			if(timeCount>=timeToDeath){
				this.gameObject.SetActive(false);
			}
		}
}
