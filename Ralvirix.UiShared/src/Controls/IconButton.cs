/*
 * Icon drives Content: each change of Icon puts a new Image showing that source into Content,
 * replacing whatever Content held, including anything set directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralvirix.UiShared.Controls
{
    /// <summary>
    /// A button that shows an icon as its content.
    /// </summary>
    public class IconButton : Button
    {
        /// <summary>
        /// The callback runs only when the value really changes, so setting Icon to null after an
        /// image leaves an Image with a null Source rather than empty Content.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(IconButton),
            new PropertyMetadata(null, (d, e) => ((IconButton)d).Content = new Image { Source = (ImageSource)e.NewValue }));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
