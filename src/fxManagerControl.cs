using UnityEngine;

/// <summary>
/// Maps animation event names to effects; unknown names are ignored.
/// </summary>
public class fxManagerControl : MonoBehaviour {
	[SerializeField]
	private fxBaseAnimation fxTeleportation;
	[SerializeField]
	private fxBaseAnimation fxAtackGun;
	[SerializeField]
	private fxBaseAnimation fxDeathWithTeleport;
	[SerializeField]
	private fxBaseAnimation fxDeath;

	//не смогли сделать анимацию для 4 северной кампании - model generator не 
	//обработал анимацию и она не запустилась как это должно было быть
	//пришлось добавить модель и менять ее состояния
	[SerializeField]
	private GameObject NecronModel;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void setCameraActive(string s){
	    
	}
	public void SwitchFX(string s){
		switch (s) {
				case "StartTeleportation":
					fxTeleportation.Play();
					break;
				case "NecronWarrior_AttackGun":
					NecronModel.SetActive(true);
					// The event name is also the clip name here, so they must match.
					NecronModel.GetComponent<Animation>().Play(s);
					fxAtackGun.Play();
					break;
				case "NecronWarrior_Death_T":
					NecronModel.SetActive(true);
					// Both death events play the same clip; only the effect differs.
					NecronModel.GetComponent<Animation>().Play("NecronWarrior_Death");
					this.fxDeathWithTeleport.Play();
					break;
				case "NecronWarrior_Death":
					NecronModel.SetActive(true);
					NecronModel.GetComponent<Animation>().Play("NecronWarrior_Death");
					this.fxDeath.Play();
					break;
				default:
					break;
		}
	}
}
