/*
 * A Unity component for one playing card on a layered table. It tracks which cards overlap it from
 * above and below, keeps its face or back showing to match whether it is uncovered or carries a
 * lock, and animates showing, flipping, shaking, sliding to a holder and flying off the table with
 * LeanTween. CollideWithCard fills the overlap lists; OnRemovedFromTable calls RemoveCardAbove on
 * every card under it, and each of those re-runs CheckAndFlip. Sprites come from the CardsHolder
 * found in Awake. Position, rotation and z live on the parent object, while scale tweens act on
 * the card itself.
 */
#define LOG_ERRORS

using System;
using System.Collections.Generic;
using UnityEngine;

public class Card : MonoBehaviour
{
	public const int MAX_ID = 10000;
	private const float MOVE_TO_DECK_TIME = 0.4f;
	private const float CARD_UNPICKABLE_MOVEMENT_ANGLE_SPAN = 2.0f;
	private const float CARD_UNPICKABLE_MOVEMENT_DURATION = 0.075f;
	private const int CARD_UNPICKABLE_SHAKE_COUNT = 2;
	private const float MISSED_CARD_MOVEMENT_SPAN = 0.05f;
	private const int MISSED_CARD_SHAKE_LOOP_COUNT = 4;
	private const float MISSED_CARD_DURATION = 0.075f;
	private const float FLIP_TIME = 0.3f;

	/// <summary>
	/// Width and height in world units; ShapesOverlap uses half of each as the half-extents of both
	/// rectangles.
	/// </summary>
	public static Vector2 CardSize = new Vector2( 1.227f, 1.75f );

	/// <summary>
	/// Cards this card covers, added by CollideWithCard when the other card's z is not lower;
	/// walked by OnRemovedFromTable and _checkIsBlockingKey.
	/// </summary>
	public List<Card> cardsUnder = new List<Card> ();
	/// <summary>
	/// Cards covering this one; IsOnTop is true only while this list is empty.
	/// </summary>
	public List<Card> cardsAbove = new List<Card> ();
	/// <summary>
	/// Layout record of this card; the Lock setter clears its lock fields and OnRemovedFromTable
	/// may remove it from the level layout.
	/// </summary>
	public JSONCard CardInLayout = null;

	private EPowerup powerup = EPowerup.None;
	/// <summary>
	/// World position the parent object travels to in FlyAway.
	/// </summary>
	private Vector3 flyAwayPosition = new Vector3( 10.0f, 10.0f, -6.0f );

	/// <summary>
	/// Backing field of the Lock property.
	/// </summary>
	LockInfo info = null;
	public GameObject shadow;
	/// <summary>
	/// Back and face sprites that CoverCardInstant and ShowCardInstant switch between; powerups
	/// replace both.
	/// </summary>
	private Sprite revers = null;
	private Sprite avers = null;

	/// <summary>
	/// Kept so Reset can cancel the endless spin and the fly-away move.
	/// </summary>
	private LTDescr rotZ;
	private LTDescr rotX;
	private LTDescr move; 

	public SpriteRenderer Selection;
	public SpriteRenderer CardSprite;
	public bool isCardLocked = false;
	public bool isJoker = false;
	public bool CardNotUsed = false;

	private CardsHolder holder;

	private Color selectionColor = Color.white;

	private Transform parentTransform;
	/// <summary>
	/// Face sprite saved by the Powerup setter and put back by OnPowerupPicked.
	/// </summary>
	private Sprite previousAvers;
	/// <summary>
	/// Set once Update has done its one-time flip; separate from the IsInitialized property.
	/// </summary>
	private bool isInitialized = false;
	/// <summary>
	/// Running shake tween, or null; its completion callback sets it back to null.
	/// </summary>
	private LTDescr unpickableAnim = null;
	private float currentZ = 0.0f;
	/// <summary>
	/// Makes SelectionColor read the theme only on its first call.
	/// </summary>
	private bool colorAssigned = false;
	/// <summary>
	/// Counter rather than flag, so nested blockers each need their own remove call.
	/// </summary>
	private int inputLock = 0;

	/// <summary>
	/// Restores the face saved by the Powerup setter and the normal back from the holder, then
	/// plays the powerup sound.
	/// </summary>
	public void OnPowerupPicked()
	{
		this.avers = this.previousAvers;
		this.revers = this.holder.revers;
		this.CardSprite.sprite = this.avers;
		SoundController.Instance.PlaySound( Sounds.POWERUP_CARD );
	}

