using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller of the Game scene: loads the pack's next table, deals it, takes the taps on the table
/// and on the stock, pairs, keeps the undo states, and ends the table and the pack.
///
/// What the Game scene must give it (public fields):
///   Hud                   - the HUD object's HudScript; its child "top_bar" holds the no-more-moves
///                           button and is shown while the table is stuck.
///   cardPrefab            - the "Card/CardPrefab" prefab (each Deck is built from it): root tagged
///                           "CardParent" with a Collider2D, child 0 holding Card and a SpriteRenderer.
///   CardStylePrefab       - an object with CardsHolder (the faces, backs, lock and bonus sprites); its
///                           back is replaced by one of the theme's ("Themes/theme/rev/CardsRev").
///   ScoreTextInSpawnPool  - the pooled score text prefab (TextMesh and ScoreTextEffect).
///   EndScreens            - the PrefabLoader of the end-of-table screens, inactive until a table ends.
///   AspectCorrectionOffset- moves the stock up or down with the screen's aspect, 0 by default.
/// Cards lie at z of 0 and more on the table (the layout's z), the stock and the holders' cards at
/// z -1 and less, so HUD colliders under the stock and holders must lie at a z above -1.
/// </summary>
public class GameKeeper : MonoBehaviour
{
	private const float CARD_SHOW_STEP = 30.0f;
	private const float CARDS_Z = -1.0f;
	private const float CARDS_Z_STEP = 0.01f;
	private const float END_SCREENS_DELAY = 1.5f;
	private const float TUTORIAL_DELAY = 1.5f;

	public enum ETableState { Continuable, NoMoreMoves }
	public enum GameMode { Pairs }

	public HudScript Hud;
	public GameObject cardPrefab;
	public GameObject CardStylePrefab;
	public GameObject ScoreTextInSpawnPool;
	public GameObject EndScreens;
	public float AspectCorrectionOffset = 0.0f;

	/// <summary>
	/// One undoable move: the cards it moved as they were before, the score before it, the wildcard
	/// it used, and the locks and keys it took off.
	/// </summary>
	private class UndoState
	{
		public List<Card.StateSnapshot> Cards = new List<Card.StateSnapshot>();
		public Score.StateSnapshot Score;
		public bool FromStock;
		public EPowerup Wildcard = EPowerup.None;
		public List<KeyValuePair<Card, Card.LockInfo>> Locks = new List<KeyValuePair<Card, Card.LockInfo>>();
	}

	private Level level;
	private PairsCheck pairsCheck;
	private GameObject topBar;
	private List<Card> dealtCards = new List<Card>();
	private List<UndoState> undoStates = new List<UndoState>();
	private UndoState currentMove;
	private bool cardsInputLocked;
	private bool deckInputLocked;

	public static GameKeeper Instance { get; private set; }

	public Deck Deck { get; private set; }
	public List<CardHolder> CardHolders { get; private set; }
	public Score Score { get; private set; }
	public List<JSONCard> LevelCardLayout { get; private set; }
	public Card SelectedCard { get; private set; }
	public Card PreviouslySelectedCard { get; private set; }
	public ETableState TableState { get; private set; }
	public bool IsPaused { get; set; }
	public bool IsPlaying { get; private set; }

	private EPowerup selectedWildcard = EPowerup.None;

	public EPowerup SelectedWildcard
	{
		get { return selectedWildcard; }
		set { selectedWildcard = value; }
	}

	public string Theme
	{
		get { return level.Theme.ThemeName; }
	}

	/// <summary>
	/// The GUI colour style is the theme's ("Themes/gui/theme").
	/// </summary>
	public string GuiStyle
	{
		get { return level.Theme.ThemeName; }
	}

	public int UndoCount
	{
		get { return undoStates.Count; }
	}

	/// <summary>
	/// A table of exactly one or two whole decks has no stock, so it is a challenge table (see
	/// LevelPackConfig's CHALLENGE thresholds).
	/// </summary>
	public bool IsCurrentLevelChallenge
	{
		get { return SessionData.Instance.CardsOnTableOnCurrentLevel == 52 || SessionData.Instance.CardsOnTableOnCurrentLevel == 104; }
	}

