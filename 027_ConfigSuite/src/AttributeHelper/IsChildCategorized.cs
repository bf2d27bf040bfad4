using System;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Tells whether the sub-properties of an expandable property are shown in categories.
    /// </summary>
    public class IsChildCategorized : Attribute
    {
        public IsChildCategorized(bool isCategorized)
        {
            this.IsCategorized = isCategorized;
        }

        public bool IsCategorized { get; private set; }
    }
}
