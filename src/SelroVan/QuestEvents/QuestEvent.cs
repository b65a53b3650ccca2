/*
 * Quests are built from conditions and effects. QuestEvent.OnGameEvent passes each event to every
 * condition and then checks whether all of them hold. When they do, the quest marks itself
 * complete, resets the conditions' progress, tells the quest manager, announces a challenge, and
 * applies its effects in list order. Effects act through LevelData, so the events they send pass
 * through the quests again. Each class has a reader constructor and a Save that use the same field
 * order; a saved battle depends on the two staying in step.
 */
using System.Collections.Generic;
using System.IO;
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.QuestEvents
{
    /// <summary>
    /// A quest: when all its conditions hold (checked on every game event while active) it completes
    /// and applies its effects. A challenge quest carries a challenge id; a victory quest wins the
    /// mission through its effect.
    /// </summary>
    public class QuestEvent
    {
        public string textId = "";
        public int challengeId;
        /// <summary>
        /// An inactive quest ignores every event; the ActivateEvent effect switches a quest on
        /// through the quest manager.
        /// </summary>
        public bool isActive = true;
        /// <summary>
        /// A reusable quest goes on checking after it completes, because its conditions' progress
        /// was reset when it completed.
        /// </summary>
        public bool isReusable;
        public bool isShowAsObjective;
        private bool _isComplete;
        private readonly LevelData _level;
        private readonly List<QuestCondition> _conditions = new List<QuestCondition>();
        private readonly List<QuestEffect> _effects = new List<QuestEffect>();

        /// <summary>
        /// Without a level, OnGameEvent always returns false.
        /// </summary>
        public QuestEvent(LevelData level = null)
        {
            _level = level;
        }

        public QuestEvent(BinaryReader reader, byte version, LevelData level) : this(level)
        {
            textId = reader.ReadString();
            challengeId = reader.ReadInt32();
            isActive = reader.ReadBoolean();
            isReusable = reader.ReadBoolean();
            isShowAsObjective = reader.ReadBoolean();
            _isComplete = reader.ReadBoolean();
            // The condition count and then the effect count are each written before their items,
            // as Save does.
            for (int n = reader.ReadInt32(); n > 0; n--)
                _conditions.Add(new QuestCondition(reader));
            for (int n = reader.ReadInt32(); n > 0; n--)
                _effects.Add(new QuestEffect(reader));
        }

        public void Save(BinaryWriter writer)
        {
            // A null text id is saved as an empty string, so the reader always finds a string
            // here.
            writer.Write(textId ?? "");
            writer.Write(challengeId);
            writer.Write(isActive);
            writer.Write(isReusable);
            writer.Write(isShowAsObjective);
            writer.Write(_isComplete);
            writer.Write(_conditions.Count);
            foreach (var c in _conditions)
                c.Save(writer);
            writer.Write(_effects.Count);
            foreach (var e in _effects)
                e.Save(writer);
        }

        public List<QuestCondition> GetConditions()
        {
            return _conditions;
        }

        public List<QuestEffect> GetEffects()
        {
            return _effects;
        }

        public string GetTextId()
        {
            return textId;
        }

        public bool IsComplete()
        {
            return _isComplete;
        }

        public bool IsReusable()
        {
            return isReusable;
        }

        public bool IsChallenge()
        {
            // Only a positive challenge id makes the quest a challenge; zero or a negative id does
            // not.
            return challengeId > 0;
        }

        public bool IsVictoryQuest()
        {
            return _effects.Exists(e => e.type == QuestEffect.Type.WinMission);
        }

        public RewardItemData[] GetRewards()
        {
            var rewards = new List<RewardItemData>();
            foreach (var e in _effects)
                rewards.AddRange(e.GetRewards());
            return rewards.ToArray();
        }

        public int GetRewardCardsNum()
        {
            int num = 0;
            // Counts the reward items that are cards, taken from all Reward effects together.
            foreach (var r in GetRewards())
                num += r.IsCard() ? 1 : 0;
            return num;
        }

        /// <summary>Returns true when the quest's progress or state changed.</summary>
        public bool OnGameEvent(GameEvent e)
        {
            // Read as: inactive, or complete and not reusable, or no level. Any one of these makes
            // the event count for nothing.
            if (!isActive || _isComplete && !isReusable || _level == null)
                return false;
            bool changed = false;
            bool allMet = true;
            // The operators |= and &= do not short-circuit, so every condition receives the event
            // even after one has failed.
            foreach (var c in _conditions)
            {
                changed |= c.OnGameEvent(e, _level);
                allMet &= c.IsMet(_level);
            }
            if (!allMet)
                return changed;
            // The quest is marked complete before its effects send events, so a non-reusable quest
            // that gets one of those events stops at the first check.
            _isComplete = true;
            // Sets progress back to zero, so a reusable KillUnits quest counts from zero again.
            // TeamDead, UnitInZone and GlobalParam read the level's current state rather than
            // progress, so resetting does not change them.
            foreach (var c in _conditions)
                c.Reset();
            _level.questEventManager.OnEventComplete(this);
            if (IsChallenge())
                _level.SendGameEvent(new GameEventWithValue(GameEventType.ChallengeComplete, challengeId));
            foreach (var effect in _effects)
                effect.Apply(_level);
            return true;
        }
    }

    /// <summary>
    /// One quest condition with its parameters: KillUnits [team, count] counts deaths of that team's
    /// units; TeamDead [team] holds when no unit of the team is alive; UnitInZone [team, i, j, range]
    /// holds while a live unit of the team stands within range steps of (i, j); GlobalParam [index,
    /// value] holds when the quest global parameter reaches the value.
    /// </summary>
    public class QuestCondition
    {
        public enum Type { KillUnits, TeamDead, UnitInZone, GlobalParam }

        public Type type;
        /// <summary>By position, as the localized texts name them (quest_condition_paramN).</summary>
        public Dictionary<int, int> parameters = new Dictionary<int, int>();
        public int progress;
        public string textId = "";

        public QuestCondition(Type type, params int[] parameters)
        {
            this.type = type;
            for (int n = 0; n < parameters.Length; n++)
                this.parameters[n] = parameters[n];
        }

        public QuestCondition(BinaryReader reader)
        {
            type = (Type)reader.ReadByte();
            textId = reader.ReadString();
            int count = reader.ReadInt32();
            for (int n = 0; n < count; n++)
                parameters[n] = reader.ReadInt32();
            progress = reader.ReadInt32();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write((byte)type);
            writer.Write(textId ?? "");
            writer.Write(parameters.Count);
            for (int n = 0; n < parameters.Count; n++)
                writer.Write(parameters[n]);
            writer.Write(progress);
        }

        public string GetTextId()
        {
            return textId;
        }

        public void Reset()
        {
            progress = 0;
        }

        public bool OnGameEvent(GameEvent e, LevelData level)
        {
            var unitEvent = e as GameUnitEvent;
            // Only KillUnits counts anything. For KillUnits [2, 3], each UnitDied event of a team
            // 2 unit adds 1, and IsMet is true from the third one on.
            if (type == Type.KillUnits && e.id == GameEventType.UnitDied && unitEvent != null && unitEvent.unit.team == parameters[0])
            {
                progress++;
                return true;
            }
            return false;
        }

        public bool IsMet(LevelData level)
        {
            switch (type)
            {
                case Type.KillUnits:
                    return progress >= parameters[1];
                case Type.TeamDead:
                    // Untargetable units are ignored, so a team whose only live units cannot be
                    // targeted counts as dead.
                    return !level.units.Exists(u => u.team == parameters[0] && !u.IsDead() && u.IsTargetable());
                case Type.UnitInZone:
                    // Distance is the sum of the row and column differences. For UnitInZone [1, 4,
                    // 4, 2], a live team 1 unit at (5, 5) is 1 + 1 = 2 steps away and meets the
                    // condition. Unlike TeamDead, this check does not look at targetability.
                    return level.units.Exists(u => u.team == parameters[0] && !u.IsDead()
                        && System.Math.Abs(u.GetCell().i - parameters[1]) + System.Math.Abs(u.GetCell().j - parameters[2]) <= parameters[3]);
                default:
                    // Covers GlobalParam: the condition holds once the quest manager's parameter
                    // at that index is at least the value given.
                    return level.questEventManager.GetGlobalParameterValueByIndex(parameters[0]) >= parameters[1];
            }
        }

        public void ChechForPossibleErrors()
        {
            // UnitInZone needs 4 parameters, TeamDead 1, and KillUnits and GlobalParam 2. A
            // shortfall is only logged, not thrown.
            int needed = type == Type.UnitInZone ? 4 : type == Type.TeamDead ? 1 : 2;
            if (parameters == null || parameters.Count < needed)
                Log.Error("Quest condition " + type + " needs " + needed + " parameters");
        }
    }

    /// <summary>
    /// What a completed quest does: WinMission [team], LoseMission, Reward [rewardId] (a challenge's
    /// reward, paid with the mission), Message [characterId] with the text id, ActivateEvent [eventIndex],
    /// SpawnUnits [spawnerId], ChangeGlobalParam [index, value added] (through the quest manager).
    /// </summary>
    public class QuestEffect
    {
        public enum Type { WinMission, LoseMission, Reward, Message, ActivateEvent, SpawnUnits, ChangeGlobalParam }

        public Type type;
        /// <summary>
        /// The constructor stores the array it is given as it is.
        /// </summary>
        public int[] parameters;
        public string text = "";

        public QuestEffect(Type type, params int[] parameters)
        {
            this.type = type;
            this.parameters = parameters;
        }

        public QuestEffect(BinaryReader reader)
        {
            type = (Type)reader.ReadByte();
            text = reader.ReadString();
            parameters = new int[reader.ReadInt32()];
            for (int n = 0; n < parameters.Length; n++)
                parameters[n] = reader.ReadInt32();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write((byte)type);
            writer.Write(text ?? "");
            writer.Write(parameters.Length);
            foreach (var p in parameters)
                writer.Write(p);
        }

        public bool IsReward()
        {
            return type == Type.Reward;
        }

        public RewardItemData[] GetRewards()
        {
            // Effects other than Reward give an empty array, so GetRewards on a quest adds up only
            // its Reward effects.
            return IsReward() ? RewardsDB.GetRewards(parameters[0]) : new RewardItemData[0];
        }

        public void Apply(LevelData level)
        {
            var quests = level.questEventManager;
            switch (type)
            {
                // Reward has no case here; its items are read through GetRewards rather than paid
                // out when the quest completes.
                case Type.WinMission: quests.WonMission(parameters[0]); break;
                case Type.LoseMission: quests.LostMission(); break;
                case Type.Message: level.SendGameEvent(new GameMessageEvent(parameters[0], text)); break;
                case Type.ActivateEvent: quests.SetEventActive(parameters[0], true); break;
                case Type.SpawnUnits:
                    // Spawn acts only on the server side, but the SpawnUnits event is sent on both
                    // sides.
                    level.Spawn(parameters[0]);
                    level.SendGameEvent(new GameEventWithValue(GameEventType.SpawnUnits, parameters[0]));
                    break;
                case Type.ChangeGlobalParam:
                    // The amount is sent as an event with mod 0 and goes through SendGameEvent
                    // rather than straight to the quest manager.
                    level.SendGameEvent(new GameQuestGlobalParameterEvent(GameEventType.ChangeQuestGlobalParam, parameters[0], parameters[1], 0));
                    break;
            }
        }

        /// <summary>A saved battle re-applies the lasting effects of quests already completed.</summary>
        public void ApplyAfterLoading(LevelData level)
        {
            // Only ActivateEvent is applied again. Units from SpawnUnits are already in the saved
            // unit list.
            if (type == Type.ActivateEvent)
                level.questEventManager.SetEventActive(parameters[0], true);
        }

        public void ChechForPossibleErrors()
        {
            // LoseMission is the only type allowed to have no parameters.
            if (type != Type.LoseMission && parameters.Length < 1)
                Log.Error("Quest effect " + type + " needs a parameter");
        }
    }
}
