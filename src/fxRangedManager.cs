using UnityEngine;

/// <summary>
/// Restarts one of three ranged effects by event name, then plays the same-named clip on the model.
/// </summary>
public class fxRangedManager : MonoBehaviour {
	[SerializeField]
	private GameObject fxRanged1;
	[SerializeField]
	private GameObject fxRanged2;
	[SerializeField]
	private GameObject fxRanged3;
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
				case "AttackRanged01":
				// Off then on restarts the chosen effect even mid-play.
				fxRanged1.SetActive(false);
				fxRanged1.SetActive(true);
				break;
				case "AttackRanged02":
				fxRanged2.SetActive(false);
				fxRanged2.SetActive(true);
				Debug.Log("AttackRanged02");
				break;
				case "AttackRanged03":
				fxRanged3.SetActive(false);
				fxRanged3.SetActive(true);
				Debug.Log("AttackRanged03");
				break;
				default:
					break;
		}
		// Runs for every name, including ones with no effect.
		NecronModel.GetComponent<Animation>().Play(s);
	}
}
