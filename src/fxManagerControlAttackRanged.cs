using UnityEngine;

/// <summary>
/// Restarts the ranged effect on its event name and plays the model's default clip.
/// </summary>
public class fxManagerControlAttackRanged : MonoBehaviour {
	[SerializeField]
	private GameObject fxRange;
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
				case "Deathmark_AttackGun":
				// Off then on restarts the effect's OnEnable reset even if it is still running.
				fxRange.SetActive(false);
				fxRange.SetActive(true);
				NecronModel.GetComponent<Animation>().Play();
					break;
				default:
					break;
		}
	}
}