	/// <summary>
	/// Everything the other objects read in their Start is built here: the level, the deck, the
	/// holders and the score.
	/// </summary>
	void Awake()
	{
		Instance = this;

		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		// A layout played from the editor comes from its temp file; otherwise the pack moves on.
		if (SessionData.Instance.backToEditor)
		{
			level = Level.Load("Levels/" + SessionData.Instance.tempLvlName);
		}
		else
		{
			level = Level.Load(pack.GetNextLevel());
		}

		LevelCardLayout = level.CardsList;
		SessionData.Instance.CardsOnTableOnCurrentLevel = LevelCardLayout.Count;
		SessionData.Instance.CurrentLevelUuid = level.Uuid;

		CardStylePrefab.GetComponent<CardsHolder>().revers = level.GetThemeRevers(level.Theme.ThemeName);

		CardHolders = new List<CardHolder>();
		for (int i = 1; i <= level.HoldersCount; i++)
		{
			CardHolders.Add(new CardHolder(i));
		}

		Score = new Score();
		pairsCheck = new PairsCheck(this);
		SpawnPool.AddObjectToPool(ScoreTextInSpawnPool, 10);

		_deal();

		topBar = Hud.transform.FindChild("top_bar").gameObject;
	}

	void Start()
	{
		IsPlaying = true;
		Ixrarex.Instance.StartLevel(level);
		SoundController.Instance.PlayMusic(level.GetThemeMusic());
		Hud.ShowIntroText();
		// The cards wait for the tutorial, whose steps look for the table's cards as dealt.
		LockCardsInput();
		Invoke("_runTutorial", TUTORIAL_DELAY);
	}

	void Update()
	{
		if (!IsPlaying)
		{
			return;
		}

		Score.Update();

		if (IsPaused || Time.timeScale == 0.0f)
		{
			return;
		}

		// A tap counts when it ends on the card collider it began on.
		if (InputHelper.IsSomethingTouched())
		{
			Collider2D touched = InputHelper.LastTouchedElement();
			if (touched != null && touched.tag == "CardParent" && InputHelper.IsTouched(Input.mousePosition, touched))
			{
				_onCardTapped(touched.transform.GetChild(0).GetComponent<Card>());
			}
		}
	}

	/// <summary>
	/// A table left before its end is dealt again when the pack next opens.
	/// </summary>
	void OnDestroy()
	{
		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		if (IsPlaying && !SessionData.Instance.backToEditor && pack.CurrentLevel > 0)
		{
			pack.CurrentLevel--;
			SessionData.Instance.SaveGameState();
		}
	}

	#region dealing

