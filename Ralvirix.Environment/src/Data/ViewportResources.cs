/*
 * Holds the shared viewport colours and builds the fadeable Phong material used for mesh nodes.
 */
using System;
using System.Windows.Media;
using prirotra.Wpf;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace Ralvirix.Environment.Data
{
    public static class ViewportResources
    {
        public const float DEFAULT_SPECULAR_EXPONENT = 64f;
        public static readonly System.Windows.Media.Color Color_Clay = System.Windows.Media.Color.FromRgb(224, 224, 224);
        public static readonly System.Windows.Media.Color Color_Primary = System.Windows.Media.Color.FromRgb(0, 155, 154);
        public static readonly System.Windows.Media.Color Color_Highlight = System.Windows.Media.Color.FromRgb(109, 192, 96).Scaled(0.8f);
        public static readonly System.Windows.Media.Color Color_HighlightAlt = System.Windows.Media.Color.FromArgb(255, 255, 228, 121);
        /// <summary>
        /// FromScRgb takes alpha first, so this is white at half opacity.
        /// </summary>
        public static readonly System.Windows.Media.Color Color_Ghost = System.Windows.Media.Color.FromScRgb(0.5f, 1f, 1f, 1f);
        public static readonly System.Windows.Media.Color Color_Removable = System.Windows.Media.Color.FromRgb(5, 102, 150).Scaled(1.5f);
        public static readonly System.Windows.Media.Color Color_Gingiva = System.Windows.Media.Color.FromRgb(255, 160, 160);
        public static readonly System.Windows.Media.Color Color_Backface = System.Windows.Media.Color.FromRgb(255, 136, 0);

        /// <summary>
        /// Multiplying by 0.0625 scales all four channels, alpha included, which gives a faint
        /// specular.
        /// </summary>
        public static readonly Color4 DEFAULT_SPECULAR_COLOR = SharpDX.Color4.White * 0.0625f;

        /// <summary>
        /// A colour gives a single-colour material that ignores vertex colours and is named
        /// "single". Without a colour, vertex colours are fully blended and the diffuse is clay
        /// with its alpha multiplied to zero, and the material is named "vertex". For example,
        /// CreateFadeableMaterial(null, true) gives blending factor 1.0, a transparent clay diffuse
        /// and smooth shading.
        /// </summary>
        public static Material CreateFadeableMaterial(System.Windows.Media.Color? color, bool smooth)
        {
            PhongMaterial material = new PhongMaterial
            {
                VertexColorBlendingFactor = color.HasValue ? 0.0 : 1.0,
                AmbientColor = Color4.Black,
                DiffuseColor = color.HasValue ? color.Value.ToColor4() : Color_Clay.ToColor4() * new Color4(1f, 1f, 1f, 0f),
                SpecularColor = DEFAULT_SPECULAR_COLOR,
                SpecularShininess = DEFAULT_SPECULAR_EXPONENT,
                EnableFlatShading = !smooth
            };
            material.Name = color.HasValue ? "single" : "vertex";
            return material;
        }
    }
}
