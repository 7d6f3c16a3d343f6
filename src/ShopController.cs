using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-app shop window, sold through the app store. It is the prefab "Shop/Shop" (a canvas
/// root with this component), made the first time a scene asks for the shop.
/// Fields: Products (the catalogue), Message (Text for the store's answer).
/// Children: one per product, named by the product's Id, with a Button calling Buy(Id); a close
/// Button calling Hide().
/// </summary>
public class ShopController : MonoBehaviour
{
	public const string PREFAB_PATH = "Shop/Shop";

	[System.Serializable]
	public class Product
	{
		public string Id;
		/// <summary>"inapp_currency" or "inapp_powerup".</summary>
		public string Category;
		/// <summary>The inventory item granted once paid: Item.COINS or an EPowerup name.</summary>
		public string Item;
		public int Amount;
	}

	public Product[] Products;
	public Text Message;

	private static ShopController instance;

	/// <summary>
	/// Opens the shop on a category's products; a productId asks the store for that product at
	/// once.
	/// </summary>
	public static void Show(string category, string productId)
	{
		if (instance == null)
		{
			GameObject shop = Instantiate(Resources.Load<GameObject>(PREFAB_PATH)) as GameObject;
			instance = shop.GetComponent<ShopController>();
		}
		instance._open(category, productId);
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void _open(string category, string productId)
	{
		gameObject.SetActive(true);
		Message.text = string.Empty;
		for (int i = 0; i < Products.Length; i++)
		{
			Transform row = transform.Find(Products[i].Id);
			if (row != null)
			{
				row.gameObject.SetActive(Products[i].Category == category);
			}
		}

		if (!string.IsNullOrEmpty(productId))
		{
			Buy(productId);
		}
	}

	public void Buy(string productId)
	{
		if (_findProduct(productId) == null)
		{
			Message.text = "Unknown product.";
			return;
		}
		AppStore.Purchase(productId, _onPurchaseAnswered);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Only a paid purchase grants the product, reports the transaction and saves.
	/// </summary>
	private void _onPurchaseAnswered(string productId, bool paid)
	{
		if (!paid)
		{
			Message.text = "The store did not take the payment. Nothing was bought.";
			return;
		}

		Product product = _findProduct(productId);
		Inventory.Instance.AddItem(product.Item, product.Amount);
		if (product.Item == Item.COINS)
		{
			Ixrarex.Instance.CoinsPurchased(product.Amount);
		}
		Ixrarex.Instance.OnStoreTransaction(product.Id, product.Category);
		SessionData.Instance.SaveGameState();
		Message.text = "Thank you for your purchase!";
	}

	private Product _findProduct(string productId)
	{
		for (int i = 0; i < Products.Length; i++)
		{
			if (Products[i].Id == productId)
			{
				return Products[i];
			}
		}
		return null;
	}
}