	/// <summary>
	/// The setter saves the current face, shows the bonus face and switches the back to BonusRevers
	/// before storing the value. None only resets the tint and restores no sprite.
	/// </summary>
	public EPowerup Powerup
	{
		set
		{
			switch ( value )
			{
				case EPowerup.None:
					this.CardSprite.color = Color.white;
					break;

				case EPowerup.Shuffle:
				{
					this.previousAvers = this.avers;
					this.avers = this.holder.ShuffleBonus;
					this.CardSprite.sprite = this.avers;
					this.revers = this.holder.BonusRevers;
					break;
				}

				case EPowerup.Undo:
				{
					this.previousAvers = this.avers;
					this.avers = this.holder.UndoBonus;
					this.CardSprite.sprite = this.avers;
					this.revers = this.holder.BonusRevers;
					break;
				}

				case EPowerup.DeckRestore:
				{
					this.previousAvers = this.avers;
					this.avers = this.holder.DeckRestoreBonus;
					this.CardSprite.sprite = this.avers;
					this.revers = this.holder.BonusRevers;
					break;
				}

				case EPowerup.BonusFill:
				{
					this.previousAvers = this.avers;
					this.avers = this.holder.FillBonus;
					this.CardSprite.sprite = this.avers;
					this.revers = this.holder.BonusRevers;
					break;
				}

				case EPowerup.BonusHolder:
				{
					this.previousAvers = this.avers;
					this.avers = this.holder.HolderBonus;
					this.CardSprite.sprite = this.avers;
					this.revers = this.holder.BonusRevers;
					break;
				}

				case EPowerup.Wildcard2:
				case EPowerup.Wildcard3:
				case EPowerup.Wildcard4:
				case EPowerup.Wildcard5:
				case EPowerup.Wildcard6:
				case EPowerup.Wildcard7:
				case EPowerup.Wildcard8:
				case EPowerup.Wildcard9:
				case EPowerup.Wildcard10:
				case EPowerup.WildcardJ:
				case EPowerup.WildcardQ:
				case EPowerup.WildcardK:
				case EPowerup.WildcardA:
				case EPowerup.Joker:
				{
					// In the "Editor" scene no HUD is used, so wildcard cards only get the bonus
					// back.
					if ( Application.loadedLevelName != "Editor" )
					{
						var hud = GameKeeper.Instance.Hud;
                        // The HUD child is looked up by the enum name, e.g. WildcardQ finds the
                        // child named "WildcardQ".
                        var wildcardBonus = hud.wildcardsGroup.transform.FindChild(value.ToString());
                        this.previousAvers = this.avers;
						this.avers = wildcardBonus.GetComponent<SpriteRenderer>().sprite;
						this.CardSprite.sprite = this.avers;
					}
					this.revers = this.holder.BonusRevers;
					break;
				}
			}

			this.powerup = value;
		}

		get
		{
			return this.powerup;
		}
	}

	/// <summary>
	/// Awake picks the sprite source from GameKeeper's card style prefab, falling back to the
	/// object tagged "CardsHolder". It must run before SetCard, Powerup or LockInfo use holder.
	/// </summary>
	private void Awake()
	{
		IsBackFacing = false;
		IsInDeck = false;

		if ( GameKeeper.Instance != null )
		{
			GameObject style = GameKeeper.Instance.CardStylePrefab;

			if ( style != null )
			{
				holder = style.GetComponent< CardsHolder >();
			}
		}
		
		if ( holder == null )
		{
			holder = GameObject.FindGameObjectWithTag( "CardsHolder" ).GetComponent< CardsHolder >();
		}

		SetSprites();

		// Zero x scale keeps the card invisible until ShowCard tweens it back to 1.
		transform.localScale = new Vector3( 0f, 1f, 1f );

		// Cached because position, rotation and z are kept on the parent object.
		parentTransform = transform.parent;

		this.Selection.gameObject.SetActive( false );
	}

	private void SetSprites()
	{
		shadow.GetComponent< SpriteRenderer >().sprite = holder.GetCardShadow();
		Selection.sprite = holder.GetCardSelection();
	}

	void Start()
	{

	}

	void OnEnable() 
	{
		
	}

	void OnDestroy()
	{

	}

	/// <summary>
	/// Back-facing when any card covers it, or when it carries a lock that is not a key; an
	/// uncovered key card stays face up.
	/// </summary>
	private bool _shouldBeBackFacing()
	{
		return !IsOnTop() || ( Lock != null && !Lock.IsKey );
	}

	/// <summary>
	/// Awake leaves the card face up, so the one flip here covers it. Until a cover is needed the
	/// check repeats every frame.
	/// </summary>
	void Update()
	{
		if ( !isInitialized && _shouldBeBackFacing() )
		{
			FlipCard();
			isInitialized = true;
		}
	}

