/*
 * Forwards each SpawnBullet call to the scene's single GameLogic instance as a HitSpawnBullet
 * event with no payload.
 */
using UnityEngine;

public class PlayerEventsHandler : MonoBehaviour 
{
	private void Awake()
	{
		enabled = false;
	}
	
	// ------------------------------------------------------------------------
	public void SpawnBullet()
	{
		SingletonOneScene<GameLogic>.Instance().SendEvent(GameLogic.Events.HitSpawnBullet, null);
	}
}
