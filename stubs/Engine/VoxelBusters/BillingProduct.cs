// Stand-in for VoxelBusters' BillingProduct: a store product's id and price.
namespace VoxelBusters.NativePlugins
{
	public class BillingProduct
	{
		public string ProductIdentifier { get; set; }
		public float Price { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
	}
}
