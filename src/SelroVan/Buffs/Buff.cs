/*
 * Conditional card effects attached to a unit. Setup, or Setup from BuffData, fixes the event,
 * condition, use type, card and use limit, and SetOwner binds the unit. Game code calls the
 * CheckAndApply method that matches each event. Each returns early unless the event matches and
 * the use limit allows, then checks its own conditions. It then plays the buff's card through
 * UseCardProcessor and queues a CardUsedEvent on the server logic. Save and Load persist the
 * configuration and the use counter in a fixed binary order.
 */
using System;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Triggers;
using SelroVan.Utils;
using SelroVan.Areas;

namespace SelroVan.Buffs {

	public class Buff {

		public enum ConditionType {
			None,
			UnitIsEnraged,
			CheckTrigger,
			RageEmpty,
			HandEmpty,
			NoMoveAndNoDefence,
			IsMoveCard,
			IsReload,
			IsSummonCompanion,
			KillEnemy,
			KillEnemWithRage,
			NoKillEnemyWithRage,
			KillEnemyWithOverwatch,
			KillEnemyWithSniperRifle,
			IsThrowGrenade,
			IsEquippedSniperRifle,
			IsTwoHandedRangedWeapon,
			IsShield
		}

		public enum EventType {
			None,
			UnitUseCard,
			GainDefence,
			LoseDefence,
			UnitTurn,
			TakeDamage,
			RageChanged,
			HandChanged,
			UnitEndTurn,
			DropCards,
			CardUsed,
			KillUnits,
			TriggersUsed,
			UnitSpawned,
			RageAttack
		}

		public enum UseType {
			None,
			UseCardOnSelf,
			UseCardOnMainHero,
			DecreaseCardEffort,
			FreeCardUse,
			UseCardOnSelfAndCompanion,
			KillSpawnedUnit,
			UseCardOnMatesInRadius
		}

		public enum SpecialType
		{
			Normal,
			IncreaseOverwatchPercent,
			IncreaseQteDuration,
			CantUseRageQte
		}

		private ServerUnit _owner;
		private ConditionType _conditionType;
		private EventType _eventType;
		private UseType _useType;
		private SpecialType _specialType;
		private CardData _card;
		private int _value;
		private Trigger _trigger;

		/// <summary>
		/// _useCount of -1 means unlimited. _useCounter rises by one per ApplyBuff that passes its
		/// check, and is compared against _useCount in CanBeUsed.
		/// </summary>
		private int _useCount;
		private int _useCounter;

		/// <summary>
		/// Set by PrepareForTurn to the owner's cell at turn start. NoMoveAndNoDefence compares it
		/// with == against the current cell.
		/// </summary>
		private CellData _lastCell;

		/// <summary>
		/// Extra power for the next card use, taken from the kill count or the trigger count.
		/// UseCard consumes it once and then resets it to 0.
		/// </summary>
		private int _cardPower;

		public Buff() {
		}

		public void Setup(ConditionType conditionType, EventType eventType, UseType useType, SpecialType specialType, CardData card, int useCount, int value = 0) {
			_conditionType = conditionType;
			_eventType = eventType;
			_useType = useType;
			_specialType = specialType;
			_card = card;
			_useCount = useCount;
			_useCounter = 0;
			_value = value;
			// The trigger is only built once an owner exists, so either Setup or SetOwner may come
			// first.
			CreateTrigger();
		}

		public void Setup(BuffData data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			Setup(data.conditionType, data.eventType, data.useType, data.specialType, CardsDB.Get(data.cardId), data.useCount, data.value);
		}

		public void SetOwner(ServerUnit owner) {
			_owner = owner;
			CreateTrigger();
		}

		/// <summary>
		/// Returns the card only for the buff's own event type, null otherwise.
		/// </summary>
		public CardData GetCard(EventType evenType) {
			return evenType == _eventType ? _card : null;
		}

		public CardData GetCard() {
			return _card;
		}

		public int GetValue() {
			return _value;
		}

		public SpecialType GetSpecialType() {
			return _specialType;
		}

		public void PrepareForTurn() {
			_lastCell = _owner.GetCell();
		}

		public void CheckAndApply(EventType eventType) {
			if (eventType != _eventType || !CanBeUsed()) {
				return;
			}

			// These three events carry extra data and must go through their dedicated
			// CheckAndApply methods.
			if (eventType == EventType.KillUnits || eventType == EventType.CardUsed || eventType == EventType.TriggersUsed) {
				throw new Exception("You should check this buff with special function!");
			}

			// Conditions without a case, including None, count as met.
			bool canApply = true;
			switch (_conditionType) {
				case ConditionType.UnitIsEnraged:
					canApply = _owner.IsRageFull();
					break;
				case ConditionType.CheckTrigger:
					canApply = _trigger != null && _trigger.CheckCondition(_owner.GetLevelData(), _owner.GetCell());
					break;
				case ConditionType.RageEmpty:
					// Only the main hero qualifies, and the int cast means any rage percent below
					// 1 counts as empty.
					canApply = _owner.IsMainHero() && (int)_owner.GetRagePercent() == 0;
					break;
				case ConditionType.HandEmpty:
					canApply = _owner.GetHand().Count == 0;
					break;
				case ConditionType.NoMoveAndNoDefence:
					canApply = _owner.GetCell() == _lastCell && _owner.defencePoints == 0;
					break;
			}

			// This branch bypasses ApplyBuff, so it does not raise _useCounter and never uses up
			// the buff.
			if (_useType == UseType.UseCardOnMatesInRadius) {
				if (canApply) {
					UseCardOnMatesInRadius();
				}
			} else {
				ApplyBuff(canApply);
			}
		}

