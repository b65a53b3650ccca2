/*
 * Editor-only visual check. Each child of the zone is drawn as a wire box, blue when some cell's
 * IsInside accepts its position and red otherwise. A warning icon appears when cells is null or
 * its length differs from the child count.
 */
using UnityEngine;

namespace QuestObjects
{
	[AddComponentMenu("Quest Objects/Trigger Zone")]
	public class TriggerZone : QuestObject
	{
		public Cell[] cells;
		public bool reactOnLastStep = false;

		void OnDrawGizmos()
		{
			Vector3 size = new Vector3(2f, 0.3f, 2f);
			Color insideColor = Color.blue;
			Color outsideColor = Color.red;
		
			foreach (Transform child in this.transform)
			{
				Color drawColor = outsideColor; 
				if (cells != null)
				{
					foreach(Cell c in cells)
					{
						if (c != null && c.IsInside(child.position))
						{
							drawColor = insideColor;
							break;
						}
					}
				}
				Gizmos.color = drawColor;
				Gizmos.DrawWireCube(child.position, size);
			}
		
			if (cells == null || this.transform.childCount != cells.Length)
				Gizmos.DrawIcon(this.transform.position, "WarningIcon");
		}
	
		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.yellow;
			// Slightly larger than the 2-unit boxes, so the yellow outline shows around them when
			// the zone is selected.
			Vector3 size = new Vector3(2.1f, 0.3f, 2.1f);
			foreach (Transform child in this.transform)
			{
				Gizmos.DrawWireCube(child.position, size);
			}
		}
	
	}
}
