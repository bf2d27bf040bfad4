/*
 * Holds a DateTime tag whose initial value defaults to today's date, raises no value alarms, and
 * clones itself by copying every readable and writable property before re-initializing the copy.
 */
#region

using System;
using System.Reflection;
using System.Runtime.Serialization;
using Kernel.Alarm;
using ServiceCommonTypes;

#endregion

namespace Kernel.Tag;

[DataContract(Name = "DateTimeTag", Namespace = "Kernel.Tag")]
public class TagDateTime : AbstractTag
{
    public TagDateTime(bool bInit) : base(bInit)
    {
        InitialValue.Value = DateTime.Today;
    }

    public TagDateTime() : base(false)
    {
    }

    public override EnumTagType Type => EnumTagType.DateTime;

    public override string StringType => "DateTime";

    /// <summary>
    /// Left empty, so date values never trigger value alarms.
    /// </summary>
    protected override void CheckValueAlarm()
    {
    }

    public override object Clone()
    {
        var dateTimeTag = base.Clone() as TagDateTime;
        var Properties = dateTimeTag.GetType().GetProperties();
        PropertyInfo[] array = Properties;
        for (var m = 0; m < array.Length; m++)
        {
            PropertyInfo propertyInfo = array[m];
            // Only properties with both a getter and a setter are copied.
            if (propertyInfo.CanRead && propertyInfo.CanWrite)
            {
                propertyInfo.SetValue(dateTimeTag, propertyInfo.GetValue(this, null), null);
            }
        }

        // Runs after the property copy, so initialization sees the copied values.
        dateTimeTag.Init(true);
        return dateTimeTag;
    }
}
