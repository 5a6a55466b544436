using System.Collections.Generic;

/// <summary>
/// The members of CritterEscape that only the older sprite-GUI screens call.
/// </summary>
public static partial class CritterEscape
{
	/// <summary>The store's products as the billing plug-in lists them (StoreMenu shows those whose id holds "crystals"); empty while no store has answered a product request.</summary>
	public static List<IAPProduct> ShopProducts = new List<IAPProduct>();

	/// <summary>What the game sells: the crystal packs (StoreMenu.GetAmountForSKU) and the chapters (ChapterSelect).</summary>
	static readonly string[] ProductIds =
	{
		"torlanex.critterescape.200crystals", "torlanex.critterescape.500crystals",
		"torlanex.critterescape.2000crystals", "torlanex.critterescape.5000crystals",
		"kizstudios.critterescape.chapter2", "kizstudios.critterescape.chapter3", "kizstudios.critterescape.chapter4"
	};

	/// <summary>Asks the billing plug-in whether billing is supported and, if so, for the products the game sells.</summary>
	static void RequestProducts()
	{
		IAP.init(supported =>
		{
			AndroidBillingIsSupported = supported;
			if (supported) IAP.requestProductData(ProductIds, products => ShopProducts = products);
		});
	}
}
