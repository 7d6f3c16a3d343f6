#define LOG_ERRORS
using UnityEngine;

public class LetterInfo
{
    /// <summary>
    /// Index of the atlas the glyph's UVs refer to.
    /// </summary>
    public int              atlas;                      // which atlas to use (0 for our single texture)
    public Vector2[]        UVs;                        // location in UV coordinates
    public Vector2          size;                       // the glyph's width and height
    public float            charOffsetY;
    public float            charOffsetX;
    public float            offsetY;                    // for extra texture OffsetXeffects
    public float            offsetX;                    // for extra texture OffsetXeffects
    public Color            color   = Color.clear;   // for extra texture color

    /// <summary>
    /// Extra offsets and colour start at zero and clear; only AddOffset and AddColor change them.
    /// </summary>
    public LetterInfo(int atlas, Vector2[] uv, Vector2 size, float charOffsetX, float charOffsetY)
    {
        this.atlas = atlas;
        this.UVs = uv;
        this.size = size;
        this.charOffsetX = charOffsetX;
        this.charOffsetY = charOffsetY;
    }

    /// <summary>
    /// Offsets add up across calls, so calling it twice doubles the shift.
    /// </summary>
    public void AddOffset( float x, float y )
    {
        offsetX += x;
        offsetY += y;
    }

    /// <summary>
    /// Replaces any earlier colour rather than blending with it.
    /// </summary>
    public void AddColor( Color col )
    {
        color = col;
    }
}
