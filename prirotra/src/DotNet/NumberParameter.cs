/*
 * Holds a double with optional step rounding and a Min/Max range, and offers explicit casts to
 * double, float and int. Changing the step or a limit re-assigns Value to itself so the existing
 * value is brought under the new rule.
 */
using System;
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public class NumberParameter : PropertyModelBase<double>
    {
        public static explicit operator double(NumberParameter p) => p.Value;
        public static explicit operator float(NumberParameter p) => (float)p.Value;
        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.5 casts to 2 and 3.5 casts to 4.
        /// </summary>
        public static explicit operator int(NumberParameter p) => (int)Math.Round(p.Value);

        private double _Step;
        public double Step
        {
            get =>
                _Step;
            set
            {
                if (SetProperty(ref _Step, value))
                {
                    Value = Value; // enable rounding to new step
                }
            }
        }

        private double _Max = double.PositiveInfinity;
        public double Max
        {
            get => _Max;
            set
            {
                // Max is never stored below Min: with Min 5, setting Max to 2 stores 5.
                value = Math.Max(value, _Min);
                if (SetProperty(ref _Max, value))
                    Value = Value; // enable applying limit
            }
        }

        private double _Min = double.NegativeInfinity;
        public double Min
        {
            get => _Min;
            set
            {
                // Min is never stored above Max: with Max 3, setting Min to 10 stores 3.
                value = Math.Min(value, _Max);
                if (SetProperty(ref _Min, value))
                    Value = Value; // enable applying limit
            }
        }

        protected override void ApplyConstraints(ref double to)
        {
            // A NaN, infinite or zero step skips rounding. Clamping comes after rounding, so a
            // limit can move a value off the step grid: with step 10 and Max 25, any rounded
            // result above 25 becomes 25.
            if (double.IsFinite( _Step) && _Step != 0)
            {
                to = to.RoundStep(_Step);
            }
            to = Math.Clamp(to, _Min, _Max);
        }
    }
}
