/*
 * When activated, queues a camera track action at this transform, but only if the combat camera
 * zoom setting is on and GameLogic exists.
 */
using UnityEngine;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Play Camera Track")]
	public class PlayCameraTrack : QuestObject
	{
		public int trackId;
		public bool hideUI;
		public bool parallelTrack;

		public override void ActivateQuestObject(bool activate)
		{
			if (activate && SettingsUI.IsCombatCameraZoom() && SingletonOneScene<GameLogic>.Instance() != null)
			{
				LogicProcessor logicProcessor = SingletonOneScene<GameLogic>.Instance().GetLogicProcessor();
				CameraGameAction action = new CameraGameAction(transform, trackId);
				action.SetHideUI(hideUI);
                // Stats are always hidden and the action is always passable; UI hiding and
                // parallel play come from the fields.
                action.SetHideStats(true);
                action.SetPassable(true);
				action.isParallel = parallelTrack;
				logicProcessor.AddGameAction(action, -1);
			}
		}
	}
}
