using System.Linq;

namespace SelroVan.GameData
{
    public partial class RewardItemData
    {
        /// <summary>
        /// The card id the item gives: a specific card's id, or for a random card one of the cards
        /// of rarity value, level 1, drawn at random.
        /// </summary>
        public int GetCard(AccountData account)
        {
            if (type == RewardType.SpecificCard)
                return value;
            CardData[] cards = CardsDB.Iterator().Where(c => (int) c.rarity == value && c.level == 0).ToArray();
            return cards.Length == 0 ? 0 : cards[UnityEngine.Random.Range(0, cards.Length)].id;
        }
    }
}
