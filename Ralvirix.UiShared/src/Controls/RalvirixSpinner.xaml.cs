/*
 * A control that spins without end. One RotateTransform, animated from 0 to 360 degrees each
 * second forever, is created once for the type. Every instance uses it as its RenderTransform, so
 * all spinners turn together.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Ralvirix.UiShared.Controls
{
    /// <summary>
    /// Interaction logic for RalvirixSpinner.xaml
    /// </summary>
    public partial class RalvirixSpinner
    {
        protected static readonly RotateTransform SpinningTransform;

        static RalvirixSpinner()
        {
            var anim = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            SpinningTransform = new RotateTransform();
            SpinningTransform.BeginAnimation(RotateTransform.AngleProperty, anim);
        }

        public RalvirixSpinner()
        {
            InitializeComponent();
            RenderTransform = SpinningTransform;
        }
    }
}