	/// <summary>
	/// Whole decks are made until the layout fits; the stock is the rest of them, or the level's
	/// card count when it is not a full deck. Fixed cards (the layout's and "suit,rank,index" of the
	/// stock, index 0 dealt first) are set aside before the others are drawn.
	/// </summary>
	private void _deal()
	{
		Deck = new Deck();
		int tableCount = LevelCardLayout.Count;
		while (Deck.Cards.Count < tableCount)
		{
			Deck.GenerateNextDeck();
		}
		int stockCount = level.FullDeck ? Deck.Cards.Count - tableCount : level.CardsInDeck;
		while (Deck.Cards.Count < tableCount + stockCount)
		{
			Deck.GenerateNextDeck();
		}

		List<string[]> fixedInStock = level.FixedCardsInDeck.ConvertAll(s => s.Split(','));
		fixedInStock.RemoveAll(f => f.Length < 3);
		foreach (JSONCard j in LevelCardLayout)
		{
			if (j.Suit.HasValue && j.Rank.HasValue)
			{
				_setAside(j.Suit.Value, j.Rank.Value);
			}
		}
		foreach (string[] f in fixedInStock)
		{
			_setAside(_parseSuit(f[0]), _parseRank(f[1]));
		}

		List<Card> table = new List<Card>();
		foreach (JSONCard j in LevelCardLayout)
		{
			Card card = j.Suit.HasValue && j.Rank.HasValue ? _takeFixed(j.Suit.Value, j.Rank.Value) : null;
			if (card == null)
			{
				card = Deck.GetNextCard();
			}

			card.CardInLayout = j;
			j.AssignedCard = card;
			card.PositionCard(j.position, j.rotation);
			card.ZIndex = j.position.z;
			if (j.KeyLock != string.Empty)
			{
				card.Lock = new Card.LockInfo(card, j.LockType, j.LockKind, j.KeyLock == "Key");
			}
			card.Powerup = j.Powerup;
			table.Add(card);
		}

		Card[] stock = new Card[stockCount];
		foreach (string[] f in fixedInStock)
		{
			int index = int.Parse(f[2]);
			if (index < stockCount && stock[index] == null)
			{
				stock[index] = _takeFixed(_parseSuit(f[0]), _parseRank(f[1]));
			}
		}
		for (int i = 0; i < stockCount; i++)
		{
			if (stock[i] == null)
			{
				stock[i] = Deck.GetNextCard();
			}
		}

		dealtCards.AddRange(table);
		dealtCards.AddRange(stock);

		// Deck cards the level does not use are dropped.
		foreach (Card card in Deck.Cards)
		{
			if (!dealtCards.Contains(card))
			{
				Destroy(card.transform.parent.gameObject);
			}
		}
		Deck.Cards.RemoveAll(c => !dealtCards.Contains(c));

		// The cover graph, as the editor builds it.
		for (int i = 0; i < table.Count; i++)
		{
			for (int k = 0; k < table.Count; k++)
			{
				if (Card.ShapesOverlap(table[i].gameObject, table[k].gameObject))
				{
					table[i].CollideWithCard(table[k]);
				}
			}
		}

		// The last card pushed is the stock's top, the first to be dealt.
		for (int i = stockCount - 1; i >= 0; i--)
		{
			stock[i].PositionCard(Deck.WorldPosition, Quaternion.identity);
			stock[i].ZIndex = CARDS_Z - CARDS_Z_STEP * Deck.Holder.Count;
			stock[i].CardOnDeck();
		}

		// The table's cards come in one by one, then the stock at once.
		for (int i = 0; i < dealtCards.Count; i++)
		{
			dealtCards[i].ShowCard(CARD_SHOW_STEP * (Mathf.Min(i, table.Count) + 1));
		}
	}

	private void _setAside(Card.ESuit suit, Card.ERank rank)
	{
		Card card = Deck.Cards.Find(c => c.Suit == suit && c.Rank == rank && !Deck.FixedCards.Contains(c));
		if (card != null)
		{
			Deck.FixedCards.Add(card);
		}
	}

	private Card _takeFixed(Card.ESuit suit, Card.ERank rank)
	{
		Card card = Deck.GetCard(suit, rank);
		if (card != null)
		{
			card.FixedCard(suit, rank);
		}
		return card;
	}

	private Card.ESuit _parseSuit(string suit)
	{
		return (Card.ESuit)Enum.Parse(typeof(Card.ESuit), suit);
	}

	private Card.ERank _parseRank(string rank)
	{
		return (Card.ERank)Enum.Parse(typeof(Card.ERank), rank);
	}

	#endregion

	#region taps