		public void CheckAndApplyKillUnits(CardData card, ServerUnit[] killedUnits, bool killWithRage, bool overwatch) {
			if (_eventType != EventType.KillUnits || !CanBeUsed()) {
				return;
			}
			// Only killed units from another team that are movable count toward the kill checks.
			ServerUnit[] numKilled = Array.FindAll(killedUnits, unit => unit.team != _owner.team && unit.IsMovable());
			bool checkTrue = numKilled.Length > 0;

			bool canApply = true;
			switch (_conditionType) {
				case ConditionType.KillEnemy:
					canApply = checkTrue;
					// The kill count becomes the card power; for example, 3 kills make the next
					// use run with SetActionsPower(3).
					_cardPower = numKilled.Length;
					break;
				case ConditionType.KillEnemWithRage:
					canApply = checkTrue && killWithRage;
					break;
				case ConditionType.NoKillEnemyWithRage:
					// Met when the rage flag is set but no eligible enemy died.
					canApply = !checkTrue && killWithRage;
					break;
				case ConditionType.KillEnemyWithOverwatch:
					canApply = checkTrue && overwatch;
					break;
				case ConditionType.KillEnemyWithSniperRifle:
					canApply = checkTrue && card != null && card.weapon != null && card.weapon.HasTag(WeaponData.Tags.SniperRifle);
					break;
			}

			ApplyBuff(canApply);
		}

		public void CheckAndApplySpawnUnits(ServerUnit spawnedUnit) {
			if (_eventType != EventType.UnitSpawned || !CanBeUsed() || spawnedUnit == null) {
				return;
			}

			// Unlike the other checks, an unlisted condition here never applies.
			bool canApply = false;
			switch (_conditionType) {
				case ConditionType.IsSummonCompanion:
					canApply = spawnedUnit.GetUnitType() == ServerUnit.UnitType.Pet;
					break;
				case ConditionType.IsThrowGrenade:
					canApply = spawnedUnit.IsGrenade();
					break;
			}

			if (canApply) {
				if (_useType == UseType.UseCardOnSelfAndCompanion) {
					// The card is played first by the spawned unit and then, through ApplyBuff, by
					// the owner. That is two uses, but the counter rises only once.
					UseCard(_card, spawnedUnit);
					ApplyBuff(canApply);
				} else if (_useType == UseType.KillSpawnedUnit) {
					ApplyBuff(canApply);
					// After the buff's card resolves, the level re-checks grenades for the owner.
					_owner.GetLevelData().CheckGrenades(_owner);
				}
			}
		}

		public void CheckAndApplyCardUsed(CardData card, int action) {
			if (_eventType != EventType.CardUsed || !CanBeUsed()) {
				return;
			}

			bool canApply = true;
			switch (_conditionType) {
				case ConditionType.IsMoveCard:
					canApply = card.IsMove();
					break;
				case ConditionType.IsReload:
					canApply = action == 4;
					break;
				case ConditionType.IsSummonCompanion:
					canApply = action == 2 && card.IsSpawnCompanion();
					break;
				case ConditionType.IsEquippedSniperRifle:
					canApply = action == 2 && card.IsEquip() && card.weapon.HasTag(WeaponData.Tags.SniperRifle);
					break;
				case ConditionType.IsTwoHandedRangedWeapon:
					canApply = action == 2 && card.handType == CardData.HandType.TwoHanded && card.weapon.attackRange == WeaponData.AttackRange.Ranged;
					break;
				case ConditionType.IsShield:
					canApply = action == 2 && card.IsUseOnSelf() && card.IsGiveDefence();
					break;
			}

			if (canApply) {
				switch (_useType) {
					case UseType.DecreaseCardEffort:
						int effort = card.effort;
						// Effort drops by the smaller of _value and the card's effort; for
						// example, effort 3 and value 2 give 2, while effort 1 and value 2 give 1.
						_owner.DecreaseEffort(effort >= _value ? _value : effort);
						ApplyBuff(true);
						break;
					case UseType.FreeCardUse:
						// The card's full effort is refunded and one action point is added.
						_owner.DecreaseEffort(card.effort);
						_owner.AddActionPoints(1);
						ApplyBuff(true);
						break;
					case UseType.UseCardOnMatesInRadius:
						UseCardOnMatesInRadius();
						break;
					default:
						ApplyBuff(canApply);
						break;
				}
			}
		}

		public void CheckAndApplyTriggersUsed(int triggersNum) {
			if (_eventType != EventType.TriggersUsed || !CanBeUsed()) {
				return;
			}

			// Zero or negative trigger counts do nothing and leave the counter unchanged.
			if (triggersNum > 0) {
				_cardPower = triggersNum;
				ApplyBuff(true);
			}
		}

