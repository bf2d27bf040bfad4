using System.ComponentModel;
using ConfigSuite.Internationalization;

namespace ConfigSuite.AttributeHelper
{
    public partial class AttributeCategory
    {
        /// <summary>
        /// The argument is a StringTable key; the category shown is its text in the current
        /// language, or the key itself when the table has no such entry.
        /// </summary>
        public AttributeCategory(string key) : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return StringTable.ResourceManager.GetString(value, StringTable.Culture) ?? value;
        }
    }
}
