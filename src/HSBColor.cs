/*
 * Converts between Unity's RGB Color and a hue/saturation/brightness form in which every
 * component, hue included, is a 0..1 fraction, and blends two such colors. FromColor picks a
 * 60-degree hue sector from whichever channel is largest and divides the degrees by 360. ToColor
 * rebuilds the channels with a piecewise-linear ramp per sector and clamps them. Lerp resolves hue
 * and saturation around black or gray endpoints, then interpolates hue along the shorter way round
 * the wheel.
 */
using System;
using UnityEngine;

[Serializable]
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
        this.a = 1f;
    }

    /// <summary>
    /// Copies every field from FromColor, so the source color's alpha is kept.
    /// </summary>
    public HSBColor(Color col)
    {
        HSBColor hsb = HSBColor.FromColor(col);
        this.h = hsb.h;
        this.s = hsb.s;
        this.b = hsb.b;
        this.a = hsb.a;
    }

    public static HSBColor FromColor(Color color)
    {
        HSBColor result = new HSBColor(0f, 0f, 0f, color.a);
        float r = color.r;
        float g = color.g;
        float blue = color.b;
        float max = Mathf.Max(r, Mathf.Max(g, blue));
        // Black returns early with hue, saturation and brightness at 0 and only alpha kept; this
        // also keeps delta / max below from dividing by zero.
        if (max <= 0f)
        {
            return result;
        }
        float min = Mathf.Min(r, Mathf.Min(g, blue));
        float delta = max - min;
        // The hue in degrees depends on the largest channel; e.g. green (0,1,0) gives 120, and
        // (1,0,0.5) takes the red-max, blue-above-green branch: (0 - 0.5) / 1 * 60 + 360 = 330.
        if (max > min)
        {
            if (g == max)
            {
                result.h = (blue - r) / delta * 60f + 120f;
            }
            else if (blue == max)
            {
                result.h = (r - g) / delta * 60f + 240f;
            }
            else if (blue > g)
            {
                result.h = (g - blue) / delta * 60f + 360f;
            }
            else
            {
                result.h = (g - blue) / delta * 60f;
            }
            if (result.h < 0f)
            {
                result.h += 360f;
            }
        }
        else
        {
            // Gray, with all channels equal, gets hue 0, and its saturation below comes out 0
            // since delta is 0.
            result.h = 0f;
        }
        // Scales degrees into 0..1 by multiplying by 1/360, so 120 degrees becomes about 0.333.
        result.h *= 0.002777778f;
        result.s = delta / max;
        result.b = max;
        return result;
    }

    public static Color ToColor(HSBColor hsbColor)
    {
        float red = hsbColor.b;
        float green = hsbColor.b;
        float blue = hsbColor.b;
        // Zero saturation skips the sectors and gives gray, with every channel equal to
        // brightness.
        if (hsbColor.s != 0f)
        {
            float max = hsbColor.b;
            // Chroma is the gap between the largest and smallest channel; e.g. h 0.5, s 1, b 1
            // gives hue 180, which falls in the under-240 sector: red 0, green -(180 - 240) / 60 =
            // 1, blue 1, so cyan.
            float chroma = hsbColor.b * hsbColor.s;
            float min = hsbColor.b - chroma;
            float hue = hsbColor.h * 360f;
            if (hue < 60f)
            {
                red = max;
                green = hue * chroma / 60f + min;
                blue = min;
            }
            else if (hue < 120f)
            {
                red = -(hue - 120f) * chroma / 60f + min;
                green = max;
                blue = min;
            }
            else if (hue < 180f)
            {
                red = min;
                green = max;
                blue = (hue - 120f) * chroma / 60f + min;
            }
            else if (hue < 240f)
            {
                red = min;
                green = -(hue - 240f) * chroma / 60f + min;
                blue = max;
            }
            else if (hue < 300f)
            {
                red = (hue - 240f) * chroma / 60f + min;
                green = min;
                blue = max;
            }
            else if (hue <= 360f)
            {
                red = max;
                green = min;
                blue = -(hue - 360f) * chroma / 60f + min;
            }
            else
            {
                // A hue fraction above 1 lands here and gives black.
                red = 0f;
                green = 0f;
                blue = 0f;
            }
        }
        return new Color(Mathf.Clamp01(red), Mathf.Clamp01(green), Mathf.Clamp01(blue), hsbColor.a);
    }

    public Color ToColor()
    {
        return HSBColor.ToColor(this);
    }

    public override string ToString()
    {
        return "H:" + this.h + " S:" + this.s + " B:" + this.b;
    }

    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float hue;
        float sat;
        // A black endpoint has no usable hue or saturation, so both come unchanged from the other
        // color instead of being blended.
        if (a.b == 0f)
        {
            hue = b.h;
            sat = b.s;
        }
        else if (b.b == 0f)
        {
            hue = a.h;
            sat = a.s;
        }
        else
        {
            // A gray endpoint likewise gives no hue, but saturation is still blended below.
            if (a.s == 0f)
            {
                hue = b.h;
            }
            else if (b.s == 0f)
            {
                hue = a.h;
            }
            else
            {
                // LerpAngle takes the short way round; e.g. hue 0.9 to 0.1 at t 0.5 is 324 to 36
                // degrees with midpoint 360, which the loops leave alone, so hue becomes 1.0, the
                // same red as 0.
                float angle = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
                while (angle < 0f)
                {
                    angle += 360f;
                }
                while (angle > 360f)
                {
                    angle -= 360f;
                }
                hue = angle / 360f;
            }
            sat = Mathf.Lerp(a.s, b.s, t);
        }
        return new HSBColor(hue, sat, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
    }
}
