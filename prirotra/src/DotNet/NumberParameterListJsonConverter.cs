/*
 * Writes a list of NumberParameter objects as a flat JSON array of their values, and reads such an
 * array back by position into parameters of a list that already exists. It never creates
 * parameters. With no existing list it only traces an error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;

namespace prirotra.DotNet
{
    [Obsolete("Discouraged. Better use individual properties so you have a more stable deserialization for multiple values.")]
    public class NumberParameterListJsonConverter : SimpleJsonArrayConverterBase<IList<NumberParameter>>
    {
        protected override void WriteValues(JsonWriter writer, IList<NumberParameter> from)
        {
            foreach (var p in from)
            {
                // Only Value is written. Step and limits are not, so reading relies on the
                // existing parameters to hold them.
                writer.WriteValue(p.Value);
            }
        }

        protected override object ReadJson(JsonReader reader, Type objectType, IList<NumberParameter> existingValue)
        {
            if (existingValue is {})
            {
                double? nextValue;
                int valueIndexer = 0;
                // ReadAsDouble returns null at the array's end, or at a JSON null element, and
                // that ends the loop. For example, reading [1, 2, 3] into a two-item list sets
                // items 0 and 1, and the third value triggers the warning.
                while ((nextValue = reader.ReadAsDouble()).HasValue)
                {
                    // Values beyond the list length are dropped after a warning, and the rest of
                    // the array is still read.
                    if (valueIndexer >= existingValue.Count)
                    {
                        Trace.TraceWarning($"Too many values read for NumberParameter list at {reader.Path}. Excess values are discarded.");
                        continue;
                    }

                    // When the array is shorter than the list, the remaining items keep their
                    // current values.
                    existingValue[valueIndexer++].Value = nextValue.Value;
                }
            }
            else
            {
                Trace.TraceError($"Deserializing without an existing list of NumberParameter is not supported and not encouraged. Nothing done.");
            }

            return existingValue;
        }
    }
}
