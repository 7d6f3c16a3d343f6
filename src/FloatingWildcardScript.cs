/*
 * Controls the floating wildcard card. Show records Rank as GameKeeper's selected wildcard, slides
 * the card in from its parked position with a rocking tween, darkens the wildcard fan and
 * highlights the wildcards after one second. Touching the card's collider returns one item to the
 * inventory unless the tutorial is active, and Hide slides the card back. The Rank setter swaps
 * the sprite using the renderer cached in Start. area and wildcardsArea are always switched
 * opposite each other.
 */
using UnityEngine;

public class FloatingWildcardScript : MonoBehaviour
{
	[HideInInspector] public SpriteRenderer spriteRenderer;
	public SpriteRenderer shadowRenderer;
	
	public Sprite wildcardA;
	public Sprite wildcardK;
	public Sprite wildcardQ;
	public Sprite wildcardJ;
	public Sprite wildcard10;
	public Sprite wildcard9;
	public Sprite wildcard8;
	public Sprite wildcard7;
	public Sprite wildcard6;
	public Sprite wildcard5;
	public Sprite wildcard4;
	public Sprite wildcard3;
	public Sprite wildcard2;
	public Sprite wildcardJoker;
	
	public CircleCollider2D wildcardsArea;
	public GameObject wildcardFanDarken;
	
	public SpriteRenderer Selection;
	
	
	Collider2D area;
	
	void Start()
	{
		// Parked position, the same point Hide moves the card back to.
		transform.localPosition = new Vector3(14f, -4f, 2.379f);
		area = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public void Show()
	{
		GameKeeper.Instance.HideTopBar();
		
		GameKeeper.Instance.SelectedWildcard = Rank;
		
		transform.eulerAngles = new Vector3(8f, 8f, 5f);
		LeanTween.rotateLocal(gameObject, new Vector3(5f, 10f, 0f), 0.8f).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
		
		// The selection frame starts fully transparent and fades in after one second.
		Selection.color = new Color(1, 0.74509805f, 0.15686275f, 0);
		LeanTween.alpha(Selection.gameObject, 1f, 0.5f).setDelay(1f);
		
		Invoke("PresentWildcard", 1f);
		
		area.enabled = true;
		wildcardsArea.enabled = false;
		transform.localPosition = new Vector3(14f, -4f, 2.379f);
		LeanTween.moveLocal(gameObject, new Vector3(8.69f, -4.26f, 2.379f), 1f).setEase(LeanTweenType.easeInBounce);
		// The fan overlay resets to transparent, then fades to half alpha; Hide reverses this from
		// half-alpha black.
		wildcardFanDarken.GetComponent<SpriteRenderer>().color = Color.clear;
		LeanTween.alpha(wildcardFanDarken, 0.5f, 0.5f).setDelay(0.5f);
	}
	
	void PresentWildcard()
	{
		GameKeeper.Instance.Hud.HighlightWildcards();		
	}
	
	
	public void Hide()
	{
		GameKeeper.Instance.Hud.UnlitWildcards();
		GameKeeper.Instance.CheckMoves();
		LeanTween.alpha(Selection.gameObject, 0, 0.5f);
		area.enabled = false;
		wildcardsArea.enabled = true;
		LeanTween.moveLocal(gameObject, new Vector3(14f, -4f, 2.379f), 1f).setEase(LeanTweenType.easeOutBounce);
		Color color = Color.black;
		color.a = 0.5f;
		wildcardFanDarken.GetComponent<SpriteRenderer>().color = color;
		LeanTween.alpha(wildcardFanDarken, 0, 0.5f);
	}
	
	public void FadeOut()
	{
		LeanTween.alpha(Selection.gameObject, 0, 0.3f);
		LeanTween.alpha(spriteRenderer.gameObject, 0, 0.3f);
		LeanTween.alpha(shadowRenderer.gameObject, 0, 0.3f);
	}
	
	public void FadeIn()
	{
		LeanTween.alpha(Selection.gameObject, 1, 0.3f);
		LeanTween.alpha(spriteRenderer.gameObject, 1, 0.3f);
		LeanTween.alpha(shadowRenderer.gameObject, 1, 0.3f);
	}
	
	private EPowerup _selectedWildcardRank;
		
	public EPowerup Rank
	{
		get { return _selectedWildcardRank; }
		set 
		{
			_selectedWildcardRank = value;
			// Values with no case, such as None, leave the previous sprite.
			switch (value)
			{
			case EPowerup.Wildcard2:
				spriteRenderer.sprite = wildcard2;
				break;
				
			case EPowerup.Wildcard3:
				spriteRenderer.sprite = wildcard3;
				break;
				
			case EPowerup.Wildcard4:
				spriteRenderer.sprite = wildcard4;
				break;
				
			case EPowerup.Wildcard5:
				spriteRenderer.sprite = wildcard5;
				break;
				
			case EPowerup.Wildcard6:
				spriteRenderer.sprite = wildcard6;
				break;
				
			case EPowerup.Wildcard7:
				spriteRenderer.sprite = wildcard7;
				break;
				
			case EPowerup.Wildcard8:
				spriteRenderer.sprite = wildcard8;
				break;
				
			case EPowerup.Wildcard9:
				spriteRenderer.sprite = wildcard9;
				break;
				
			case EPowerup.Wildcard10:
				spriteRenderer.sprite = wildcard10;
				break;
				
			case EPowerup.WildcardJ:
				spriteRenderer.sprite = wildcardJ;
				break;
				
			case EPowerup.WildcardQ:
				spriteRenderer.sprite = wildcardQ;
				break;
				
			case EPowerup.WildcardK:
				spriteRenderer.sprite = wildcardK;
				break;
				
			case EPowerup.WildcardA:
				spriteRenderer.sprite = wildcardA;
				break;
				
			case EPowerup.Joker:
				spriteRenderer.sprite = wildcardJoker;
				break;
			}
		}
	}
	
	
	
	public void ReturnWildcardToBox()
	{
		if (Tutorial.Instance.IsActiveAndEnabled) 
		{
			return;
		}
		
		EPowerup _wildcard = GameKeeper.Instance.SelectedWildcard;
		// The inventory key is the enum name, so EPowerup.Wildcard7 adds one "Wildcard7".
		Inventory.Instance.AddItem(_wildcard.ToString(), 1);
		
		Hide();
		GameKeeper.Instance.SelectedWildcard = EPowerup.None;
	}
	
	public void UseWildcard()
	{
		// Only clears the selection; no item is refunded and the card is not hidden.
		GameKeeper.Instance.SelectedWildcard = EPowerup.None;
	}
	
	void Update()
	{
		// area is enabled only between Show and Hide, which limits when a touch returns the card.
		if (InputHelper.IsTouchAction(area))
		{
			ReturnWildcardToBox();
		}
	}
}
