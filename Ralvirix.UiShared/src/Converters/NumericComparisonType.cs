/*
 * Names the relational tests between two numbers, with None meaning no test is chosen.
 */
namespace Ralvirix.UiShared.Converters
{
    public enum NumericComparisonType
    {
        None,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThan,
        IsLessThan,
        IsGreaterThanOrEqual,
        IsLessThanOrEqual
    }
}
