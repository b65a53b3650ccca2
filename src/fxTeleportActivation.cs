/*
 * Teleport-in effect. Start copies ObjectForTeleport under TargetToAtach and gives every renderer
 * in the copy MaterialTeleportObject while keeping its own _MainTex. Play restarts the effect,
 * turns the floor light to a random angle around the up axis, and plays AnimationName on the
 * copy's Animator if it has one. TimeToShowObject seconds after Play, Update activates
 * ObjectForTeleport.
 */
using UnityEngine;

public class fxTeleportActivation : fxBaseAnimation {
	[SerializeField]
	private GameObject ObjectForTeleport;
	[SerializeField]
	private GameObject TargetToAtach;
	[SerializeField]
	private float TimeToShowObject=1;
	[SerializeField]
	private Material MaterialTeleportObject;
	[SerializeField]
	private Transform  LightOnFloor;


	[SerializeField]
	private string AnimationName="NecronWarrior_Idle"; 
	[SerializeField]
	private string TextureName="_MainTex"; 

	//оприделяем время появления объекта
	private float TimeTostart=0;
	//флаг для запуска 
	private bool ObjectShow=false;
	private GameObject GeneratedObject;
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive(false);
		ObjectForTeleport.SetActive(false);
		TimeTostart=0;
		// ObjectForTeleport was deactivated just above, so the copy starts inactive and is
		// switched on below.
		GeneratedObject=(GameObject) Instantiate(ObjectForTeleport, new Vector3 (0, 0, 0), this.transform.rotation);
		GeneratedObject.transform.SetParent(TargetToAtach.transform);
		GeneratedObject.transform.localPosition = Vector3.zero;
		GeneratedObject.SetActive(true);
		Renderer[] components=GeneratedObject.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer ep in components){
			// The texture is read before the swap so it survives it. Setting it through material
			// gives each renderer its own copy and leaves the shared MaterialTeleportObject asset
			// unchanged.
			Texture ttx=ep.material.GetTexture("_MainTex");
			ep.material=MaterialTeleportObject;
			ep.material.SetTexture("_MainTex",ttx);
		}

	}
	
	public override void Hide () {
		this.gameObject.SetActive(false);
		ObjectForTeleport.SetActive(false);
	}
	public override void Play(){
		TimeTostart=0;
		ObjectShow=false;
		this.gameObject.SetActive(false);
		ObjectForTeleport.SetActive(false);
		this.gameObject.SetActive(true);
		//рандомим угол света
		LightOnFloor.localRotation = Quaternion.AngleAxis(Random.Range(0,360),Vector3.up);
		Animator anim = GeneratedObject.GetComponent<Animator>();
		if(anim!=null)anim.Play(AnimationName);
	}
	void Update () {
		base.Update();
		if(!ObjectShow){
			TimeTostart+=Time.deltaTime;
			if(TimeTostart>=TimeToShowObject){
				ObjectForTeleport.SetActive(true);
				ObjectShow=true;
			}
			
		}
	}
}
