/*
 * Marks an axis-aligned box region with a terrain type; it registers itself with SoundManager on
 * Start, and SoundManager then checks footstep positions against its collider bounds.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TerrainStepSoundBox : MonoBehaviour
{
	public SoundManager.TerrainType terrainType;

	void Start()
	{
		SoundManager.Instance ().RegisterStepSoundBox (this);
	}
	
	public bool Contains(Vector3 position)
	{
		return GetComponent<Collider> ().bounds.Contains (position);
	}
}
