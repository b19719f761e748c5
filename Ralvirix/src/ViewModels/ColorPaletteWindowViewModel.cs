/*
 * Builds the palettes shown in a color window from a resource dictionary loaded by pack URI from
 * another assembly. Each key longer than three characters whose value is a WPF Color is split into
 * a palette name and a three-character variant suffix. The color is converted to a System.Drawing
 * color, and keys with the same name are grouped into one palette. Palettes keep the order in
 * which their first key was seen. Each palette's variants are sorted in descending order before
 * the palette is added to the bound collection.
 */
using Ralvirix.Environment.Mvvm;
using Ralvirix.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Ralvirix.ViewModels
{
	public class ColorPaletteWindowViewModel : ViewModelBase
    {
        public ObservableCollection<ColorPalette> ColorPalettes { get; }

        public ColorPaletteWindowViewModel()
        {
            ColorPalettes = new ObservableCollection<ColorPalette>();
            var colorTypesResource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Ralvirix.Environment;component/Styles/RalvirixColors.xaml", UriKind.Absolute) };
            List<ColorPalette> entries = new List<ColorPalette>();

            foreach (string key in colorTypesResource.Keys)
            {
                if (key.Length <= 3)
                    continue;

                if (!(colorTypesResource[key] is Color color))
                { continue; }

                // For example, the key "Primary500" gives the name "Primary" and the variant text
                // "500".
                string name = key.Substring(0, key.Length - 3);
                string variant = key.Substring(key.Length - 3);
                System.Drawing.Color col
                    = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                var colVariant = new ColorVariant(variant, col);

                var colorPalette = entries.Where(p => p.Name == name).FirstOrDefault();
                if (colorPalette == null)
                {
                    entries.Add(new ColorPalette()
                    {
                        Name = name,
                        Variants = new List<ColorVariant>()
                        {
                            colVariant
                        }
                    });
                }
                else
                    colorPalette.Variants.Add(colVariant);
            }

            foreach (var colorPalette in entries)
            {
                // Sorting is by the parsed number, so variants 100, 900 and 500 become 900, 500
                // and 100.
                colorPalette.Variants
                    = colorPalette.Variants.OrderByDescending(v => v.Variant).ToList();
                ColorPalettes.Add(colorPalette);
            }
        }
	}
}
