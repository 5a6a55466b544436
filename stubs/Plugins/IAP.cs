// Stand-in for the Prime31-style in-app billing plug-in (IAP, IAPProduct) that the older store screens call.
// There is no app store here: billing answers supported, the products come from a small list of the stand-in's own,
// and a purchase answers unpaid (success false) unless a test's own call sets UnityEngine.EngineHost.StorePaysPurchases.
// Answers come at once, through the completion handler.
using System;
using System.Collections.Generic;
using System.Linq;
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
	/// <summary>The store's listing of this app: id, title, price.</summary>
	static readonly IAPProduct[] listed =
	{
		new IAPProduct { productId = "torlanex.critterescape.200crystals", title = "200 Crystals", price = "$0.99" },
		new IAPProduct { productId = "torlanex.critterescape.500crystals", title = "500 Crystals", price = "$1.99" },
		new IAPProduct { productId = "torlanex.critterescape.2000crystals", title = "2000 Crystals", price = "$4.99" },
		new IAPProduct { productId = "torlanex.critterescape.5000crystals", title = "5000 Crystals", price = "$9.99" },
		new IAPProduct { productId = "kizstudios.critterescape.chapter2", title = "Chapter 2", price = "$0.99" },
		new IAPProduct { productId = "kizstudios.critterescape.chapter3", title = "Chapter 3", price = "$0.99" },
		new IAPProduct { productId = "kizstudios.critterescape.chapter4", title = "Chapter 4", price = "$0.99" },
	};

	/// <summary>Starts billing; the handler is told whether billing is supported.</summary>
	public static void init(Action<bool> completionHandler)
	{
		completionHandler(true);
	}

	/// <summary>The listed products among those asked for, in the order asked.</summary>
	public static void requestProductData(string[] productIds, Action<List<IAPProduct>> completionHandler)
	{
		completionHandler(productIds.Select(id => listed.FirstOrDefault(p => p.productId == id)).Where(p => p != null).ToList());
	}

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