	private void _onCardTapped(Card card)
	{
		if (card == null || card.IsInputBlocked)
		{
			return;
		}

		if (Deck.Holder.CardsStack.Contains(card))
		{
			_dealFromStock();
			return;
		}

		if (cardsInputLocked)
		{
			return;
		}

		CardHolder holder = CardHolders.Find(h => h.CardsStack.Contains(card));
		bool isOpen = holder != null ? holder.TopCard == card : card.IsOnTop() && !card.IsLock;
		if (!isOpen)
		{
			card.UnpickableAnimation();
			return;
		}

		if (SelectedWildcard != EPowerup.None)
		{
			if (_wildcardTakes(card))
			{
				_takeWithWildcard(card);
			}
			return;
		}

		if (card.Powerup != EPowerup.None)
		{
			_pickPowerup(card);
			return;
		}

		// A padlock key is used as soon as its card is tapped; the card then plays as any other.
		if (card.IsKey && card.Lock.Type == LockType.SingleKey)
		{
			_useKey(card);
		}

		if (SelectedCard == card)
		{
			DeselectCard();
			return;
		}

		PreviouslySelectedCard = SelectedCard;
		SelectedCard = card;
		card.ShowSelection();

		// Two cards that don't pair: the new one stays selected.
		if (!pairsCheck.OnCardSelected() && PreviouslySelectedCard != null)
		{
			PreviouslySelectedCard.HideSelection();
			PreviouslySelectedCard = null;
		}
	}

	/// <summary>
	/// Deals the stock's top card onto the holder with the fewest cards (the first of them). The
	/// tutorial is told before the card leaves the stock, as its deck steps read the stock's top.
	/// </summary>
	private void _dealFromStock()
	{
		Card top = Deck.Holder.TopCard;
		if (top == null || top.IsInputBlocked || deckInputLocked || SelectedWildcard != EPowerup.None || CardHolders.Count == 0)
		{
			return;
		}

		DeselectCard();
		_beginMove(top);
		currentMove.FromStock = true;
		Tutorial.Instance.StepDone();

		CardHolder holder = CardHolders[0];
		foreach (CardHolder h in CardHolders)
		{
			if (h.Count < holder.Count)
			{
				holder = h;
			}
		}

		top.ZIndex = CARDS_Z - CARDS_Z_STEP * holder.Count;
		Card covered = top.MoveFromDeckToHolder(holder);
		// The card now covered could have been paired: the open cards of its rank show it.
		if (covered != null)
		{
			pairsCheck.ShowMissedCards(_openTableCards(), covered);
		}
		_endMove();
	}

	/// <summary>
	/// A wildcard takes an open card of its rank off the table, the joker any open card.
	/// </summary>
	private void _takeWithWildcard(Card card)
	{
		DeselectCard();
		_beginMove(card);
		currentMove.Wildcard = SelectedWildcard;
		_removeFromPlay(card);
		card.Paired(0.0f);
		Hud.FloatingWildcard.UseWildcard();
		Hud.FloatingWildcard.Hide();
		Tutorial.Instance.StepDone();
		_endMove();
	}

	/// <summary>
	/// Wildcard2..WildcardK stand for Two..King, WildcardA for the Ace.
	/// </summary>
	private bool _wildcardTakes(Card card)
	{
		int rank = SelectedWildcard - EPowerup.Wildcard2 + (int)Card.ERank.Two;
		return SelectedWildcard == EPowerup.Joker || (int)card.Rank == (rank > (int)Card.ERank.King ? (int)Card.ERank.Ace : rank);
	}

	/// <summary>
	/// A bonus card gives its powerup (a bonus fill fills the meter, a bonus holder adds a holder to
	/// the table) and becomes a plain card.
	/// </summary>
	private void _pickPowerup(Card card)
	{
		EPowerup powerup = card.Powerup;
		Hud.CoinsAnimationOriginPosition = card.transform.position;
		card.OnPowerupPicked();
		card.Powerup = EPowerup.None;
		if (powerup == EPowerup.BonusFill)
		{
			Score.BonusMeter = 1.0f;
		}
		else if (powerup == EPowerup.BonusHolder)
		{
			Hud.BonusHolder.SetActive(true);
			CardHolders.Add(new CardHolder(CardHolders.Count + 1));
		}
		else
		{
			Inventory.Instance.AddItem(powerup, 1);
		}
		Score.OnPowerup(card);
		Ixrarex.Instance.PowerupFound(powerup.ToString());
		Tutorial.Instance.StepDone();
	}

