/*
 * Fires the bulletsObject entries in order, activating each bullet and playing both glow effects.
 * fxTime is reset only in Start and OnEnable, so each reloadTime entry is a time measured from
 * enabling rather than a gap between shots.
 */
using UnityEngine;
using System.Collections.Generic;

public class fxNecronDestroyerAttackRanged : MonoBehaviour {
	[SerializeField]
	private List<GameObject> bulletsObject;
	[SerializeField]
	private List<float> reloadTime;
	[SerializeField]
	private ParticleSystem GlowOnShot;
	[SerializeField]
	private GameObject WeaponGlowObject;

	private string stateFx;
	private float fxTime;
	private int curentBullet;
	// Use this for initialization
	void Start () {
		stateFx = "delay";
		fxTime = 0f;
	}
	void OnEnable(){
		stateFx = "delay";
		fxTime = 0f;
		curentBullet = 0;
		this.gameObject.SetActive(true);
	}
	// Update is called once per frame
	void Update () {
		fxTime+=Time.deltaTime;
		switch(stateFx){
			case "delay":
				// Example: with reloadTime {0.5, 1.2}, the bullets fire just after 0.5 s and 1.2
				// s. reloadTime needs at least as many entries as there are bullets.
				if(fxTime>=reloadTime[curentBullet]){
					stateFx = "shot";
				}
				break;
			case "shot":
				bulletsObject[curentBullet].SetActive(true);
				GlowOnShot.Play();
				WeaponGlowObject.GetComponent<Animation>().Play("fxDestroyerWeaponGlassGlow");
				curentBullet++;
				if(curentBullet>bulletsObject.Count-1){
					stateFx = "none";
				}else{
					stateFx = "delay";
				}
				break;
		}
	}
}
