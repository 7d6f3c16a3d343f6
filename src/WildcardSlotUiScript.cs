/*
 * Animates one slot's matrix panel, buy button, price label and add-wildcard button with
 * LeanTween. A click toggles the slot between OpenMatrix and CloseMatrix.
 * WildcardBoxScript.Instance.CurrentlyOpenedSlot is shared across slots, so opening one slot first
 * closes the slot that was open before. IgnoreClicks is set on each toggle and cleared in tween
 * completion callbacks, so clicks that arrive mid-animation are dropped. HideMatrix is a variant
 * that slides the panel further down and adds an extra delay to every tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class WildcardSlotUiScript : MonoBehaviour {

    public GameObject slotButton; 

    /// <summary>
    /// The panel moved vertically: it sits at local Y -20 when open, -155 when closed and -205 when
    /// hidden.
    /// </summary>
    public GameObject MatrixBase { get; set; }
    public GameObject AddWildcardButton { get; set; }

    public bool IsOpened { get; set; }
    /// <summary>
    /// The running slide tween, kept so the next click can cancel it; it is null when no slide is
    /// pending.
    /// </summary>
    public LTDescr SlideAnim { get; set; }

    public EPowerup MatrixRank { get; set; }

	// Use this for initialization
    void Awake()
	{
	}

	/// <summary>
	/// The slot starts out counted as opened and accepting clicks, so the first click runs
	/// CloseMatrix.
	/// </summary>
	void Start () 
    {
        IsOpened = true;
        SlideAnim = null;
        IgnoreClicks = false;
	}

    public RectTransform buyButton;
    public RectTransform priceLabel;

	// Update is called once per frame
	void Update () 
    {
	}

    public bool IgnoreClicks { get; set; }

    public void OnSlotClicked()
    {
        // Another slot is open, so it is toggled (closed) first. The shared reference is cleared
        // before recursing so that prev's own OnSlotClicked skips this branch instead of bouncing
        // back. Resetting prev.IgnoreClicks lets it close even mid-animation.
        if(WildcardBoxScript.Instance.CurrentlyOpenedSlot != null &&
            WildcardBoxScript.Instance.CurrentlyOpenedSlot != this)
        {
            var prev = WildcardBoxScript.Instance.CurrentlyOpenedSlot;
            WildcardBoxScript.Instance.CurrentlyOpenedSlot = null;
            prev.IgnoreClicks = false;
            prev.OnSlotClicked();
        }

        // Clicks are dropped while this slot's own animation is still running.
        if (IgnoreClicks) return;

        _playSoundDelayed();
        // The in-flight slide is cancelled so two moves don't fight over MatrixBase; its
        // completion callback will not run.
        if (SlideAnim != null)
        {
            SlideAnim.cancel();
            SlideAnim = null;
        }
        IgnoreClicks = true;

        if (!IsOpened)
            OpenMatrix();
        else CloseMatrix();
    }

    /// <summary>
    /// Registers this slot as the open one and slides the panel up over 0.3 s. With withUi false,
    /// only the slide and the add-button hiding happen: nothing clears SlideAnim or IgnoreClicks,
    /// and the object is not activated.
    /// </summary>
    public void OpenMatrix(bool withUi = true)
    {
        WildcardBoxScript.Instance.CurrentlyOpenedSlot = this;
        const float time = .3f;
        SlideAnim = LeanTween.moveLocalY(MatrixBase, -20f, time).setEase(LeanTweenType.easeOutBack);

        if (withUi)
        {

            
            // The buy button pops in from zero scale and full transparency, running from 0.2 s to
            // 0.4 s.
            buyButton.transform.localScale = Vector3.zero;
            LeanTween.scale(buyButton, Vector3.one, .2f).setDelay(.2f).setEase(LeanTweenType.easeInCubic);
            var col = Color.white;
            col.a = 0f;
            buyButton.GetComponent<Image>().color = col;

            LeanTween.alpha(buyButton, 1f, .2f).setDelay(.2f);


            // These child paths must exist under priceLabel for the lookups to succeed.
            var pricetag = priceLabel.GetComponent<Image>();
            var text = priceLabel.Find("group/cost_label").GetComponent<Text>();
            var icon = priceLabel.Find("group/coins_icon").GetComponent<Image>();
            pricetag.color = Color.white;
            text.color = Color.black;
            icon.color = Color.white;
            priceLabel.transform.localScale = Vector3.zero;

            // The label grows from 0.4 s to 1.15 s. This is the last tween to finish, so its
            // completion re-enables clicks.
            LeanTween.scale(priceLabel, Vector3.one, .75f)
                .setEase(LeanTweenType.easeOutElastic).setDelay(.4f).setOnComplete(
                () => { SlideAnim = null; IgnoreClicks = false; });


            // Re-activates the object that the completion callbacks of CloseMatrix and HideMatrix
            // deactivate.
            gameObject.SetActive(true);
            
        }

        AddWildcardButton.SetActive(false);

        IsOpened = true;
        
    }

    void _playSoundDelayed()
    {
        // Invoke looks the method up by its name string, so renaming _playSoundInstant silently
        // stops the sound.
        Invoke("_playSoundInstant", .5f);
    }

    void _playSoundInstant()
    {
        SoundController.Instance.PlaySound(Sounds.WILDCARD_LABEL_SHOW, 1f);
    }

    /// <summary>
    /// Works like CloseMatrix but always shrinks the price label and shifts each tween by optDelay.
    /// Example with optDelay 0.1: the buy button shrinks from 0.3 s to 0.5 s, and the panel slides
    /// from 0.5 s to 0.8 s.
    /// </summary>
    public void HideMatrix(float optDelay = 0)
    {
        const float time = .3f;
        // The slide ends last, so its completion hides the object and re-enables clicks.
        SlideAnim = LeanTween.moveLocalY(MatrixBase, -205f, time).setDelay(.4f + optDelay).setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() => { SlideAnim = null; gameObject.SetActive(false); IgnoreClicks = false; });

        buyButton.transform.localScale = Vector3.one;
        LeanTween.scale(buyButton, Vector3.zero, .2f).setDelay(.2f + optDelay);
        buyButton.GetComponent<Image>().color = Color.white;
        LeanTween.alpha(buyButton, 0f, .2f).setDelay(.2f + optDelay);

        var pricetag = priceLabel.GetComponent<Image>();
        var text = priceLabel.Find("group/cost_label").GetComponent<Text>();
        var icon = priceLabel.Find("group/coins_icon").GetComponent<Image>();
        priceLabel.transform.localScale = Vector3.one;
        LeanTween.scale(priceLabel, Vector3.zero, .75f).setEase(LeanTweenType.easeOutElastic).setDelay(0f + optDelay);
        var initalcol = Color.white;
        pricetag.color = initalcol;
        text.color = Color.black;
        icon.color = initalcol;
        // The fade uses this gameObject as its tween target, so the guard stops a second fade from
        // starting while one runs. The fade takes alpha from 1 to 0 over 0.3 s, keeping the text
        // black and the tag and icon white.
        if (!LeanTween.isTweening(gameObject))
            LeanTween.value(gameObject, pricetag.color.a, 0f, .3f).setOnUpdate(
                (float value) =>
                {
                    var t = Color.white;
                    t.a = value;
                    pricetag.color = t;
                    icon.color = t;

                    t = Color.black;
                    t.a = value;
                    text.color = t;
                });


        WildcardBoxScript.Instance.CurrentlyOpenedSlot = null;
        // The add-wildcard button is made transparent, then fades in between 0.3 s and 0.55 s
        // after optDelay.
        var col = Color.white;
        col.a = 0f;
        AddWildcardButton.GetComponent<Image>().color = col;
        LeanTween.alpha(AddWildcardButton.GetComponent<RectTransform>(), 1f, .25f).setDelay(.3f + optDelay);
        AddWildcardButton.SetActive(true);

        IsOpened = false;
    }

    /// <summary>
    /// Slides the panel to -155 after a 0.4 s delay. Its completion deactivates the slot and
    /// accepts clicks again.
    /// </summary>
    public void CloseMatrix()
    {
        const float time = .3f;
        SlideAnim = LeanTween.moveLocalY(MatrixBase, -155f, time).setDelay(.4f).setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() => { SlideAnim = null; gameObject.SetActive(false); IgnoreClicks = false; });

        buyButton.transform.localScale = Vector3.one;
        LeanTween.scale(buyButton, Vector3.zero, .2f).setDelay(.2f).setEase(LeanTweenType.easeInCubic);
        buyButton.GetComponent<Image>().color = Color.white;
        LeanTween.alpha(buyButton, 0f, .2f).setDelay(.2f);

        var pricetag = priceLabel.GetComponent<Image>();
        var text = priceLabel.Find("group/cost_label").GetComponent<Text>();
        var icon = priceLabel.Find("group/coins_icon").GetComponent<Image>();
        var initalcol = Color.white;
        pricetag.color = initalcol;
        text.color = Color.black;
        icon.color = initalcol;
        // Only the fade below targets this gameObject. The price label therefore shrinks and fades
        // only when no earlier fade is still running.
        if (!LeanTween.isTweening(gameObject))
        {
            priceLabel.transform.localScale = Vector3.one;
            LeanTween.scale(priceLabel, Vector3.zero, .75f).setEase(LeanTweenType.easeOutElastic);

                LeanTween.value(gameObject, pricetag.color.a, 0f, .3f).setOnUpdate(
                (float value) =>
                {
                    var t = Color.white;
                    t.a = value;
                    pricetag.color = t;
                    var e = Color.black;
                    e.a = value;
                    text.color = e;
                    icon.color = t;
                });
        }


        WildcardBoxScript.Instance.CurrentlyOpenedSlot = null;
        var col = Color.white;
        col.a = 0f;
        AddWildcardButton.GetComponent<Image>().color = col;
        LeanTween.alpha(AddWildcardButton.GetComponent<RectTransform>(), 1f, .25f).setDelay(.3f);
        AddWildcardButton.SetActive(true);

        IsOpened = false;
    }
}
