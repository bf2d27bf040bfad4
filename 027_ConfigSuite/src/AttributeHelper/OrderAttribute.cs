using System;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Position of a property inside its category in the property grid.
    /// </summary>
    public class OrderAttribute : Attribute
    {
        public OrderAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; private set; }
    }
}
