/*
 * Holds only inspector settings for a free camera: move speed, Shift multiplier and wheel scroll
 * speed.
 */
using UnityEngine;


public class FreeCamera : MonoBehaviour
{
	#region tooltips

	[Tooltip("Скорость перемещения")]
	public float speed = 10.0f;

	[Tooltip("Во сколько раз увеличить скорость при зажатии Shift")]
	public int spedFactor = 5;

	[Tooltip("Скорость прокрутки колесом")]
	public float scrollSpeed = 10.0f;


	#endregion
}
