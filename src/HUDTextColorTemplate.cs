/*
 * Inspector-editable list of color sets, each pairing a damage text icon type with icon, text and
 * negative text colors, all white by default.
 */
using UnityEngine;
using System.Collections.Generic;

using Holder = DamageTextSpawner.SpawnText.IconType;

public class HUDTextColorTemplate : MonoBehaviour
{
	[System.Serializable]
	public class ColorTemplate
	{
		public Holder type;
		public Color iconColor = Color.white;
		public Color textColor = Color.white;
		public Color negativeTextColor = Color.white;
	}

	public List<ColorTemplate> templates;
}
