/*
 * Counts time from each enable and, once it exceeds delay, deactivates every listed object and
 * disables itself.
 */
using UnityEngine;

public class DeActivateWithDelay : MonoBehaviour
{
	public GameObject[] objects;
	public float delay;
	
	float _timer = 0f;
	
	void OnEnable()
	{
		_timer = 0f;
	}
	
	void Update()
	{
		_timer += Time.deltaTime;
		if(_timer > delay)
		{
			foreach(GameObject obj in objects)
				obj.SetActive(false);
			
			enabled = false;
		}
	}
}
