/*
 * Keeps deck definitions in memory as static dictionaries. They are filled either row by row from
 * decks_view through AddItem or from a binary stream through Load, and Save writes that same
 * binary form. Decks hold resolved CardData objects, so CardsDB must already know every card id
 * before decks are added or loaded. Derived maps of card id to copy count are cached per deck,
 * along with a merged free-card map. Clear drops these caches with the decks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WarhammerCommon.GameServer;

namespace SelroVan.GameData
{
    /// <summary>
    /// Built two ways: AddItem uses the empty constructor and fills fields directly, while Load
    /// uses the id-and-cards constructor.
    /// </summary>
    public class DeckData
    {
        public int id;
        public bool isShuffle;

        public DeckData() {}

        /// <summary>
        /// Card ids are resolved through CardsDB.Get one by one, keeping their order and
        /// duplicates. Only this constructor sets ArmorType and Name, so decks made by AddItem keep
        /// 0 and null.
        /// </summary>
        public DeckData(int id, int[] cards)
        {
            this.id = id;
            this.cards = new CardData[cards.Length];
            for (int i = 0; i < cards.Length; i++)
                this.cards[i] = CardsDB.Get(cards[i]);

			ArmorType = id;
			// For id 3 this gives "armor_type_3".
			Name = string.Format ("armor_type_{0}", id);
        }

        public readonly int ArmorType;
        public readonly string Name;

        /// <summary>
        /// Starts empty rather than null, so AddItem can append the first card to it.
        /// </summary>
        public CardData[] cards = new CardData[0];
    }

    public class DecksDB : IDatabase
    {
        public const byte VERSION = 1;
        static readonly Dictionary<int, DeckData> _decks = new Dictionary<int, DeckData>();
        /// <summary>
        /// Per-deck cache of card id to copy count; Clear empties it along with the decks.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, int>> _asAccountDecks = new Dictionary<int, Dictionary<int, int>>();
        /// <summary>
        /// Built lazily by GetAccountFreeCards and set back to null by Clear, so it is rebuilt
        /// after a reload.
        /// </summary>
        private static Dictionary<int, int> _accountFreeCards;

        string IDatabase.GetTableName()
        {
            return "decks_view";
        }

        void IDatabase.Clear()
        {
            _decks.Clear();
            lock (_asAccountDecks)
                _asAccountDecks.Clear();
            _accountFreeCards = null;
        }

        /// <summary>
        /// Each row carries one card of one deck, so a five-card deck arrives as five rows. The
        /// first row for a deck id creates the deck and fixes its shuffle flag; later rows only
        /// append cards.
        /// </summary>
        void IDatabase.AddItem(ValuesMap map)
        {
            var id = (int) map["deck_id"];
            var cardId = (int) map["card_id"];
            var shuffle = (bool) map["shuffle"];


            DeckData deck;
            if (!_decks.ContainsKey(id))
            {
                deck = new DeckData {id = id, isShuffle = shuffle};
                _decks[id] = deck;
            }
            else
            {
                deck = _decks[id];
            }
            // The array is passed by ref so AddToArray can replace deck.cards with a longer array.
            GameUtils.AddToArray(CardsDB.Get(cardId), ref deck.cards);
        }

        /// <summary>
        /// Binary layout: version byte, deck count, then for each deck its id, shuffle flag, card
        /// count and card ids. Load reads the fields back in exactly this order.
        /// </summary>
        void IDatabase.Save(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(VERSION);
            writer.Write(_decks.Count);
            foreach (DeckData item in _decks.Values)
            {
                writer.Write(item.id);
                writer.Write(item.isShuffle);
                writer.Write(item.cards.Length);
                foreach (CardData card in item.cards)
                {
                    writer.Write(card.id);
                }
            }
            // Closing the BinaryWriter also closes the stream passed in.
            writer.Close();
        }

        string IDatabase.GetFileName()
        {
            return "Decks";
        }

        void IDatabase.Load(Stream input)
        {
            var reader = new BinaryReader(input);
            var version = reader.ReadByte();
            // On a version mismatch it logs and returns without reading anything, so existing
            // decks stay as they were.
            if (version != VERSION)
            {
                Log.Error("Decks data has wrong version: " + version + ", expected: " + VERSION);
                return;
            }
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var id = reader.ReadInt32();
                var isShuffle = reader.ReadBoolean();
                var size = reader.ReadInt32();
                var cards = new int[size];
                for (var j = 0; j < size; j++)
                {
                    cards[j] = reader.ReadInt32();
                }
                var deck = new DeckData(id, cards);
                deck.isShuffle = isShuffle;
                // A repeated deck id replaces the earlier deck.
                _decks[deck.id] = deck;
            }
        }

        /// <summary>
        /// Logs an error and returns null for an unknown id instead of throwing.
        /// </summary>
        public static DeckData Get(int id)
        {
            if (!_decks.ContainsKey(id))
            {
				Log.Error("Requested deck data not found: " + id);
                return null;
            }
            return _decks[id];
        }

        /// <summary>
        /// The lock covers the check and insert, so each deck's count map is computed once. All
        /// callers then share that cached dictionary.
        /// </summary>
        public static Dictionary<int, int> GetAsAccountDeck(int deckId)
        {
            lock (_asAccountDecks)
            {
                if (!_asAccountDecks.ContainsKey(deckId))
                    _asAccountDecks[deckId] = ConvertToAccountDeck(Get(deckId));
            }
            return _asAccountDecks[deckId];
        }

        /// <summary>
        /// Counts copies per card id; cards 7, 7, 9 give {7: 2, 9: 1}.
        /// </summary>
        static Dictionary<int, int> ConvertToAccountDeck(DeckData deckData)
        {
            var result = new Dictionary<int, int>();
            foreach (CardData card in deckData.cards)
            {
                if (result.ContainsKey(card.id))
                    result[card.id]++;
                else
                    result[card.id] = 1;
            }
            return result;
        }

        /// <summary>
        /// Same counting as above, but over raw card ids rather than a stored deck.
        /// </summary>
        public static Dictionary<int, int> ConvertToAccountDeck(IEnumerable<int> cards)
        {
            var result = new Dictionary<int, int>();
            foreach (int cardId in cards)
            {
                if (result.ContainsKey(cardId))
                    result[cardId]++;
                else
                    result[cardId] = 1;
            }
            return result;
        }

        /// <summary>
        /// Adds the free power-armor deck's counts to the free-cards deck's counts, so {7: 1} and
        /// {7: 2, 9: 1} give {7: 3, 9: 1}. The result is cached until Clear.
        /// </summary>
        public static Dictionary<int, int> GetAccountFreeCards()
        {
            if (_accountFreeCards == null)
            {
                // Copies the cached deck map so the additions below do not change
                // GetAsAccountDeck's shared dictionary.
                _accountFreeCards = new Dictionary<int, int>(GetAsAccountDeck(GameParameters.freeDeckPowerArmor));
                var freeCards = GetAsAccountDeck(GameParameters.freeCardsDeckId);
                foreach (KeyValuePair<int, int> pair in freeCards)
                {
                    if (_accountFreeCards.ContainsKey(pair.Key))
                        _accountFreeCards[pair.Key] += pair.Value;
	                else
		                _accountFreeCards.Add(pair.Key, pair.Value);
                }
            }
            return _accountFreeCards;
        }
    }
}
