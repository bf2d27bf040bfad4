using System;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Marks a tag property that the tag viewers and pickers list, and for which tags.
    /// </summary>
    public class ShowOnTagViewerAttribute : Attribute
    {
        public ShowOnTagViewerAttribute(bool show)
        {
            this.Show = show;
        }

        public ShowOnTagViewerAttribute(bool show, bool isNumeric, bool isBoolean, bool isConversionRequired)
            : this(show)
        {
            this.IsNumeric = isNumeric;
            this.IsBoolean = isBoolean;
            this.IsConversionRequired = isConversionRequired;
        }

        public bool Show { get; private set; }

        /// <summary>Only numeric tags have the property.</summary>
        public bool IsNumeric { get; private set; }

        /// <summary>Only boolean tags have the property.</summary>
        public bool IsBoolean { get; private set; }

        /// <summary>The text typed for the property is converted to the property's type.</summary>
        public bool IsConversionRequired { get; private set; }
    }
}
