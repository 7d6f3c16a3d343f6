/*
 * Runs the wildcard box: it builds a card-matrix panel for each rank, keeps each rank's card or
 * buy slot visible to match inventory counts, sells single wildcards and a bundle of all missing
 * ones for coins, and hands a picked wildcard to the HUD's floating wildcard. Start must run
 * first, because it sets the static instance, creates the matrices, subscribes to inventory events
 * and caches the darken overlay that HideBox falls back on. Inventory events refresh the joker
 * count and the coin target that Update animates toward. Tutorial steps limit which slots respond,
 * and an action that matches the current step advances the tutorial.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

// Used for UI when the player can select a wildcard to play
// UI has two sections: matrix, slot.

public class WildcardBoxScript : MonoBehaviour
{
    public GameObject cardMatrixPrefab;

    public GameObject addCoinsButton;
    public GameObject buyMissingButton;
    public GameObject buyMissingLabel;

    public Text jokerCount;
    public Text coinsInBank;
    public Text buyAllMissingText;

    /// <summary>
    /// Assigned in Start, so Instance returns null until this component's Start has run.
    /// </summary>
    private static WildcardBoxScript s_instance;
    /// <summary>
    /// Set only at the end of _setupCardMatrices; ShowBox refreshes the slots only after the
    /// matrices exist.
    /// </summary>
    private bool boxReferencesInitialized;
    private RectTransform darkenRect;
    /// <summary>
    /// Set by BlockSlotsForTutorial and cleared in WildcardPicked; while true, HideBox returns at
    /// once.
    /// </summary>
    private bool disableClose;
    /// <summary>
    /// Shown value, eased toward acknowledgedCoins each frame by Update so the bank label counts up
    /// or down instead of jumping.
    /// </summary>
    private float displayCoins = Inventory.Instance.GetItemCount(Item.COINS);
    private int acknowledgedCoins = Inventory.Instance.GetItemCount(Item.COINS);
    
    /// <summary>
    /// Slot whose matrix is open; HideBox closes it, and every purchase or refresh that hides a
    /// matrix clears it.
    /// </summary>
    private WildcardSlotUiScript _openedSlot;
    
    // CardMatrices store wildcards which player can buy
    private struct CardMatrixInfo
    {
        public Transform BaseTransform;
        public CardMatrixScript Script;
        /// <summary>
        /// OutY is the matrix base's local y as built, and InY sits 135 units below it;
        /// _hideWildcards tweens from OutY to InY.
        /// </summary>
        public float OutY;
        public float InY;
    };
    private List<CardMatrixInfo> cardMatrices = new List<CardMatrixInfo>();
    /// <summary>
    /// Keyed by slot panel name; only whether a key is present matters, so any purchase of a slot
    /// this session raises its later price.
    /// </summary>
    private Dictionary <string, bool> sessionBuyList = new Dictionary<string, bool>();

    public static WildcardBoxScript Instance
    {
        get
        {
            return s_instance;
        }
    }
    
    public WildcardSlotUiScript CurrentlyOpenedSlot { get; set; }
    public bool IsOpened { get; set; }

    // Use this for initialization
    void Start()
    {
        s_instance = this;
        IsOpened = false;
        // Matrices are created before _updateUI so that the slot objects it looks up already
        // exist.
        _setupCardMatrices();
        // Set initial state
        _updateJokerCount();
        _updateCoins();
        _updateUI();
        // Shows the coin total straight away; Update only animates while displayCoins differs from
        // acknowledgedCoins.
        coinsInBank.text = Mathf.RoundToInt(Inventory.Instance.GetItemCount(Item.COINS)).ToString();
        
        CurrentlyOpenedSlot = null;

        GameKeeper.Instance.IsPaused = true;

        // Both events route to the same handler; OnDestroy removes them again so the inventory
        // keeps no reference to a destroyed box.
        Inventory.Instance.OnItemAdded += OnInventoryChanged;
        Inventory.Instance.OnItemRemoved += OnInventoryChanged;
        
        _setSprites();

        // Cached as the default overlay for HideBox calls that pass no darken transform.
        darkenRect = GameObject.Find("darken").GetComponent<RectTransform>();
    }

    public void ShowBox()
    {
        transform.FindChild("close_button").GetComponent<Image>().SetNativeSize();

        if (boxReferencesInitialized == true)
        {
            // Update slots, in case something changed while the box was hideen (eg. prices)
            _updateUI();
        }
        
        SoundController.Instance.PlaySound(Sounds.WILDCARD_BOX_SHOW);

        GameKeeper.Instance.DeselectCard();
        GameKeeper.Instance.HideTopBar();

        // Wildcard tuorial
        if (Tutorial.Instance.currentActiveStep == "wild_1" || Tutorial.Instance.currentActiveStep == "noMoreMoves")
        {
            Tutorial.Instance.StepDone();
        }
    }

    public void HideBox(RectTransform darken = null)
    {
        if (disableClose == true)
        {
            return;
        }
        if (darken == null)
        {
            darken = darkenRect;
        }
        // Closing is blocked during tutorial step wild_4, where the player must pick the K
        // wildcard, and whenever the box is not marked opened.
        if (Tutorial.Instance.IsActiveAndEnabled && Tutorial.Instance.currentActiveStep == "wild_4" || !IsOpened)
        {
            return;
        }
        
        if (_openedSlot)
        {
            _openedSlot.CloseMatrix();
            _openedSlot = null;
        }
        
        IsOpened = false;
        SoundController.Instance.PlaySound(Sounds.WILDCARD_BOX_HIDE);

        _updateUI();
        GameKeeper.Instance.CheckMoves();
        
        // The overlay fades over 0.5 s after a 0.3 s delay, while the box slides up to y 1200 over
        // 0.9 s; the completion callback then parks it at y 500, clears the overlay, disables its
        // collider and deactivates the box.
        LeanTween.alpha(darken, 0f, 0.5f).setDelay(0.3f);
        LeanTween.moveLocalY(this.gameObject, 1200f, 0.9f).setEase(LeanTweenType.easeOutQuint).setOnComplete( () => {
            // Hide the box fully.
            Vector3 pos = this.transform.localPosition;
            pos.y = 500f;
            this.transform.localPosition = pos;
            darken.GetComponent<Image>().color = Color.clear;
            darken.GetComponent<BoxCollider2D>().enabled = false;
            gameObject.SetActive(false);
        });
        
        LeanTween.scale(gameObject, new Vector3(0.6f, 0.6f, 1f), 0.8f).setEase(LeanTweenType.easeOutSine);
    }

    private void _setSprites()
    {
        // The loop runs from Wildcard2 up to but not including Joker, so the joker card's sprite
        // is not set here.
        for (var card = EPowerup.Wildcard2; card < EPowerup.Joker; ++card)
        {
            transform.FindChild(_getWildcardObjectName(card)).GetComponent<Image>().sprite = GameKeeper.Instance.CardStylePrefab.GetComponent <CardsHolder>().GetWildcard(card);
        }
    }

    public void BlockSlotsForTutorial()
    {
        disableClose = true;
        // disableClose is set on every call, but buttons are disabled only on steps wild_3 or
        // wild_4, and then on every card except WildcardK.
        for (var card = EPowerup.Wildcard2; card <= EPowerup.Joker; ++card)
        {
            if (Tutorial.Instance.currentActiveStep == "wild_3" || Tutorial.Instance.currentActiveStep == "wild_4")
            {
                if (card != EPowerup.WildcardK)
                {
                    transform.FindChild(_getWildcardObjectName(card)).GetComponent<Button>().enabled = false;
                }
            }
        }
    }

    public void UnlockSlots()
    {
        for (var card = EPowerup.Wildcard2; card <= EPowerup.Joker; ++card)
        {
            transform.FindChild(_getWildcardObjectName(card)).GetComponent<Button>().enabled = true;
        }
    }

    public void OnEnable()
    {
        GameKeeper.Instance.IsPaused = true;
    }

    public void _updateUI()
    {
        // A price of 0 means no wildcards are missing, so the buy-all button and its label are
        // hidden.
        int price = _getBuyAllPrice();
        if (price == 0)
        {
            buyMissingButton.SetActive(false);
            buyMissingLabel.SetActive(false);
        }else{
            buyMissingLabel.SetActive(true);
            buyMissingButton.SetActive(true);
            buyAllMissingText.text = _getBuyAllPrice().ToString();
        }
        
        for (var wildcard = EPowerup.Wildcard2; wildcard <= EPowerup.Joker; ++wildcard)
        {
            string stringRank = wildcard.ToString();
            // The enum name is also the inventory item key, for example "WildcardK".
            bool hasWildcard = Inventory.Instance.GetItemCount(stringRank) > 0;

            _setWildcardState(wildcard, hasWildcard);

            WildcardSlotUiScript uiScript = transform.Find("ui_slots/slot_" + stringRank + "_ui").GetComponent<WildcardSlotUiScript>();
            // A rank the player owns has its matrix hidden with no delay, and the open-slot
            // reference is dropped, because that slot can no longer be open.
            if (hasWildcard)
            {
                uiScript.HideMatrix (0f);
                _openedSlot = null;
            }
        }
    }

    public void OnDisable()
    {
        GameKeeper.Instance.IsPaused = false;
    }

    private void _updateJokerCount()
    {
        jokerCount.text = Inventory.Instance.GetItemCount(EPowerup.Joker.ToString()).ToString();
    }

    /// <summary>
    /// The signature matches the inventory events: item key, change amount and new total. Only the
    /// joker label and the coin target are refreshed; slot states are not.
    /// </summary>
    public void OnInventoryChanged(string item, int delta, int newTotal)
    {
        if (item == EPowerup.Joker.ToString())
        {
            _updateJokerCount();
        }
        
        _updateCoins();
    }

    private void _updateCoins()
    {
        acknowledgedCoins = Inventory.Instance.GetItemCount(Item.COINS);
    }

    void Update()
    {
        if (displayCoins != acknowledgedCoins)
        {
            // Closes a fraction 8·deltaTime of the remaining gap each frame. For example, shown
            // 100, target 200 and deltaTime 1/60 give about 113.3, so most of the change shows
            // within half a second.
            displayCoins = displayCoins + (acknowledgedCoins - displayCoins) * 8 * Time.deltaTime;
            coinsInBank.text = Mathf.RoundToInt(displayCoins).ToString();
        }
    }

    public void OnDestroy()
    {
        Inventory.Instance.OnItemAdded -= OnInventoryChanged;
        Inventory.Instance.OnItemRemoved -= OnInventoryChanged;
    }

    public void PurchaseCoins()
    {
        UIHelper.PushAnim(1f, addCoinsButton);
        ShopController.Show("inapp_currency", string.Empty);
    }

    private int _countMissingWildcards()
    {
        // The rule for what counts as missing lives in Inventory; the bundle price below depends
        // only on the count it returns.
        return Inventory.Instance.CountMissingWildcards();
    }
    
    private int _getBuyAllPrice()
    {
        int missingWildcards = _countMissingWildcards();
        
        // Per-card price drops as the bundle grows; 0, 1 or 14 and more missing keep 500 each. For
        // example, 4 missing cost 400 × 4 = 1600, 13 cost 300 × 13 = 3900, and 0 cost 0.
        float price = 500;
        switch (missingWildcards)
        {
            case 2:
            case 3:
                price = 450;
                break;
            case 4:
            case 5:
            case 6:
                price = 400;
                break;
            case 7:
            case 8:
            case 9:
                price = 350;
                break;
            case 10:
            case 11:
            case 12:
                price = 325;
                break;
            case 13:
                price = 300;
                break;
        }
        
        return ((int)price) * missingWildcards;
    }    
    
    // Buy every missing wildcard at once.
    public void BuyMissingWildcards()
    {
        // While the tutorial is active, the bundle can be bought only on step wild_3.
        if (Tutorial.Instance.IsActiveAndEnabled && Tutorial.Instance.currentActiveStep != "wild_3")
        {
            return;
        }
        
        // The price is taken before any inventory change, so it covers exactly the cards that are
        // missing now.
        int price = _getBuyAllPrice();
        
        UIHelper.PushAnim(1.0f, buyMissingButton);

        if (Inventory.Instance.GetItemCount(Item.COINS) < price)
        {
            ShopController.Show("inapp_currency", string.Empty);
            return;
        }

        SoundController.Instance.PlaySound(Sounds.BUY_BUTTON_CLICK);

        Inventory.Instance.RemoveItem(Item.COINS, price);
        Ixrarex.Instance.CoinsSpent("wildcard", price);

        // Runs while the bought ranks are still missing, so their slots are showing when the open
        // and hide animation below plays on each one.
        _updateUI();

        // Covers Wildcard2 up to but not including Joker, so a missing joker is never granted by
        // the bundle.
        for (var wildcard = EPowerup.Wildcard2; wildcard < EPowerup.Joker; ++wildcard)
        {
            if (Inventory.Instance.GetItemCount(wildcard.ToString()) == 0)
            {
                string slot = "ui_slots/slot_" + wildcard.ToString() + "_ui";
                Transform slotUi = transform.Find(slot);
                
                WildcardSlotUiScript uiScript = slotUi.GetComponent<WildcardSlotUiScript>();

                uiScript.OpenMatrix (false);
                Inventory.Instance.AddItem(wildcard.ToString(), 1);
                uiScript.HideMatrix (0.5f);
                _openedSlot = null;
                SoundController.Instance.PlaySound(Sounds.WILDCARD_LABEL_SHOW);
            }
        }
        
        // Wildcard tuorial
        if (Tutorial.Instance.currentActiveStep == "wild_3")
        {
            Tutorial.Instance.StepDone();
        }
        
        // Runs after the 0.5 s matrix-hide delay so that slot states switch once the animations
        // finish. Invoke finds the method by its name string, so renaming _updateUI breaks this
        // call without a compile error.
        Invoke("_updateUI", 0.5f);
    }

    // Called when a wildcard UI panel is clicked
    public void WildcardSlotClicked(GameObject wildcardUiPanel)
    {
        RectTransform slotUI = wildcardUiPanel.transform.FindChild("slot_ui").GetComponent<RectTransform>();
        // During the tutorial, clicks on any slot except the K slot are ignored.
        if (Tutorial.Instance.IsActiveAndEnabled && slotUI.parent.gameObject.name != "slot_WildcardK_ui")
        {
            return;
        }

        WildcardSlotUiScript slotScript = wildcardUiPanel.GetComponent<WildcardSlotUiScript>();

        slotScript.OnSlotClicked();
        _openedSlot = slotScript;
        
        // The price tag is refreshed on each click so it shows the session multiplier once the
        // slot has been bought before.
        _updateWildcardPriceTag(slotScript, _getWildcardPrice(slotUI));
        
        // Wildcard tuorial
        if (Tutorial.Instance.currentActiveStep == "wild_2")
        {
            Tutorial.Instance.StepDone("wild_2");
        }
    }
    
    // Get current price of a wildcard slot (wildcards become more expensive if player has already bought wildcards of the same rank during this session)
    private int _getWildcardPrice(RectTransform slotUI)
    {
        int price = LevelPackConfig.WILDCARD_COST;
        // Regular wildcards cost four times the base after any earlier purchase of the same slot
        // this session, and the joker costs twice its base. The multiplier is applied once, so a
        // third purchase costs the same as the second.
        int priceIncrease = 4;
        // Slot identity comes from the parent panel's name, for example "slot_Joker_ui"; the same
        // name is the key in sessionBuyList.
        string slotName = slotUI.parent.gameObject.name;

        bool bought = false;
        if (slotUI.parent.gameObject.name == "slot_Joker_ui")
        {
            priceIncrease = 2;
            price = LevelPackConfig.WILDCARD_JOKER_COST;
        }

        if (sessionBuyList.TryGetValue(slotName, out bought))
        {
            price *= priceIncrease;
        }
        return price;
    }

    private void _updateWildcardPriceTag(WildcardSlotUiScript slotScript, int price)
    {
        // Expects a "group/cost_label" child under the slot's priceLabel transform, with a Text
        // component.
        Text priceLabel = slotScript.priceLabel.Find("group/cost_label").GetComponent<Text>();
        priceLabel.text = price.ToString();
    }

    // Try to buy a wildcard of a given type
    public void BuyWildcard(RectTransform slotUI)
    {
        // Does player have enough for it?
        WildcardSlotUiScript uiScript = slotUI.parent.GetComponent<WildcardSlotUiScript>();
        // The price is read before the slot is recorded in sessionBuyList, so this purchase is
        // charged at the old rate and only later ones pay more.
        int price = _getWildcardPrice(slotUI);

        int playerCoins = Inventory.Instance.GetItemCount(Item.COINS);
        if (playerCoins >= price)
        {
            SoundController.Instance.PlaySound(Sounds.BUY_BUTTON_CLICK);

            // Recorded before the coins are removed; from here on, _getWildcardPrice applies the
            // multiplier for this slot.
            sessionBuyList [slotUI.parent.gameObject.name] = true;
            if (slotUI.parent.gameObject.name == "slot_Joker_ui")
            {
                Ixrarex.Instance.CoinsSpent("joker", price);
            }
            else
            {
                Ixrarex.Instance.CoinsSpent("wildcard", price);
            }

            Inventory.Instance.RemoveItem(Item.COINS, price);
            Inventory.Instance.AddItem(uiScript.MatrixRank.ToString(), 1);
            uiScript.HideMatrix (0.25f);
            _openedSlot = null;
            

            _setWildcardState(uiScript.MatrixRank, true);
            GameKeeper.Instance.Hud.UpdateUI();
            // The game state is saved after the coin removal and the card grant, so the saved
            // state holds both.
            SessionData.Instance.SaveGameState();
            _updateUI();
            
            // Wildcard tuorial
            if (Tutorial.Instance.currentActiveStep == "wild_3")
            {
                Tutorial.Instance.StepDone("wild_3");
            }
        }
        else
        {
            // Not enough money, show store
            ShopController.Show("inapp_currency", string.Empty);
        }
    }

    
    // Helper functions to managage wildcard objects
    private string _getWildcardObjectName(EPowerup wildcard)
    {
        // Maps a rank to its card object's path under the box. The enum order places Wildcard2 to
        // Wildcard5 on row 3, Wildcard6 to Wildcard10 on row 2 and J to A on row 1, with the joker
        // at the top level.
        if (wildcard == EPowerup.Joker)
        {
            return "card_" + wildcard.ToString();
        }
        else if (wildcard < EPowerup.Wildcard6)
        {
            return "cards_row_3/card_" + wildcard.ToString();
        }
        else if (wildcard < EPowerup.WildcardJ)
        {
            return "cards_row_2/card_" + wildcard.ToString();
        }
        else
        {
            return "cards_row_1/card_" + wildcard.ToString();
        }
    }

    // Enable the wildcard card and show the box asking player to select a wildcard.
    private void _setWildcardState(EPowerup wildcard, bool enabled)
    {
        string name = _getWildcardObjectName(wildcard);
        transform.Find(name).gameObject.SetActive(enabled);
        // The card object and the buy slot are mutually exclusive: an owned rank shows its card,
        // and a missing one shows its buy slot.
        transform.Find("ui_slots/slot_" + wildcard.ToString()).gameObject.SetActive(!enabled);
    }

    // Debug button functions
    public void _updateBalance()
    {
        Ixrarex.Instance.CoinsPurchased(500);
        Inventory.Instance.AddItem(Item.COINS, 500);
    }

    public void WildcardPicked(GameObject wildcardObject)
    {
        // Ignored while another wildcard is already selected and not yet used.
        if (GameKeeper.Instance.SelectedWildcard != EPowerup.None)
        {
            return;
        }

        // Close is re-enabled before the tutorial check, so it stays re-enabled even when that
        // check then returns.
        disableClose = false;
        
        SoundController.Instance.PlaySound(Sounds.WILDCARD_SELECTED);

        // The card object name must be "card_" followed by an exact EPowerup name; Enum.Parse
        // throws on any other name.
        string wildcardName = wildcardObject.name.Substring("card_".Length);
        EPowerup type = (EPowerup)Enum.Parse(typeof(EPowerup), wildcardName);

        if (Tutorial.Instance.IsActiveAndEnabled && type != EPowerup.WildcardK)
        {
            return;
        }

        Inventory.Instance.RemoveItem(wildcardName, 1);

        wildcardObject.SetActive(false);

        WildcardSlotUiScript script = transform.Find("ui_slots/slot_" + wildcardName + "_ui").GetComponent<WildcardSlotUiScript>();
        script.CloseMatrix();
        // HideBox runs after disableClose was cleared above, so a box locked by the tutorial can
        // close here.
        HideBox();

        FloatingWildcardScript floatingWildcard = GameKeeper.Instance.Hud.FloatingWildcard;
        floatingWildcard.Rank = type;
        floatingWildcard.Show();
        
        // Wildcard tuorial
        if (Tutorial.Instance.currentActiveStep == "wild_4")
        {
            Tutorial.Instance.StepDone("wild_4");
        }
    }

    // Sets a deeper hierarchy node to a target position, and makes sure its siblings are positioned appropriately
    public void _moveInHierarchy(Transform t, int delta)
    {
        int oldPosition = t.GetSiblingIndex();

        // Shifts the node by delta sibling positions; a negative delta moves it earlier, so it
        // draws beneath the siblings it passes.
        t.SetSiblingIndex(oldPosition + delta);
    }
    
    // Create a card matrix holding cards ranked from "matrixRank" down to 2.
    private void _createCardMatrix(float x, float y, EPowerup matrixRank, int delta)
    {
        // (x, y) is passed as a world position, but SetParent with worldPositionStays false keeps
        // those values as the local position under the box.
        GameObject panel = Instantiate(cardMatrixPrefab, new Vector3(x,y,0), Quaternion.identity);
        panel.name = "matrix_" + matrixRank.ToString();

        CardMatrixScript script = panel.GetComponent<CardMatrixScript>();
        script.SetMatrixRank(matrixRank);

        // Set correct parent relation and position in group
        RectTransform panelRT = panel.GetComponent<RectTransform>();
        panelRT.localScale = Vector3.one;

        Transform matrixTransform = panel.transform;
        // Reparenting makes the panel the last child, and the delta move below then pulls it back
        // behind the UI created before it.
        matrixTransform.SetParent(transform, false);

        // In-hierarchy ordering is important. Siblings which are "higher" in the hierarchy appear above others.
        _moveInHierarchy(matrixTransform, delta);

        // Also create-store animation parameters
        Transform baseTransform = matrixTransform.FindChild("base");
        float outY = baseTransform.localPosition.y;
        float inY = outY - 135;

        cardMatrices.Add(new CardMatrixInfo{ BaseTransform = baseTransform, Script = script, OutY = outY, InY = inY });
    }

    // Play "hide" animations for card matrices
    private void _hideWildcards()
    {
        for (int i = 0; i < cardMatrices.Count; i++)
        {
            Transform baseTransform = cardMatrices[i].BaseTransform;

            // Start far out
            Vector3 localPos = baseTransform.localPosition;
            // The base is snapped to OutY first, so the slide always starts from the same point
            // even if an earlier tween left it elsewhere.
            localPos.y = cardMatrices[i].OutY;
            baseTransform.localPosition = localPos;

            LeanTween.moveLocalY(baseTransform.gameObject, cardMatrices[i].InY, 0.5f).setEase(LeanTweenType.easeInOutExpo);
        }
    }

    // Creates card matrix objects
    private void _setupCardMatrices()
    {
        // The joker matrix sits alone at the left of the middle row and is moved back 4 sibling
        // positions.
        _createCardMatrix(-465f, 130f, EPowerup.Joker, -4);

        int delta = -10;
        int padding = 169;
        // Top row: A, K, Q, J at y 300, 169 units apart starting at x −80, each moved back 10
        // siblings.
        float x = -80;
        float y = 300;
        _createCardMatrix(x , y, EPowerup.WildcardA, delta);
        _createCardMatrix(x + padding , y, EPowerup.WildcardK, delta );
        _createCardMatrix(x + padding*2 , y, EPowerup.WildcardQ, delta );
        _createCardMatrix(x + padding*3 , y, EPowerup.WildcardJ, delta );
        
        delta = -8;
        padding = 172;
        // Middle row: 10 down to 6 at y 130, 172 units apart starting at x −169, each moved back 8
        // siblings.
        x = -169;
        y = 130;
        _createCardMatrix( x, y, EPowerup.Wildcard10, delta);
        _createCardMatrix( x + padding, y, EPowerup.Wildcard9, delta);
        _createCardMatrix( x + padding*2, y, EPowerup.Wildcard8, delta);
        _createCardMatrix( x + padding*3, y, EPowerup.Wildcard7, delta);
        _createCardMatrix( x + padding*4, y, EPowerup.Wildcard6, delta);
        
        delta = -6;
        padding = 176;
        // Bottom row: 5 down to 2 at y −40, 176 units apart starting at x −84, each moved back 6
        // siblings.
        x = -84;
        y = -40;
        _createCardMatrix( x, y, EPowerup.Wildcard5, delta);
        _createCardMatrix( x + padding, y, EPowerup.Wildcard4, delta);
        _createCardMatrix( x + padding*2, y, EPowerup.Wildcard3, delta);
        _createCardMatrix( x + padding*3, y, EPowerup.Wildcard2, delta);

        // Runs once every matrix is in cardMatrices, so all of them slide in together.
        _hideWildcards();

        boxReferencesInitialized = true;
    }
}
