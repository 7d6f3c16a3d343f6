/*
 * Drives the in-level HUD: it mirrors inventory counts (coins, shuffle, undo, deck restore,
 * wildcards) into labels and buttons, flies coin sprites to the coin counter, animates the bonus
 * meter with its flare and multiplier text, and sends powerup clicks either to GameKeeper or to a
 * buy panel. Start wires the buttons and subscribes to the inventory's add and remove events, and
 * OnDestroy unsubscribes. Coins are shown through two counters: acknowledgedCoins grows as each
 * flying coin lands, and Update copies it into displayCoins, which feeds the label. LockHUD
 * detaches the powerup click handlers and UnlockHUD attaches them again, so the two are called in
 * alternation.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Inventory item keys used as plain strings; powerup items are keyed by their EPowerup name
/// instead.
/// </summary>
public static class Item
{
	public static string COINS = "coins";
	public static string BONUS_HOLDER = "bonus_holder";
}

public class HudScript : MonoBehaviour
{
	/// <summary>
	/// World-space y of the flare when the bonus meter is empty; flareMax is its y when the meter
	/// is full.
	/// </summary>
	private const float flareMin = -2.15f;
	private const float flareMax = 2.5f;

	public Vector2 pauseButtonPosition;
	public Vector2 shuffleButtonPosition;
	public Vector2 undoButtonPosition;
	public Sprite PauseIcon;
	public Sprite ShuffleIcon;
	public Sprite UndoIcon;
	/// <summary>
	/// Only the presence of a key is read here: it doubles that powerup's price in _openBuyPanel.
	/// </summary>
	public Dictionary<EPowerup, bool> BoughtPowerups = new Dictionary<EPowerup, bool>();

	public GameObject buttonPrefab;
	public ButtonScript pauseButton;
	public ButtonScript shuffleButton;
	public ButtonScript undoButton;
	public ButtonScript deckRestoreButton;
	public ButtonScript bankButton;
	public ButtonScript noMoreMovesButton;
	public SpriteRenderer bonusMeter;
	public Transform flareTransform;
	public Text coinsLabel;
	public Text shuffleLabel;
	public Text deckRestoreLabel;
	public Text undoLabel;
	public Text scoreLabel;
	public Text oneLiner;
	public Text introText;
	public GameObject coinPrefab;
	public GameObject wildcardsGroup;
	public GameObject wildcardBox;
	public GameObject quitWindow;
	public GameObject pauseMenu;
	public FloatingWildcardScript FloatingWildcard;
	public GameObject BonusHolder;
	public GameObject WildcardsGlow;
	public Transform BonusFillMultiplierCanvas;
	public Text BonusFillMultiplierText;
	public InGameBuyPanelScript BuyPanel;

	public Transform coinDestination;

	/// <summary>
	/// Field initializers run when the component is constructed, so Inventory.Instance must already
	/// exist by then.
	/// </summary>
	private float displayCoins = Inventory.Instance.GetItemCount(Item.COINS);
	private int acknowledgedCoins = Inventory.Instance.GetItemCount(Item.COINS);
	/// <summary>
	/// Starts at -1 so the first pre-increment in OnItemsChanged gives depth offset 0; it keeps
	/// growing across every coin burst.
	/// </summary>
	private int coinsScored = -1;
	/// <summary>
	/// Eased copy of the score total that the score label counts toward.
	/// </summary>
	private float showedScore;
	private int displayedScore = 9999;
	/// <summary>
	/// Smoothed bonus meter fill in the 0..1 range that drives the shader, the flare position and
	/// the flare alpha.
	/// </summary>
	private float visualMeter;

	private Vector3 newFlarePos;
	private Vector3 newFlareScale = new Vector3(1.0f, 1.0f, 1.0f);
	private Vector3 flareSpriteScale = new Vector3(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Extra flare sprite scale, kept between 1.0 and 1.5 by _updateBonusMeter.
	/// </summary>
	private float flareBump = 1.0f;
	private SpriteRenderer flareSprite;
	private Material bonusMeterMaterial;
	private float bonusMeterTextDesiredAlpha = 1.0f;
	public RectTransform darken;

	/// <summary>
	/// Starting scale of the wildcard box before it grows to full size in ShowWildcardsBox.
	/// </summary>
	private Vector3 initialScale = new Vector3(0.3f, 0.3f, 1f);

    /// <summary>
    /// True from HighlightWildcards until UnlitWildcards' fade-out completes; it blocks a second
    /// highlight meanwhile.
    /// </summary>
    private bool isWildcardAnimActive;

	private bool IsUndoButtonActive;
	private bool IsDeckRestoreActive;
	private bool IsShuffleButtonActive;

	void Start()
	{
		var inventory = Inventory.Instance;
		// Each coin burst spawns at most 150 coins after the splitting in OnItemsChanged, which
		// fits in this pool.
		SpawnPool.AddObjectToPool(coinPrefab, 200);
		inventory.OnItemAdded += new Inventory.ItemCountChangedEventHandler(OnItemsChanged);
		inventory.OnItemRemoved += new Inventory.ItemCountChangedEventHandler(OnItemsChanged);
		// Renderer.material returns this renderer's own material instance, so the _Fill writes in
		// _updateBonusMeter affect only the meter.
		bonusMeterMaterial = bonusMeter.material;
		newFlarePos = flareTransform.position;
		flareSprite = flareTransform.GetComponentInChildren<SpriteRenderer>();

		_setupButtons();

		_updateTexts();

		_updateWildcardsFan();

		_updatePowerupCounts();

		_updateShadowsSprite();

		// Multiplier text effect colour: it starts from the shadow's colour, themes other than
		// leather, tarot and trunk switch to the first card's selection colour, and ice and
		// malachite then override it with fixed colours.
		var multiplierTextColor = BonusFillMultiplierText.GetComponent<Shadow>().effectColor;
		if (GameKeeper.Instance.Theme != "leather" && GameKeeper.Instance.Theme != "tarot" && GameKeeper.Instance.Theme != "trunk")
		{
			multiplierTextColor = GameKeeper.Instance.Deck.Cards[0].SelectionColor;
		}
		if (GameKeeper.Instance.Theme == "ice")
		{
			multiplierTextColor = new Color(70/255f, 190/255f, 1f, 1);
		}
		else if (GameKeeper.Instance.Theme == "malachite")
		{
			multiplierTextColor = new Color(1f, 172/255f, 0f, 1);
		}
		Shadow textShadow = BonusFillMultiplierText.GetComponent<Shadow>();
		Outline textOutline = BonusFillMultiplierText.GetComponent<Outline>();
		var textShadowColor = textShadow.effectColor;
		var textOutlineColor = textOutline.effectColor;
		// Only RGB is copied, so the shadow and the outline each keep their own alpha.
		textOutlineColor.r = textShadowColor.r = multiplierTextColor.r;
		textOutlineColor.g = textShadowColor.g = multiplierTextColor.g;
		textOutlineColor.b = textShadowColor.b = multiplierTextColor.b;
		textShadow.effectColor = textShadowColor;
		textOutline.effectColor = textOutlineColor;

		var t = WildcardsGlow.transform;
		// Spins the wildcard glow one full turn every 6 seconds, repeating forever;
		// IndicateWildcards and HighlightWildcards only change its alpha and visibility.
		LeanTween.value(WildcardsGlow, 0f, 360f, 6.0f).setRepeat(-1).setOnUpdate((float value) =>
		{
			Vector3 euler = t.localEulerAngles;
			euler.z = value;
			t.localEulerAngles = euler;
		});
	}

	private void _updateShadowsSprite()
	{
		// Takes the shadow sprite from the current card style and puts it on every fan card and on
		// the floating wildcard.
		var sprite = GameKeeper.Instance.CardStylePrefab.GetComponent<CardsHolder>().GetCardShadow();
		// Relies on Wildcard2..Joker being consecutive enum values whose names match child
		// objects in the fan.
		for (var i = EPowerup.Wildcard2; i <= EPowerup.Joker; ++i)
		{
			wildcardsGroup.transform.FindChild(i.ToString()+"/shadow").GetComponent<SpriteRenderer>().sprite = sprite;
		}
		FloatingWildcard.transform.FindChild("shadow").GetComponent<SpriteRenderer>().sprite = sprite;
	}

	private void _updateWildcardsFan()
	{
		// A wildcard with no inventory entry counts as zero, and its "hidden" cover stays on.
		var items = Inventory.Instance.Items;
		for (var i = EPowerup.Wildcard2; i <= EPowerup.Joker; ++i)
		{
			var count = 0;
			var name = i.ToString();

			if (items.TryGetValue(name, out count) && count > 0)
			{
				wildcardsGroup.transform.FindChild(name+"/hidden").gameObject.SetActive(false);
			}
			else
			{
				wildcardsGroup.transform.FindChild(name+"/hidden").gameObject.SetActive(true);
			}
		}
	}

	private void _setupButtons()
	{
		shuffleButton.OnClick += OnShuffleClicked;
		pauseButton.OnClick += OnPauseClicked;
		undoButton.OnClick += OnUndoClicked;
		deckRestoreButton.OnClick += OnDeckRestoreClicked;
		bankButton.OnClick += OnBankButtonClicked;

		// btnNoMoreMoves sits under top_bar, and GameObject.Find skips inactive objects, so the
		// button has to be looked up before top_bar is deactivated below.
		GameObject btnGo = GameObject.Find("btnNoMoreMoves");
		var btn = btnGo.GetComponent<ButtonScript>();
		btn.OnClick += OnNoMoreMovesClicked;
		noMoreMovesButton = btn;

		GameObject.Find ("top_bar").SetActive (false);
		Tutorial.Instance.SetTutorialLayerActive (false);
	}

	private void OnBankButtonClicked()
	{
		ShopController.Show("inapp_currency", string.Empty);
	}

	private void OnPauseClicked()
	{
		ShowPauseMenu ();
	}

	public void CancelUIIndications()
	{
		shuffleButton.CancelIndicate();
		deckRestoreButton.CancelIndicate();
		// With deck restores in stock, the button is reset to enabled but not active, and UpdateUI
		// then recomputes both flags from the current counts.
		if (Inventory.Instance.GetItemCount<EPowerup>(EPowerup.DeckRestore) > 0)
		{
			deckRestoreButton.IsButtonDisabled = false;
			deckRestoreButton.IsButtonActive = false;
		}
		UnlitWildcards();
		UpdateUI();
	}

	private void OnShuffleClicked()
	{
		// Clicks are ignored while a wildcard is selected.
		if (GameKeeper.Instance.SelectedWildcard != EPowerup.None)
		{
			return;
		}
		if (Inventory.Instance.GetItemCount<EPowerup>(EPowerup.Shuffle) > 0)
		{
			CancelUIIndications();
			GameKeeper.Instance.ShuffleCardsOnTable();
			GameKeeper.Instance.HideTopBar();
			Tutorial.Instance.StepDone(string.Empty);
			// The undo button is disabled right after a shuffle; _updatePowerupCounts can enable
			// it again once GameKeeper reports undo steps.
			undoButton.IsButtonDisabled = true;
			UpdateUI();
		}
		else
		{
            _openBuyPanel(EPowerup.Shuffle);
		}
	}

	private void OnUndoClicked()
	{
		if (GameKeeper.Instance.SelectedWildcard != EPowerup.None)
		{
			return;
		}
		if (Inventory.Instance.GetItemCount<EPowerup>(EPowerup.Undo) > 0)
		{
			GameKeeper.Instance.UndoAction();
			UpdateUI();
		}
		else
		{
            _openBuyPanel(EPowerup.Undo);
		}
	}

	private void OnDeckRestoreClicked()
	{
		// Deck restore does nothing while the deck still holds cards or a wildcard is selected,
		// and it also does nothing, with no buy panel, when the table is in NoMoreMoves or no
		// cards are left in holders.
		if (GameKeeper.Instance.Deck.Holder.Count > 0 ||
            GameKeeper.Instance.SelectedWildcard != EPowerup.None)
		{
			return;
		}

		if ((GameKeeper.Instance.TableState != GameKeeper.ETableState.NoMoreMoves) && (GameKeeper.Instance.CountCardsInHolders() > 0))
		{
			if (Inventory.Instance.GetItemCount<EPowerup>(EPowerup.DeckRestore) > 0)
			{
				CancelUIIndications();
				GameKeeper.Instance.DeckRestore();
				GameKeeper.Instance.HideTopBar();
				Tutorial.Instance.StepDone(string.Empty);
				undoButton.IsButtonDisabled = true;
				UpdateUI();
			}
			else
			{
                _openBuyPanel(EPowerup.DeckRestore);
			}
		}
	}

    /// <summary>
    /// Prices: deck restore 1000, shuffle 1500, undo 400, 500 for any other powerup; the price
    /// doubles once the powerup is in BoughtPowerups, so undo goes 400 to 800. DeckRestore keeps
    /// the default ShuffleIcon.
    /// </summary>
    private void _openBuyPanel(EPowerup powerup)
    {
        BuyPanel.gameObject.SetActive(true);
        string title = string.Empty;
        string message = string.Empty;
        Sprite icon = ShuffleIcon; 
        int cost = 500;
        switch (powerup)
        {
            case EPowerup.DeckRestore:
                title = Language.GetString("gui_deck_restore_dialog_title");
                message = Language.GetString("gui_deck_restore_dialog_text");
                cost = 1000;
                break;
            case EPowerup.Shuffle:
                title = Language.GetString("gui_shuffle_dialog_title");
                message = Language.GetString("gui_shuffle_dialog_text");
                icon = ShuffleIcon;
                cost = 1500;
                break;
            case EPowerup.Undo:
                title = Language.GetString("gui_undo_dialog_title");
                message = Language.GetString("gui_undo_dialog_text");
                icon = UndoIcon;
                cost = 400;
                break;
        }
        if (BoughtPowerups.ContainsKey(powerup))
        {
            cost *= 2;
        }
        BuyPanel.ShowPanel(powerup, icon, title, message, cost);
    }

	private void OnNoMoreMovesClicked()
	{
		GameKeeper.Instance.EndLevel();
	}

	void OnDestroy()
	{
		var inventory = Inventory.Instance;
		// Delegates with the same target and method compare equal, so removing a new wrapper
		// detaches the handler that Start added.
		inventory.OnItemAdded -= new Inventory.ItemCountChangedEventHandler(OnItemsChanged);
		inventory.OnItemRemoved -= new Inventory.ItemCountChangedEventHandler(OnItemsChanged);
	}

	void Update()
	{
		// Keyboard input: B adds 0.15 to the bonus meter, Escape opens the pause menu, Q plays the
		// wildcard glow.
		if (Input.GetKeyDown(KeyCode.B))
		{
			GameKeeper.Instance.Score.BonusMeter += 0.15f;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnPauseClicked();
		}

		if (Input.GetKeyDown(KeyCode.Q))
		{
			IndicateWildcards();
		}

		_updateBonusMeter();

		_updateTexts();

		// Runs after _updateTexts, so the coin label shows the count from the previous frame.
		displayCoins = acknowledgedCoins;
	}

	public void UpdateUI()
	{
		// Counts come first so the deck restore rules below override the flags that
		// _updatePowerupCounts just set.
		_updatePowerupCounts();
		_updateWildcardsFan();
		if (GameKeeper.Instance.TableState == GameKeeper.ETableState.NoMoreMoves)
		{
			deckRestoreButton.IsButtonDisabled = true;
		}
		else if (Inventory.Instance.GetItemCount<EPowerup>(EPowerup.DeckRestore) > 0)
		{
			deckRestoreButton.IsButtonDisabled = false;
		}
	}

	/// <summary>
	/// Puts a random point within 0.75 units of origin: the larger random value is the radius and
	/// the smaller-to-larger ratio is the fraction of a turn, so 0.2 and 0.5 give radius 0.375 at
	/// 0.4 of a turn.
	/// </summary>
	void _getRandomizedPosition(Vector3 origin, out Vector3 pos)
	{
		var rand1 = UnityEngine.Random.Range(0f, 1f);
		var rand2 = UnityEngine.Random.Range(0f, 1f);
		if (rand2 < rand1)
		{
			var temp = rand2;
			rand2 = rand1;
			rand1 = temp;
		}
		pos.x = (rand2 * 0.75f * Mathf.Cos(2*Mathf.PI*rand1/rand2));
		pos.y = (rand2 * 0.75f * Mathf.Sin(2*Mathf.PI*rand1/rand2));
		pos.z = 0;
		pos = origin + pos;
	}

	/// <summary>
	/// Set by callers before coins are added; it is the centre that new coins appear around.
	/// </summary>
	public Vector3 CoinsAnimationOriginPosition { get; set; }
	/// <summary>
	/// Handles every inventory change: non-coin items refresh the HUD and pulse the shuffle or undo
	/// label, and coin gains spawn flying coins that raise acknowledgedCoins as they land.
	/// </summary>
	private void OnItemsChanged(string itemName, int deltaCount, int newValue)
	{
		if (itemName != Item.COINS)
		{
			UpdateUI();
			if (itemName == EPowerup.Shuffle.ToString())
			{
                LeanTween.scale(shuffleLabel.rectTransform, new Vector3(1.25f, 1.25f, 1.25f), 0.1f).setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeInBounce);
			}
			else if (itemName == EPowerup.Undo.ToString())
			{
                LeanTween.scale(undoLabel.rectTransform, new Vector3(1.25f, 1.25f, 1.25f), 0.1f).setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeInBounce);
			}
		}
		
		// While paused, or when coins are spent, no pickup animation runs, so the label target
		// moves straight by the change; coins still flying in add theirs when they land.
		if (itemName == Item.COINS && (GameKeeper.Instance.IsPaused || deltaCount < 0))
		{
			acknowledgedCoins += deltaCount;
		}
		
		// A gain above 150 is split into the smallest factor i whose share fits in 150 coins, so
		// 400 gives i=4 and 100 coins worth 4 each. A prime such as 151 ends at i=151 with one
		// coin worth 151, so the loop always stops.
		int coinValue = 1;
		var coinCount = deltaCount;
		// too many coins
		if (deltaCount > 150) 
		{
			for (var i = 2; true; ++i)
			{
				if (coinCount % i == 0 && coinCount / i <= 150)
				{
					coinValue = i;
					coinCount = coinCount / i;
					break;
				}
			}
		}
		
		if (!GameKeeper.Instance.IsPaused && itemName == Item.COINS && deltaCount > 0)
		{
			Vector3 pos;
			var origin = CoinsAnimationOriginPosition;
			var destination = coinDestination.transform.position;
			var coinScale = coinPrefab.transform.localScale.x;
			float delay = 0;
			
			for (var i = 0; i < coinCount; ++i)
			{
				_getRandomizedPosition(origin, out pos);

				var go = SpawnPool.GetNextObject(coinPrefab);
				go.transform.localRotation = Quaternion.identity;
				
				// Each coin gets its own depth above 10, and the destination gets the same depth,
				// so the path stays in one plane.
				pos.z = 10f + 0.02f * ++coinsScored;
				destination.z = pos.z;
				
				var trans = go.transform;
				LeanTween.value(go, 0f, coinScale, 0.25f).setDelay(delay).setEase(LeanTweenType.easeInCubic).setOnUpdate((float value) =>
				{
					trans.localScale = Vector3.one * value;
				});
				go.transform.position = pos;
				
				var dir = (pos - destination);
				dir.z = 0;
				dir.Normalize();
				// The first and last spline points only shape the curve; the coin travels from pos
				// to destination, starting after a 0.6 s pop-in.
				var dirLeft = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-35, 35)) * dir;
				var dirRight = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-90, -120)) * dir;
				var points = new Vector3[]
				{
					dirLeft * 15f,
					pos,
					destination,
					dirRight * 15f
				};
				var tween = LeanTween.moveSpline(go, points, 0.75f).setDelay(0.6f + delay);
				// Large bursts play the landing sound only on every fifth coin to avoid a flood of
				// sounds.
				if (coinCount <= 15 || i % 5 == 0)
				{
					tween.setOnComplete(_playCoinSound);
				}
				LeanTween.rotateZ(go, 90f, 0.4f).setDelay(0.8f + delay);
				var sp = go.GetComponent<SpriteRenderer>();
				sp.color = new Color(1f, 1f, 1f, 0f);
				LeanTween.value(go, 0f, 1f, 0.3f).setDelay(delay).setOnUpdate((float t) =>
				{
					sp.color = new Color(1, 1, 1, t);
				});
				// When a coin fades out, its value is counted, so the label climbs as coins land;
				// across a burst coinValue times coinCount adds up to deltaCount.
				LeanTween.alpha(go, 0f, 0.2f).setDelay(1.35f + delay).setOnComplete(() =>
				{
					acknowledgedCoins += coinValue;
					LeanTween.cancel(go);
					go.SetActive(false);
				});
				
				// Coins are staggered by 0.15 / deltaCount^(3/11) seconds: 1 coin gives 0.15 s,
				// and 2048 gives 2^3 = 8, so 0.01875 s.
				var delta = Mathf.Pow(deltaCount, 3f/11f);
				delay += 0.15f / delta;
			}
		}
		
		_updateTexts();
	}

	private void _playCoinSound()
	{
		SoundController.Instance.PlaySound(Sounds.COIN_COLLECTED);
	}

	private void _updatePowerupCounts()
	{
		var inventory = Inventory.Instance;
		
		var number = inventory.GetItemCount<EPowerup>(EPowerup.Shuffle);
		shuffleLabel.text = number.ToString();
		if (number == 0)
		{
			shuffleButton.IsButtonActive = false;
			shuffleButton.AddIcon.SetActive(true);
		}
		else
		{
			shuffleButton.IsButtonActive = true;
			shuffleButton.AddIcon.SetActive(false);
		}
		
		number = inventory.GetItemCount<EPowerup>(EPowerup.DeckRestore);
		deckRestoreLabel.text = number.ToString();
		if (number == 0)
		{
			deckRestoreButton.IsButtonActive = false;
			deckRestoreButton.AddIcon.SetActive(true);
		}
		else
		{
			deckRestoreButton.IsButtonActive = true;
			deckRestoreButton.AddIcon.SetActive(false);
		}
		
		number = inventory.GetItemCount<EPowerup>(EPowerup.Undo);
		undoLabel.text = number.ToString();
		if (number == 0)
		{
			undoButton.AddIcon.SetActive(true);
		}
		else
		{
			undoButton.AddIcon.SetActive(false);
		}

		// With undos in stock, the button is only usable when GameKeeper has steps to undo.
		if (number > 0)
		{
			undoButton.IsButtonActive = true;
			if (GameKeeper.Instance.UndoCount > 0)
			{
				undoButton.IsButtonDisabled = false;
			}
			else
			{
				undoButton.IsButtonDisabled = true;
			}
		}
		else
		{
			undoButton.IsButtonActive = false;
		}
	}

	private void _updateTexts()
	{
		// The label is written only when the value it shows has changed.
		if (coinsLabel.text != ((int)(displayCoins)).ToString())
		{
			coinsLabel.text = ((int)(displayCoins)).ToString();
		}
		
		var controller = GameKeeper.Instance;
		// Closes a fraction 5 * deltaTime of the remaining gap each frame, about 8% at 60 fps.
		showedScore += (controller.Score.Total - showedScore) * 5 * Time.deltaTime;
		int roundedScore = (int)Mathf.Round(showedScore);
		// The label is rewritten while the total differs from displayedScore; when they match,
		// displayedScore takes the rounded eased value instead.
		if (controller.Score.Total != displayedScore)
		{
			scoreLabel.text = roundedScore.ToString();
		}
		else
		{
			displayedScore = roundedScore;
		}
	}

	void _updateBonusMeter()
	{
		var newMeter = GameKeeper.Instance.Score.BonusMeter;
		// Only the top is clamped here; a negative value is clamped further down, after the flare
		// alpha is computed.
		if (newMeter > 1)
		{
			newMeter = 1;
		}
		
		var progressiveMeter = visualMeter + (newMeter - visualMeter) * Time.deltaTime * 9.0f;
		
		// The flare sprite swells at 7 per second while the meter rises and shrinks at 0.6 per
		// second otherwise.
		flareBump += progressiveMeter > visualMeter ? Time.deltaTime * 7.0f : -Time.deltaTime * 0.6f;
		flareBump = Mathf.Clamp(flareBump, 1.0f, 1.5f);
		newFlareScale.x = flareBump;
		newFlareScale.y = flareBump;
		flareSprite.transform.localScale = newFlareScale;
		
		visualMeter = progressiveMeter;
		bonusMeterMaterial.SetFloat("_Fill", visualMeter);
		
		
		// y runs linearly from -2.15 to 2.5, so a half-full meter puts the flare at 0.175.
		newFlarePos.y = flareMin + (flareMax - flareMin) * visualMeter;
		flareTransform.position = newFlarePos;
		var newCanvasPos = newFlarePos;
		newCanvasPos.y += 0.5f;
		newCanvasPos.z = BonusFillMultiplierCanvas.position.z;
		BonusFillMultiplierCanvas.position = newCanvasPos;
		
		var newCanvasScale = newFlareScale;
		// The multiplier canvas follows the flare's bump scale, divided by 100 to suit its
		// world-space units.
		newCanvasScale.x /= 100.0f;
		newCanvasScale.y /= 100.0f;
		BonusFillMultiplierCanvas.localScale = newCanvasScale;
		
		var newFlareColor = Color.white;
		// Fades the flare in over the first 3% of the meter: fill 0.0003 gives 0.01^0.25 ≈ 0.32
		// alpha, and 0.03 or more gives full alpha.
		newFlareColor.a = Mathf.Clamp(Mathf.Pow(visualMeter / 0.03f, 3.0f / 12.0f), 0f, 1f);
		flareSprite.color = newFlareColor;
		
		var multiplier = GameKeeper.Instance.Score.Multiplier;
		if (multiplier > 1)
		{
			bonusMeterTextDesiredAlpha = 1.0f;
			// When the multiplier drops to 1 the text keeps its last value while it fades out.
			BonusFillMultiplierText.text = multiplier + "x";
		}
		else
		{
			bonusMeterTextDesiredAlpha = 0.0f;
		}
		var textColor = BonusFillMultiplierText.color;
		var alpha = textColor.a;
		alpha += (bonusMeterTextDesiredAlpha - alpha) * Time.deltaTime * 8.0f;
		var newBonusTextColor = Color.white;
		newBonusTextColor.a = alpha;
		BonusFillMultiplierText.color = newBonusTextColor;
		
		// newFlareScale now holds the whole flare's scale rather than the bump: 1 normally,
		// shrinking below a fill of 0.1, so 0.0125 gives about 0.5.
		newFlareScale.x = newFlareScale.y = 1.0f;
		if (visualMeter < 0.1f)
		{
			if (visualMeter < 0.0f)
			{
				visualMeter = 0.0f;
			}
			var smallMeterScale = Mathf.Pow(visualMeter / 0.1f, 0.33f);
			newFlareScale.x = newFlareScale.y = smallMeterScale;
		}
		flareTransform.localScale = newFlareScale;
	}

	public void ShowWildcardsBox()
	{
		// The darken collider doubles as the open flag, so a second call while the box is showing,
		// or after LockMenuButtons, does nothing.
		if (darken.GetComponent<BoxCollider2D>().enabled)
		{
			return;
		}
		
		var boxScript = wildcardBox.GetComponent<WildcardBoxScript>();
		boxScript.ShowBox();
		wildcardBox.SetActive(true);
		darken.GetComponent<BoxCollider2D>().enabled = true;
		var trans = wildcardBox.transform;
		var pos = trans.localPosition;
		pos.y = 500f;
		trans.localPosition = pos;
		
		// The box drops from y 500 to 15 and grows from initialScale over 0.5 s, and it accepts
		// input only once the move completes.
		LeanTween.moveLocalY(wildcardBox, 15f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
		{
			boxScript.IsOpened = true;
		});
		trans.localScale = initialScale;
		LeanTween.scale(wildcardBox, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutSine);
		
		var image = darken.GetComponent<Image>();
		image.color = Color.clear;
		LeanTween.alpha(darken, 0.8f, 0.5f);
		
		RectTransform labelTrans = boxScript.buyMissingLabel.GetComponent<RectTransform>();
		labelTrans.localScale = Vector3.zero;
		// The buy-missing label pops in with an elastic scale after the box has mostly arrived.
		LeanTween.scale(labelTrans, Vector3.one, 0.75f).setEase(LeanTweenType.easeOutElastic).setDelay(0.9f);
	}

	public void HideWildcardBox()
	{
		wildcardBox.GetComponent<WildcardBoxScript>().HideBox();
	}

	public void ShowOneLiner(string text)
	{
		oneLiner.text = text;
		oneLiner.gameObject.SetActive(true);
	}

	public void HideOneLiner()
	{
		oneLiner.gameObject.SetActive(false);
	}

	public void IndicateWildcards()
	{
		// A one-shot pulse: the glow fades in over 0.45 s, starts fading out at 2 s, and is
		// deactivated when the fade finishes.
		var glow = WildcardsGlow;
		glow.SetActive(true);
		var colr = glow.GetComponent<SpriteRenderer>().color;
		colr.a = 0;
		glow.GetComponent<SpriteRenderer>().color = colr;
		LeanTween.alpha(glow, 1f, 0.45f).setEase(LeanTweenType.easeInCubic);
		LeanTween.alpha(glow, 0f, 0.65f).setEase(LeanTweenType.easeInCubic).setDelay(2.0f).setOnComplete(() =>
		{
			glow.SetActive(false);
		});
	}

	/// <summary>
	/// Unlike IndicateWildcards, the glow stays lit until UnlitWildcards is called.
	/// </summary>
	public void HighlightWildcards()
	{
		if (isWildcardAnimActive)
		{
			return;
		}
		var glow = WildcardsGlow;
		glow.SetActive(true);
		var colr = glow.GetComponent<SpriteRenderer>().color;
		colr.a = 0;
		glow.GetComponent<SpriteRenderer>().color = colr;
		LeanTween.alpha(glow, 1f, 0.45f).setEase(LeanTweenType.easeInCubic);

        isWildcardAnimActive = true;
	}

	public void UnlitWildcards()
	{
		if (isWildcardAnimActive)
		{
			var glow = WildcardsGlow;
			// The flag clears only when the fade finishes, so a HighlightWildcards call during the
			// fade-out does nothing.
			LeanTween.alpha(glow, 0f, 0.65f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
			{
				glow.SetActive(false);
                isWildcardAnimActive = false;
			});
		}
	}

	public void IndicatePowerupButtons()
	{
		shuffleButton.Indicate();
		// Deck restore is pointed out only when the table is Continuable.
		if(GameKeeper.Instance.TableState == GameKeeper.ETableState.Continuable)
		{
			deckRestoreButton.Indicate();
		}
	}

	public void ShowPauseMenu()
	{
		pauseMenu.SetActive (true);
	}

	public void ShowConfirmQuitMenu()
	{
		quitWindow.SetActive (true);
	}

	public void LockMenuButtons() {
		pauseButton.IsButtonDisabled = true;
		pauseButton.OnClick -= OnPauseClicked;
		bankButton.IsButtonDisabled = true;
		bankButton.OnClick -= OnBankButtonClicked;
		// Enabling the darken collider also makes ShowWildcardsBox return early from then on.
		darken.GetComponent<Collider2D> ().enabled = true;
	}
	
	/// <summary>
	/// buttonsActive only decides whether the three Is*Active flags are cleared; the buttons are
	/// disabled and detached in every case.
	/// </summary>
	public void LockHUD(bool buttonsActive = true)
	{
		if (!buttonsActive)
		{
			IsUndoButtonActive = false;
			IsDeckRestoreActive = false;
			IsShuffleButtonActive = false;
		}

		shuffleButton.IsButtonDisabled = true;
		undoButton.IsButtonDisabled = true;
		deckRestoreButton.IsButtonDisabled = true;
		shuffleButton.OnClick -= OnShuffleClicked;
		undoButton.OnClick -= OnUndoClicked;
		deckRestoreButton.OnClick -= OnDeckRestoreClicked;
		
		wildcardsGroup.transform.FindChild("wildcards_area").GetComponent<WildcardsButtonScript>().IsBtnActive = false;
		transform.FindChild("top_bar").FindChild("btnNoMoreMoves").GetComponent<Collider2D>().enabled = false;
	}
	
	/// <summary>
	/// Attaches the click handlers again; a call that doesn't follow LockHUD leaves each handler
	/// attached twice.
	/// </summary>
	public void UnlockHUD(bool buttonsActive = true)
	{
		if (buttonsActive)
		{
			IsUndoButtonActive = true;
			IsDeckRestoreActive = true;
			IsShuffleButtonActive = true;
		}
		
		shuffleButton.IsButtonDisabled = false;
		undoButton.IsButtonDisabled = false;
		deckRestoreButton.IsButtonDisabled = false;
		shuffleButton.OnClick += OnShuffleClicked;
		undoButton.OnClick += OnUndoClicked;
		deckRestoreButton.OnClick += OnDeckRestoreClicked;

		UnlockWildcards();
		
		transform.FindChild("top_bar").FindChild("btnNoMoreMoves").GetComponent<Collider2D>().enabled = true;
	}

	public void UnlockWildcards()
	{
		wildcardsGroup.transform.FindChild("wildcards_area").GetComponent<WildcardsButtonScript>().IsBtnActive = true;
	}

	public void ShowIntroText()
	{
		// The intro text format gets the current level number and the level count of the current
		// pack.
		introText.text = string.Format(Language.GetString("gui_intro_text"), SessionData.Instance.CurrentLevelPack.CurrentLevel, SessionData.Instance.CurrentLevelPack.LevelsCount);
		introText.gameObject.SetActive(true);
		var introTextColor = introText.color;
		// introTextColor is one captured local shared by the fade-in and fade-out closures.
		LeanTween.value(introText.gameObject, 0, 1, 1f).setOnUpdate((float val) =>
		{
			introTextColor.a = val;
			introText.color = introTextColor;
		});
		var pos = introText.transform.position;
		// The text drifts up 0.2 units over 3.5 s while it fades in and out.
		LeanTween.value(introText.gameObject, pos.y, pos.y + 0.2f, 3.5f).setOnUpdate((float val) =>
		{
			pos.y = val;
			introText.transform.position = pos;
		});
		LeanTween.value(introText.gameObject, 1, 0, 1f).setOnUpdate((float val) =>
		{
			introTextColor.a = val;
			introText.color = introTextColor;
		}).setDelay(flareMax).setOnComplete(_disableIntroText);
	}

	private void _disableIntroText()
	{
		introText.gameObject.SetActive(false);
	}
}
