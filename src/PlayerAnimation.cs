/*
 * Wraps the legacy Animation component on the assigned object so callers can play a named clip,
 * check whether anything is playing, or stop it. Every call does nothing when no component was
 * found.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour 
{
	public GameObject obj;
	
	// ------------------------------------------------------------------------
	private Animation _animation;
	
	private void Awake()
	{
		_animation = obj.GetComponent<Animation>();
		
		// Disabling only switches off Unity callbacks. The public methods still work when called
		// directly.
		enabled = false;
	}
	
	// ------------------------------------------------------------------------
	public void Play( string name )
	{
		if(_animation == null || _animation.GetClip(name) == null)
			return; // no animation for this object
		
		_animation.Play(name);
	}
	
	// ------------------------------------------------------------------------
	/**проверка анимации на активность*/
	public bool IsPlaying()
	{
		return ( _animation != null && _animation.isPlaying );
	}	
	
	// ------------------------------------------------------------------------
	public void Stop()
	{
		if(_animation == null)
			return;
		
		_animation.Stop();
	}
}
