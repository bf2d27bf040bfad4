using System;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Position of a property's category in the property grid.
    /// </summary>
    public class OrderCategory : Attribute
    {
        public OrderCategory(int index)
        {
            this.Index = (short)index;
        }

        public OrderCategory(short index)
        {
            this.Index = index;
        }

        public OrderCategory(CategoryIndex index)
        {
            this.Index = (short)index;
        }

        public short Index { get; private set; }
    }
}