	/// <summary>
	/// Reset undoes a fly-away: full scale, no parent spin, shadow offset, face up, tweens
	/// cancelled. It then adds this card back to cardsAbove of every card it covers and lets them
	/// re-check their facing, reversing OnRemovedFromTable.
	/// </summary>
	public void Reset()
	{
        transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
        this.transform.parent.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) ); // NOTE: Must be reset beacuse we are spinning parent gameObject.
		this.shadow.transform.localPosition = new Vector3( 0.070f, -0.070f, 0.001f );

		ShowCardInstant();

		rotX.cancel();
		move.cancel();

		this.shadow.GetComponent< SpriteRenderer >().color = Color.white;

		for ( int i = 0; i < cardsUnder.Count; ++i )
		{
			if ( !cardsUnder[ i ].cardsAbove.Contains( this ) )
			{
				cardsUnder[ i ].cardsAbove.Add( this );
			}
			cardsUnder[ i ].CheckAndFlip();
		}
	}

	public void HideCard()
	{
		transform.localScale = new Vector3( 0f, 1f, 1f );
	}

	/// <summary>
	/// Delay is in milliseconds; 500 becomes an Invoke after 0.5 seconds, and 0 shows at once.
	/// </summary>
	public void ShowCard( float delay )
	{
		if ( delay != 0 )
		{
			Invoke( "ShowCardAnimation", delay / 1000.0f );
		}
		else
		{
			ShowCardAnimation();
		}
		IsInitialized = true;
	}

	/// <summary>
	/// Drops a pending delayed show and every tween on the card object, then starts the show
	/// immediately.
	/// </summary>
	public void CancelShowDelay()
	{
		this.CancelInvoke( "ShowCardAnimation" );
		LeanTween.cancel( this.gameObject, true );
		ShowCardAnimation();
	}

	/// <summary>
	/// Widens the card from its hidden zero x scale to full width over 0.25 seconds.
	/// </summary>
	private void ShowCardAnimation()
	{
		LeanTween.scaleX( gameObject, 1f, 0.250f );
	}

	/// <summary>
	/// FlipCard toggles, so the facing after this depends on the current one.
	/// </summary>
	public void CardOnDeck()
	{
		IsInDeck = true;
		this.Deck.Holder.Add( this );
		FlipCard();
	}

	/// <summary>
	/// Loads face and back for the given suit and rank and shows the face; the card counts as not
	/// in the deck.
	/// </summary>
	public void SetCard( ESuit suit, ERank rank, int id )
	{
		Suit = suit;
		Rank = rank;
		Id = id;

		IsInDeck = false;

		avers = holder.GetCardAvers( Suit, Rank );
		revers = holder.GetCardRevers();
		ShowCardInstant();
	}

	/// <summary>
	/// A card missing from the deck stack is only logged and still moved. The parent collider stays
	/// off until the slide ends in MoveHorizontaly. Returns the holder's previous top card, or null
	/// when it was empty.
	/// </summary>
	public Card MoveFromDeckToHolder( CardHolder holder )
	{
		if ( !this.Deck.Holder.TryRemove( this ) )
		{
			Dbg.LogError( "Failed to remove card from deck stack by MoveFromDeckToHolder on card that was in deck", null );
		}

		MoveHorizontaly( holder.WorldPosition.x );
		transform.parent.GetComponent< Collider2D >().enabled = false;
        return holder.Add(this);
	}

	public void MoveHorizontaly( float x )
	{
        // Squeezes to zero width in 0.12 s, flips while edge-on, then widens again, all inside the
        // 0.4 s slide.
        LeanTween.scaleX(this.gameObject, 0f, 0.12f ).setEase( LeanTweenType.easeInCubic ).setOnComplete( () =>
            {
                FlipCard();
                LeanTween.scaleX(gameObject, 1f, 0.12f ).setEase( LeanTweenType.easeOutCubic ); 
            } );

		LeanTween.moveX( gameObject, x, MOVE_TO_DECK_TIME ).setEase( LeanTweenType.easeInOutSine ).setOnComplete( () =>
            {
                // Detaching, moving the parent to the card's world position and reattaching leaves
                // the card at zero local offset, so the parent sits where the card stopped.
                Transform tempParent = transform.parent;
                transform.parent = null;
                tempParent.position = transform.position;
                transform.parent = tempParent;
                transform.parent.GetComponent<Collider2D>().enabled = true;
            } ); // NOTE: Copy position from child card to parent gameObject
	}

	public void UnpickableAnimation()
	{
        if (unpickableAnim != null)
        {
            // onComplete clears unpickableAnim, so the tween is held locally to cancel it
            // afterwards. Running it first restores the angle.
            LTDescr anim = unpickableAnim;
            unpickableAnim.onComplete();
            anim.cancel();
        }
        // Swings ±1 degree about the starting z angle, ping-ponging twice at 0.075 s per leg.
        float angleSpan = 1.0f;
        Transform t = transform;
        float initialAngle = transform.eulerAngles.z;
        unpickableAnim = LeanTween.value(gameObject, -angleSpan, angleSpan, CARD_UNPICKABLE_MOVEMENT_DURATION).setLoopPingPong(CARD_UNPICKABLE_SHAKE_COUNT)
            .setEase(LeanTweenType.easeInOutBounce).setOnUpdate((float val) =>
                {
                    t.eulerAngles = new Vector3(0.0f, 0.0f, initialAngle + val);
                }).setOnComplete(() =>
                    {
                        t.eulerAngles = new Vector3(0.0f, 0.0f, initialAngle);
                        unpickableAnim = null;
                    });
	}

	public void Missed()
	{
		// Skipped while any tween runs on the card, or for a face-up key card unless a tutorial
		// step is active.
		if ( LeanTween.isTweening( gameObject ) || ( IsKey && !IsBackFacing && !Tutorial.Instance.stepActive ) )
		{
			return;
		}

		float movementSpan = 0.025f;

		Transform t = transform;

		LeanTween.value( gameObject, -movementSpan, movementSpan, MISSED_CARD_DURATION ).setLoopPingPong( MISSED_CARD_SHAKE_LOOP_COUNT ).setEase( LeanTweenType.easeInOutBounce ).setOnUpdate( ( float val ) =>
			{
                // No nudge while time is paused.
                if( Time.timeScale > 0.0f )
                {
                    Vector3 pos = t.localPosition;
				    t.localPosition = new Vector3( pos.x + val, pos.y, pos.z );
                }
			} );
	}

	private void _spinCardAnimation( float delay )
	{
		// The spin starts from the parent's current rotation.
		Vector3 euler = this.transform.parent.transform.rotation.eulerAngles;
        _rotX(euler, delay);
	}

    /// <summary>
    /// Turns the parent by 90 degrees on x and z together over 0.15 s, then restarts itself with no
    /// delay, so it runs until rotX is cancelled. Starting at 0, turns end at 90, 180, 270, 360,
    /// and the sprite flips only where the value equals 90 or 270.
    /// </summary>
    private LTDescr _rotX( Vector3 rot, float delay )
    {
        return rotX = LeanTween.value( transform.parent.gameObject, rot.x, rot.x + 90f, 0.15f ).setOnUpdate( ( float val ) => 
		{
			rot.x = val; rot.z = val;
			transform.parent.transform.rotation = Quaternion.Euler( rot );
		} ).setDelay( delay).setOnComplete( () => { if ( rot.x == 90f || rot.x == 270f ) { FlipCard(); } _rotX( rot, 0f ); } );
    }
	
	public void FlyAway( float flyAwayDelay )
	{
		// Collider off so the departing card takes no input.
		transform.parent.GetComponent< Collider2D >().enabled = false;

		LeanTween.alpha( shadow, 0f, 0.15f );

		_spinCardAnimation( flyAwayDelay );

		// After the delay the parent moves to flyAwayPosition over 1 s. A card drawn from the deck
		// is also taken out of its holder on arrival.
		move = LeanTween.move( this.transform.parent.gameObject, this.flyAwayPosition, 1f ).setDelay( flyAwayDelay ).setOnComplete( () => 
		{
			if ( IsInDeck )
			{
				GameKeeper.Instance.RemoveFromHolder( this );
			}
		} );
	}

	public void Paired( float flyAwayDelay )
	{
        if (IsKey)
        {
            // Keys are reported to GameKeeper before the table state changes.
            GameKeeper.Instance.MultikeyPicked(this); // NOTE: Save this card into multikey list ( if some locks are flowing ).
        }
        OnRemovedFromTable();
		FlyAway( flyAwayDelay );
	}

	public void OnRemovedFromTable()
	{
		// If this card is a key or covers one at any depth, its layout record is removed (outside
		// the Editor scene).
		if ( _checkIsBlockingKey( this ) && Application.loadedLevelName != "Editor" )
		{
            GameKeeper.Instance.LevelCardLayout.Remove(this.CardInLayout);
		}
		// Each covered card drops this card's Id from cardsAbove and re-checks its facing.
		cardsUnder.ForEach( ( Card c ) => { c.RemoveCardAbove( Id ); } );
	}

	/// <summary>
	/// Depth-first search down cardsUnder. With A over B over key C it returns true for A.
	/// </summary>
	static private bool _checkIsBlockingKey( Card card )
	{
		if ( card.IsKey )
		{
			return true;
		}
		
		for ( int i = 0; i < card.cardsUnder.Count; ++i )
		{
			if ( _checkIsBlockingKey( card.cardsUnder[ i ] ) )
			{
				return true;
			}
		}
		
		return false;
	}

    public bool IsOnTop()
    {
        return cardsAbove.Count <= 0;
    }

	public bool IsKey
	{
		get{ return Lock != null && Lock.IsKey; }
	}
	
	public bool IsLock
	{
		get{ return Lock != null && !Lock.IsKey; }
	}
	
	public bool IsKeyCompatibleWith( LockInfo lockInfo )
	{
		// True only for a key whose lock Type and Kind both equal the given ones.
		return this.IsKey ? this._isLockTypeEqual( lockInfo ) : false;
	}
	
	public bool IsLockCompatibleWith( LockInfo lockInfo )
	{
		return this.IsLock ? this._isLockTypeEqual( lockInfo ) : false;
	}

	/// <summary>
	/// Reads Lock without a null check; both callers check IsKey or IsLock first.
	/// </summary>
	private bool _isLockTypeEqual( LockInfo lockInfo )
	{
		return Lock.Type == lockInfo.Type && Lock.Kind == lockInfo.Kind;
	}

	public bool IsBackFacing { get; set; }

	public void FlipCard()
	{
		if ( !IsBackFacing )
		{
			// FlipCard is a toggle on IsBackFacing with no animation; CheckAndFlip is the animated
			// path.
			CoverCardInstant();
		}
		else
		{
			ShowCardInstant();
		}
	}

	public void CoverCardInstant()
	{
		SpriteRenderer ren = gameObject.GetComponent< SpriteRenderer >();
		ren.sprite = revers;

		IsBackFacing = true;

		// Outside the Editor scene the badge is told the card is reversed and mirrored
		// horizontally.
		if ( Application.loadedLevelName != "Editor" && Lock != null )
		{
			Lock.CardReverse();
			Lock.SpriteRenderer.transform.localScale = new Vector3( -1f, 1f, 1f );
		}
	}

	public void ShowCardInstant()
	{
		SpriteRenderer ren = gameObject.GetComponent< SpriteRenderer >();
		ren.sprite = avers;

		IsBackFacing = false;

		// Unlike covering, this runs in the Editor scene too.
		if ( Lock != null )
		{
			Lock.CardAverse();
			Lock.SpriteRenderer.transform.localScale = new Vector3( 1f, 1f, 1f );
		}
	}

	public void CheckAndFlip()
	{
		// Deck cards keep whatever facing they have.
		if ( IsInDeck )
		{
			return;
		}

		if ( !_shouldBeBackFacing() && IsBackFacing )
		{
			// The sprite swap is delayed by half of FLIP_TIME, 0.15 s, so it happens
			// mid-animation.
			_swapCardAnimation();
			Invoke( "ShowCardInstant", FLIP_TIME / 2.0f );
		}
		else if ( _shouldBeBackFacing() && !IsBackFacing )
		{
			_swapCardAnimation();
			Invoke( "CoverCardInstant", FLIP_TIME / 2.0f );
		}
	}

	private void _swapCardAnimation()
	{
		// Snapping to -1 and tweening to +1 over FLIP_TIME makes the width pass through zero,
		// about when CheckAndFlip's delayed swap runs.
		transform.localScale = new Vector3( -1f, 1f, 1f );
		LeanTween.scaleX( gameObject, transform.localScale.x * -1f , FLIP_TIME ).setLoopOnce();
	}

	public void RemoveCardAbove( int id )
	{
		// Removes the given id from cardsAbove, the list that decides IsOnTop.
		cardsAbove.RemoveAll( card => card.Id == id );
		CheckAndFlip();
	}

	/// <summary>
	/// Places the parent and sets the card to full scale for the reparenting, then hides it again
	/// with zero x scale until ShowCard.
	/// </summary>
	public void PositionCard( Vector3 position, Quaternion rotation )
	{
		transform.localScale = new Vector3( 1f, 1f, 1f );
		parentTransform.position = position;
		
		shadow.transform.parent = null;
		parentTransform.rotation = rotation; // rotates both card and shadow
		shadow.transform.rotation = rotation; // we don't want the shadow to rotate with the card (because of its parenting)
		
		shadow.transform.parent = transform;
		shadow.transform.localScale = new Vector3( 1f, 1f, 1f );
		// The 0.001 z offset keeps the shadow just under the card, since lower z counts as above
		// in CollideWithCard.
		shadow.transform.localPosition = new Vector3( shadow.transform.localPosition.x, shadow.transform.localPosition.y, 0.001f );
		transform.localScale = new Vector3( 0f, 1f, 1f );
	}

	/// <summary>
	/// The setter writes the value to the parent's z. Lower values count as above in
	/// CollideWithCard, and GetState records it as the snapshot's z.
	/// </summary>
	public float ZIndex
	{
		get
		{
			return this.currentZ;
		}
		
		set
		{
			this.currentZ = value;
			var pos = parentTransform.position;
			parentTransform.position = new Vector3( pos.x, pos.y, value );
		}
	}

	public Color SelectionColor
	{
		// Byte components are divided by 255, e.g. 252 becomes about 0.988. An unknown theme
		// leaves the color white, and the result is cached either way.
		get
		{
			if ( !this.colorAssigned )
			{
				var theme = GameKeeper.Instance.Theme;
				float B = 255.0f;

				switch ( theme )
				{
					case "ice":
						this.selectionColor = new Color( 252.0f / B, 243.0f / B, 3.0f / B );
						break;

					case "tarot":
						this.selectionColor = new Color( 252.0f / B, 194.0f / B, 3.0f / B );
						break;

					case "purple":
						this.selectionColor = new Color( 215.0f / B, 39.0f / B, 122.0f / B );
						break;

					case "beach":
						this.selectionColor = new Color( 255.0f / B, 98.0f / B, 50.0f / B );
						break;

					case "trunk":
						this.selectionColor = new Color( 129.0f / B, 228.0f / B, 12.0f / B );
						break;

					case "table":
						this.selectionColor = new Color( 129.0f / B, 228.0f / B, 12.0f / B );
						break;

					case "gold":
						this.selectionColor = new Color( 0.0f / B, 90.0f / B, 255.0f / B );
						break;

					case "malachite":
						this.selectionColor = new Color( 255.0f / B, 201.0f / B, 81.0f / B );
						break;

                    case "leather":
                        this.selectionColor = new Color(255.0f / B, 200.0f / B, 81.0f / B);
                        break;
				}

				this.colorAssigned = true;
			}

			return this.selectionColor;
		}
	}

	public void ShowSelection() 
	{
		Selection.gameObject.SetActive( true );
		// Stops a running HideSelection fade so its callback cannot switch the selection off after
		// this fade-in.
		LeanTween.cancel( Selection.gameObject );
		LeanTween.value( Selection.gameObject, 0.0f, 1.0f, MISSED_CARD_MOVEMENT_SPAN ).setOnUpdate( ( float v ) =>
			{
				Color c = this.SelectionColor;
				c.a = v;
				this.Selection.color = c;
			} );
		SoundController.Instance.PlaySound( Sounds.CARD_SELECT );
	}
	
	public void HideSelection()
	{
		LeanTween.cancel( this.Selection.gameObject );
		// Fades out over 0.35 s and deactivates the selection only when the fade completes.
		LeanTween.value( this.Selection.gameObject, 1f, 0f, 0.350f ).setOnUpdate( ( float v ) =>
			{
				Color c = this.SelectionColor;
				c.a = v;
				this.Selection.color = c;
			} ).setOnComplete( () => this.Selection.gameObject.SetActive( false ) );
	}

	public void CollideWithCard( Card colliderCard )
	{
		// Ignores a collision with itself.
		if ( colliderCard.GetHashCode() == this.GetHashCode() )
		{
			return;
		}

		// Lower z means closer, so a collider at z -2 over this card at z -1 goes into cardsAbove.
		// Equal z falls to cardsUnder. Deck cards never enter either list, and duplicates are
		// skipped.
		if ( colliderCard.gameObject.transform.position.z < this.gameObject.transform.position.z )
		{
			if ( !IsInDeck && !colliderCard.IsInDeck && !this.cardsAbove.Contains( colliderCard ) )
			{
                this.cardsAbove.Add(colliderCard);
			}
		}
		else if ( !IsInDeck && !colliderCard.IsInDeck && !this.cardsUnder.Contains( colliderCard ) )
		{
            this.cardsUnder.Add(colliderCard);
		}
	}

	/// <summary>
	/// Sets suit and rank without reloading sprites, unlike SetCard.
	/// </summary>
	public void FixedCard( ESuit suit, ERank rank )
	{
		IsCardFixed = true;
		Rank = rank;
		Suit = suit;
	}

	public void AddInputLockCount()
	{
		this.inputLock++;
	}

	public void RemoveInputLockCount()
	{
		this.inputLock--;
	}

	public bool IsInputBlocked
	{
		get
		{
			// Any nonzero count blocks input, including a negative one.
			return this.inputLock != 0;
		}
	}

	/// <summary>
	/// The key or lock badge of a card; Type "Padlock" picks the single sprite, any other type the
	/// multi sprite.
	/// </summary>
	public class LockInfo
	{
		public bool IsKey;
		public string Kind;
		public string Type;
		public Card Owner;
		public SpriteRenderer SpriteRenderer;

		private bool visible = false;

		/// <summary>
		/// Owner must have a child named "key" or "lock" to match IsKey. Keys start visible; locks
		/// start transparent until the card's facing updates them.
		/// </summary>
		public LockInfo( Card owner, string type, string kind, bool isKey )
		{
			Owner = owner;
			Kind = kind;
			Type = type;
			IsKey = isKey;
			Transform t = owner.transform;
			LoadSprite( t );
			this._updateVisibility();
		}

		public void LoadSprite( Transform t )
		{
			if ( this.IsKey )
			{
				t.FindChild( "key" ).gameObject.SetActive( true );
				if ( this.Type == "Padlock" )
				{
					t.FindChild( "key" ).GetComponent< SpriteRenderer >().sprite = Owner.holder.SingleKey;
				}
				else
				{
					t.FindChild( "key" ).GetComponent< SpriteRenderer >().sprite = Owner.holder.MultiKey;
				}

				this.SpriteRenderer = t.FindChild( "key" ).GetComponent< SpriteRenderer >();
				this.visible = true;
			}
			else
			{
				t.FindChild( "lock" ).gameObject.SetActive( true );
				if ( this.Type == "Padlock" )
				{
					t.FindChild( "lock" ).GetComponent< SpriteRenderer >().sprite = Owner.holder.SingleLock;
				}
				else
				{
					t.FindChild( "lock" ).GetComponent< SpriteRenderer >().sprite = Owner.holder.MultiLock;
				}

				this.SpriteRenderer = t.FindChild( "lock" ).GetComponent< SpriteRenderer >();
			}
		}

		public void CardAverse()
		{
			this.visible = true;
			this._updateVisibility();
		}

		public void CardReverse()
		{
			// On a back-facing card a key badge shows only for Type "Flood", while a lock badge
			// always shows.
			this.visible = this.IsKey ? this.Type == "Flood" : !this.IsKey;
			this._updateVisibility();
		}

		private void _updateVisibility()
		{
			this.SpriteRenderer.color = this.visible ? Color.white : Color.clear;
		}
	}
	
	public enum ESuit { Clubs, Spades, Hearts, Diamonds }
	/// <summary>
	/// Ranks carry their face numbers, Ace 1 through King 13.
	/// </summary>
	public enum ERank { Ace = 1, Two = 2, Three = 3, Four = 4, Five = 5, Six = 6, Seven = 7, Eight = 8, Nine = 9, Ten = 10, 
						Jack = 11, Queen = 12, King = 13 }

	public bool IsInitialized { get; set; }
	public ESuit Suit { get; set; }
	public ERank Rank { get; set; }
	public Deck Deck { get; set; }
	public bool IsCardFixed { get; set; }
	public LockInfo Lock
	{
		get
		{
			return this.info;
		}

		set
		{
			// Removing an existing lock outside the Editor scene also clears the lock fields of
			// CardInLayout, which must then be set.
			if ( this.info != null && value == null && Application.loadedLevelName != "Editor" )
			{
				this.CardInLayout.LockType = string.Empty;
				this.CardInLayout.LockKind = string.Empty;
				this.CardInLayout.KeyLock = string.Empty;
			}
			this.info = value;
		}
	}
	/// <summary>
	/// RemoveCardAbove matches cards by this value.
	/// </summary>
	public int Id { get; set; }
	public bool IsInDeck { get; set; }
	
	/// <summary>
	/// Tests two card-sized rectangles using only their z rotations. With both unrotated, cornerOne
	/// is (0.6135, 0.875), so the test rejects when the x offset exceeds 1.227. Otherwise the
	/// overlap holds unless the y offset exceeds 1.75; touching edges count as overlapping.
	/// </summary>
	public static bool ShapesOverlap( GameObject shape1, GameObject shape2 )
	{
		float yMin, yMax, xTheta, relativeX, relativeY, shape1Left, shape1Right, shape1Top, shape1Bottom, cornerOneX, cornerOneY, cornerTwoX, cornerTwoY;

		float shape2Theta = shape2.transform.rotation.eulerAngles.z;
		float relativeTheta = shape1.transform.rotation.eulerAngles.z - shape2Theta;
		float cosRelativeTheta = Mathf.Cos( Mathf.Deg2Rad * relativeTheta );
		float sinRelativeTheta = Mathf.Sin( Mathf.Deg2Rad * relativeTheta );

		float shape1X = CardSize.x / 2.0f;
		float shape1Y = CardSize.y / 2.0f;

		float shape2X = CardSize.x / 2.0f;
		float shape2Y = CardSize.y / 2.0f;

		//  rotates one shape's center relative to the other shape by the other shape's angle, giving the relative coordinates
		relativeX = shape2.transform.position.x - shape1.transform.position.x;
		relativeY = shape2.transform.position.y - shape1.transform.position.y;

		float cosShape2ThetaR = Mathf.Cos( Mathf.Deg2Rad * ( -shape2Theta ) );
		float sinShape2ThetaR = Mathf.Sin( Mathf.Deg2Rad * ( -shape2Theta ) );

		float relativeRotatedX = relativeX * cosShape2ThetaR - relativeY * sinShape2ThetaR;
		float relativeRotatedY = relativeX * sinShape2ThetaR + relativeY * cosShape2ThetaR;
		
		relativeX = relativeRotatedX;
		relativeY = relativeRotatedY;

		// only one shape needs to rotated here, since the other shape has a frame of reference that is already rotated by the relative amount.
		shape1Left = relativeX - shape2X;
		shape1Bottom = relativeY - shape2Y;

		shape1Right = relativeX + shape2X;
		shape1Top = relativeY + shape2Y;

		// x2 and y2 coordinates for the two "helper corners" as well as the distance from center to corner of the first shape / rectangle, after rotation, these are shape 2's corners in shape 1's coordinates
		cornerOneX = shape1X * cosRelativeTheta - shape1Y * sinRelativeTheta;
		cornerOneY = shape1X * sinRelativeTheta + shape1Y * cosRelativeTheta;
		
		cornerTwoX = -shape1X * cosRelativeTheta - shape1Y * sinRelativeTheta;
		cornerTwoY = -shape1X * sinRelativeTheta + shape1Y * cosRelativeTheta;

		xTheta = sinRelativeTheta * cosRelativeTheta;
 
		// handles negative angles, mucking with sideOne and sideTwo order so the shape's corners are attributed to the proper axis
		if ( xTheta < 0.0f )
		{
			float tempX = cornerOneX;
			float tempY = cornerOneY;

			cornerOneX = cornerTwoX;
			cornerOneY = cornerTwoY;
			cornerTwoX = tempX;
			cornerTwoY = tempY;
		}

		if ( sinRelativeTheta < 0.0f )
		{
			cornerTwoX = -cornerTwoX;
			cornerTwoY = -cornerTwoY;
		}

		if ( cornerTwoX > shape1Right || cornerTwoX > -shape1Left )
		{
			return false;
		}
		
		if ( xTheta == 0.0f )
		{
			yMax = cornerOneY;
			yMin = -yMax;
		}
		else
		{
			float top1 = shape1Left - cornerOneX; // shadow distance to top
			float top2 = shape1Right - cornerOneX; // shadow distance to top

			yMax = cornerOneY;
			
			if ( top2 * top1 > 0.0f )
			{
				float tempX = cornerOneX;
				
				if ( top1 < 0.0f )
				{
					tempX -= cornerTwoX;
					yMax -= cornerTwoY;
					top1 = top2;
				}
				else
				{
					tempX += cornerTwoX;
					yMax += cornerTwoY;
				}
				
				yMax *= top1;
				yMax /= tempX;
				yMax += cornerOneY;
			}

			float bottom1 = shape1Left + cornerOneX;
			float bottom2 = shape1Right + cornerOneX;
			
			yMin = -cornerOneY;

			if ( bottom2 * bottom1 > 0.0f )
			{
				float tempY = -cornerOneX;

				if ( bottom1 < 0.0f )
				{
					tempY -= cornerTwoX;
					yMin -= cornerTwoY;
					bottom1 = bottom2;
				}
				else
				{
					tempY += cornerTwoX;
					yMin += cornerTwoY;
				}

				yMin *= bottom1;
				yMin /= tempY;
				yMin -= cornerOneY;
			}
		}

		return !( yMax < shape1Bottom && yMin < shape1Bottom || yMax > shape1Top && yMin > shape1Top );
	}

    /// <summary>
    /// Enough to put a card back: parent position with ZIndex as z, parent rotation, and the holder
    /// it topped, if any.
    /// </summary>
    public class StateSnapshot
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Card Instance;
        public CardHolder TakenFrom;
    }

    public StateSnapshot GetState()
    {
        StateSnapshot snapshot = new StateSnapshot();

        snapshot.Position = new Vector3(parentTransform.position.x, parentTransform.position.y, ZIndex);
        snapshot.Rotation = parentTransform.rotation;
        snapshot.Instance = this;
        snapshot.TakenFrom = null;

        // If this card tops several holders, the last one scanned wins; TakenFrom stays null when
        // it tops none.
        foreach (CardHolder holder in GameKeeper.Instance.CardHolders)
        {
            if (holder.TopCard == this)
            {
                snapshot.TakenFrom = holder;
            }
        }

        return snapshot;
    }
}
