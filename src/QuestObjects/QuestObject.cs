/*
 * Base for scene objects driven by quest logic through ActivateQuestObject and identified by
 * questObjectId; subclasses read isLoading to tell loading apart from live play.
 */
using UnityEngine;

namespace QuestObjects
{
	public abstract class QuestObject : MonoBehaviour
	{
		public int questObjectId;

		public bool isLoading { get; set; }

		public virtual void ActivateQuestObject(bool activate) { }
	}
}
