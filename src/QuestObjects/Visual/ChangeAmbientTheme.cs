/*
 * On activation, switches the sound manager's location type; deactivation does nothing.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Change Ambient Theme")]
	public class ChangeAmbientTheme : QuestObject {

		public SoundManager.LocationType newLocationType;

		public override void ActivateQuestObject(bool activate)
		{

			if (!activate)
				return;

			SoundManager soundManager = SingletonOneScene<SoundManager>.Instance();
			soundManager.locationType = newLocationType;

			// While a battle or boss theme is playing, the new ambient is not started here.
			if (!soundManager.IsPlayingBattleTheme() && !soundManager.IsPlayingBossTheme())
			{
				soundManager.PlayAmbient();
			}
		}
	}
}
