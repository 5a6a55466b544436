// Stand-in for the Prime31-style in-app billing plug-in (IAP, IAPProduct) that the older store screens call.
// There is no app store here: a purchase answers unpaid (success false) unless a test's own call sets
// UnityEngine.EngineHost.StorePaysPurchases. The answer comes at once, through the completion handler.
using System;
using UnityEngine;

/// <summary>A product as the billing plug-in lists it.</summary>
public class IAPProduct
{
	public string productId;
	public string title;
	public string price;
}

public static class IAP
{
	public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	static void Purchase(string productId, Action<bool, string> completionHandler)
	{
		if (EngineHost.StorePaysPurchases)
		{
			Debug.Log("[IAP] purchase of \"" + productId + "\" completed.");
			if (completionHandler != null) completionHandler(true, null);
		}
		else
		{
			Debug.Log("[IAP] purchase of \"" + productId + "\" failed: unpaid.");
			if (completionHandler != null) completionHandler(false, "unpaid");
		}
	}
}
