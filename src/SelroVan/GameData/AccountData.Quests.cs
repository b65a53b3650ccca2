using SelroVan.QuestEvents;

namespace SelroVan.GameData
{
	/// <summary>
	/// The account's view of mission quests (kept apart: it needs QuestEvent).
	/// </summary>
	public partial class AccountData
	{
		public bool IsChallengeCompleted(QuestEvent questEvent)
		{
			return IsChallengeCompleted(questEvent.challengeId);
		}
	}
}
