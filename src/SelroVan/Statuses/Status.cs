using System.IO;
using SelroVan.GameData;

namespace SelroVan.Statuses
{
    /// <summary>
    /// A lasting effect on a unit: plays its card on the unit at the start of the unit's turn or whenever
    /// the unit uses a card, with the given power, for the given number of times.
    /// </summary>
    public class Status
    {
        public enum Type { UnitStartTurn, UnitUseCard }

        private static int _nextId;

        public int id = ++_nextId;
        public Type type;
        public CardData card;
        public int power;
        public int duration;
        public int userId;
        public int userTeam;

        public void SetData(Type type, CardData card, int power, int duration)
        {
            this.type = type;
            this.card = card;
            this.power = power;
            this.duration = duration;
        }

        /// <summary>Counts one use; returns false once the status has run out.</summary>
        public bool Tick()
        {
            return --duration > 0;
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write((byte)type);
            writer.Write(card.id);
            writer.Write(power);
            writer.Write(duration);
            writer.Write(userId);
            writer.Write(userTeam);
        }

        public static Status Load(BinaryReader reader)
        {
            var status = new Status { id = reader.ReadInt32(), type = (Type)reader.ReadByte() };
            status.card = CardsDB.Get(reader.ReadInt32());
            status.power = reader.ReadInt32();
            status.duration = reader.ReadInt32();
            status.userId = reader.ReadInt32();
            status.userTeam = reader.ReadInt32();
            return status;
        }
    }
}
