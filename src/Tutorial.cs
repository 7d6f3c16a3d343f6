/*
 * Drives a scripted, step-by-step tutorial over the card game. A persistent singleton receives
 * step ids through RunStep, and each id's case points arrows at cards or HUD items, shows
 * localized text boxes, locks input on other cards and stores the id that should follow in
 * nextStepRequestId. Game code then calls StepDone, which undoes the per-card locks, records the
 * finished id in completedSteps, fades out the step's GUI and runs the requested next step, so
 * steps chain until one sets no follow-up or stops the chain. continueTutorial gates that
 * chaining, active and baseTutorialActive gate which ids may start, and sequenceRank carries a
 * rank from step 10 through step 14. Only the no-more-moves ids survive saving and restoring;
 * other completed steps are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;


/// <summary>
/// This handles the interactive tutorial.
/// </summary>
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// The lists are built here. baseTutorial holds the ids refused while baseTutorialActive is
    /// false. noMoreMoves holds the ids that ClearProgress keeps and that SaveProgress writes.
    /// sequenceRank starts at Ace until step 10 overwrites it.
    /// </summary>
    public Tutorial()
    {
        completedSteps = new List<string>();
        baseTutorial   = new List<string>
        {
            "1",
            "4", "6", "7", "7a", "8",
            "9", "10", "11", "12", "13", "14"
        };
        noMoreMoves = new List<string>
        {
            "noMoreMoves",
            "noMoreMoves2",
            "noMoreMovesEnd"
        };
        active = true;
        baseTutorialActive = true;
        sequenceRank = Card.ERank.Ace;
    }
 
    /// <summary>
    /// Selects which text-box prefab ShowText loads; Normal takes the default prefab.
    /// </summary>
    public enum EFrameType
    {
        Normal,
        Deck,
        Powerup
    }


    #region public members

    /// <summary>
    /// Set by the first Awake; any later instance destroys its own object.
    /// </summary>
    public static Tutorial Instance;
    /// <summary>
    /// Id of the step last started by RunStep. StepDone and ClearProgress reset it to empty, and
    /// IsActiveAndEnabled and SetTutorialLayerActive test it.
    /// </summary>
    public string          currentActiveStep;
    /// <summary>
    /// The step StepDone runs next. RunStep empties it before the case runs, so a case that sets
    /// nothing ends the chain.
    /// </summary>
    public string          nextStepRequestId;
    #endregion

    #region public methods


    /// <summary>
    /// Destroy tutorial GUI when the tutorial is disabled.
    /// </summary>
    void OnDisable()
    {
        // With true, ClearGUI destroys the whole holder object at once instead of fading out its
        // children one by one.
        ClearGUI(true);
    }


    /// <summary>
    /// Locked cards belong to the previous scene's deck, so the list of cards left open for the
    /// step, and the unlock owed after it, are dropped on every scene load.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        unlockedCardsForStep.Clear();
        unlockCardsAfterStep = false;
    }
    

    /// <summary>
    /// Gets whether tutorial is active and enabled.
    /// </summary>
    /// <value><c>true</c> if this instance is active and enabled; otherwise, <c>false</c>.</value>
    public bool IsActiveAndEnabled
    {
        // True while a chain of steps is running, except while the noMoreMoves step itself is the
        // current one.
        get { return currentActiveStep != "noMoreMoves" && continueTutorial; }
    }


    void Awake()
    {
        // The first instance persists across scene loads, takes its first child as the holder for
        // all arrows and text boxes, and loads saved steps. Any other instance removes its own
        // object.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            // The holder must be child 0 of this object; every ShowText and ShowPointingArrow call
            // parents to it.
            GUIHolder = gameObject.transform.GetChild(0).gameObject;
            _restoreProgress();
        }
        else if (Instance != this)
        {
            DestroyObject(gameObject);
        }
    }


    /// <summary>
    /// Shows the cards of the current step again when the player touches somewhere else.
    /// </summary>
    void Update()
    {
        // Runs only while playing, while some cards are left open for a step, and on a touch.
        // Touching a step card's holder collider, or the pause or bank button, counts as a hit
        // when that card is face up. Otherwise every open card plays its Missed cue again.
        if (GameKeeper.Instance && GameKeeper.Instance.IsPlaying && unlockedCardsForStep.Count > 0 && InputHelper.IsSomethingTouched())
        {
            bool showMissed = true;
            Collider2D pauseCollider = GameKeeper.Instance.Hud.pauseButton.GetComponent<Collider2D>();
            Collider2D bankCollider  = GameKeeper.Instance.Hud.bankButton.GetComponent<Collider2D>();
            List<Collider2D> touched = new List<Collider2D>(InputHelper.WhatITouched(Input.mousePosition));

            foreach (Card card in unlockedCardsForStep)
            {
                // The pause and bank tests sit inside the card loop, so a touch on those buttons
                // still replays the cue when every open card is back facing.
                if (touched.Contains(card.transform.parent.GetComponent<Collider2D>()) || touched.Contains(pauseCollider) || touched.Contains(bankCollider))
                {
                    if (!card.IsBackFacing)
                    {
                        showMissed = false;
                        break;
                    }
                }
            }

            if (showMissed)
            {
                unlockedCardsForStep.ForEach(c => c.Missed());
            }
        }
    }


    /// <summary>
    /// Run tutorial step with the given id.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="param">Parameters.</param>
    public void RunStep(string id, object[] param = null)
    {
        // An id already in completedSteps never starts again. StepDone never records step 4, so
        // that step can repeat.
        if (completedSteps.Contains(id) || !active)
        {
            return;
        }

        // if base tutorial is not active, do not run steps in it
        if (!baseTutorialActive && baseTutorial.Contains(id))
        {
            return;
        }

        // destroy any tutorial GUI elements left from previous step
        ClearGUI();

        // The holder may have been hidden by SetTutorialLayerActive, so it is shown again before
        // new GUI is added to it.
        GUIHolder.SetActive(true);

        currentActiveStep = id;
        nextStepRequestId = string.Empty;

        // Stays true until StepDone clears it.
        stepActive = true;

        GameKeeper gkRef = GameKeeper.Instance;

        switch (id)
        {
            #region step 1

            // Opens the base chain. It enables StepDone chaining, locks HUD input, then marks a
            // pair of Tens found without searching the deck.
            case "1":
                continueTutorial = true;
                gkRef.Hud.LockHUD(buttonsActive:false);

                _findAndShowPair(Card.ERank.Ten, includeDeckInSearch:false);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_1"),
                         new Vector3(2.5f, 3.8f, 0f), false);

                nextStepRequestId = "4";
                break;

            #endregion

            #region step 4

            // Step 4 can run more than once because StepDone skips recording it.
            case "4":
                _pointPlayerToDeck();
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_2"),
                         new Vector3(0f, -1f, 0f), false);

                nextStepRequestId = "6";
                break;

            #endregion

            #region step 6

            case "6":
                Card card1 = null, card2 = null;
                // Looks for a pair for the rank of the deck's top card. Only card1 gets an arrow;
                // card2 just plays its Missed cue, and a second arrow points at the first card
                // holder.
                gkRef.FindPair(gkRef.Deck.Holder.TopCard.Rank, true, out card1, out card2);
                _indicateCardWithAnArrow(card1);
                card2.Missed(); // show, but no arrow
                ShowPointingArrow(gkRef.CardHolders[0].WorldPosition, -45f);
                _lockCardsExceptPair(card1, card2);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_3"),
                         new Vector3(1f, 0f, 0f), false);

                nextStepRequestId = "7";
                break;

            #endregion

            #region step 7

            // Same GUI as step 4, but it is recorded when done and leads to 7a.
            case "7":
                _pointPlayerToDeck();
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_2"),
                         new Vector3(0f, -1f, 0f), false);

                nextStepRequestId = "7a";
                break;

            #endregion

            #region step 7a

            case "7a":
                // Delays the deck pointer by 0.1 s. Invoke finds the method by its name string, so
                // renaming _pointPlayerToDeck breaks this call without a compile error.
                Invoke("_pointPlayerToDeck", 0.1f);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_4"),
                         new Vector3(0f, -1f, 0f), false);

                nextStepRequestId = "8";
                break;

            #endregion

            #region step 8

            case "8":
                // The GUI appears after 0.5 s, and _runStep8 sets the follow-up to step 9 only
                // then. Until that moment nextStepRequestId is still empty, so a StepDone in that
                // gap runs no next step.
                Invoke("_runStep8", 0.5f);
                break;

            #endregion

            #region step 9

            case "9":
                // Step 8 is recorded here if it is not yet; directly, as StepDone would also clear
                // step 9 as the current step, which would then record an empty id.
                if (!IsStepCompleted("8"))
                {
                    completedSteps.Add("8");
                }
                _pointPlayerToDeck();
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_6"),
                         new Vector3(0f, -1f, 0f), false);

                nextStepRequestId = "10";
                break;

            #endregion

            #region step 10

            case "10":
                // sequenceRank is taken from the deck's top card here. Steps 11, 12 and 13 each
                // add one and step 14 subtracts one, counted by the enum's underlying value: from
                // rank r they search r+1, r+2, r+3, then r+2.
                gkRef.FindPair((sequenceRank = gkRef.Deck.Holder.TopCard.Rank), true, out card1,
                                            out card2);
                _indicateCardWithAnArrow(card1);
                card2.Missed();
                ShowPointingArrow(gkRef.CardHolders[0].WorldPosition, -45f);
                _lockCardsExceptPair(card1, card2);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_7"),
                         _getTextBoxPosition(card1.transform.position, card2.transform.position), false);

                nextStepRequestId = "11";
                break;

            #endregion

            #region step 11

            case "11":
                // Of the later sequence steps, only this one includes the deck in the pair search.
                _findAndShowPair(sequenceRank = sequenceRank + 1, true);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_8"), new Vector3(3.75f, -1.25f, 0f), false);

                nextStepRequestId = "12";
                break;

            #endregion

            #region step 12

            case "12":
                _findAndShowPair(sequenceRank = sequenceRank + 1, false);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_9"), new Vector3(4.8f, 3.6f), false);

                nextStepRequestId = "13";
                break;

            #endregion

            #region step 13

            case "13":
                _findAndShowPair(sequenceRank = sequenceRank + 1, false);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_10"), new Vector3(2.3f, 1f, 0f), false);

                nextStepRequestId = "14";
                break;

            #endregion

            #region step 14

            case "14":
                _findAndShowPair(sequenceRank = sequenceRank - 1, false);
                ShowText(EFrameType.Normal, Language.GetString("tutorial_text_11"), new Vector3(1.75f, 0.2f, 0f), false);

                nextStepRequestId = "wild_1";
                break;
            #endregion

            #region wildcards 1

            case "wild_1":
                Inventory inventoryRef = Inventory.Instance;
                int wildCardCount      = inventoryRef.GetItemCount(EPowerup.WildcardK);

                // With no WildcardK and fewer coins than WILDCARD_COST, the wildcard steps are
                // skipped. StepDone with an empty id records wild_1 itself and then runs freeGame.
                if (wildCardCount <= 0 && inventoryRef.GetItemCount(Item.COINS) < LevelPackConfig.WILDCARD_COST)
                {
                    nextStepRequestId = "freeGame";
                    StepDone(string.Empty);
                }
                else
                {
                    // Cards are locked all at once here, not through the per-card counters, so
                    // StepDone has nothing to undo. wild_5 unlocks them.
                    gkRef.LockCardsInput();

                    gkRef.Hud.HighlightWildcards();

                    gkRef.Hud.UnlockWildcards();

                    // point to wildcards box (coins icon and wildcard icon)
                    ShowPointingArrow(gkRef.Hud.WildcardsGlow.transform.position, 45f);

                    ShowText(EFrameType.Normal, Language.GetString("tutorial_wildcards_1"),
                     new Vector3(2.65f, -1.9f, 0f), false);

                    nextStepRequestId = "wild_2";
                }
                break;

            #endregion

            #region wildcards 2

            case "wild_2":
                GameObject wildcardBox = gkRef.Hud.wildcardBox;

                // Owning a WildcardK already skips the buying step wild_3 and goes straight to
                // wild_4.
                if (Inventory.Instance.GetItemCount(EPowerup.WildcardK) > 0)
                {
                    nextStepRequestId = "wild_4";
                    StepDone(string.Empty);
                }
                else
                {
                    ShowText(EFrameType.Normal, Language.GetString("tutorial_wildcards_2"),
                             new Vector3(0.95f, 0.5f, 5f),tapToClose:false,zIndexCorrection:true);

                    // set another pointer to wildcard pot
                    GameObject arrow2 = ShowPointingArrow(wildcardBox.transform.FindChild("cards_row_1/card_WildcardK").position,-45f);
                    arrow2.transform.position = new Vector3(arrow2.transform.position.x, arrow2.transform.position.y, 15f); // bring it infront of dark tab

                    nextStepRequestId = "wild_3";
                }

                // disable the "buy missing with coins" button on wildcard box
                wildcardBox.transform.FindChild("interface/buy_missing_button").GetComponent<UnityEngine.UI.Button>().enabled = false;

                // These lines run on both branches. On the skip branch they run after StepDone has
                // already started wild_4.
                wildcardBox.GetComponent<WildcardBoxScript>().BlockSlotsForTutorial();

                gkRef.Hud.UnlitWildcards();
                
                break;

            #endregion

            #region wildcards 3

            case "wild_3":
                GameObject wildcardBox3 = gkRef.Hud.wildcardBox;

                // The buy-missing button is enabled here so the player can buy the wildcard.
                // wild_4 disables it again and freeGame enables it for good.
                _setWildcardBuyMissingEnabled(true);

                _showWildcardK();

                // point to buy missing button
                GameObject arrow3 = ShowPointingArrow(wildcardBox3.transform.FindChild("interface/buy_missing_button").position,135f);
                Vector3 arrow3Pos = arrow3.transform.position;
                // Placed 2 units below the button and at z 15, like the other arrows inside the
                // wildcard box.
                arrow3.transform.position = new Vector3(arrow3Pos.x, arrow3Pos.y - 2f, 15f);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_wildcards_3"),
                         new Vector3(0.95f, 0.5f, 5f),tapToClose:false,zIndexCorrection:true);

                nextStepRequestId = "wild_4";
                break;

            #endregion

            #region wildcards 4

            case "wild_4":
                _setWildcardBuyMissingEnabled(false);

                _showWildcardK();

                ShowText(EFrameType.Normal, Language.GetString("tutorial_wildcards_4"),
                         new Vector3(0.95f, 0.5f, 5f),tapToClose:false,zIndexCorrection:true);

                nextStepRequestId = "wild_5";
                break;

            #endregion

            #region wildcards 5

            case "wild_5":
                gkRef.Hud.HideWildcardBox();

                // now highlight a king as wildcard is used in shiomi
                Card Kcard =
                    gkRef.Deck.Cards.Find(c => !c.IsInDeck && !c.IsLock && c.IsOnTop() && c.Rank == Card.ERank.King);

                ShowPointingArrow(Kcard.transform.position,-45f);

                gkRef.Hud.LockHUD(buttonsActive:false);
                // Undoes the input lock applied as a whole in wild_1.
                gkRef.UnlockCardsInput();

                ShowText(EFrameType.Normal, Language.GetString("tutorial_wildcards_5"),
                         new Vector3(-2f, 0f, 5f), false);

                nextStepRequestId = "freeGame";
                break;

                #endregion

            #region wildcards end

            case "freeGame":
                // Ends the chain. With continueTutorial false, later StepDone calls return at
                // once, so this id itself is never recorded. The wildcard box and the HUD are then
                // fully unlocked.
                continueTutorial = false;

                GameObject wildcardBox5 = gkRef.Hud.wildcardBox;

                _setWildcardBuyMissingEnabled(true);

                wildcardBox5.GetComponent<WildcardBoxScript>().UnlockSlots();

                gkRef.Hud.UnlockHUD(true);
                break;

            #endregion

            #region singleKey

            case "singleKey":
                // Opens a separate chain for lock-and-key levels by enabling StepDone chaining
                // again.
                continueTutorial = true;
                gkRef.Hud.LockHUD(buttonsActive:false);

                Card lockCard, keyCard;
                // Returns the last key and the last lock in deck order; either may be null.
                _findLockAndKey(out lockCard, out keyCard);

                _indicateCardWithAnArrow(keyCard);
                _lockCardsExcept(keyCard);

                // The circle marks the lock, while the arrow with the Missed cue marks the key.
                ShowPointingArrow(lockCard.transform.position, 0f, circle:true);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_single_key"),
                         new Vector3(-2f, 1f, 0f), false);

                nextStepRequestId = "singleKeyPowerup";
                break;

            #endregion

            #region singleKeyPowerup

            case "singleKeyPowerup":
                // Takes the first card in deck order that carries any powerup.
                Card powerupCard = gkRef.Deck.Cards.Find(c => c.Powerup != EPowerup.None);
                _lockCardsExcept(powerupCard);

                _indicateCardWithAnArrow(powerupCard);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_goldcard_1"),
                         new Vector3(-2f, 1f, 0f), false);

                nextStepRequestId = "keysDone";
                break;

            #endregion

            #region multiKey1

            case "multiKey":
                continueTutorial = true;
                gkRef.Hud.LockHUD(buttonsActive:false);

                List<Card> cards = gkRef.Deck.Cards;
                // Circles every locked card that is on top before marking the Ace pair.
                for (int i = 0; i < cards.Count; i++)
                {
                    if (cards[i].IsOnTop() && cards[i].IsLock)
                    {
                        ShowPointingArrow(cards[i].transform.position, -45f, circle:true);
                    }
                }

                Card key1, key2;

                // With bothKeys true, both Aces found must be key cards.
                _findPairWithKey(Card.ERank.Ace, out key1, out key2, true);
                _lockCardsExceptPair(key1, key2);
                _indicateCardWithAnArrow(key1);
                _indicateCardWithAnArrow(key2);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_multi_key_1"),
                         new Vector3(1.25f, 3.25f), false);

                nextStepRequestId = "multiKey2";
                break;

            #endregion

            #region multiKey2

            case "multiKey2":
                Card key3, key4;

                // Here any two Eights that are on top and outside the deck qualify, key or not.
                _findPairWithKey(Card.ERank.Eight, out key3, out key4, false);
                _lockCardsExceptPair(key3, key4);
                _indicateCardWithAnArrow(key3);
                _indicateCardWithAnArrow(key4);

                ShowText(EFrameType.Normal, Language.GetString("tutorial_multi_key_2"),
                         new Vector3(.5f, 3f), false);

                nextStepRequestId = "keysDone";
                break;

            #endregion

            #region multiKey end

            case "keysDone":
                // Closes the key chain the same way freeGame closes the base chain.
                continueTutorial = false;

                gkRef.Hud.UnlockHUD(true);
                break;

            #endregion

            #region noMoreMoves

            case "noMoreMoves":
                // Reopens chaining so that StepDone on this step advances to noMoreMovesEnd.
                continueTutorial = true;

                gkRef.LockCardsInput();
                // All card input is locked, not through the per-card counters, so StepDone has no
                // counts to undo; noMoreMovesEnd unlocks it.
                gkRef.Hud.undoButton.IsButtonDisabled = true;

                // The three localized lines share one frame, and tapToClose false keeps it open
                // until the step ends.
                ShowText(EFrameType.Normal, Language.GetString("tutorial_no_more_moves_1") + "\n" +
                         Language.GetString("tutorial_no_more_moves_2") + "\n" + Language.GetString("tutorial_no_more_moves_3"),
                         new Vector3(0f, 2.8f, 0f), tapToClose:false, zIndexCorrection:false);

                // shuffle
                Vector3 shufflePos   = gkRef.Hud.shuffleButton.transform.position;
                // The height of this label becomes the shared row for the deck and wildcard
                // labels. The shuffle arrow's height is reused for the wildcard arrow, so the
                // labels and arrows line up.
                GameObject shuffleTxt = ShowText(EFrameType.Powerup, Language.GetString("tutorial_shuffle"),
                                                    shufflePos + new Vector3(-1.5f, 3f, 0f), false);
                Vector3 textPos       = shuffleTxt.transform.position;
                GameObject shuffleArrow = ShowPointingArrow(shufflePos, 45f);

                // deck
                Vector3 deckPos       = gkRef.Hud.deckRestoreButton.transform.position;
                // When the table can still be continued, the deck button gets a Powerup label and
                // a plain arrow. Otherwise a Deck frame adds the unavailable note and the arrow is
                // drawn with a circle.
                if (GameKeeper.Instance.TableState == GameKeeper.ETableState.Continuable)
                {
                    GameObject deckTxt = ShowText(EFrameType.Powerup, Language.GetString("tutorial_deckturn"),
                                                    deckPos + new Vector3(2f, 3f, 0f), false);
                    deckTxt.transform.position = new Vector3(deckTxt.transform.position.x, textPos.y,
                                                             deckTxt.transform.position.z);
                    ShowPointingArrow(deckPos, -45f);
                }
                else
                {
                    ShowText(EFrameType.Deck, Language.GetString("tutorial_deckturn") + "\n" + Language.GetString("tutorial_no_more_moves_deck_unavailable"),
                                                deckPos + new Vector3(1.5f, 3.5f, 0f), false);
                    ShowPointingArrow(deckPos, -45f, true);
                }

                // wildcard
                Vector3 wildPos     = gkRef.Hud.WildcardsGlow.transform.position;
                GameObject wildTxt  = ShowText(EFrameType.Powerup, Language.GetString("tutorial_wildcard"),
                                               wildPos + new Vector3(-2f, 3f, 0f), false);
                Vector3 wildTextPos = wildTxt.transform.position;
                wildTxt.transform.position = new Vector3(wildTextPos.x, textPos.y, wildTextPos.z);
                GameObject wildPoint = ShowPointingArrow(wildPos, 45f);
                Vector3 wildPointPos = wildPoint.transform.position;
                wildPoint.transform.position = new Vector3(wildPointPos.x, shuffleArrow.transform.position.y, wildPointPos.z);

                // Game rules - no more moves
                Vector3 rulesPos    = gkRef.Hud.noMoreMovesButton.transform.position;
                // The arrow aims 2 units below the rules button, and the label is then aligned to
                // the wildcard label's x.
                rulesPos.y         -= 2f;
                ShowPointingArrow(rulesPos, 135f);
                GameObject rulesTxt = ShowText(EFrameType.Powerup, Language.GetString("tutorial_endgame"),
                                               rulesPos + new Vector3(-3f, -1f, 0f), false);
                rulesTxt.transform.position = new Vector3(wildTxt.transform.position.x, rulesTxt.transform.position.y,
                                                          rulesTxt.transform.position.z);

                nextStepRequestId = "noMoreMovesEnd";
                break;
            #endregion

            #region noMoreMovesEnd

            case "noMoreMovesEnd":
                // Runs as the follow-up of noMoreMoves. With chaining now off, no StepDone will
                // record it, so it unlocks input and records its own id here.
                continueTutorial      = false;

                gkRef.UnlockCardsInput();
                gkRef.Hud.undoButton.IsButtonDisabled = false;

                completedSteps.Add(currentActiveStep);
                break;
            #endregion

            default:
                break;
        }
    }


    void _showTopDeckCard()
    {
        GameKeeper.Instance.UnlockDeckCardsInput();
    }


    /// <summary>
    /// Determines whether this tutorial step has been completed
    /// </summary>
    /// <returns><c>true</c> if step is completed; otherwise, <c>false</c>.</returns>
    /// <param name="id">Step id.</param>
    public bool IsStepCompleted(string id)
    {
        return completedSteps.Contains(id);
    }


    /// <summary>
    /// Destroy tutorial GUI elements
    /// </summary>
    public void ClearGUI(bool fromDestroy = false)
    {
        // Without fromDestroy, each child is detached from the holder, shrunk to zero over 0.2 s
        // and destroyed afterwards. The holder is therefore empty at once for the next step's GUI
        // while the old elements fade out.
        if (GUIHolder != null)
        {
            if (fromDestroy)
            {
                Destroy(GUIHolder.transform.gameObject);
            }
            else
            {
                List<GameObject> children = new List<GameObject>();

                // Iterates backwards because SetParent(null) removes child i from the holder,
                // which leaves indices 0 to i-1 unchanged.
                for (int i = GUIHolder.transform.childCount - 1; i >= 0; i--)
                {
                    GameObject child = GUIHolder.transform.GetChild(i).gameObject;

                    if (child != null)
                    {
                        children.Add(child);
                    }

                    child.transform.SetParent(null);

                    // A fresh vector for each child, captured by that child's tween callback; z
                    // stays 1.
                    Vector3 scale = new Vector3(1f, 1f, 1f);

                    // Shrinks from full size to 0 over 0.2 s, the same delay used before
                    // destroying them.
                    LeanTween.value(child, 1f, 0f, 0.2f).setOnUpdate((float val) =>
                        {
                            scale.x = val;
                            scale.y = val;
                            child.transform.localScale = scale;
                        });
                }

                if (children.Count > 0 && !fromDestroy)
                {
                    // destruction must happen with a delay because of closing animation
                    LeanTween.delayedCall(0.2f, _destroyGUIHolderChildren).setOnCompleteParam(children);
                }
            }
        }
    }


    /// <summary>
    /// Destroy a list of game objects removed from the GUIHolder
    /// </summary>
    /// <param name="toDestroy">To destroy.</param>
    void _destroyGUIHolderChildren(System.Object toDestroy)
    {
        // Shows the holder again if a modal window hid it, which SetTutorialLayerActive only does
        // during the no-more-moves steps.
        SetTutorialLayerActive(true);

        List<GameObject> children = (List<GameObject>)toDestroy;

        for (int i = 0; i < children.Count; i++)
        {
            // An object may already be gone when the delayed call fires, so each one is checked
            // before Destroy.
            if (children[i].gameObject != null)
            {
                Destroy(children[i].transform.gameObject);
            }
        }

        // reset GUIHolder scale
        GUIHolder.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }


    /// <summary>
    /// Mark current active step as done (if no parameters given). Otherwise mark step with given id
    /// </summary>
    /// <param name="id">Step.</param>
    public void StepDone(string id = "")
    {
        // if tutorial is not active then do not continue
        if (!continueTutorial)
        {
            return;
        }

        // Without an id, the current step is recorded. With an explicit id, that id is recorded
        // instead, but currentActiveStep is still cleared.
        string doneStep = currentActiveStep;

        if (id != string.Empty)
        {
            doneStep = id;
        }

        // Locks are undone before the next step runs, so the next step's lock call starts from the
        // counters as they were before this step.
        if (unlockCardsAfterStep)
        {
            _unlockCardsAfterStep();
            unlockCardsAfterStep = false;
        }

        if (!IsStepCompleted(doneStep) && doneStep != "4") // step 4 cannot be marked as completed, because it will need to re-occur 
        {
            completedSteps.Add(doneStep);
        }

        // Emptied before ClearGUI and before the next RunStep, which sets it again.
        currentActiveStep = string.Empty;

        ClearGUI();

        stepActive = false;

        // The call nests. A next step that calls StepDone itself (wild_1 or wild_2 on their skip
        // branches) recurses once more before this call returns.
        if (nextStepRequestId != string.Empty && nextStepRequestId != null)
        {
            RunStep(nextStepRequestId);
        }
    }


    void _endTutorial()
    {
        // Once false, RunStep refuses every id.
        active = false;
    }


    #region save/load

    /// <summary>
    /// Saves the progress.
    /// </summary>
    /// <param name="node">Node.</param>
    public void SaveProgress(JSON node)
    {
        // With the chain stopped, everything but the no-more-moves ids is also dropped from
        // memory, and currentActiveStep is cleared.
        if (!continueTutorial)
        {
            ClearProgress();
        }

        // Only a finished no-more-moves hint is saved, always as all three ids. Any other progress
        // is saved as an empty array.
        if (completedSteps.Contains("noMoreMovesEnd"))
        {
            node["stepsDone"] = noMoreMoves.ToArray();
        }
        else
        {
            node["stepsDone"] = new string[0];
        }
    }


    /// <summary>
    /// Restores the progress.
    /// </summary>
    void _restoreProgress()
    {
        // Mirrors SaveProgress: a saved noMoreMovesEnd restores the three no-more-moves ids, and
        // any other saved list gives an empty one. Without a restored player or step list, the
        // constructor's empty list stays.
        if (Player.IsPlayerRestored)
        {
            if (Player.RestoredTutorialSteps != null)
            {
                if (Player.RestoredTutorialSteps.Contains("noMoreMovesEnd"))
                {
                    completedSteps = new List<string>
                    {
                        "noMoreMoves",
                        "noMoreMoves2",
                        "noMoreMovesEnd"
                    };
                }
                else
                {
                    completedSteps = new List<string>();
                }
            }
        }
    }

    #endregion

    #endregion


    #region private members

    /// <summary>
    /// Ids in order of completion; StepDone and step 9 check Contains before adding.
    /// </summary>
    List<string> completedSteps = new List<string>();

    /// <summary>
    /// Parent of every arrow and text box; its z is the reference depth for both.
    /// </summary>
    GameObject GUIHolder;

    List<string> baseTutorial;

    List<string> noMoreMoves;

    /// <summary>
    /// Master switch checked first by RunStep.
    /// </summary>
    public bool active;

    public bool baseTutorialActive;

    Card.ERank sequenceRank;

    /// <summary>
    /// True from RunStep until StepDone.
    /// </summary>
    public bool stepActive;

    /// <summary>
    /// Set by the chain-opening steps (1, singleKey, multiKey, noMoreMoves) and cleared by
    /// freeGame, keysDone, noMoreMovesEnd and ClearProgress. While false, StepDone does nothing.
    /// </summary>
    bool continueTutorial;

    /// <summary>
    /// Set whenever a step locks cards through the counters, so StepDone knows to undo them.
    /// </summary>
    bool unlockCardsAfterStep;

    /// <summary>
    /// Cards left open for the current step. Update replays their Missed cue, and
    /// _unlockCardsAfterStep skips them.
    /// </summary>
    List<Card> unlockedCardsForStep = new List<Card>();


    /// <summary>
    /// Indicates the card with an arrow.
    /// </summary>
    /// <param name="card">Card.</param>
    void _indicateCardWithAnArrow(Card card)
    {
        card.Missed();
        ShowPointingArrow(card.transform.position, -45);
    }


    /// <summary>
    /// Locks all cards except the two given ones
    /// </summary>
    /// <param name="card1">Card.</param>
    /// <param name="card2">Card.</param>
    void _lockCardsExceptPair(Card card1, Card card2)
    {
        // Every other card gets one more lock count rather than a flag, so locks held by the game
        // itself remain when StepDone later removes one count from each card.
        List<Card> cards = GameKeeper.Instance.Deck.Cards;
                 
        cards.ForEach(c =>
            {
                if (c != card1 && c != card2)
                {
                    c.AddInputLockCount();
                }
            });

        // The pair stays in this list until StepDone, which both Update and the unlock step rely
        // on.
        unlockedCardsForStep.Add(card1);
        unlockedCardsForStep.Add(card2);

        unlockCardsAfterStep = true;
    }


    /// <summary>
    /// locks all cards except one
    /// </summary>
    /// <param name="card">Card.</param>
    void _lockCardsExcept(Card card)
    {
        List<Card> cards = GameKeeper.Instance.Deck.Cards;
                 
        cards.ForEach(c =>
            {
                if (c != card)
                {
                    c.AddInputLockCount();
                }
            });

        unlockedCardsForStep.Add(card);

        unlockCardsAfterStep = true;
    }


    /// <summary>
    /// unlocks cards locked in the meantime
    /// </summary>
    void _unlockCardsAfterStep()
    {
        List<Card> cards = GameKeeper.Instance.Deck.Cards;
                 
        // Removes one count from each card not left open, matching the count added by the lock
        // call. With 20 cards and a pair left open, 18 cards gain one count and lose it again at
        // StepDone.
        cards.ForEach(c =>
            {
                if (!unlockedCardsForStep.Contains(c))
                {
                    c.RemoveInputLockCount();
                }
            });

        unlockedCardsForStep.Clear();
    }


    /// <summary>
    /// points the player to the deck and locks all cards except the deck's top card
    /// </summary>
    void _pointPlayerToDeck()
    {
        // Only the deck's top card stays open; the arrow points at the deck restore button, not at
        // the card.
        GameKeeper gkRef = GameKeeper.Instance;
        Card topCard = gkRef.Deck.Holder.TopCard;
        _lockCardsExcept(topCard);
        ShowPointingArrow(gkRef.Hud.deckRestoreButton.transform.position,-45f);
        topCard.Missed(); // show, but no arrow
    }


    /// <summary>
    /// Runs tutorial step 8, in which player is asked to place one of two cards on pyramid so that card on deck is on sequence.
    /// </summary>
    void _runStep8()
    {
        GameKeeper gkRef = GameKeeper.Instance;

        // Takes the top cards of the first two card holders, so both holders must have one when
        // the delayed call runs.
        Card card1 = gkRef.CardHolders[0].TopCard;
        Card card2 = gkRef.CardHolders[1].TopCard;

        _indicateCardWithAnArrow(card1);
        _indicateCardWithAnArrow(card2);
        _lockCardsExceptPair(card1, card2);

        ShowText(EFrameType.Normal, Language.GetString("tutorial_text_5"),
                 new Vector3(0f, -1f, 0f), false);

        nextStepRequestId = "9";
    }


    /// <summary>
    /// Finds a pair
    /// </summary>
    /// <param name="rank">Rank.</param>
    /// <param name="includeDeckInSearch">If set to <c>true</c> include deck in search.</param>
    void _findAndShowPair(Card.ERank rank, bool includeDeckInSearch)
    {
        GameKeeper gkRef = GameKeeper.Instance;

        Card card1, card2;
        // Unlike steps 6 and 10, both cards found here get an arrow.
        gkRef.FindPair(rank, includeDeckInSearch, out card1, out card2);
                
        _indicateCardWithAnArrow(card1);
        _indicateCardWithAnArrow(card2);
        _lockCardsExceptPair(card1, card2);
    }


    /// <summary>
    /// Shows an arrow pointing to the wildcard K in wildcards GUI
    /// </summary>
    void _showWildcardK()
    {
        GameObject wildcardBox = GameKeeper.Instance.Hud.wildcardBox;
        // Aims at the WildcardK card inside the wildcard box, and z 15 brings the arrow in front
        // of the box's dark tab.
        GameObject arrow1      = ShowPointingArrow(wildcardBox.transform.FindChild("cards_row_1/card_WildcardK").position,-45f);
        arrow1.transform.position = new Vector3(arrow1.transform.position.x, arrow1.transform.position.y, 15f);
    }


    /// <summary>
    /// Sets the wildcard buy missing enabled/disabled
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    void _setWildcardBuyMissingEnabled(bool enabled)
    {
        GameObject wildcardBox = GameKeeper.Instance.Hud.wildcardBox;
        wildcardBox.transform.FindChild("interface/buy_missing_button").GetComponent<UnityEngine.UI.Button>().enabled = enabled;
    }


    /// <summary>
    /// Finds a lock and key card on the pyramid deck
    /// </summary>
    /// <param name="lockCard">Lock card.</param>
    /// <param name="keyCard">Key card.</param>
    void _findLockAndKey(out Card lockCard, out Card keyCard)
    {
        lockCard = null;
        keyCard = null;

        List<Card> cards = GameKeeper.Instance.Deck.Cards;

        // Scans every deck card, and each later match overwrites the earlier one. The last key and
        // the last lock in list order win, and either stays null when there is no match.
        foreach (var card in cards)
        {
            if (card.Lock != null)
            {
                if (card.Lock.IsKey)
                {
                    keyCard  = card;
                }
                else
                {
                    lockCard = card;
                }
            }
        }
    }


    /// <summary>
    /// Finds a pair of top cards of the given rank. If bothKeys is set, both of them must be keys
    /// </summary>
    /// <param name="rank">Rank.</param>
    /// <param name="key1">Key1.</param>
    /// <param name="key2">Key2.</param>
    /// <param name="bothKeys">If set to <c>true</c> both keys.</param>
    void _findPairWithKey(Card.ERank rank, out Card key1, out Card key2, bool bothKeys)
    {
        key1 = null;
        key2 = null;

        // Starts as two nulls that matches fill in order, then copies them to the out parameters.
        // A missing match leaves null.
        Card[] keys = { key1, key2 };

        List<Card> cards = GameKeeper.Instance.Deck.Cards;

        bool atLeastOneKey = false;
        
        int i = 0, j = 0;
        for (; i < cards.Count; i++)
        {
            Card card = cards[i];
            // With bothKeys, only key cards qualify, so both results are keys. Without it, any
            // card of the rank that is on top and outside the deck qualifies.
            bool lockCardCondition = bothKeys ? card.IsKey : true;
            if (j > 0 && !atLeastOneKey && bothKeys)
            {
                lockCardCondition = card.IsKey;
            }

            if (card.Rank == rank && card.IsOnTop() && !card.IsInDeck && (lockCardCondition))
            {
                keys[j++] = card;
                if (card.IsKey)
                {
                    atLeastOneKey = true;
                }
                // Stops at the second match: with three qualifying cards, the first two in list
                // order are returned.
                if (j == 2)
                {
                    break;
                }
            }
        }

        key1 = keys[0];
        key2 = keys[1];
    }

    #endregion


    #region public GUI related methods

    /// <summary>
    /// Shows the pointing arrow.
    /// </summary>
    /// <returns>The pointing arrow.</returns>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rot.</param>
    /// <param name="circle">If set to <c>true</c> draw circle.</param>
    public GameObject ShowPointingArrow(Vector3 pos, float rot, bool circle = false, float scale = 1f)
    {
        // Loads the prefab from Resources on each call, aims it, parents it to the holder and sets
        // its z 27.5 below the holder's. Callers that set z afterwards, such as the wildcard-box
        // arrows, override this depth.
        GameObject arrow = GameObject.Instantiate(Resources.Load("Tutorial/PointingArrow")) as GameObject;
        arrow.GetComponent<PointingArrow>().Point(pos, rot, circle, scale);
        arrow.transform.SetParent(GUIHolder.transform);

        // now layer arrow in front of the GUIHolder
        arrow.transform.position = new Vector3(arrow.transform.position.x, arrow.transform.position.y,
                                               GUIHolder.transform.position.z - 27.5f);

        return arrow;
    }


    /// <summary>
    /// Shows the text.
    /// </summary>
    /// <returns>Tutorial frame gameObject</returns>
    /// <param name="text">Text.</param>
    /// <param name="pos">Position.</param>
    public GameObject ShowText(EFrameType frame, string text, Vector3 pos, bool tapToClose = true, bool zIndexCorrection = false)
    {
        GameObject textBox = null;

        switch (frame)
        {
            case EFrameType.Deck:
            {
                textBox = GameObject.Instantiate(Resources.Load("Tutorial/TextBoxDeck")) as GameObject;
            }
                break;
            case EFrameType.Powerup:
            {
                textBox = GameObject.Instantiate(Resources.Load("Tutorial/TextBoxPowerup")) as GameObject;
            }
                break;
            default:
            {
                textBox = GameObject.Instantiate(Resources.Load("Tutorial/TextBox")) as GameObject;
            }
                break;
        }

        // With zIndexCorrection, the z from pos is kept, so the wildcard texts stay at z 5.
        // Otherwise z is set to the holder's z.
        textBox.GetComponent<TextBox>().ShowText(text, tapToClose);
        textBox.transform.SetParent(GUIHolder.transform);
        textBox.transform.position = pos;
        if (!zIndexCorrection)
        {
            textBox.transform.position = new Vector3(textBox.transform.position.x, textBox.transform.position.y, GUIHolder.transform.position.z);            
        }

        return textBox;
    }


    /// <summary>
    /// Sets tutorial layer active/inactive (used for modal windows where nothing can be clickable except the windows)
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    public void SetTutorialLayerActive(bool isActive)
    {
        // Has an effect only during the two no-more-moves steps; at any other time the call is
        // ignored.
        if (currentActiveStep == "noMoreMoves" || currentActiveStep == "noMoreMovesEnd")
        {
            GUIHolder.SetActive(isActive);
        }
    }


    public void ClearProgress()
    {
        // Iterates backwards so that RemoveAt does not skip entries. Only the no-more-moves ids
        // survive, and the chain is stopped.
        for (int i = completedSteps.Count - 1; i >= 0; i--)
        {
            if (!noMoreMoves.Contains(completedSteps[i]))
            {
                completedSteps.RemoveAt(i);
            }
        }

        currentActiveStep = string.Empty;
        continueTutorial = false;
    }

    #endregion


    #region tutorial position

    /// <summary>
    /// Gets the text box position.
    /// </summary>
    /// <returns>The text box position.</returns>
    /// <param name="pos">Position.</param>
    /// <param name="pos2">Position 2.</param>
    Vector3 _getTextBoxPosition(Vector3 pos, Vector3 pos2)
    {
        // Starts at the midpoint of the two cards, shifts 6 units toward the other side of x 0,
        // lifts 3 units, then caps the viewport height at 0.8. For cards at x 2 and x 4 with y 0,
        // the midpoint is (3, 0) and the result is (-3, 3) unless capped.
        Vector3 v = Vector3.Lerp(pos, pos2, 0.5f);

        if (v.x > 0f)
        {
            v.x -= 6f;
        }
        else
        {
            v.x += 6f;
        }

        v.y += 3f;

        // bound to stay on screen;
        Vector3 screenPos = Camera.main.WorldToViewportPoint(v);
        if (screenPos.y > 0.8f)
        {
            screenPos.y = 0.8f;
        }

        v = Camera.main.ViewportToWorldPoint(screenPos);

        return v;
    }

    #endregion
}
