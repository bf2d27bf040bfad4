using System;
using ConfigSuite.Internationalization;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Attribut pour tooltip
    /// </summary>
    public class AttributeTooltip : Attribute
    {
        /// <summary>
        /// Holds the localized text rather than the resource key passed in.
        /// </summary>
        string _description;

        /// <summary>
        /// Construteur
        /// </summary>
        /// <param name="description"></param>
        public AttributeTooltip(string description)
        {
            // The argument is a resource key in StringTable, and the tooltip is looked up once,
            // when the attribute is built. A missing key gives null, and a non-string resource
            // throws InvalidCastException.
            this._description = (string)StringTable.ResourceManager.GetObject(description);
        }

        /// <summary>
        /// Return le tooltip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _description;
            }
        }
    }
}
