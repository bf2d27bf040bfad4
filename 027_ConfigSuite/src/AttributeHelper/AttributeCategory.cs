using System.ComponentModel;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Subclass of CategoryAttribute that adds no behaviour of its own.
    /// </summary>
    public partial class AttributeCategory : CategoryAttribute
    {
    }
}
