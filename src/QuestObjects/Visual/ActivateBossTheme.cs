/*
 * Passes the activation flag straight to SoundManager.SetBossThemeActive, so one object can both
 * start and stop the boss theme.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Activate Boss Theme")]
	public class ActivateBossTheme : QuestObject
	{
		public override void ActivateQuestObject(bool activate)
		{
			SingletonOneScene<SoundManager>.Instance().SetBossThemeActive(activate);
		}
	}
}
