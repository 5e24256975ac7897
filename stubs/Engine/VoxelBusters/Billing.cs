// Stand-in for VoxelBusters' NPBinding.Billing: answers unpaid; products asked for come back as the store answers them, with a localized price, a purchase fails unless SetNextPurchasePaid was called.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class Billing
	{
		static bool nextPurchasePaid;
		static int purchaseCount;

		public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
		public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;

		/// <summary>Lets the next BuyProduct end PURCHASED; only a test calls it.</summary>
		public static void SetNextPurchasePaid()
		{
			nextPurchasePaid = true;
		}

		public bool IsAvailable()
		{
			return true;
		}

		public bool CanMakePayments()
		{
			return true;
		}

		public void RequestForBillingProducts(BillingProduct[] products)
		{
			BillingProduct[] answered = (products ?? new BillingProduct[0]).Select(p => new BillingProduct
			{
				ProductIdentifier = p.ProductIdentifier,
				Price = p.Price,
				CurrencyCode = p.CurrencyCode,
				LocalizedPrice = p.Price.ToString("0.00", CultureInfo.InvariantCulture) + " " + p.CurrencyCode
			}).ToArray();
			// This event is raised before the call returns, with a null error. The plugin raises
			// it later, once the store has answered.
			DidFinishRequestForBillingProductsEvent?.Invoke(answered, null);
		}

		public void BuyProduct(BillingProduct product)
		{
			bool paid = nextPurchasePaid;
			nextPurchasePaid = false;
			BillingTransaction transaction = new BillingTransaction
			{
				ProductIdentifier = product.ProductIdentifier,
				TransactionDateUTC = DateTime.UtcNow,
				TransactionDateLocal = DateTime.Now,
				TransactionState = paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED,
				VerificationState = eBillingTransactionVerificationState.SUCCESS
			};
			if (paid)
			{
				transaction.TransactionIdentifier = "TRANSACTION-" + ++purchaseCount;
				transaction.RawPurchaseData = "{\"orderId\":\"" + transaction.TransactionIdentifier + "\",\"productId\":\"" + product.ProductIdentifier + "\",\"purchaseTime\":" + new DateTimeOffset(transaction.TransactionDateUTC).ToUnixTimeMilliseconds() + "}";
				transaction.TransactionReceipt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(transaction.RawPurchaseData));
			}
			Debug.Log("Billing.BuyProduct " + product.ProductIdentifier + ": " + transaction.TransactionState);
			// This is also raised synchronously. With the plugin, the transaction arrives only
			// after the store's purchase flow ends.
			DidFinishProductPurchaseEvent?.Invoke(transaction);
		}
	}

	public static class NPBinding
	{
		public static Billing Billing { get; } = new Billing();
	}
}
