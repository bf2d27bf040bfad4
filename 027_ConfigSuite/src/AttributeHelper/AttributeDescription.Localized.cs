using System.ComponentModel;
using ConfigSuite.Internationalization;

namespace ConfigSuite.AttributeHelper
{
    public partial class AttributeDescription
    {
        /// <summary>
        /// The argument is a StringTable key; the description is its text in the current language,
        /// or the key itself when the table has no such entry.
        /// </summary>
        public AttributeDescription(string key) : base(key)
        {
        }

        public override string Description
        {
            get { return StringTable.ResourceManager.GetString(this.DescriptionValue, StringTable.Culture) ?? this.DescriptionValue; }
        }
    }
}
