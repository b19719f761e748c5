/*
 * Color helpers that work in WPF's linear scRGB space: scaling a color and its alpha, and building
 * a color from hue, saturation and value.
 */
using System;
using System.Windows.Media;
using System.Numerics;

namespace prirotra.Wpf
{
    public static class ColorExtensions
    {
        public static Color Scaled(this System.Windows.Media.Color color, float scaleColor = 1.0f, float scaleAlpha = 1.0f)
        {
            // Factors apply to the linear ScR, ScG, ScB and ScA values, so 0.5 halves light
            // intensity rather than the sRGB byte values.
            return new Color
            {
                ScR = color.ScR * scaleColor,
                ScG = color.ScG * scaleColor,
                ScB = color.ScB * scaleColor,
                ScA = color.ScA * scaleAlpha
            };
        }

        public static Color FromHSV(float hue, float saturation, float value)
        {
            saturation = Math.Min(1.0f, Math.Max(0.0f, saturation));
            value = Math.Min(1.0f, Math.Max(0.0f, value));
            // A negative hue stays negative after %, so it is shifted into the positive range.
            hue %= 360;
            if (hue < 0) hue += 360;
            //https://www.rapidtables.com/convert/color/hsv-to-rgb.html
            var c = value * saturation;

            // Gives the sector of the 60-degree hue wheel, with x the fraction within it; hue 90
            // gives sector 1 and x 0.5.
            int colorSection = (int)MathF.Floor(hue / 60.0f);
            var x = hue / 60.0f - colorSection;

            var p = value * (1.0f - saturation);
            var q = value * (1.0f - saturation * x);
            var r = value * (1.0f - saturation * (1.0f - x));

            // With hue 90, saturation 1 and value 1, p is 0 and q is 0.5, so case 1 gives (0.5, 1,
            // 0). The channels are passed as linear scRGB values.
            switch (colorSection)
            {
                case 1: return Color.FromScRgb(1, q, value, p);
                case 2: return Color.FromScRgb(1, p, value, r);
                case 3: return Color.FromScRgb(1, p, q, value);
                case 4: return Color.FromScRgb(1, r, p, value);
                case 5: return Color.FromScRgb(1, value, p, q);
                // Also catches sector 6, which occurs when a tiny negative hue plus 360 rounds to
                // exactly 360. x is then 0, so r equals p and the result is still red.
                case 0:
                default: return Color.FromScRgb(1, value, r, p);
            }
        }
    }
}
