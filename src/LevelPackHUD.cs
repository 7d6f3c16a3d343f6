using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD contoller for LevelPackController scene. Also see Inventory and ShopController.
/// </summary>
public class LevelPackHUD : MonoBehaviour
{
	public Text coinsLabel;
	public Text starsLabel;
	public GameObject quitGameMenu;
	/// <summary>
	/// The shown count can differ from the inventory while reward coins animate.
	/// </summary>
	private int coinsToShow;

	void Awake ()
	{
		// Inventory outlives this scene, so these handlers are removed in OnDestroy.
		Inventory.Instance.OnItemAdded += OnItemsChanged;
		Inventory.Instance.OnItemRemoved += OnItemsChanged;
		coinsToShow = Inventory.Instance.GetItemCount(Item.COINS);
		coinsLabel.text = coinsToShow.ToString ();
	}

	void OnDestroy ()
	{
		Inventory.Instance.OnItemAdded -= OnItemsChanged;
		Inventory.Instance.OnItemRemoved -= OnItemsChanged;
	}

	public void SetStars (int stars)
	{
		starsLabel.text = stars.ToString ();
	}

	private void OnItemsChanged (string itemName, int deltaCount, int newValue)
	{
		if (itemName == Item.COINS) {
			// The shown count moves by the same change, so coins still flying to the label
			// (AddCoins) land on top of it.
			coinsToShow += deltaCount;
			coinsLabel.text = coinsToShow.ToString ();
		}
	}
	
	/// <summary>
	/// Update linking Android back-key with exiting menu
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape) && quitGameMenu != null) {
			quitGameMenu.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Mouse or touch was on coins button
	/// </summary>
	public void OnCoinsClicked ()
	{
		ShopController.Show ("inapp_currency", string.Empty);
	}

	/// <summary>
	/// Mouse or touch was on shop button
	/// </summary>
	public void OnShopClicked()
	{
		ShopController.Show ("inapp_powerup", string.Empty);
	}

	/// <summary>
	/// Use this function to quit the game - usually bound to Android back key or the buttons that correcpond to that key.
	/// </summary>
	public void ExitGame ()
	{
		Application.Quit();
	}

	public void AddCoins(int value)
	{
		coinsToShow += value;
		coinsLabel.text = coinsToShow.ToString ();
	}

	public void RemoveCoins(int value)
	{
		coinsToShow -= value;
		coinsLabel.text = coinsToShow.ToString ();
	}
}
