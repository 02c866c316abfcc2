using Microsoft.Maui.Graphics;
using System;

namespace DranoRen.Common
{
    public static class ColorUtilities
    {
        /// <summary>
        /// Gives two shades of the same hue and saturation at fixed lightness: 0.15 for use on
        /// light backgrounds and 0.9 for use on dark ones. The input's own lightness is ignored.
        /// </summary>
        public static (Color lightBackground, Color darkBackground) CreateContrastingColors(Color color)
        {
            // These linearized values are computed but not used by the result; only the HSL
            // conversion below affects the output.
            var r = GetSrgbValue(color.Red);
            var g = GetSrgbValue(color.Green);
            var b = GetSrgbValue(color.Blue);

            // Convert RGB to HSL
            var (H, S, L) = RgbToHsl(color.Red, color.Green, color.Blue);

            // Create version for light background (dark text)
            var lightBackground = HslToRgb(H, S, 0.15f);

            // Create version for dark background (light text)
            var darkBackground = HslToRgb(H, S, 0.9f);

            return (lightBackground, darkBackground);
        }

        /// <summary>
        /// Converts RGB to HSL, as components in range [0,1]
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static (float H, float S, float L) RgbToHsl(float r, float g, float b)
        {
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float delta = max - min;
            float l = (max + min) / 2f;

            // With equal channels the color is grey, so hue and saturation are 0. This branch also
            // avoids dividing by a zero delta.
            if (delta == 0)
                return (0, 0, l);

            float hue;
            // Saturation is scaled differently above and below mid lightness. Example: r=1, g=0.5,
            // b=0 gives l=0.75 and delta=1, so s = 1/(2-1-0) = 1.
            float saturation = l > 0.5f ? delta / (2f - max - min) : delta / (max + min);

            // Hue comes out as a fraction of a full turn in [0,1). The +6 keeps it non-negative
            // when red is the maximum and g < b.
            if (max == r)
                hue = ((g - b) / delta + (g < b ? 6 : 0)) / 6f;
            else if (max == g)
                hue = ((b - r) / delta + 2) / 6f;
            else
                hue = ((r - g) / delta + 4) / 6f;

            return (hue, saturation, l);
        }

        /// <summary>
        /// Converts HSL back to RGB, where all components are in range [0,1]; not valid as web colors (which are in range[0,255]).
        /// </summary>
        /// <param name="h"></param>
        /// <param name="s"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static Color HslToRgb(float h, float s, float l)
        {
            // A saturation of exactly 0 yields grey at the requested lightness, and the hue is
            // ignored.
            if (s == 0)
                return Color.FromRgba(l, l, l, 1f);

            // t1 and t2 are the upper and lower channel bounds. Example: l=0.15, s=1 gives t1=0.3
            // and t2=0.
            var t1 = l < 0.5f ? l * (1f + s) : l + s - l * s;
            var t2 = 2f * l - t1;

            // Red, green and blue sample the hue wheel a third of a turn apart. HueToRgb wraps
            // offsets that fall outside [0,1].
            var r = HueToRgb(t2, t1, h + 1f / 3f);
            var g = HueToRgb(t2, t1, h);
            var b = HueToRgb(t2, t1, h - 1f / 3f);

            return Color.FromRgba(r, g, b, 1f);
        }

        public static float HueToRgb(float p, float q, float t)
        {
            // A single wrap is enough because callers offset h by at most one third, assuming h
            // stays in [0,1].
            if (t < 0f) t += 1f;
            if (t > 1f) t -= 1f;
            if (t < 1f / 6f) return p + (q - p) * 6f * t;
            if (t < 1f / 2f) return q;
            if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
            return p;
        }

        public static Color CreateDarkVariant(Color color)
        {
            // Darkens each channel to 70%; alpha is kept. Example: 1.0 becomes 0.7.
            return Color.FromRgba(color.Red * 0.7f, color.Green * 0.7f, color.Blue * 0.7f, color.Alpha);
        }

        public static Color CreateLightVariant(Color color)
        {
            // Moves each channel halfway toward white. Example: 0.2 becomes 0.6. Math.Min only
            // matters for inputs above 1.
            return Color.FromRgba(Math.Min(1, color.Red + (1 - color.Red) * 0.5f), Math.Min(1, color.Green + (1 - color.Green) * 0.5f), Math.Min(1, color.Blue + (1 - color.Blue) * 0.5f), color.Alpha);
        }

        public static Color CreateSurfaceColor(Color primary)
        {
            // Very light tint of primary color for surface colors
            return Color.FromRgba(
                Math.Min(1, primary.Red + (1 - primary.Red) * 0.95f),
                Math.Min(1, primary.Green + (1 - primary.Green) * 0.95f),
                Math.Min(1, primary.Blue + (1 - primary.Blue) * 0.95f),
                primary.Alpha
            );
        }

        public static Color CreateDarkModeSurfaceColor(Color primary)
        {
            // Very dark tint of primary color for dark mode surface colors
            return Color.FromRgba(
                primary.Red * 0.2f,
                primary.Green * 0.2f,
                primary.Blue * 0.2f,
                primary.Alpha
            );
        }

        /// <summary>
        /// Calculates a contrast color for a given background color, as a very dark or very light shade of its hue.
        /// </summary>
        /// <param name="color">The background color.</param>
        /// <returns>A very dark shade for bright backgrounds, a very light shade for dark backgrounds.</returns>
        public static Color GetContrastColor(Color color)
        {
            // Channels are linearized first because the luminance weights below apply to linear
            // values, not gamma-encoded ones.
            var r = GetSrgbValue(color.Red);
            var g = GetSrgbValue(color.Green);
            var b = GetSrgbValue(color.Blue);

            // Convert RGB to HSL
            var (H, S, L) = RgbToHsl(color.Red, color.Green, color.Blue);

            // Relative luminance calculation (standard WCAG formula)
            // This gives a value from 0 (black) to 1 (white)
            double luminance = 0.2126 * r + 0.7152 * g + 0.0722 * b;

            // Threshold of 0.5 (mid-point)
            if (luminance > 0.5)
            {
                // If the background is bright, the text (icon/card) 
                // should be dark. We reduce the lightness significantly.
                return HslToRgb(H, S, 0.1f); // Very dark shade
            }
            else
            {
                // If the background is dark, the text (icon/card) 
                // should be bright. We increase the lightness.
                return HslToRgb(H, S, 0.95f); // Very light shade
            }
        }

        /// <summary>
        /// Undoes sRGB gamma on one component in [0,1]. Example: 0.5 gives about 0.214.
        /// </summary>
        public static double GetSrgbValue(float component)
        {
            return component <= 0.03928
                ? component / 12.92
                : Math.Pow((component + 0.055) / 1.055, 2.4);
        }

        public static string ColorToHex(Color color)
        {
            // Truncates instead of rounding, so 0.999 gives FE. Alpha is left out of the string.
            return $"#{(int)(color.Red * 255):X2}{(int)(color.Green * 255):X2}{(int)(color.Blue * 255):X2}";
        }
    }
}
