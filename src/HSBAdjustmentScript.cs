/*
 * Recolors a sprite's texture in place by shifting the hue and scaling the saturation and
 * brightness of every pixel in the sprite's rectangle. ApplyColorCorrection caches the original
 * pixels as HSB on its first call, so repeated calls start from those originals rather than
 * compounding. On destroy the cached pixels are written back if a correction was applied.
 */
using UnityEngine;
using System;

/** @note This component accepts textures with following settings:
 * -Generate Mip Maps is disabled
 * -Non Power of 2 to none
 * -Compression is none 
 * @note: Tight packing is actually NOT supported. Use Full Rectangle instead.
 * @note: Mesh type must be full rectangle.
 */
public class HSBAdjustmentScript : MonoBehaviour {

    public void ApplyColorCorrection()
    {
        appliedColorCorrection = true;
        
        spriteRenderer = GetComponent<SpriteRenderer>();
        Texture2D texture = spriteRenderer.sprite.texture;

        // Usefull warning for any texture altering.
        if (spriteRenderer.sprite.packed)
        {
            Debug.LogWarning("Changing texture packed in an atlas!");
            if (spriteRenderer.sprite.packingMode == SpritePackingMode.Tight)
            {
                Debug.LogWarning("Tight packing is NOT supported by HSBAdjustment. \r\n                    Use Full Rectangle instead.");
                return;
            }
        }

        Rect textureRect = spriteRenderer.sprite.textureRect;

        bool updateCache = false;
        // The cache is filled only on the first call; after that the texture's current, already
        // modified pixels are never read again.
        if (originalData == null)
        {
            originalData = new HSBColor[(int)(textureRect.width * textureRect.height)];
            updateCache = true;
        }
        int arrayPosition = 0;
        HSBColor temp;
        // Pixels are visited column by column, x outer and y inner. The revert loop must walk the
        // same order because arrayPosition is the only link between a pixel and its cached value.
        for (int x = (int)textureRect.xMin; x < textureRect.xMax; x++)
        {
            for (int y = (int)textureRect.yMin; y < textureRect.yMax; y++)
            {
                if (updateCache)
                {
                    originalData[arrayPosition] = HSBColor.FromColor(texture.GetPixel(x, y));
                }
                    
                temp = originalData[arrayPosition];
                temp.h = (temp.h + HueShift);
                // Wraps the hue into 0..1 by dropping the integer part, e.g. 0.8 + 0.5 = 1.3
                // becomes 0.3.
                temp.h -= (int)temp.h;
                // A slider value of 0.5 gives a factor of 1 and leaves the channel unchanged; 1.0
                // doubles it, and ToColor clamps the result to 1.
                temp.s = originalData[arrayPosition].s*(Saturation*2.0f);
                temp.b = originalData[arrayPosition].b*(Brigthness*2.0f);
                texture.SetPixel(x, y, temp.ToColor());
                arrayPosition++;
            }
        }    
        // SetPixel changes only the CPU copy; Apply uploads it to the GPU so the sprite shows the
        // change.
        texture.Apply();
    }

    private void _revertColorCorrections()
    {
        Texture2D texture = spriteRenderer.sprite.texture;

        // Usefull warning for any texture altering.
        if (spriteRenderer.sprite.packed)
        {
            Debug.LogWarning("Changing texture packed in an atlas!");
            if (spriteRenderer.sprite.packingMode == SpritePackingMode.Tight)
            {
                Debug.LogWarning("Tight packing is NOT supported by HSBAdjustment. \r\n                    Use Full Rectangle instead.");
                return;
            }
        }

        Rect textureRect = spriteRenderer.sprite.textureRect;

        int arrayPosition = 0;

        for (int x = (int)textureRect.xMin; x < textureRect.xMax; x++)
        {
            for (int y = (int)textureRect.yMin; y < textureRect.yMax; y++)
            {
                texture.SetPixel(x, y, originalData[arrayPosition].ToColor());
                arrayPosition++;
            }
        }    
        texture.Apply();
    }
    
    private SpriteRenderer spriteRenderer;
    private HSBColor[] originalData;
    [Range( 0.0f, 1.0f )]
    public float HueShift;
    [Range( 0.0f, 1.0f )]
    public float Saturation = 0.5f;
    [Range( 0.0f, 1.0f )]
    public float Brigthness = 0.5f;
    private bool appliedColorCorrection = false;
    
	void Start () 
    {
	}
    
    /// <summary>
    /// Writes the cached originals back, since the edits were made on the sprite's own texture
    /// object rather than on a copy.
    /// </summary>
    void OnDestroy()
    {
        if (appliedColorCorrection)
        {
            _revertColorCorrections();
        }
    }
}
