/*
 * Death effect in two phases. Play shows ObjectForTeleport, and once per play, TimeToHideObject
 * seconds later, Update swaps it for DinamicFxPart. Disabling hides DinamicFxPart, and the
 * inherited timer may deactivate the whole effect.
 */
using UnityEngine;

public class fxDeathWithTeleport : fxBaseAnimation {
	[SerializeField]
	private GameObject DinamicFxPart;
	[SerializeField]
	private GameObject ObjectForTeleport;
	[SerializeField]
	private float TimeToHideObject=1;
	//оприделяем время появления объекта
	private float TimeTostart=0;
	//флаг для запуска 
	private bool ObjectHide=false;
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive(false);
		DinamicFxPart.SetActive(false);
		ObjectForTeleport.SetActive(false);
		TimeTostart=0;
	}
	
	public override void Hide () {
		this.gameObject.SetActive(false);
		DinamicFxPart.SetActive(false);
		ObjectForTeleport.SetActive(false);
	}
	public override void Play(){
		TimeTostart=0;
		ObjectHide=false;
		this.gameObject.SetActive(false);
		ObjectForTeleport.SetActive(true);
		DinamicFxPart.SetActive(false);
		this.gameObject.SetActive(true);
	}
	void OnDisable(){
		DinamicFxPart.SetActive(false);
	}
	void Update () {
		base.Update();
		if(!ObjectHide){
			TimeTostart+=Time.deltaTime;
			// Example: with the default of 1 second at 60 frames per second, the swap happens
			// about 60 frames after Play.
			if(TimeTostart>=TimeToHideObject){
				DinamicFxPart.SetActive(true);
				ObjectForTeleport.SetActive(false);
				ObjectHide=true;
			}
			
		}
	}
}
