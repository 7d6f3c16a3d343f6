/*
 * Holds a color as hue, saturation, brightness and alpha, each meant to lie in 0..1 with hue as a
 * fraction of a full turn, and converts to and from Unity's RGB Color. FromColor and ToColor are
 * inverse mappings over six 60-degree hue sectors. Lerp blends two HSB colors, taking the short
 * way round the hue circle.
 */
using System;
using UnityEngine;

/// <summary>
/// This class is a Unity version of the javax.swing.java.awt.Color class.
/// http://download.oracle.com/javase/6/docs/api/java/awt/Color.html#RGBtoHSB(int, int, int, float[])
/// </summary>
[System.Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;
 
    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }
 
    public HSBColor(float h, float s, float b)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        // Without an alpha argument the color is fully opaque.
        this.a = 1f;
    }
    
    public HSBColor(Color col)
    {
        HSBColor temp = FromColor(col);
        h = temp.h;
        s = temp.s;
        b = temp.b;
        a = temp.a;
    }
 
    public static HSBColor FromColor(Color color)
    {
        HSBColor ret = new HSBColor(0f, 0f, 0f, color.a);
 
        float r = color.r;
        float g = color.g;
        float b = color.b;
 
        float max = Mathf.Max(r, Mathf.Max(g, b));
 
        // Black has no defined hue or saturation, so both stay 0 along with brightness, and only
        // alpha is kept.
        if (max <= 0f)
        {
            return ret;
        }
 
        float min = Mathf.Min(r, Mathf.Min(g, b));
        float dif = max - min;
 
        if (max > min)
        {
            // The hue sector follows the largest channel. Example (1, 0.5, 0): max 1, min 0, dif
            // 1; red is largest and b is not above g, so h = 0.5 / 1 * 60 = 30 degrees, stored as
            // 30 / 360 ≈ 0.083, with s = 1 and b = 1.
            if (g == max)
            {
                ret.h = (b - r) / dif * 60f + 120f;
            }
            else if (b == max)
            {
                ret.h = (r - g) / dif * 60f + 240f;
            }
            else if (b > g)
            {
                ret.h = (g - b) / dif * 60f + 360f;
            }
            else
            {
                ret.h = (g - b) / dif * 60f;
            }
            if (ret.h < 0)
            {
                ret.h = ret.h + 360f;
            }
        }
        else
        {
            // Equal channels mean gray, whose hue is taken as 0.
            ret.h = 0;
        }
 
        ret.h *= 1f / 360f;
        ret.s = (dif / max) * 1f;
        ret.b = max;
 
        return ret;
    }
 
    public static Color ToColor(HSBColor hsbColor)
    {
        float r = hsbColor.b;
        float g = hsbColor.b;
        float b = hsbColor.b;
        // Zero saturation keeps all three channels equal to brightness, which is a gray.
        if (hsbColor.s != 0)
        {
            float max = hsbColor.b;
            float dif = hsbColor.b * hsbColor.s;
            float min = hsbColor.b - dif;
 
            // Reversing the example above: h = 30 is below 60, so r = 1, g = 30 * 1 / 60 + 0 =
            // 0.5, b = 0.
            float h = hsbColor.h * 360f;
 
            if (h < 60f)
            {
                r = max;
                g = h * dif / 60f + min;
                b = min;
            }
            else if (h < 120f)
            {
                r = -(h - 120f) * dif / 60f + min;
                g = max;
                b = min;
            }
            else if (h < 180f)
            {
                r = min;
                g = max;
                b = (h - 120f) * dif / 60f + min;
            }
            else if (h < 240f)
            {
                r = min;
                g = -(h - 240f) * dif / 60f + min;
                b = max;
            }
            else if (h < 300f)
            {
                r = (h - 240f) * dif / 60f + min;
                g = min;
                b = max;
            }
            else if (h <= 360f)
            {
                r = max;
                g = min;
                b = -(h - 360f) * dif / 60 + min;
            }
            else
            {
                // A hue above 360 degrees, from an input h above 1, yields black.
                r = 0;
                g = 0;
                b = 0;
            }
        }
 
        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
    }
 
    public Color ToColor()
    {
        return ToColor(this);
    }
 
    public override string ToString()
    {
        return "H:" + h + " S:" + s + " B:" + b;
    }
 
    /// <summary>
    /// Brightness and alpha are always blended linearly. When either end has brightness 0, or has
    /// saturation 0 for hue alone, its value carries no meaning, so the other end's value is used
    /// unchanged.
    /// </summary>
    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float h,s;

        // check special case were a or b is gray (hue is then irrelevant)
        if (a.b == 0f) {
            h = b.h;
            s = b.s;
        }
        else if (b.b == 0f) {
            h = a.h;
            s = a.s;
        }
        else {
            // normal case
            // for correct hue interpolation (http://en.wikipedia.org/wiki/HSL_and_HSV#Hue):
            // if the difference in angle is more than 180 degrees
            // it is closer to pass the 0 point

            if (a.s == 0f) {
                h = b.h;
            }
            else if (b.s == 0f) {
                h = a.h;
            }
            else {
                // LerpAngle goes the short way round: from 324 to 36 degrees at t = 0.5 it gives
                // 360. That means h can come out as exactly 1, which ToColor still treats as red.
                float angle = Mathf.LerpAngle (a.h*360f, b.h*360f, t);

                // keep angle between 0 and 360
                while(angle < 0f)
                    angle += 360f;

                while(angle > 360f)
                    angle -= 360f;

                h = angle/360f;
            }
            s = Mathf.Lerp (a.s, b.s, t);
        }
        return new HSBColor (
            h,
            s,
            Mathf.Lerp (a.b, b.b, t),
            Mathf.Lerp (a.a, b.a, t)
            );
    }
}
