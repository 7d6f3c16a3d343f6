using UnityEngine;
using UnityEngine.UI;
using Garnodex;

public class InGameBuyPanelScript : MonoBehaviour
{
	public Text PriceLabel, CaptionLabel, DescriptionLabel;
	public SpriteRenderer PowerupIcon;

	public GameObject Catcher;

	private EPowerup powerup;
    private Sprite icon;
    private string caption, description;
    private int price;

	/// <summary>
	/// Local Y positions: hidden below view and fully open.
	/// </summary>
	private float closeY = -7.4f, openY = -3.4f;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    /// <summary>
    /// Always starts from closeY, so a repeated show replays the slide in.
    /// </summary>
    public void ShowPanel(EPowerup powerup, Sprite icon, string caption, string description, int price)
    {
        SoundController.Instance.PlaySound(Sounds.BUY_PANEL_SHOW, 1.0f);
        
        // Catcher is shown with the panel and hidden with it.
        Catcher.SetActive(true);
        this.powerup = powerup;
		this.icon = icon;
		this.caption = caption;
		this.description = description;
		this.price = price;

		_setupPanel();

		Vector3 position = this.transform.localPosition;
		position.y = closeY;
		this.transform.localPosition = position;
		LeanTween.moveLocalY(gameObject, openY, 0.3f).setEase(LeanTweenType.easeOutCubic);
	}
	
	public void HidePanel()
	{
        SoundController.Instance.PlaySound(Sounds.BUY_PANEL_HIDE, 1.0f);
        
        Catcher.SetActive(false);
        LeanTween.moveLocalY(gameObject, closeY, 0.25f).setEase(LeanTweenType.easeOutCubic)
			.setOnComplete(() => { gameObject.SetActive(false); });
	}
	
	/// <summary>
	/// Buying needs the coins on hand; otherwise the currency shop opens and the panel closes.
	/// </summary>
	public void OnBuyClick()
	{
		if(Inventory.Instance.GetItemCount(Item.COINS) >= price)
		{
            // Reported before the inventory changes.
            Ixrarex.Instance.CoinsSpent(powerup.ToString(), price);

			// add the powerup to the inventory
			Inventory.Instance.AddItem(powerup, 1);

			// remove the price from the prerun player coins
			Inventory.Instance.RemoveItem(Item.COINS, price);

			// mark that player tried to buy this item in the current run
			// so that the item doesn't get added before the run ends
			GameKeeper.Instance.Hud.BoughtPowerups[powerup] = true;

			GameKeeper.Instance.Hud.UpdateUI();
			
			HidePanel();
		}
		else
		{
			ShopController.Show("inapp_currency", string.Empty);
			HidePanel();
		}
	}

	private void _setupPanel()
	{
		// update the price to reflect if the player has enough
		if(Inventory.Instance.GetItemCount(Item.COINS) < price)
		{
			PriceLabel.color = new Color(0.0f, 0.0627451f, 0.24313726f);
		}
		else
		{
			PriceLabel.color = Color.white;
		}
		PriceLabel.text = price.ToString();

		PowerupIcon.sprite = icon;
		CaptionLabel.text = caption;
		DescriptionLabel.text = description;
	}
}
