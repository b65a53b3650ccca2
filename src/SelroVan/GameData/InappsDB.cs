/*
 * Defines in-app purchase records with a product id string, an amount and a reward id. The Product
 * enum is tied to records by casting: a record's id becomes its Product and back. InappsDB maps
 * the records to the inapps table and adds a lookup by Product.
 */
namespace SelroVan.GameData
{
    public class InappData : AbstractData
    {
		/// <summary>
		/// Members take values from 0 in declaration order, so CashPack1 is 0 and StarterPack is 5.
		/// Reordering or inserting members changes which record id each name reaches.
		/// </summary>
		public enum Product
		{
		    CashPack1,
		    CashPack2,
		    CashPack3,
		    CashPack4,
		    CashPack5,

		    StarterPack,

		    BoltPistolPack_1,
		    BoltPistolPack_2,
		    BoltPistolPack_3,
		    BoltPistolPack_4,
		    BoltPistolPack_5,
		    BoltPistolPack_6,

		    PlasmaPistolPack_1,
		    PlasmaPistolPack_2,
		    PlasmaPistolPack_3,
		    PlasmaPistolPack_4,
		    PlasmaPistolPack_5,
		    PlasmaPistolPack_6,

		    CardPack_1,
		    CardPack_2,
		    CardPack_3,
		    CardPack_4,
		    CardPack_5,
		    CardPack_6,

			GoogleWolfPack_1,
			GoogleWolfPack_2,
			GoogleWolfPack_3,
		}

		[DataAttribute(code = 1, name = "product_id")]
		public readonly string productId;

		[DataAttribute(code = 2, name = "ammount")]
		public readonly int ammount;

		[DataAttribute(code = 3, name = "reward_id")]
		public readonly int rewardId;

		public Product product
		{
			get
			{
				// Casts the record id directly; an id beyond the last member still casts, but to
				// an unnamed value.
				return (Product) id;
			}
		}
    }

    public class InappsDB : AbstractDB<InappsDB, InappData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "inapps";
        }

        /// <summary>
        /// The inverse of the product property: the enum value is used as the record id.
        /// </summary>
        public static InappData Get(InappData.Product product)
        {
            return Get((int) product);
        }
    }
}
