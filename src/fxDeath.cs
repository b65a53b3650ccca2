/*
 * Death effect that, on Play, restarts itself and each DinamicParts object by switching them off
 * and then on. Those parts are switched off again whenever the effect is disabled. The inherited
 * timer can deactivate the effect after a set time.
 */
using UnityEngine;
using System.Collections.Generic;

public class fxDeath : fxBaseAnimation {
	[SerializeField]
	private GameObject DinamicFxPart;
	[SerializeField]
	private float TimeToShowObject=1;
	[SerializeField]
	private List<GameObject>  DinamicParts;
	//оприделяем время появления объекта
	private float TimeTostart=0;
	//флаг для запуска 
	private bool ObjectHide=false;
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive(false);
		ListCicle(false);
		TimeTostart=0;
		TimeToShowObject=0;
	}
	
	public override void Hide () {
		this.gameObject.SetActive(false);
		DinamicFxPart.SetActive(false);
	}
	private void ListCicle(bool f){
		foreach(GameObject o in DinamicParts){
			o.SetActive(f);
		}
	}
	public override void Play(){
		TimeTostart=0;
		ObjectHide=false;
		// Deactivating first makes the SetActive(true) below run OnEnable again, which resets the
		// base timer even if the effect was already showing.
		this.gameObject.SetActive(false);
		ListCicle(false);
		ListCicle(true);
		this.gameObject.SetActive(true);
	}
	void OnDisable(){
		ListCicle(false);
	}
	void Update () {
		base.Update();
		if(!ObjectHide){
			TimeTostart+=Time.deltaTime;
			if(TimeTostart>=TimeToShowObject){
				ObjectHide=true;
			}
			
		}
	}
}
