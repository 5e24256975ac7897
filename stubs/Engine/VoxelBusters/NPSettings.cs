// Stand-in for VoxelBusters' NPSettings: the store products configured for billing (none until set).
namespace VoxelBusters.NativePlugins
{
	public static class NPSettings
	{
		public static BillingSettings Billing { get; } = new BillingSettings();
	}

	public class BillingSettings
	{
		public BillingProduct[] Products { get; set; } = new BillingProduct[0];
	}
}