	/// <summary>
	/// The key leaves its card and opens one lock of its type and kind.
	/// </summary>
	private void _useKey(Card key)
	{
		Card.LockInfo info = key.Lock;
		_beginMove();
		_openLock(key);
		Card locked = Deck.Cards.Find(c => c.IsLockCompatibleWith(info));
		if (locked != null)
		{
			_openLock(locked);
		}
		Tutorial.Instance.StepDone();
		_endMove();
	}

	private void _openLock(Card card)
	{
		currentMove.Locks.Add(new KeyValuePair<Card, Card.LockInfo>(card, card.Lock));
		card.Lock.SpriteRenderer.gameObject.SetActive(false);
		card.Lock = null;
		card.CheckAndFlip();
	}

	#endregion

	#region moves

	public void PairCards(Card first, Card second)
	{
		_beginMove(first, second);
		first.HideSelection();
		second.HideSelection();
		Hud.CoinsAnimationOriginPosition = first.transform.position;

		// Both leave the holders and the deck's card list first, so the counts Score reads and the
		// keys left for a lock are already without them.
		_removeFromPlay(first);
		_removeFromPlay(second);
		first.Paired(0.0f);
		second.Paired(0.1f);

		Score.OnPair(first, second);
		SelectedCard = null;
		PreviouslySelectedCard = null;
		Tutorial.Instance.StepDone();
		_endMove();
	}

	public void RemoveFromHolder(Card card)
	{
		foreach (CardHolder holder in CardHolders)
		{
			holder.TryRemove(card);
		}
	}

	/// <summary>
	/// Called for every key card that leaves the table: once no key of its type and kind is left,
	/// every lock of that type and kind opens.
	/// </summary>
	public void MultikeyPicked(Card key)
	{
		Card.LockInfo info = key.Lock;
		if (Deck.Cards.Exists(c => c != key && c.IsKeyCompatibleWith(info)))
		{
			return;
		}
		foreach (Card card in Deck.Cards.FindAll(c => c.IsLockCompatibleWith(info)))
		{
			_openLock(card);
		}
	}

	private void _removeFromPlay(Card card)
	{
		RemoveFromHolder(card);
		Deck.RemoveCard(card);
	}

	private void _beginMove(params Card[] cards)
	{
		currentMove = new UndoState();
		currentMove.Score = Score.GetState();
		foreach (Card card in cards)
		{
			if (card != null)
			{
				currentMove.Cards.Add(card.GetState());
			}
		}
		undoStates.Add(currentMove);
	}

	private void _endMove()
	{
		currentMove = null;
		if (CountCardsOnTable() == 0)
		{
			EndLevel();
		}
		else
		{
			CheckMoves();
		}
		Hud.UpdateUI();
	}

	public void ShuffleCardsOnTable()
	{
		// The faces stay as dealt until the tutorial has looked for its cards.
		if (IsInvoking("_runTutorial"))
		{
			return;
		}
		Inventory.Instance.RemoveItem(EPowerup.Shuffle, 1);
		DeselectCard();

		// The faces are dealt anew over the same places; locks and bonuses stay where they are.
		List<Card> table = Deck.Cards.FindAll(c => !c.IsInDeck);
		List<Card> faces = Deck.ShuffleList(new List<Card>(table));
		List<Card.ESuit> suits = faces.ConvertAll(c => c.Suit);
		List<Card.ERank> ranks = faces.ConvertAll(c => c.Rank);
		for (int i = 0; i < table.Count; i++)
		{
			Card card = table[i];
			EPowerup powerup = card.Powerup;
			bool isBackFacing = card.IsBackFacing;
			card.SetCard(suits[i], ranks[i], card.Id);
			if (powerup != EPowerup.None)
			{
				card.Powerup = powerup;
			}
			if (isBackFacing)
			{
				card.CoverCardInstant();
			}
		}

		undoStates.Clear();
		// Checked once the HUD has hidden the top bar after this call.
		Invoke("CheckMoves", 0.1f);
	}

