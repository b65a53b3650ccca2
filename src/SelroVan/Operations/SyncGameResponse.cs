/*
 * Game sync payload: a list of per-unit snapshots plus an error string that defaults to empty.
 * UnitInfo copies a ServerUnit's id, type, team, stats, cell, direction, hand card ids and two
 * equipment slots into serializable fields. Equals compares two snapshots field by field, and
 * ToString gives a log line.
 */
using System;
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class SyncGameResponse : AbstractResponse
  {
    [Data(code = 0)]
    public List<UnitInfo> units;

    [Data(code = 1)]
    public string error = string.Empty;

    /// <summary>
    /// units starts empty rather than null, so callers can add snapshots at once.
    /// </summary>
    public SyncGameResponse() : base(OperationCodes.SyncGame)
    {
      units = new List<UnitInfo>();
    }

    [SendableClass]
    public class UnitInfo : IEquatable<UnitInfo>
    {
      [Data(code = 0)]
      public int id;
      [Data(code = 1)]
      public ServerUnit.UnitType type;
      [Data(code = 2)]
      public int team;
      [Data(code = 3)]
      public int health;
      [Data(code = 4)]
      public int effort;
      [Data(code = 5)]
      public int defence;
      [Data(code = 6)]
      public float rage;
      [Data(code = 7)]
      public int cellI;
      [Data(code = 8)]
      public int cellJ;
      [Data(code = 9)]
      public ServerUnit.Direction direction;
      /// <summary>
      /// Starts empty; Init replaces it only when the unit has a hand.
      /// </summary>
      [Data(code = 10, isOptional = true)]
      public List<int> hand = new List<int>();
      [Data(code = 11, isOptional = true)]
      public int slot1Card;
      [Data(code = 12, isOptional = true)]
      public int slot1Ammo;
      [Data(code = 13, isOptional = true)]
      public int slot2Card;
      [Data(code = 14, isOptional = true)]
      public int slot2Ammo;

      /// <summary>
      /// Needed so deserialization can create an instance before filling the fields.
      /// </summary>
      public UnitInfo()
      {
      }

      public UnitInfo(ServerUnit unit)
      {
        Init(unit);
      }

      private void Init(ServerUnit unit)
      {
        id = unit.id;
        type = unit.GetUnitType();
        team = unit.team;
        effort = unit.GetEffort();
        cellI = unit.GetCell().i;
        cellJ = unit.GetCell().j;
        health = unit.health;
        defence = unit.defencePoints;
        rage = unit.GetRagePercent();
        direction = unit.direction;

        if (unit.GetHand() != null)
        {
          hand = new List<int>(unit.GetHand().Count);
          foreach (var card in unit.GetHand())
          {
            hand.Add(card.id);
          }
        }

        // Each slot falls back to 0 when the equipment array is missing, too short or null at that
        // slot. Example: with one equipment entry, slot2Card and slot2Ammo are both 0. A slot with
        // no card still reports its ammoCapacity.
        slot1Card = (unit.GetEquipment() != null && unit.GetEquipment().Length > 0 && unit.GetEquipment()[0] != null && unit.GetEquipment()[0].card != null) ? unit.GetEquipment()[0].card.id : 0;
        slot1Ammo = (unit.GetEquipment() != null && unit.GetEquipment().Length > 0 && unit.GetEquipment()[0] != null) ? unit.GetEquipment()[0].ammoCapacity : 0;
        slot2Card = (unit.GetEquipment() != null && unit.GetEquipment().Length > 1 && unit.GetEquipment()[1] != null && unit.GetEquipment()[1].card != null) ? unit.GetEquipment()[1].card.id : 0;
        slot2Ammo = (unit.GetEquipment() != null && unit.GetEquipment().Length > 1 && unit.GetEquipment()[1] != null) ? unit.GetEquipment()[1].ammoCapacity : 0;
      }

      public bool Equals(UnitInfo other)
      {
        if (other == null) return false;
        if (id != other.id) return false;
        if (type != other.type) return false;
        if (health != other.health) return false;
        if (effort != other.effort) return false;
        if (defence != other.defence) return false;
        if (defence != other.defence) return false;
        // Rage is a float, so values within 0.00001 count as equal.
        if (Math.Abs(rage - other.rage) > 0.00001f) return false;
        if (cellI != other.cellI) return false;
        if (cellJ != other.cellJ) return false;
        if (direction != other.direction) return false;

        // A null hand is treated as empty, and hands must match in order, not just in content.
        List<int> thisHand = hand == null ? new List<int>() : hand;
        List<int> otherHand = other.hand == null ? new List<int>() : other.hand;
        if (thisHand.Count != otherHand.Count) return false;
        for (int i = 0; i < thisHand.Count; i++)
        {
          if (thisHand[i] != otherHand[i])
            return false;
        }

        if (slot1Card != other.slot1Card) return false;
        if (slot1Ammo != other.slot1Ammo) return false;

        if (slot2Card != other.slot2Card) return false;
        if (slot2Ammo != other.slot2Ammo) return false;

        return true;
      }

      public override string ToString()
      {
        return "UnitInfo{" +
               "id:" + id +
               "; type:" + type +
               "; team:" + team +
               "; health:" + health +
               "; effort:" + effort +
               "; defence:" + defence +
               "; rage:" + rage.ToString().Replace(',', '.') +
               "; cell(" + cellI + "," + cellJ + ")" +
               "; direction:" + direction +
               "; slot1Card:" + slot1Card +
               "; slot1Ammo:" + slot1Ammo +
               "; slot2Card:" + slot2Card +
               "; slot2Ammo:" + slot2Ammo +
               ";hand:" + ArrayUtils.ToString(hand) +
               "; }";
      }
    }
  }
}
