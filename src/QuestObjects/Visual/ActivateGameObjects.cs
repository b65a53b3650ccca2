/*
 * Shows or hides every direct child together. On activation it can move to the unit with a
 * matching questObjectId and, while loading, skip child animations.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Activate Game Objects")]
	public class ActivateGameObjects : QuestObject
	{
		public bool activateOnce = false;
		public int targetUnitQuestObjectId = -1;

		public override void ActivateQuestObject(bool activate)
		{
			// While loading, an activate-once object is not activated again; deactivation still
			// applies.
			if (isLoading && activate && activateOnce)
				return;
			
			foreach(Transform child in this.transform)
			{
				child.gameObject.SetActive(activate);
			}

			if (activate && targetUnitQuestObjectId != -1 && SingletonOneScene<GameLogic>.IsExists())
			{
				System.Collections.Generic.List<Unit> units = SingletonOneScene<GameLogic>.Instance().GetUnits();
				if (units != null)
				{
					// Takes the first unit whose questObjectId matches; with no match the position
					// stays unchanged.
					Unit u = units.Find(
						delegate (Unit unit)
						{ 
							return unit.questObjectId == targetUnitQuestObjectId;
						}
					);
					if (u != null)
					{
						transform.position = u.transform.position;
					}
				}
			}

			if (activate && isLoading)
			{
				SkipAnimation sa = this.gameObject.GetComponent<SkipAnimation>();
				if (sa)
				{
					sa.Activate();
				}
			}
		}
	}
}
