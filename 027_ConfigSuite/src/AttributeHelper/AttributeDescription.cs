using System.ComponentModel;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Subclass of DescriptionAttribute that adds no behaviour of its own.
    /// </summary>
    public partial class AttributeDescription: DescriptionAttribute
    {
    }
}
