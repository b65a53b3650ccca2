/*
 * Each time it is enabled, randomly shows or hides every LightObjects entry. An entry is shown
 * when its roll falls below Edge, so with 0.5 each has about an even chance.
 */
using UnityEngine;
using System.Collections.Generic;

public class fxFloorCrackLightning : MonoBehaviour {
	[SerializeField]
	private List<GameObject>  LightObjects;
	[SerializeField]
	private float Edge = 0.5f;
	private float RandomNumber = 0.5f;

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable(){
		foreach(GameObject o in LightObjects){
			RandomNumber = Random.Range(0f,1f);
			if(RandomNumber>=Edge){
				o.SetActive(false);
			}else{
				o.SetActive(true);
			}
		}
	}
	void Update () {
	
	}
}
