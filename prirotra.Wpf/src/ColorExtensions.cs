/*
 * Colour helpers that work in the linear scRGB channels. One scales a colour's channels and alpha;
 * the other converts hue, saturation and value to an opaque colour.
 */
using System;

using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

using prirotra.DotNet;
using System.Runtime.Versioning;

namespace prirotra.Wpf
{
    public static class ColorExtensions
    {
        public static Color Scaled(this Color color, float scaleColor, float scaleAlpha = 1f)
        {
            // Scaling uses the linear scRGB floats, so a factor of 0.5 halves linear intensity,
            // which differs from halving the 0 to 255 sRGB byte.
            return new Color()
            {
                ScR = color.ScR * scaleColor,
                ScG = color.ScG * scaleColor,
                ScB = color.ScB * scaleColor,
                ScA = color.ScA * scaleAlpha,
            };
        }

        public static Color FromHSV(float hue, float saturation, float value)
        {
            // https://www.rapidtables.com/convert/color/hsv-to-rgb.html
            saturation = Math.Min(1f, Math.Max(0f, saturation));
            value = Math.Min(1f, Math.Max(0f, value));
            // Hue is split into a 60-degree segment index and the fraction within that segment.
            // For hue 150 the index is 2 and the fraction 0.5, so with saturation and value at 1
            // the result is red 0, green 1 and blue 0.5.
            hue = hue % 360f;
            if (hue < 0) hue += 360f;
            int segmentIndex = (int)Math.Floor(hue / 60f);
            float fraction = hue / 60f - segmentIndex;
            float a = value * (1f - saturation);
            float b = value * (1f - saturation * fraction);
            float c = value * (1f - saturation * (1f - fraction));
            // a is the minimum channel, b falls and c rises across a segment, and each case
            // assigns them to red, green and blue. A negative hue is shifted into 0 to 360 after
            // the remainder, so its index stays within 0 to 5.
            switch (segmentIndex)
            {
                case 0: // red max
                    return Color.FromScRgb(1f, value, c, a);
                case 1: // green max
                    return Color.FromScRgb(1f, b, value, a);
                case 2: // green max
                    return Color.FromScRgb(1f, a, value, c);
                case 3: // blue max
                    return Color.FromScRgb(1f, a, b, value);
                case 4: // blue max
                    return Color.FromScRgb(1f, c, a, value);
                case 5: // red max
                    return Color.FromScRgb(1f, value, a, b);
            }
            return Color.FromScRgb(1f, value, c, a);
        }
    }
}
