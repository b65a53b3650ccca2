/*
 * A sentinel damage value, int.MinValue, marks a miss.
 */
namespace SelroVan.GameData
{
    public static class GameConst
    {
        /// <summary>
        /// Negating it overflows back to itself, and Math.Abs throws on it.
        /// </summary>
        public const int DAMAGE_MISS = int.MinValue;
    }
}
