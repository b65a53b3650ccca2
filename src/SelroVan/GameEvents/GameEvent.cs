/*
 * Plain data objects for battle events, each tagged with a GameEventType that says what kind of
 * event it is. LevelData.SendGameEvent passes them to the quests, the client listener and the
 * server logic. The subclasses add a payload: a number, a unit, a reward or challenge id, a quest
 * global parameter change, or message text. Subclasses made for one purpose fix their own type in
 * the constructor, while the more general ones take the type from the caller.
 */
using SelroVan.Actions;

namespace SelroVan.GameEvents
{
    /// <summary>
    /// Something that happened in a battle, fed to the level's quests (and the client's messages).
    /// </summary>
    public class GameEvent
    {
        /// <summary>
        /// Readers use this tag to decide what kind of event they have and which subclass to cast
        /// to.
        /// </summary>
        public readonly GameEventType id;

        public GameEvent(GameEventType id)
        {
            this.id = id;
        }
    }

    public class GameEventWithValue : GameEvent
    {
        /// <summary>
        /// QuestEvent fills this with a challenge id when it sends ChallengeComplete, and
        /// QuestEffect fills it with a spawner id when it sends SpawnUnits.
        /// </summary>
        public readonly int value;

        public GameEventWithValue(GameEventType id, int value) : base(id)
        {
            this.value = value;
        }
    }

    public class GameUnitEvent : GameEvent
    {
        /// <summary>
        /// QuestCondition counts a UnitDied event toward KillUnits only when the event is of this
        /// type and this unit's team matches the condition's team.
        /// </summary>
        public readonly ServerUnit unit;

        public GameUnitEvent(GameEventType id, ServerUnit unit) : base(id)
        {
            this.unit = unit;
        }
    }

    public class GameUnitSpawnEvent : GameEvent
    {
        public readonly int unitId;

        /// <summary>
        /// Always tagged SpawnedUnit; it carries only the unit id, not the unit itself.
        /// </summary>
        public GameUnitSpawnEvent(int unitId) : base(GameEventType.SpawnedUnit)
        {
            this.unitId = unitId;
        }
    }

    public class PlayActionEffectOnUnitEvent : GameUnitEvent
    {
        public PlayActionEffectOnUnitEvent(ServerUnit unit, Action action) : base(GameEventType.PlayActionEffectOnUnit, unit)
        {
        }
    }

    public class GameRewardEvent : GameEvent
    {
        public readonly int rewardId;

        public GameRewardEvent(GameEventType id, int rewardId, int challengeId) : base(id)
        {
            this.rewardId = rewardId;
        }
    }

    /// <summary>
    /// QuestEffect sends this with ChangeQuestGlobalParam, the parameter index, the amount to add
    /// and mod 0.
    /// </summary>
    public class GameQuestGlobalParameterEvent : GameEvent
    {
        public readonly int paramIndex;
        public readonly int val;
        public readonly int mod;

        public GameQuestGlobalParameterEvent(GameEventType id, int paramIndex, int val, int mod) : base(id)
        {
            this.paramIndex = paramIndex;
            this.val = val;
            this.mod = mod;
        }
    }

    public class GameMessageEvent : GameEvent
    {
        public readonly int characterId;
        public readonly string text;

        /// <summary>
        /// QuestEffect's Message effect fills this with the effect's text and the character id from
        /// its first parameter.
        /// </summary>
        public GameMessageEvent(int characterId, string text) : base(GameEventType.GameMessage)
        {
            this.characterId = characterId;
            this.text = text;
        }
    }

    public class GamePopupMessageEvent : GameEvent
    {
        public readonly string text;

        public GamePopupMessageEvent(string text) : base(GameEventType.GamePopupMessage)
        {
            this.text = text;
        }
    }

    public class GameRewardMessageEvent : GameEvent
    {
        public readonly int challengeId;

        /// <summary>
        /// Always tagged GameRewardMessage.
        /// </summary>
        public GameRewardMessageEvent(int challengeId) : base(GameEventType.GameRewardMessage)
        {
            this.challengeId = challengeId;
        }
    }

    public class GameCurrentWaveMessageEvent : GameEvent
    {
        public readonly bool finalWave;

        /// <summary>
        /// Always tagged GameCurrentWaveMessage; the flag is true when the wave is the last one.
        /// </summary>
        public GameCurrentWaveMessageEvent(bool finalWave) : base(GameEventType.GameCurrentWaveMessage)
        {
            this.finalWave = finalWave;
        }
    }
}