	public void UndoAction()
	{
		if (undoStates.Count == 0)
		{
			return;
		}

		Inventory.Instance.RemoveItem(EPowerup.Undo, 1);
		DeselectCard();

		UndoState state = undoStates[undoStates.Count - 1];
		undoStates.RemoveAt(undoStates.Count - 1);

		foreach (Card.StateSnapshot snapshot in state.Cards)
		{
			Card card = snapshot.Instance;
			if (state.FromStock)
			{
				RemoveFromHolder(card);
				_toStock(card);
				continue;
			}

			Deck.RestoreCard(card);
			card.Reset();
			Transform parent = card.transform.parent;
			parent.rotation = snapshot.Rotation;
			parent.position = snapshot.Position;
			card.ZIndex = snapshot.Position.z;
			parent.GetComponent<Collider2D>().enabled = true;
			if (snapshot.TakenFrom != null)
			{
				snapshot.TakenFrom.Add(card);
			}
		}

		foreach (KeyValuePair<Card, Card.LockInfo> opened in state.Locks)
		{
			opened.Key.Lock = opened.Value;
			opened.Value.SpriteRenderer.gameObject.SetActive(true);
			opened.Key.CheckAndFlip();
		}

		if (state.Wildcard != EPowerup.None)
		{
			Inventory.Instance.AddItem(state.Wildcard, 1);
		}
		Score.RestoreState(state.Score);
		CheckMoves();
	}

	/// <summary>
	/// The holders' cards go back into the stock, face down.
	/// </summary>
	public void DeckRestore()
	{
		Inventory.Instance.RemoveItem(EPowerup.DeckRestore, 1);
		DeselectCard();

		List<Card> cards = new List<Card>();
		foreach (CardHolder holder in CardHolders)
		{
			cards.AddRange(holder.CardsStack);
			holder.Clear();
		}
		foreach (Card card in cards)
		{
			_toStock(card);
		}

		undoStates.Clear();
		CheckMoves();
	}

	private void _toStock(Card card)
	{
		LeanTween.cancel(card.gameObject);
		card.transform.localPosition = Vector3.zero;
		card.transform.localScale = Vector3.one;
		Transform parent = card.transform.parent;
		parent.position = new Vector3(Deck.WorldPosition.x, Deck.WorldPosition.y, parent.position.z);
		card.ZIndex = CARDS_Z - CARDS_Z_STEP * Deck.Holder.Count;
		parent.GetComponent<Collider2D>().enabled = true;
		Deck.Holder.Add(card);
		card.CoverCardInstant();
	}

	#endregion

	#region table state

	/// <summary>
	/// The table is stuck when no pair, stock card, padlock key or card for the picked wildcard is
	/// left. It is still Continuable while the holders hold cards a deck restore could bring back.
	/// </summary>
	public void CheckMoves()
	{
		if (!IsPlaying)
		{
			return;
		}

		List<Card> open = _openTableCards();
		foreach (CardHolder holder in CardHolders)
		{
			if (holder.TopCard != null)
			{
				open.Add(holder.TopCard);
			}
		}

		bool hasMoves = (SelectedWildcard != EPowerup.None && open.Exists(_wildcardTakes)) || Deck.Holder.Count > 0 || pairsCheck.IsMoveAvailable(open)
			|| open.Exists(c => c.IsKey && c.Lock.Type == LockType.SingleKey);
		TableState = hasMoves || CountCardsInHolders() > 0 ? ETableState.Continuable : ETableState.NoMoreMoves;

		if (hasMoves)
		{
			HideTopBar();
			return;
		}

		topBar.SetActive(true);
		Hud.IndicatePowerupButtons();
		Hud.UpdateUI();
		if (!Tutorial.Instance.IsActiveAndEnabled && Tutorial.Instance.currentActiveStep != "noMoreMoves")
		{
			Tutorial.Instance.RunStep("noMoreMoves");
		}
	}

