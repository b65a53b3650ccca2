/*
 * Enables or disables every listed behaviour with the activation flag, in both directions.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Activate Scripts")]
	public class ActivateScripts : QuestObject
	{
		public Behaviour[] scripts;

		public override void ActivateQuestObject(bool activate)
		{
			foreach (var script in scripts)
			{
				script.enabled = activate;
			}
		}
	}
}
