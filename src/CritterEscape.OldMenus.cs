using System.Collections.Generic;

/// <summary>
/// The members of CritterEscape that only the older sprite-GUI screens call.
/// </summary>
public static partial class CritterEscape
{
	/// <summary>The store's products as the billing plug-in lists them (StoreMenu shows those whose id holds "crystals"); empty while no store has answered a product request.</summary>
	public static List<IAPProduct> ShopProducts = new List<IAPProduct>();
}
