/*
 * Disables every Animator on this object and its active children so they stop updating;
 * ActivateGameObjects calls it while loading.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Skip Animation")]
	public class SkipAnimation : MonoBehaviour
	{

		public void Activate()
		{
			Animator[] animators = GetComponentsInChildren<Animator>();
			foreach(Animator animator in animators)
			{
				animator.enabled = false;
			}
		}
	}
}
