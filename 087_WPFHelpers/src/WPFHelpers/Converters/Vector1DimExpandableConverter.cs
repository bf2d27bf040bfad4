/*
 * Adds nothing to ExpandableObjectConverter and inherits its behaviour unchanged.
 */
using System.ComponentModel;

namespace WPFHelpers.Converters
{
    public class Vector1DimExpandableConverter : ExpandableObjectConverter
    {
    }
}
