/*
 * Wraps a bool in a serializable property model whose value is never constrained and that casts
 * back explicitly.
 */
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public class BooleanParameter : PropertyModelBase<bool>
    {
        public static explicit operator bool(BooleanParameter p) => p.Value;

        protected override void ApplyConstraints(ref bool to)
        {
        }
    }
}
