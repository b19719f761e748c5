/*
 * A WPF slider that keeps its value on multiples of Resolution and sizes its arrow-key and page
 * steps from the range divided by step counts. Changing Resolution, Minimum, Maximum, StepsSmall
 * or StepsLarge recomputes SmallChange and LargeChange through UpdateIncrement. Changing
 * Resolution or Value rounds the current value to the nearest multiple. Unit and
 * ValueUnitTextFormat are not read by this class and are left for templates or bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvirix.UiShared.Controls
{
    public class RalvirixSlider : Slider
    {
        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof(double),
                typeof(RalvirixSlider), new PropertyMetadata(0.0d, OnResolutionChanged));

        public double Resolution
        {
            get => (double) GetValue(ResolutionProperty);
            set => SetValue(ResolutionProperty, value);
        }

        public static readonly DependencyProperty StepsLargeProperty =
            DependencyProperty.Register("StepsLarge", typeof(int),
                typeof(RalvirixSlider), new PropertyMetadata(10, OnStepsLargeChanged));

        public int StepsLarge
        {
            get => (int) GetValue(StepsLargeProperty);
            set => SetValue(StepsLargeProperty, value);
        }

        public static readonly DependencyProperty StepsSmallProperty =
            DependencyProperty.Register("StepsSmall", typeof(int),
                typeof(RalvirixSlider), new PropertyMetadata(1000, OnStepsSmallChanged));

        public int StepsSmall
        {
            get => (int) GetValue(StepsSmallProperty);
            set => SetValue(StepsSmallProperty, value);
        }

        /// <summary>
        /// Composite format that takes the value as {0} and the unit as {1}; the default renders
        /// 3.25 with unit "mm" as "3.25mm".
        /// </summary>
        public static readonly DependencyProperty ValueUnitTextFormatProperty =
            DependencyProperty.Register("ValueUnitTextFormat", typeof(string),
                typeof(RalvirixSlider), new PropertyMetadata("{0:f2}{1}"));

        public string ValueUnitTextFormat
        {
            get => (string) GetValue(ValueUnitTextFormatProperty);
            set => SetValue(ValueUnitTextFormatProperty, value);
        }

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(string),
                typeof(RalvirixSlider), new PropertyMetadata(""));

        public string Unit
        {
            get => (string) GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        /// <summary>
        /// Resolution sets the lower bound of both step sizes and the grid of the current value, so
        /// both are refreshed.
        /// </summary>
        private static void OnResolutionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RalvirixSlider) d).UpdateIncrement();
            ((RalvirixSlider) d).SnapToResolution();
        }

        protected void UpdateIncrement()
        {
            // The small step is the range split into StepsSmall parts but never below Resolution;
            // for range 0 to 10 with 1000 steps this gives 0.01, raised to 0.1 when Resolution is
            // 0.1.
            SmallChange = Math.Max(Resolution, (Maximum - Minimum) / StepsSmall);
            // The page step is never smaller than the small step; 10 large steps over 0 to 10 give
            // 1.
            LargeChange = Math.Max(SmallChange, (Maximum - Minimum) / StepsLarge);
        }

        protected void SnapToResolution()
        {
            // A zero Resolution turns snapping off and avoids dividing by zero.
            if (Math.Abs(Resolution) <= Double.Epsilon)
                return;
            // For example, Value 3.37 with Resolution 0.25 gives 13.48, which rounds to 13 and
            // becomes 3.25. The assignment calls OnValueChanged again, but the second snap gives
            // the same value, so it stops there.
            Value = Math.Round(Value / Resolution) * Resolution;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // The base call raises ValueChanged before snapping, so listeners can see the
            // unsnapped value first and then a second event with the snapped one.
            SnapToResolution();
        }

        public RalvirixSlider()
        {
            // Property callbacks don't run for default values, so the initial steps are worked out
            // here from the default range and step counts.
            UpdateIncrement();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            UpdateIncrement();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            UpdateIncrement();
        }

        private static void OnStepsLargeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RalvirixSlider)?.UpdateIncrement();
        }

        private static void OnStepsSmallChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RalvirixSlider)?.UpdateIncrement();
        }
    }
}
