/*
 * Holds a level's quest events and its named integer global parameters, and routes game events to
 * them. Load reads one versioned binary stream containing the events, the parameters, the
 * completion order and the per-account precalculated challenge rewards. Save writes those sections
 * back. OnGameEvent either changes a global parameter and re-dispatches a QuestGlobalParamChanged
 * event through itself, or passes the event to every quest event and then rechecks any events that
 * were just activated. Challenge rewards are resolved per account by RewardManager and stored by
 * account id and then challenge id. They are later read to split a mission reward into
 * per-challenge cards and cash.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using SelroVan.Utils;
using SelroVan.GameData;
using Events;
using SelroVan.GameEvents;
using SelroVan.Events;

namespace SelroVan.QuestEvents {
	public class QuestEventManager : IGameEventsListener {
		/// <summary>
		/// Save always writes this layout. Load accepts older streams and skips the sections they
		/// lack: parameters need a version above 8, the completed list above 14, and rewards 17 or
		/// more.
		/// </summary>
		public const byte VERSION = 17;

		public interface IQuestListener
		{
			/// <summary>
			/// Called once for each quest event whose OnGameEvent returns true, so one game event
			/// can trigger several calls.
			/// </summary>
			void QuestChanged();
		};

		// Constant params names
		public string CREEPS_LEVEL_DELTA = "CreepsLevelDelta";
		public string CREEPS_INDEX_MIN = "CreepsIndexMin";
		public string CREEPS_INDEX_MAX = "CreepsIndexMax";

		private readonly AccountData _userAccount;
		private readonly LevelData _level;
		/// <summary>
		/// Order matters: positions here are the ids used by SetEventActive and stored in
		/// _completedEvents, and GetCardRewardForQuestEvent walks this order to find its offset
		/// into the reward card array.
		/// </summary>
		private readonly List<QuestEvent> _events;
		/// <summary>
		/// Events activated since the last dispatch; OnGameEvent gives each of them one Empty event
		/// and then clears the list.
		/// </summary>
		private List<QuestEvent> _eventsToRecheck;

		/// <summary>
		/// Parallel lists: _globalParameters[i] is the value of _globalParameterNames[i]. Load and
		/// Save keep both lists the same length.
		/// </summary>
		private List<int> _globalParameters = new List<int>();
		private List<string> _globalParameterNames = new List<string>();

		private bool _wonMission = false;
		private bool _loseMission = false;
		private MissionCompletedEvent.Reward _reward = null;
		/// <summary>
		/// Indices into _events in completion order, each stored at most once (see
		/// OnEventComplete).
		/// </summary>
		private List<int> _completedEvents;
		private byte _version;

		// AccountId : ChallengeId : List<Rewards>
		private Dictionary<int, Dictionary<int, List<RewardItemData>>> _precalculatedChallengeRewards = new Dictionary<int, Dictionary<int, List<RewardItemData>>>();

		/// <summary>
		/// Set while Load reads the events; if several victory challenge events are read, the last
		/// one decides the value.
		/// </summary>
		public bool isVictoryChallengeCompletedOnInit { get; private set; }

		QuestEventManager.IQuestListener _listener;

		/// <summary>
		/// Both arguments are optional. With no account, Load leaves completed challenges active.
		/// With no level, OnGameEvent ignores every event, and Load neither replays effects nor
		/// resolves special parameters.
		/// </summary>
		public QuestEventManager(AccountData userAccount = null, LevelData level = null) {
			_userAccount = userAccount;
			_level = level;
			_events = new List<QuestEvent>();
			_eventsToRecheck = new List<QuestEvent>();
			_completedEvents = new List<int>();
		}

		/// <summary>
		/// Load events to event manager from stream.
		/// </summary>
		/// <param name="stream">Source stream.</param>
		public void Load(Stream stream)
		{
			if(stream == null) {
				throw new ArgumentNullException("stream");
			}
			BinaryReader reader = new BinaryReader(stream);
			byte version = reader.ReadByte();
			// Kept so GetVersion reports the version of the stream, which can differ from VERSION.
			_version = version;			

			int numEvents = reader.ReadInt32();
			
			for(int i = 0; i < numEvents; i += 1) {
				QuestEvent questEvent = new QuestEvent(reader, version, _level);
				// Challenges that this account already completed are still read and indexed, but
				// they are marked inactive.
				if (_userAccount != null && _userAccount.IsChallengeCompleted(questEvent))
					questEvent.isActive = false;

				if (_userAccount != null && questEvent.IsVictoryQuest() && questEvent.IsChallenge())
				{
					isVictoryChallengeCompletedOnInit = _userAccount.IsChallengeCompleted(questEvent.challengeId);
				}
				AddEvent(questEvent);
			}

			if(version > 8) {
				int count = reader.ReadInt32();
				for(int i = 0; i < count; i += 1) {
					// Each parameter is a string name followed by an Int32 value, the same pairs
					// that Save writes.
					_globalParameterNames.Add(reader.ReadString());
					_globalParameters.Add(reader.ReadInt32());
				}
			}

			if(version > 14) {
				int cnt = reader.ReadInt32();
				_completedEvents.Clear();
				for(int i = 0; i < cnt; i++) {
					_completedEvents.Add(reader.ReadInt32());
				}
				if(_level != null) {
					// Effects of completed events are replayed on the level in completion order,
					// not in _events order.
					List<QuestEvent> completedQuestEvents = GetOrderedCompletedEvents();
					foreach(QuestEvent evt in completedQuestEvents) {
						List<QuestEffect> effects = evt.GetEffects();
						foreach(QuestEffect effect in effects) {
							effect.ApplyAfterLoading(_level);
						}
					}
				}
			}

			#region Load precalculated rewards

			// Cleared even for versions below 17, so a second Load never keeps rewards from an
			// earlier stream.
			_precalculatedChallengeRewards.Clear();

			if (version >= 17)
			{
				// Precalculated rewards
				int precalculatedRewardsCount = reader.ReadInt32();
				// Each account block holds an account id and an entry count, then that many
				// (challenge id, reward) pairs. Pairs with the same challenge id are grouped into
				// one list in read order. A repeated account id makes Dictionary.Add throw.
				for (int i = 0; i < precalculatedRewardsCount; ++i)
				{
					int accountId = reader.ReadInt32();
					var userPrecalculatedRewards = new Dictionary<int, List<RewardItemData>>();
					_precalculatedChallengeRewards.Add(accountId, userPrecalculatedRewards);

					int challengesCount = reader.ReadInt32();
					for (int j = 0; j < challengesCount; ++j)
					{
						int challengeId = reader.ReadInt32();
						var rewardItem = new RewardItemData();
						rewardItem.Load(reader);

						if (!userPrecalculatedRewards.ContainsKey(challengeId))
						{
							userPrecalculatedRewards.Add(challengeId, new List<RewardItemData>());
						}
						userPrecalculatedRewards[challengeId].Add(rewardItem);
					}
				}
			}
			#endregion

			#region Resolve special global parameters

			// Random
			ResolveSpecialGlobalParameters("Random", LevelData.SpecialParameters.Random);

			// Difficulty
			ResolveSpecialGlobalParameters("Difficulty", LevelData.SpecialParameters.Difficulty);
			// These calls run after the parameter names are loaded; only parameters that exist and
			// still hold 0 are filled.
			ResolveSpecialGlobalParameters("GUI_E_Count", LevelData.SpecialParameters.EnemiesCount);			

			#endregion
		}

		/// <summary>
		/// Adds the event to event manager.
		/// </summary>
		/// <param name="questEvent">Quest event class</param>
		public void AddEvent(QuestEvent questEvent)
		{
			// Null events are dropped, so they never take an index.
			if(questEvent == null) {
				return;
			}
			_events.Add(questEvent);
		}

		/// <summary>
		/// Raises the game event.
		/// </summary>
		/// <param name="e">Game event.</param>
		public void OnGameEvent(GameEvent e)
		{
			// Without a level no event is processed, parameter changes included.
			if (_level == null) {
				return;
			}
			if(e.id == GameEventType.ChangeQuestGlobalParam) {
				GameQuestGlobalParameterEvent quest_param = (GameQuestGlobalParameterEvent)e;
				if (quest_param.paramIndex >= 0 && quest_param.paramIndex < _globalParameters.Count)
				{
					// Example: value 7, val 5 and mod 10 give 12 % 10 = 2; with mod 0 or below,
					// the sum 12 is kept. C# % keeps the sign of the dividend, so -3 with mod 10
					// stays -3.
					_globalParameters[quest_param.paramIndex] += quest_param.val;
					if (quest_param.mod > 0)
					{
						_globalParameters[quest_param.paramIndex] = (_globalParameters[quest_param.paramIndex] % quest_param.mod);
					}
					Log.Debug("Param: " + _globalParameterNames[quest_param.paramIndex] + " value " + _globalParameters[quest_param.paramIndex]);
					// The re-dispatched event has a different type, so it skips this branch and
					// reaches the quest events carrying the new value.
					OnGameEvent(new GameQuestGlobalParameterEvent(GameEventType.QuestGlobalParamChanged, quest_param.paramIndex, _globalParameters[quest_param.paramIndex], quest_param.mod));
				}
				// Out-of-range indices are dropped silently, and quest events never see the raw
				// change event.
				return;
			}
			foreach(QuestEvent questEvent in _events) {
				if(questEvent.OnGameEvent(e) && _listener != null) {
					_listener.QuestChanged();
				}
			}

			// Events activated during this dispatch get a synthetic Empty event, so their
			// conditions are checked without waiting for the next real event.
			if(_eventsToRecheck.Count > 0) {
				e = new GameEvent(GameEventType.Empty); // Fake game event
				// Count is re-read on every pass, so entries appended during this loop are also
				// visited before the Clear.
				for(int i = 0; i < _eventsToRecheck.Count ; i += 1) {
					if(_eventsToRecheck[i].OnGameEvent(e) && _listener != null) {
						_listener.QuestChanged();
					}
				}
				_eventsToRecheck.Clear();
			}
		}

		public void SetEventActive(int eventId, bool activate) {
			// eventId is a position in _events; out-of-range ids do nothing. Only activation
			// queues a recheck; deactivation needs none.
			if(eventId < 0 || eventId >= _events.Count) {
				return;
			}
			_events[eventId].isActive = activate;
			if(activate) {
				_eventsToRecheck.Add(_events[eventId]);
			}
		}

		/// <summary>
		/// Saves the events into stream.
		/// </summary>
		/// <param name="stream">Destination stream.</param>
		public void Save(Stream stream) {
			if(stream == null) {
				throw new ArgumentNullException();
			}
			BinaryWriter writer = new BinaryWriter(stream);
			// The current version is always written, so a stream loaded as version 8 is saved in
			// the version 17 layout, with the later sections filled from memory.
			writer.Write(VERSION);

			int numEvents = _events.Count;
			writer.Write(numEvents);
			foreach (QuestEvent questEvent in _events) {
				questEvent.Save(writer);
			}

			int globalParametersCnt = _globalParameters.Count;
			writer.Write(globalParametersCnt);
			for(int i = 0; i < globalParametersCnt; i += 1) {
				writer.Write(_globalParameterNames[i]);
				writer.Write(_globalParameters[i]);
			}

			writer.Write(_completedEvents.Count);
			for(int i = 0; i < _completedEvents.Count; i+=1) {
				writer.Write(_completedEvents[i]);
			}

			// Precalculated rewards write
			int precalculatedRewardsCount = _precalculatedChallengeRewards.Count;
			writer.Write(precalculatedRewardsCount);
			foreach (var accountIdChallengesRewards in _precalculatedChallengeRewards)
			{
				int accountId = accountIdChallengesRewards.Key;
				writer.Write(accountId);
				// The count written is the number of pairs, not of challenges. Example: challenge
				// 3 with two rewards and challenge 5 with one give a count of 3, followed by 3,r1
				// 3,r2 5,r3, which Load groups back per challenge.
				int rewardsTotalCount = 0;
				foreach (var challengeIdReward in accountIdChallengesRewards.Value)
				{
					rewardsTotalCount += challengeIdReward.Value.Count;
				}

				writer.Write(rewardsTotalCount);
				foreach (var challengeIdReward in accountIdChallengesRewards.Value)
				{
					int challengeId = challengeIdReward.Key;
					List<RewardItemData> rewards = challengeIdReward.Value;

					foreach (RewardItemData reward in rewards)
					{
						writer.Write(challengeId);
						reward.Save(writer);
					}
				}
			}
		}

		public byte GetVersion() { 
			// Version read by the last Load; it stays 0 until Load runs.
			return _version;
		}

		public AccountData GetUserAccount() {
			return _userAccount;
		}

		public List<QuestEvent> GetEvents() {
			// Returns the live list, so any change a caller makes shifts the indices used by
			// SetEventActive and _completedEvents.
			return _events;
		}

		public List<QuestEvent> GetOrderedCompletedEvents() {
			List<QuestEvent> res = new List<QuestEvent>();
			foreach(int ind in _completedEvents) {
				// Stored indices outside _events are skipped rather than failing.
				if(ind < 0 || ind >= _events.Count) {
					continue;
				}
				res.Add(_events[ind]);
			}
			return res;
		}

		public void OnEventComplete(QuestEvent questEvent) {
			if(!_events.Contains(questEvent)) {
				return;
			}
			// Remove followed by Add moves an index that completes again to the end: [2,5] after
			// completing event 2 becomes [5,2].
			int newIndex = _events.IndexOf(questEvent);
			_completedEvents.Remove(newIndex);
			_completedEvents.Add(newIndex);
		}

		/// <summary>
		/// Gets the name of the global parameter names.
		/// </summary>
		/// <returns>List of parameters names.</returns>
		public List<string> GetGlobalParameterNames() {
			return _globalParameterNames;
		}

		/// <summary>
		/// Gets the value of the parameter by name. Return 0 if parameter doesn't exists.
		/// </summary>
		/// <returns>The value of parameter by name.</returns>
		/// <param name="globalParameterName">Parameter name.</param>
		public int GetGlobalParameterValueByName(string globalParameterName) {
			// Matching ignores case through ToLower and the first match wins. A missing name
			// returns 0, which looks the same as a stored 0.
			int index = _globalParameterNames.FindIndex(name => { return name.ToLower() == globalParameterName.ToLower(); });
			return index < 0 ? 0 : _globalParameters[index];
		}
		/// <summary>
		/// Gets the value of the parameter by index. Return 0 if parameter doesn't exists.
		/// </summary>
		/// <returns>The value of parameter by index.</returns>
		/// <param name="globalParameterIndex">Parameter index.</param>
		public int GetGlobalParameterValueByIndex(int globalParameterIndex) {
			if (globalParameterIndex < 0 || globalParameterIndex >= _globalParameters.Count)
				return 0;
			return _globalParameters[globalParameterIndex];
		}
		/// <summary>
		/// Sets the value of the parameter by name.
		/// </summary>
		/// <param name="globalParameterName">Parameter name.</param>
		/// <param name="value">Setting value.</param>
		public void SetGlobalParameterByName(string globalParameterName, int value) {
			int index = _globalParameterNames.FindIndex(name => { return name.ToLower() == globalParameterName.ToLower(); });
			// Unknown names are ignored; no new parameter is ever added here.
			if(index >= 0)
			{
				_globalParameters[index] = value;
			}
		}

		/// <summary>
		/// Gets the value of the parameter responsible for max active creeps level.
		/// </summary>
		/// <returns>Creeps level delta.</returns>
		public int GetCreepsLevelDelta() {
			// Uses the case-insensitive lookup, so this returns 0 when the level defines no
			// CreepsLevelDelta.
			return GetGlobalParameterValueByName(CREEPS_LEVEL_DELTA);
		}

		/// <summary>
		/// Gets the global parameters.
		/// </summary>
		/// <returns>The global parameters.</returns>
		public List<int> GetGlobalParameters() {
			return _globalParameters;
		}

		/// <summary>
		/// Returns true if mission completed.
		/// </summary>
		/// <returns>Is mission completed.</returns>
		public bool IsWonMission() {
			return _wonMission;
		}
		/// <summary>
		/// Completes the mission.
		/// </summary>
		public void WonMission(int winnerTeam) {
			// The flag is set before dispatch, so code reacting to MissionWon already sees
			// IsWonMission true. The event goes to the quest events and then to the level, which
			// must not be null.
			_wonMission = true;
			var gameEvent = new GameEventWithValue(GameEventType.MissionWon, winnerTeam);
			OnGameEvent(gameEvent);
			this._level.SendGameEvent(gameEvent);
		}
		/// <summary>
		/// Returns true if mission lost.
		/// </summary>
		/// <returns>Is mission lost.</returns>
		public bool IsLoseMission() {
			return _loseMission;
		}
		/// <summary>
		/// Losts the mission.
		/// </summary>
		public void LostMission() {
			_loseMission = true;
			// Unlike WonMission, the lose event goes only to the level, not through OnGameEvent to
			// the quest events.
			this._level.SendGameEvent(new GameEvent(GameEventType.MissionLose));
		}
		/// <summary>
		/// Sets the listener.
		/// </summary>
		/// <param name="listener">Events listener.</param>
		public void SetListener(QuestEventManager.IQuestListener listener) {
			_listener = listener;
		}

		/// <summary>
		/// Sets the reward of mission.
		/// </summary>
		/// <param name="reward">Reward.</param>
		public void SetReward(MissionCompletedEvent.Reward reward) {
			// The reward's cards array is what the card queries below index into.
			_reward = reward;
		}
		/// <summary>
		/// Gets the reward of mission.
		/// </summary>
		/// <returns>The reward.</returns>
		public MissionCompletedEvent.Reward GetReward() {
			return _reward;
		}

        /// <summary>
        /// Притремлиться определить список карт в полученной чаллендж награде за конкретное 
        /// носытие, используя количество карт во всех выполненных прежде чаллендж еввентах.
        /// </summary>
        public CardData[] GetCardRewardForQuestEvent(QuestEvent questEvent) {
            if(!questEvent.IsComplete() || !questEvent.IsChallenge())
                return null;
            if(questEvent.GetRewardCardsNum() == 0)
                return null;
            if(_reward == null || _reward.cards == null || _reward.cards.Length == 0)
                return null;
            // Example: events A (2 cards, complete), B (1 card, incomplete) and C (3 cards, the
            // one asked for) give startIndex 2, so C receives cards[2], cards[3] and cards[4].
            int startIndex = 0;
            foreach(QuestEvent evt in _events) {
                if(evt == questEvent) {
                    break;
                }
                if(!evt.IsComplete())
                    continue;
                startIndex += evt.GetRewardCardsNum();
            }
            int ind = 0;
            CardData[] res = new CardData[questEvent.GetRewardCardsNum()];
            // Requires _reward.cards to hold at least startIndex plus this event's card count.
            for(int i = startIndex; i < (startIndex + res.Length); i += 1) {
                res[ind++] = CardsDB.Get(_reward.cards[i]);
            }
            return res;
        }

        public int[] GetCashRewardForQuestEvent(QuestEvent questEvent)
        {
            // _reward must be set, although the cash itself comes from the precalculated rewards,
            // not from _reward.
            if (!questEvent.IsComplete() || !questEvent.IsChallenge() || _reward == null)
                return null;
            bool containsCash = false;
            // Five cash slots indexed by GetCashIndex; values for the same slot are added
            // together.
            int[] cash = new int[5];
            // Uses the current ServerRequest account, so only that account's precalculated rewards
            // count.
            var challengeRewards = GetPrecalculatedChallengeRewarsdForUserAndChallenge(ServerRequest.account.id, questEvent.challengeId);
			foreach(RewardItemData item in challengeRewards) {
				if(!item.IsCash())
					continue;
				cash[item.GetCashIndex()] += item.value;
				containsCash |= (item.value != 0);
			}
            // Returns null when no cash item had a nonzero value, even if cash items exist.
            return containsCash ? cash : null;
        }

        /// <summary>
        /// Возвращает список карт, выигранных в чаллендж событиях сразу за
        /// одно задание. Ожидается, что вызовы этого метода будут происходить
        /// один раз сразу после подвсчета результатов по выполнению текущего
        /// сценария.
        /// </summary>
        public void GetRewardCards(ref List<CardData> rewardCards, ref List<CardData> randomRewardCards)
        {
            // When the reward has no cards, the ref lists are left exactly as the caller passed
            // them.
            if (_reward == null || _reward.cards == null || _reward.cards.Length == 0)
                return;

			// Все trading карты, включая случайно
			rewardCards = new List<CardData>();

			// Accumulated pulled random cards
            randomRewardCards = new List<CardData>();

			// Все trading карты, не включая случайные
			var tradableCards = new List<int>((int[])_reward.cards.Clone());
			// Every card precalculated for a completed challenge is taken out of the tradable
			// copy. Random ones go to randomRewardCards and the rest to rewardCards.
			for (int i = 0; _reward.completedChallenges != null && i < _reward.completedChallenges.Length; ++i)
			{
                // Get precalculated random rewards
                var challengeRewards = GetPrecalculatedChallengeRewarsdForUserAndChallenge(ServerRequest.account.id, _reward.completedChallenges[i]);
                foreach (RewardItemData item in challengeRewards)
                {
                    if (!item.IsCard())
                        continue;
                    // List.Remove drops only the first matching id, so a card listed twice in the
                    // reward but precalculated once stays once in tradableCards.
                    tradableCards.Remove(item.value);
                    CardData card = CardsDB.Get(item.value);
                    // Store separately accumulated card from different challenges
                    if (item.IsPrecalculatedRandom())
                    {
                        randomRewardCards.Add(card);
                        continue;
                    }
                    rewardCards.Add(card);
				}
			}

			// Добавить все не случайно выигранные карты
			foreach (int id in tradableCards)
			{
				// Cards left in the reward after the removals above are added as plain reward
				// cards.
				rewardCards.Add (CardsDB.Get(id));
			}
		}

		/// <summary>
		/// Runs the error check on every condition and effect of every event; it returns nothing
		/// itself.
		/// </summary>
		public void CheckForPossibleErrors() {
			foreach(QuestEvent evt in _events) {
				List<QuestCondition> conditions = evt.GetConditions();
				foreach(QuestCondition cond in conditions) {
					cond.ChechForPossibleErrors();
				}
				List<QuestEffect> effects = evt.GetEffects();
				foreach(QuestEffect eff in effects) {
					eff.ChechForPossibleErrors();
				}
			}
		}

		public bool IsArena() {
			// Exact, case-sensitive match, unlike the ToLower lookup in
			// GetGlobalParameterValueByName.
			return _globalParameterNames.Find(p => p == "ArenaWave") != null;
		}

		public bool IsSkullsArena() {
			return _globalParameterNames.Find(p => p == "Total_counter") != null;
		}

		public bool IsSupportDifficulty() {
			return _globalParameterNames.Find(p => p == "Difficulty") != null;
		}

        public void PrecalculateAllChallengeRewards()
        {
            // Rebuilt from the server logic's users. An account that appears under several users
            // is computed once, for the first user.
            _precalculatedChallengeRewards.Clear();
            var users = _level.GetServerLogic().GetUsers();
            foreach (var u in users)
            {
                if (u.Value.GetAccountData() != null && !_precalculatedChallengeRewards.ContainsKey(u.Value.GetAccountData().id))
                {
                    _precalculatedChallengeRewards.Add(u.Value.GetAccountData().id, PrecalculateChallengeRewardsForUser(u.Value.GetAccountData()));
                }
            }
        }

        private Dictionary<int, List<RewardItemData>> PrecalculateChallengeRewardsForUser(AccountData account)
        {
            Dictionary<int, List<RewardItemData>> processedChallengeRewards = new Dictionary<int, List<RewardItemData>>();
            foreach (QuestEvent evt in _events)
            {
                // Dictionary.Add throws ArgumentException if two challenge events share a
                // challengeId.
                if(!evt.IsChallenge())
                    continue;
                
                int challengeId = evt.challengeId;
                List<RewardItemData> rewardItems = new List<RewardItemData>();
                processedChallengeRewards.Add(challengeId, rewardItems);
                
                foreach (QuestEffect effect in evt.GetEffects())
                {
                    if (!effect.IsReward())
                        continue;

                    // The random parts of each reward effect are drawn now for this account, so
                    // later queries read a fixed result instead of rolling again.
                    RewardItemData[] resolvedRewards = RewardManager.ResolveRandomFactors(effect.GetRewards(), account);

                    rewardItems.AddRange(resolvedRewards);
                }
            }

            return processedChallengeRewards;
        }

        public Dictionary<int, List<RewardItemData>> GetPrecalculatedChallengeRewarsdForTeam(int team)
        {
            var users = _level.GetServerLogic().GetUsers();
            // Users are looked up by team number. The stored dictionary itself is returned, so
            // edits to it change the stored rewards. An empty, unstored dictionary comes back when
            // there is no such user, no account or no entry.
            if (users.ContainsKey(team))
            {
                var userData = users[team].GetAccountData();
                if (userData != null && _precalculatedChallengeRewards.ContainsKey(userData.id))
                {
                    return _precalculatedChallengeRewards[userData.id];
                }   
            }

            return new Dictionary<int, List<RewardItemData>>();
        }

        public void SetPrecalculatedChallengeRewarsdForUser(int accountId, Dictionary<int, List<RewardItemData>> precalculatedRewards)
        {
            // Replaces any earlier entry for the account instead of throwing on a duplicate key.
            if (_precalculatedChallengeRewards.ContainsKey(accountId))
            {
                _precalculatedChallengeRewards.Remove(accountId);   
            }

            _precalculatedChallengeRewards.Add(accountId, precalculatedRewards);
        }

        public void PrecalculateChallengeRewards()
        {
            // Stores the rewards that ServerRequest holds, under the current ServerRequest account
            // id.
            SetPrecalculatedChallengeRewarsdForUser(
                ServerRequest.account.id, 
                ServerRequest.precalculatedChallengeRewards);
        }

        public Dictionary<int, List<RewardItemData>> GetPrecalculatedChallengeRewarsdForUser(int accountId)
        {
            // A missing account gives a fresh empty dictionary that is not stored.
            return _precalculatedChallengeRewards.ContainsKey(accountId) ? _precalculatedChallengeRewards[accountId] : new Dictionary<int, List<RewardItemData>>();   
        }

        public List<RewardItemData> GetPrecalculatedChallengeRewarsdForUserAndChallenge(int accountId, int challengeId)
        {
            if (_precalculatedChallengeRewards.ContainsKey(accountId))
            {
                var userChallengesRewards = _precalculatedChallengeRewards[accountId];
                if (userChallengesRewards != null && userChallengesRewards.ContainsKey(challengeId))
                {
                    // A stored null list is also returned as a new empty list.
                    return userChallengesRewards[challengeId] ?? new List<RewardItemData>();
                }
            }
            return new List<RewardItemData>();
        }

        //! Заполняет _globalParameters[] при старте, если значение определено на сервере, в противном случае
        //например в редакторе, дергает значение клиента.
        private void ResolveSpecialGlobalParameters(string parameterName, LevelData.SpecialParameters p)
        {
            if(_level == null)
                return;

            // Exact name match. A nonzero value already loaded from the stream is kept. Otherwise
            // the server logic's value is used on the server side, and ServerRequest's value is
            // used elsewhere.
            int i = _globalParameterNames.FindIndex(name => { return name == parameterName; });
            if(i >= 0 && i < _globalParameterNames.Count && _globalParameters[i] == 0)
            {
                if(_level.isServerSide && _level.GetServerLogic() != null)
                {
                    _globalParameters[i] = _level.GetServerLogic().GetLevelSpecialParameter(p);

                }
                else
                {
                    _globalParameters[i] = ServerRequest.GetLevelSpecialParameter(p);
                }
            }
        }


        public int GetDifficultyLevel()
        {
            int difficulty = 0;
            // Returns 0 when the level has no Difficulty parameter.
            int i = _globalParameterNames.FindIndex(name => { return name == "Difficulty"; });
            if (i >= 0 && i < _globalParameterNames.Count)
            {
                difficulty = _globalParameters[i];
            } 
            return difficulty;
        }
	}
}