	private List<Card> _openTableCards()
	{
		return Deck.Cards.FindAll(c => !c.IsInDeck && c.IsOnTop() && !c.IsLock);
	}

	public int CountCardsOnTable()
	{
		return Deck.Cards.FindAll(c => !c.IsInDeck).Count;
	}

	/// <summary>
	/// The stock's cards and the holders' together.
	/// </summary>
	public int CountCardsInHolders()
	{
		int count = Deck.Holder.Count;
		foreach (CardHolder holder in CardHolders)
		{
			count += holder.Count;
		}
		return count;
	}

	/// <summary>
	/// Two open cards of the rank, table cards first, then (with the deck) the holders' tops and the
	/// stock's top.
	/// </summary>
	public bool FindPair(Card.ERank rank, bool includeDeck, out Card card1, out Card card2)
	{
		List<Card> found = _openTableCards().FindAll(c => c.Rank == rank);
		if (includeDeck)
		{
			foreach (CardHolder holder in CardHolders)
			{
				if (holder.TopCard != null && holder.TopCard.Rank == rank)
				{
					found.Add(holder.TopCard);
				}
			}
			if (Deck.Holder.TopCard != null && Deck.Holder.TopCard.Rank == rank)
			{
				found.Add(Deck.Holder.TopCard);
			}
		}

		card1 = found.Count > 0 ? found[0] : null;
		card2 = found.Count > 1 ? found[1] : null;
		return card2 != null;
	}

	public void DeselectCard()
	{
		if (SelectedCard != null)
		{
			SelectedCard.HideSelection();
		}
		SelectedCard = null;
		PreviouslySelectedCard = null;
	}

	public void HideTopBar()
	{
		topBar.SetActive(false);
	}

	public void LockCardsInput()
	{
		cardsInputLocked = true;
		deckInputLocked = true;
	}

	public void UnlockCardsInput()
	{
		cardsInputLocked = false;
		deckInputLocked = false;
	}

	public void UnlockDeckCardsInput()
	{
		deckInputLocked = false;
	}

	public Level GetCurrentLevel()
	{
		return level;
	}

	#endregion

	#region tutorial

	/// <summary>
	/// Step "1" on the first pack's first table, the key steps on the first table of a pack that has
	/// such locks, all only while the pack has never been finished and the table never ended.
	/// </summary>
	private void _runTutorial()
	{
		if (!IsPlaying)
		{
			return;
		}
		UnlockCardsInput();

		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		if (!SessionData.Instance.backToEditor && pack.BestScore == 0 && !pack.TableBestScore.ContainsKey(level.Uuid))
		{
			if (SessionData.Instance.LevelPacks.IndexOf(pack) == 0 && pack.CurrentLevel == 1)
			{
				Tutorial.Instance.RunStep("1");
			}
			else if (_isFirstTableWithLock(pack, LockType.SingleKey))
			{
				Tutorial.Instance.RunStep("singleKey");
			}
			else if (_isFirstTableWithLock(pack, LockType.MultiKey))
			{
				Tutorial.Instance.RunStep("multiKey");
			}
		}

		CheckMoves();
	}

