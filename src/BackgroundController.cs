/*
 * Builds an animated background from child images. Init looks up the Whirl, Whirl2, Whirl3, Glow
 * and Gradient children, gives Whirl its own copy of whirlMaterial and hides every layer by
 * zeroing its alpha. Start then fades and scales the layers in with LeanTween, spins two of them,
 * scrolls the Whirl texture and keeps the glow pulsing through a self-restarting chain of tweens.
 * Init has to run before Start, because every tween in Start reads image fields that only Init
 * assigns. Three seconds after Start the scene is cleared through GameKeeper.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundController : MonoBehaviour, ILoadedPrefab
{
    Vector2 offset = new Vector2(0, 0);
    bool init;
    Image whirl, whirl2, whirl3, glow, gradient, gradient2;
    public Material whirlMaterial;

    private float lastGlowAlpha;
    /// <summary>
    /// Glow targets that _runGlow visits in order; only the y of each entry, an alpha, is read.
    /// </summary>
    private Vector2[] glowValues = new[]
    {
        new Vector2(0f, 0.7f),
        new Vector2(2f, 0.6f),
        new Vector2(4f, 0.4f),
        new Vector2(6f, 0.7f),

        new Vector2(8f, 0.3f),
        new Vector2(10, 0.7f),
        new Vector2(12f, 0.5f),
        new Vector2(14f, 0.7f),
        new Vector2(16, 0.4f),
        new Vector2(18, 0.6f)
        
    };

    /// <summary>
    /// Starts at 1, so the first pulse goes from alpha 0 to 0.6, and entry 0 is reached only after
    /// the first wrap.
    /// </summary>
    private int glowIndex = 1;

    public void Init()
    {
        whirl = (Image)gameObject.transform.FindChild("Whirl").gameObject.GetComponent(typeof(Image));
        whirl2 = (Image)gameObject.transform.FindChild("Whirl2").gameObject.GetComponent(typeof(Image));
        whirl3 = (Image)gameObject.transform.FindChild("Whirl3").gameObject.GetComponent(typeof(Image));
        glow = (Image)gameObject.transform.FindChild("Glow").gameObject.GetComponent(typeof(Image));
        gradient = (Image)gameObject.transform.FindChild("Gradient").gameObject.GetComponent(typeof(Image));
        // Copying the material keeps the tint and texture-offset changes made in Start off the
        // shared whirlMaterial asset.
        whirl.material = new Material(whirlMaterial);
        whirl.materialForRendering.SetColor("_TintColor", new Color(0, 0, 0, 1));
        _zeroAlpha(whirl);
        _zeroAlpha(whirl2);
        _zeroAlpha(whirl3);
        _zeroAlpha(glow);
        _zeroAlpha(gradient);
        init = true;
    }

    private void _zeroAlpha(Image image)
    {
        Color c = image.color;
        c.a = 0;
        image.color = c;
    }

    private void _addGlowIndex()
    {
        // The next tween starts from the alpha actually reached, so consecutive pulses join
        // without a jump.
        lastGlowAlpha = glow.color.a;
        glowIndex++;
        // Wraps after the tenth entry: index 9 becomes 10, exceeds the bound of 9, and resets to
        // 0.
        if (glowIndex > glowValues.Length - 1) glowIndex = 0;

        _runGlow();
        
    }
    private void _runGlow()
    {
        // Fades the glow over 2 seconds. The completion callback advances the index and calls this
        // method again, so the pulse repeats until the tween is cancelled.
        LeanTween.value(gameObject, lastGlowAlpha, glowValues[glowIndex].y, 2).setOnUpdate((val) =>
        {
            Color c = glow.color;
            c.a = val;
            glow.color = c;
        }).setOnComplete(_addGlowIndex);
    }

    void Start()
    {
        Invoke("_disableGame", 3f);
        _runGlow();

        LeanTween.value(gameObject, 0, 1f, 2).setOnUpdate((val) =>
        {
            Color c = gradient.color;
            c.a = val;
            gradient.color = c;
        }).setEase(LeanTweenType.easeInExpo);


        LeanTween.value(gameObject, 0, 0.5f, 2).setOnUpdate((val) =>
        {
            whirl.materialForRendering.SetColor("_TintColor", new Color(val, val, val, 1));
        }).setEase(LeanTweenType.easeInExpo);

        LeanTween.value(gameObject, 0, 360f, 20).setOnUpdate((float val) =>
        {
            whirl2.rectTransform.rotation = Quaternion.Euler(0, 0, val);
        }).setLoopType(LeanTweenType.linear).setIgnoreTimeScale(true);

        // Whirl2 waits 2 seconds, then shrinks from double size to 1.3. Over that same span, the
        // alpha tween below fades it in.
        LeanTween.value(gameObject, 2, 1.3f, 2).setOnUpdate((val) =>
        {
            whirl2.rectTransform.localScale = new Vector3(val, val, 1);

        }).setEase(LeanTweenType.easeOutSine).setDelay(2f);
        LeanTween.value(gameObject, 0, 1, 2).setOnUpdate((float val) =>
        {
            Color c = whirl2.color;
            c.a = val;
            whirl2.color = c;
        }).setDelay(2f);

        LeanTween.value(gameObject, 1.5f, 1f, 2).setOnUpdate((val) =>
        {
            whirl3.rectTransform.localScale = new Vector3(val, val, 1);
        });
        LeanTween.value(gameObject, 0, 360f, 20).setOnUpdate((float val) =>
        {
            whirl3.rectTransform.rotation = Quaternion.Euler(0, 0, val);
        }).setLoopType(LeanTweenType.linear).setIgnoreTimeScale(true);
        LeanTween.value(gameObject, 0, 1, 1).setOnUpdate((float val) =>
        {
            Color c = whirl3.color;
            c.a = val;
            whirl3.color = c;
        });
        // x runs from 0 to -1 while y runs from 0 to 1, so the texture drifts diagonally; at val
        // -0.5 the offset is (-0.5, 0.5).
        LeanTween.value(gameObject, 0, -1, 20).setOnUpdate((float val) =>
        {
            offset.x = val;
            offset.y = -val;
            whirl.materialForRendering.SetTextureOffset("_MainTex", offset);
        }).setLoopType(LeanTweenType.linear).setIgnoreTimeScale(true);
    }

    void _disableGame()
    {
        GameKeeper.Instance.ClearScene();
    }
}
