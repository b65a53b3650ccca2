/*
 * Tags an effect object with an integer prefabId set on the component.
 */
using UnityEngine;

public class Effect : MonoBehaviour 
{
	public int prefabId;
}
