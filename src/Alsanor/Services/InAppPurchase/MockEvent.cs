/*
 * Plain data carriers for purchase outcomes; StoreCallback resolves a PurchaseFailureDescription's
 * productId to a Product when building PurchaseFailedEventArgs for the listener.
 */
using Alsanor.Lambda.Control.Concurrent;
using UnityEngine;

namespace Alsanor.Services.InAppPurchase
{
	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
        public Transaction transaction;
	}

	public class PurchaseFailedEventArgs
	{
		public string message;
		public Product purchasedProduct;
		public PurchaseFailureReason reason;
	}

	public class PurchaseFailureDescription
	{
        public string message;
        public string productId;
        public PurchaseFailureReason reason;
	}
}
