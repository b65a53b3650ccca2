/*
 * Drives a repeating fade on a material float using a per-frame state machine: delay, then fade in
 * to a random alpha, hold, fade out, and back to delay. Every duration is counted in frames, not
 * seconds, and picked at random from the serialized ranges. Optional particle systems start when
 * the fade in begins and stop when the fade out begins. Unless NotUseLifeTime is set, LifeTime
 * also counts down in frames, and the effect moves to the idle death state once it expires.
 */
using UnityEngine;

public class FXEnergyFieldEffect : MonoBehaviour {

	[SerializeField]bool NotUseLifeTime = false;
	[SerializeField]int delay_min;
	[SerializeField]int delay_max;
	[SerializeField]int show_time_min;
	[SerializeField]int show_time_max;
	[SerializeField]int enable_time_min;
	[SerializeField]int enable_time_max;
	[SerializeField]float target_alpha_min;
	[SerializeField]float target_alpha_max;
	[SerializeField]string alphaParamName;
	[SerializeField]ParticleSystem particleNameFirst = null;
	[SerializeField]ParticleSystem particleNameSecond = null;
	
	[SerializeField]float LifeTime;
	float LifeTimeCount = 0;
	Material m;
	AnimationState state;
	
	float animationValue = 0.0f;
	float target_alpha;
	float alphaStep;
	
	void Start () 
	{
		Renderer r = GetComponent<Renderer>	();
		
		LifeTimeCount = LifeTime;
		
		if(r!=null)
		{	
			m = r.material; 
		}
		
		// The int overload of Random.Range excludes its maximum, so delay_min 10 and delay_max 20
		// give 10 to 19 frames.
		animationValue = Random.Range(delay_min, delay_max);
		// The material starts fully transparent, which the fade-in step relies on.
		m.SetFloat(alphaParamName,0.0f);	
	}
	
	/// <summary>
	/// Restarts the cycle from delay with a full lifetime and can bring the effect back from death;
	/// the current alpha is left unchanged.
	/// </summary>
	public void RessetFXligth()
	{
		LifeTimeCount = LifeTime;
		state = AnimationState.delay;
		animationValue = Random.Range(delay_min, delay_max);
	}
	void Update () 
	{
		switch(state)
		{
		case AnimationState.delay:
			if(animationValue > 0.0f)
			{
				animationValue--;
				break;
			}
			else
			{
				state = AnimationState.showing;
				animationValue = Random.Range(show_time_min,show_time_max);
				target_alpha = Random.Range(target_alpha_min,target_alpha_max);
				// Spreads the fade over the chosen frame count, e.g. a target of 0.6 over 30
				// frames adds 0.02 per frame.
				alphaStep = target_alpha/animationValue;
				if(particleNameFirst!=null)
					particleNameFirst.Play();
				if(particleNameSecond!=null)
					particleNameSecond.Play();
			}
			break;
			
		case AnimationState.showing:
			if(animationValue > 0.0f)
			{
				m.SetFloat(alphaParamName, m.GetFloat(alphaParamName)+alphaStep);
				animationValue--;
				break;
			}
			else
			{
				state = AnimationState.playing;
				animationValue = Random.Range(enable_time_min, enable_time_max);
			}
			break;
		case AnimationState.playing:
			if(animationValue > 0.0f)
			{
				animationValue--;
				break;
			}
			else
			{
				state = AnimationState.hiding;
				animationValue = Random.Range(show_time_min,show_time_max);
				// The fade-out step is taken from the current alpha, so the same number of frames
				// brings it back to about zero.
				alphaStep = m.GetFloat(alphaParamName)/animationValue;
				if(particleNameFirst!=null)
					particleNameFirst.Stop();
				if(particleNameSecond!=null)
					particleNameSecond.Stop();
			}
			break;
		case AnimationState.hiding:
			if(animationValue > 0.0f)
			{
				m.SetFloat(alphaParamName, m.GetFloat(alphaParamName)-alphaStep);
				animationValue--;
				break;
			}
			else
			{
				state = AnimationState.delay;
				animationValue = Random.Range(delay_min, delay_max);
			}
			break;
		case AnimationState.death:
			break;
		}
		if(NotUseLifeTime == false)
		{
			LifeTimeCount--;
			// Death is entered only from the delay state, so an expired lifetime never cuts a fade
			// short.
			if(LifeTimeCount <= 0.0f && state == AnimationState.delay)
			{
				LifeTimeCount = 0.0f;
				state = AnimationState.death;
			}
		}
	}
	
	enum AnimationState 
	{
		delay,
		showing,
		playing,
		hiding,
		death
	}
}
