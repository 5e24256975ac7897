// Stand-in for VoxelBusters' BillingTransaction and its states: what the store answered to a purchase.
using System;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED
	}

	public enum eBillingTransactionVerificationState
	{
		SUCCESS
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; set; }
		public DateTime TransactionDateUTC { get; set; }
		public DateTime TransactionDateLocal { get; set; }
		public string TransactionIdentifier { get; set; }
		public string TransactionReceipt { get; set; }
		public string RawPurchaseData { get; set; }
		public eBillingTransactionState TransactionState { get; set; }
		public eBillingTransactionVerificationState VerificationState { get; set; }
	}
}