		private void ApplyBuff(bool apply) {
			if (!apply) {
				return;
			}
			// The counter rises before the card is played, so CanBeUsed reflects this use even if
			// UseCard returns early.
			_useCounter++;
			UseCard(_card);
		}

		private void UseCard(CardData card, ServerUnit user = null) {
			ServerGameLogic serverLogic = _owner.GetLevelData().GetServerLogic();
			// Nothing happens without server logic or a buff card, although the processor plays
			// the card passed in.
			if (serverLogic != null && _card != null) {
				// The target is the explicit user if one is given, otherwise the main hero for
				// UseCardOnMainHero, otherwise the owner.
				ServerUnit unit = user ?? (_useType == UseType.UseCardOnMainHero ? GetMainHero() : _owner);
				if (unit == null) {
					return;
				}
				UseCardProcessor useCardProcessor = new UseCardProcessor();
				useCardProcessor.Setup(unit, card, -1, unit.GetCell(), unit.GetLevelData(), -1, false);
				// The power is applied only when it is nonzero, and it is reset so later uses are
				// not boosted.
				if (_cardPower != 0) {
					useCardProcessor.SetActionsPower(_cardPower);
					_cardPower = 0;
				}
				useCardProcessor.Use();

				// The resolved use is queued as a triggered event that carries the processor and
				// the unit's current cell.
				CardUsedEvent cardUsedEvent = new CardUsedEvent(unit.id, card.id, unit.GetCell().i, unit.GetCell().j, useCardProcessor, 2);
				serverLogic.AddTriggeredEvent(cardUsedEvent);
			}
		}

		private ServerUnit GetMainHero() {
			System.Collections.Generic.List<ServerUnit> units = _owner.GetLevelData().units;
			// Returns the first unit on the owner's team whose player unit type is Hero, or null.
			return units.Find(unit => unit.team == _owner.team && unit.playerUnitType == AccountData.PlayerUnits.Hero);
		}

		private ServerUnit GetPet() {
			System.Collections.Generic.List<ServerUnit> units = _owner.GetLevelData().units;
			// Returns the first unit owned by this buff's owner that has the Pet type, or null.
			return units.Find(unit => unit.owner == _owner && unit.GetUnitType() == ServerUnit.UnitType.Pet);
		}
		
		private void UseCardOnMatesInRadius() {
			System.Collections.Generic.List<ServerUnit> units = _owner.GetLevelData().units;
			int radius = _value;
			
			Area buffArea = AreaFactory.Create(CardData.AreaType.Round);
			// When the radius is zero or negative, the area is left uninitialised and the filter
			// below skips it, so every eligible mate gets the card.
			if (radius > 0) {
				buffArea.Init(_owner.GetCell().i, _owner.GetCell().j, _owner.direction, 1, radius, false);
			}
			
			units.ForEach(unit => {
				// Only heroes on the owner's team qualify, and the owner itself is excluded.
				if (unit != _owner && unit.team == _owner.team && unit.GetUnitType() == ServerUnit.UnitType.Hero) {
					if (radius <= 0 || buffArea.IsInside(unit.GetCell().i, unit.GetCell().j)) {
						UseCard(_card, unit);
					}
				}
			});
		}

		private bool CanBeUsed() {
			// For example, a useCount of 2 allows exactly two counted applications.
			return _useCount == -1 || _useCounter < _useCount;
		}

		private void CreateTrigger() {
			if (_owner != null && _card != null && _conditionType == ConditionType.CheckTrigger) {
				// A CheckTrigger buff needs a trigger card; any other card throws here.
				if (!_card.isTrigger) {
					throw new Exception("Card should be trigger when condition is CheckTrigger");
				}
				_trigger = new Trigger();
				_trigger.Setup(_owner, _card	, _owner, _card);
			}
		}

		public void Save(System.IO.BinaryWriter writer) {
			// The field order must match Load exactly. Writing _card.id needs a non-null card.
			writer.Write((byte)_conditionType);
			writer.Write((byte)_eventType);
			writer.Write((byte)_useType);
			writer.Write((byte)_specialType);
			writer.Write(_card.id);
			writer.Write(_useCount);
			writer.Write(_value);
			writer.Write(_useCounter);
		}

		public void Load(System.IO.BinaryReader reader, ServerUnit owner) {
			_conditionType = (ConditionType) reader.ReadByte();
			_eventType = (EventType) reader.ReadByte();
			_useType = (UseType) reader.ReadByte();
			_specialType = (SpecialType) reader.ReadByte();
			_card = CardsDB.Get(reader.ReadInt32());
			_useCount = reader.ReadInt32();
			_value = reader.ReadInt32();
			// The owner is set before Setup so CreateTrigger can build the trigger.
			_owner = owner;
			Setup(_conditionType, _eventType, _useType, _specialType, _card, _useCount, _value);
			// Setup resets the counter to 0, so the saved count must be restored after it.
			_useCounter = reader.ReadInt32();
		}
	}
}
