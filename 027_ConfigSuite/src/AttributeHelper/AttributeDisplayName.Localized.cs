using System.ComponentModel;
using ConfigSuite.Internationalization;

namespace ConfigSuite.AttributeHelper
{
    public partial class AttributeDisplayName
    {
        /// <summary>
        /// The argument is a StringTable key; the name shown is its text in the current language,
        /// or the key itself when the table has no such entry.
        /// </summary>
        public AttributeDisplayName(string key) : base(key)
        {
        }

        public override string DisplayName
        {
            get { return StringTable.ResourceManager.GetString(this.DisplayNameValue, StringTable.Culture) ?? this.DisplayNameValue; }
        }
    }
}
