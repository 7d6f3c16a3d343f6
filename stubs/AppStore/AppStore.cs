// Stand-in for the app store's in-app billing, the service the game's shop (ShopController) asks
// to charge the player for a product. No store can be reached here, so every purchase is answered
// unpaid. Only a test's own call may set Paid, to make the store answer paid.
using System;

public static class AppStore
{
	/// <summary>
	/// How the store answers purchases: false (unpaid) unless a test sets it.
	/// </summary>
	public static bool Paid { get; set; }

	/// <summary>
	/// Asks the store to charge for productId; onResult gets the productId and whether it was paid.
	/// </summary>
	public static void Purchase(string productId, Action<string, bool> onResult)
	{
		if (string.IsNullOrEmpty(productId))
		{
			throw new ArgumentException("A purchase needs a product id.", "productId");
		}
		if (onResult != null)
		{
			onResult(productId, Paid);
		}
	}
}