	private bool _isFirstTableWithLock(LevelPack pack, string type)
	{
		Predicate<JSONCard> hasLock = j => j.KeyLock == "Lock" && j.LockType == type;
		if (!LevelCardLayout.Exists(hasLock))
		{
			return false;
		}
		for (int i = 0; i < pack.CurrentLevel - 1; i++)
		{
			Level earlier = Level.Load(pack.GetLevelPath(i), false);
			if (earlier != null && earlier.CardsList.Exists(hasLock))
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region end of table

	/// <summary>
	/// Ends the table (cleared, or the no-more-moves button): the pack keeps the table's score,
	/// result and best score; after its last table the pack's stars, their coins and the next pack's
	/// unlock are set for the selector. The end screens follow.
	/// </summary>
	public void EndLevel()
	{
		if (!IsPlaying)
		{
			return;
		}

		IsPlaying = false;
		IsPaused = true;
		CancelInvoke("_runTutorial");
		DeselectCard();
		HideTopBar();
		Hud.LockMenuButtons();
		// The no-more-moves button is one of the moves that step asks for.
		if (Tutorial.Instance.currentActiveStep == "noMoreMoves")
		{
			Tutorial.Instance.StepDone();
		}

		Score.BreakSequence();

		if (!SessionData.Instance.backToEditor)
		{
			_savePackProgress(SessionData.Instance.CurrentLevelPack);
		}

		Ixrarex.Instance.FinishedLevel(level);
		if (SessionData.Instance.LevelPacks.Contains(SessionData.Instance.CurrentLevelPack) && !SessionData.Instance.CurrentLevelPack.IsNextLevel())
		{
			Ixrarex.Instance.FinishedPack(SessionData.Instance.CurrentLevelPack);
		}
		SessionData.Instance.SaveGameState();

		Invoke("_showEndScreens", END_SCREENS_DELAY);
	}

	private void _savePackProgress(LevelPack pack)
	{
		int table = pack.CurrentLevel - 1;
		int cardsLeft = CountCardsOnTable();

		if (pack.Score.Length < pack.LevelsCount)
		{
			int[] score = new int[pack.LevelsCount];
			pack.Score.CopyTo(score, 0);
			pack.Score = score;
		}

		pack.SetTableScore(Score.Total);
		pack.TotalScore += Score.Total;
		pack.CardsOnTable[table] = cardsLeft;
		pack.Score[table] = pack.GetTableResult(SessionData.Instance.CardsOnTableOnCurrentLevel, Score.Total, level.Uuid);
		pack.SetTableBestScore(level.Uuid, Score.Total);
		if (cardsLeft == 0 && !pack.LvlsCleared.Contains(pack.CurrentLevel))
		{
			pack.LvlsCleared.Add(pack.CurrentLevel);
		}

		if (pack.IsNextLevel() || !SessionData.Instance.LevelPacks.Contains(pack))
		{
			return;
		}

		pack.Stars = pack.GetStarsForLevels().Count;
		if (pack.TotalScore > pack.BestScore)
		{
			pack.BestScore = pack.TotalScore;
		}

		// The selector shows the new stars and their coins fly there; the coins are already given.
		int newStars = pack.Stars - pack.StarsLoaded;
		if (newStars > 0)
		{
			SessionData.Instance.StarsToShowInLvlSelector = newStars;
			Inventory.Instance.AddItem(Item.COINS, newStars * LevelPackConfig.COINS_FOR_STAR);
		}

		int next = SessionData.Instance.LevelPacks.IndexOf(pack) + 1;
		if (pack.Stars > 0 && next < SessionData.Instance.LevelPacks.Count && SessionData.Instance.LevelPacks[next].IsLocked)
		{
			SessionData.Instance.LevelPacks[next].IsLocked = false;
			SessionData.Instance.UnlockedPackUuid = SessionData.Instance.LevelPacks[next].PackName;
		}
	}

	private void _showEndScreens()
	{
		EndScreens.SetActive(true);
	}

	/// <summary>
	/// Takes the table away behind the end screens: the cards, the theme and the HUD.
	/// </summary>
	public void ClearScene()
	{
		foreach (Card card in dealtCards)
		{
			if (card != null)
			{
				Destroy(card.transform.parent.gameObject);
			}
		}
		level.UnloadLevel();
		Hud.gameObject.SetActive(false);
	}

	/// <summary>
	/// The next table of the pack, or the selector after its last; a layout played from the editor
	/// goes back there.
	/// </summary>
	public void StartNextLevel()
	{
		if (SessionData.Instance.backToEditor)
		{
			SessionData.Instance.LoadScene = "Editor";
		}
		else if (SessionData.Instance.CurrentLevelPack.IsNextLevel())
		{
			SessionData.Instance.LoadScene = "Game";
		}
		else
		{
			SessionData.Instance.LoadScene = "LevelPack";
		}
	}

	#endregion
}
