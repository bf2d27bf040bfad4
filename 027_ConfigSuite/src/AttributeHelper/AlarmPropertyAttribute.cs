using System;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Marks an alarm setting of a tag: the alarm it belongs to, the tags that have it, the
    /// property that enables it, and whether typed text is converted to its type.
    /// </summary>
    public class AlarmPropertyAttribute : Attribute
    {
        public AlarmPropertyAttribute(string alarmName, bool isNumeric, bool isBoolean, string enabledBy, bool isConversionRequired)
        {
            this.AlarmName = alarmName;
            this.IsNumeric = isNumeric;
            this.IsBoolean = isBoolean;
            this.EnabledBy = enabledBy;
            this.IsConversionRequired = isConversionRequired;
        }

        public string AlarmName { get; private set; }

        /// <summary>Only numeric tags have the setting.</summary>
        public bool IsNumeric { get; private set; }

        /// <summary>Only boolean tags have the setting.</summary>
        public bool IsBoolean { get; private set; }

        /// <summary>Name of the boolean property that enables the setting, or null.</summary>
        public string EnabledBy { get; private set; }

        /// <summary>The text typed for the setting is converted to the property's type.</summary>
        public bool IsConversionRequired { get; private set; }
    }
}
