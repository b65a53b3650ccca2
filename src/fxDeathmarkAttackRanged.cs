/*
 * Ranged shot run as a string state machine in Update. After BulletDelay seconds it snaps to
 * StartPoint, then it activates the bullet and starts the trail, shot particles and StartPoint
 * animation once. It moves the bullet toward TargetPoint at BulletSpeed units per second. On
 * arrival it plays the target effect for that effect's duration plus start lifetime, then
 * deactivates.
 */
using UnityEngine;

public class fxDeathmarkAttackRanged : fxBaseAnimation {
	[SerializeField]
	private GameObject BulletObject;
	[SerializeField]
	private Transform TargetPoint;
	[SerializeField]
	private Transform StartPoint;
	[SerializeField]
	private ParticleSystem ParticleTrail;
	[SerializeField]
	private ParticleSystem ParticleShot;
	[SerializeField]
	private ParticleSystem ParticleTargetFX;
	//таймер для эффекта - сколько тянется эффект
	private float EffectTime=0f;
	//таймер задержки выстрела - начала пути пули
	[SerializeField]
	private float BulletDelay =1f;
	[SerializeField]
	private float BulletSpeed =1f; 
	//флаг выстрела 
	private bool startShot=false;
	//состояние выстрела 
	private string shotState="delay"; 
	private float SizeOverLifeTril=0;
	private float sizePSStarted = 0;

	private Transform firstParent;
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive(false);
		// The original parent is kept because Play detaches the object and Hide restores it.
		firstParent = this.gameObject.transform.parent;
		sizePSStarted = ParticleTrail.startSize;
	}
	
	public override void Hide () {
		this.gameObject.SetActive(false);
		ParticleTargetFX.Stop();
		this.gameObject.transform.parent = firstParent;
	}
	public override void Play(){
		EffectTime=0;
		SizeOverLifeTril=0;
		shotState="delay";
		startShot=false;
		// Parenting to StartPoint and zeroing the local position puts the effect exactly on
		// StartPoint. Unparenting keeps that world position, so the shot does not follow
		// StartPoint afterwards.
		this.gameObject.transform.parent = StartPoint;
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.parent = null;
		this.gameObject.SetActive(true);
		BulletObject.SetActive(false);
		BulletObject.transform.position = this.transform.position;
	}
	void Update () {
		EffectTime+=Time.deltaTime;
		switch (shotState) {
			case "delay":
				//делаем паузу 
				if(EffectTime>=BulletDelay){
					shotState="start";
					// EffectTime restarts at zero for each phase, so it measures only the current
					// phase.
					EffectTime=0;
					this.transform.position = StartPoint.position;
					this.transform.rotation = StartPoint.rotation;
					BulletObject.transform.position = Vector3.MoveTowards(BulletObject.transform.position, TargetPoint.position,0);
				}
				break;
			case "start":
				//запуск начала действаия
				if(!startShot){
					startShot=true;
					BulletObject.SetActive(true);
					ParticleTrail.Play();
					ParticleShot.Play();
					StartPoint.gameObject.GetComponent<Animation>().Play();

				}
					
				ParticleTrail.startSize+=SizeOverLifeTril;
				BulletObject.transform.position = Vector3.MoveTowards(BulletObject.transform.position, TargetPoint.position,Time.deltaTime*BulletSpeed);
				// MoveTowards never overshoots, so the bullet settles on the target and meets this
				// 0.01 tolerance.
				if(Vector3.Distance(BulletObject.transform.position,TargetPoint.position)<=0.01f)
				{
				 	shotState = "targeting";
					ParticleTrail.Stop();
					ParticleTrail.startSize = sizePSStarted;
					EffectTime = 0f;
				}
				break;
			case "targeting":
				if(ParticleTargetFX.isStopped){
					ParticleTargetFX.Play();
				}
				//конец действия
				if(EffectTime>=(ParticleTargetFX.duration+ParticleTargetFX.startLifetime)){
					shotState="none";
					this.gameObject.SetActive(false);
				}
				break;
		}
		base.Update();
	}
}
