/*
 * Drives one bullet. On each enable it puts bullet at this object's position, then every frame
 * moves it toward targetObject at bulletSpeed units per second, or snaps it there when NoMotion is
 * set. It deactivates itself on arrival, or after timeToDie seconds when UseTime is set.
 * FlagAction stops further updates, and Start hides the object until something enables it.
 */
using UnityEngine;

public class fxNecronDestroyerBulletControl : MonoBehaviour {
	[SerializeField]
	private float bulletSpeed=10f;

	[SerializeField]
	private GameObject bullet;
	[SerializeField]
	private GameObject targetObject;
	[SerializeField]
	private bool UseTime;
	[SerializeField]
	private bool NoMotion = false;
	[SerializeField]
	private float timeToDie=2f;

	public bool FlagAction=false;
	
	private float localTime=0f;
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive(false);
		FlagAction=false;
	}
	void OnEnable(){
		bullet.gameObject.SetActive(true);
		bullet.transform.position = this.gameObject.transform.position;
		FlagAction=false;
		localTime=0f;
	}
	// Update is called once per frame
	void Update () {
		if(!FlagAction){
			localTime+=Time.deltaTime;
			if(!NoMotion){
				bullet.transform.position = Vector3.MoveTowards(bullet.transform.position, targetObject.transform.position,Time.deltaTime*bulletSpeed);
			}else{
				bullet.transform.position = targetObject.transform.position;
			}
			
			if(!UseTime){
				if(bullet.transform.position == targetObject.transform.position){
					FlagAction=true;
					this.gameObject.SetActive(false);
				}
			}else{
				if(localTime>=timeToDie){
					FlagAction=true;
					this.gameObject.SetActive(false);
				}
			}
			
		}
	}
}
