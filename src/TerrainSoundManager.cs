/*
 * Holds per-terrain, per-unit step clip tables and a list of registered TerrainStepSoundBox
 * objects, ignoring null and duplicate registrations. Awake creates the list before any
 * registration can arrive and disables the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TerrainSoundManager : SingletonOneScene<TerrainSoundManager>
{
	public enum UnitType
	{
		Humanoid
	}

	public enum TerrainType
	{
		JungleGround_0
	}

	[Serializable]
	public class StepSounds
	{
		public UnitType type;
		public AudioClip[] sounds;
	}

	[Serializable]
	public class TerrainStepSounds
	{
		public TerrainType type;
		public StepSounds[] sounds;
	}
	
	public TerrainStepSounds[] stepSounds;

	private List<TerrainStepSoundBox> _stepSoundBoxes;

	void Awake()
	{
		_stepSoundBoxes = new List<TerrainStepSoundBox>();
		enabled = false;
	}

	public void RegisterStepSoundBox(TerrainStepSoundBox box)
	{
		if(box == null || _stepSoundBoxes.Contains(box))
			return;
		
    	_stepSoundBoxes.Add (box);
	}

	public void PlayStepSound(UnitType unitType, Vector3 position)
	{
	    
    }
}
