/*
 * On activation, writes one value to the animator parameter named propertyName; deactivation or a
 * missing animator does nothing.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Change Mecanim Property")]
	public class ChangeMecanimProperty : QuestObject
	{
		public Animator animator;
		public string propertyName;

		public PropertyType type;

		public enum PropertyType
		{
			Int,
			Float,
			Boolean
		}

		public float floatValue;
		public int intValue;
		public bool boolValue;

		public override void ActivateQuestObject(bool activate)
		{
			if (activate && animator != null)
			{
				// Only the value field matching type is used; with Float, for example, intValue
				// and boolValue are ignored.
				switch (type)
				{
				case PropertyType.Int:
					{
						animator.SetInteger(propertyName, intValue);
						break;
					}
				case PropertyType.Float:
					{
						animator.SetFloat(propertyName, floatValue);
						break;
					}
				case PropertyType.Boolean:
					{
						animator.SetBool(propertyName, boolValue);
						break;
					}
				}
			}
		}
	}
}
