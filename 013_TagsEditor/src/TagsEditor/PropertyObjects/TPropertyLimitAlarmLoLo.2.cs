/*
 * Presents the low-low limit alarm of a numeric tag as four editable properties: enabled flag,
 * limit, message and priority, each backed by a field of the TPropertyLimitAlarm base. A setter
 * replaces the backing property object, writes its value through to the attached Alarm if one
 * exists, and announces the change under the property's name. SetValue lets another
 * TPropertyLimitAlarmLoLo supply the value of one named property.
 */
using System.Windows;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using TagsEditor.Classes;

namespace TagsEditor.PropertyObjects;

public class TPropertyLimitAlarmLoLo : TPropertyLimitAlarm
{
    [AttributeDescription("Description_IsEnabled")]
    [AttributeDisplayName("DisplayName_IsEnabled")]
    public PropBool IsLimitLoLoEnabled
    {
        get
        {
            return m_bIsEnabled;
        }
        set
        {
            m_bIsEnabled = value;
            // The write-through is skipped when no Alarm is attached, so editing still works on an
            // object built with the parameterless constructor.
            if (Alarm != null)
            {
                ((IAlarmEnabled)Alarm).IsEnabled.ValueBool = value.Value;
            }
            SetChanged("IsLimitLoLoEnabled");
        }
    }

    [AttributeDescription("Description_Limit")]
    [AttributeDisplayName("DisplayName_Limit")]
    public PropEditEnabled LimitLoLo
    {
        get
        {
            return m_dLimit;
        }
        set
        {
            m_dLimit = value;
            if (Alarm != null)
            {
                // The alarm's limit is set from the editor's Text string through ValueString, so
                // the text is passed on unchanged.
                Alarm.Limit.ValueString = ((PropEdit)value).Text;
            }
            SetChanged("LimitLoLo");
        }
    }

    [AttributeDisplayName("DisplayName_Message")]
    [AttributeDescription("Description_Message")]
    public PropEditEnabled LimitLoLoMessage
    {
        get
        {
            return m_sMessage;
        }
        set
        {
            m_sMessage = value;
            if (Alarm != null)
            {
                ((IAlarm)Alarm).Message.ValueString = ((PropEdit)value).Text;
            }
            // This string must stay equal to the property name, because SetValue dispatches on the
            // same literal.
            SetChanged("LimitLoLoMessage");
        }
    }

    [AttributeDisplayName("DisplayName_Priority")]
    [AttributeDescription("Description_Priority")]
    public PropEditIntEnabled LimitLoLoPriority
    {
        get
        {
            return m_nPriority;
        }
        set
        {
            m_nPriority = value;
            // The priority goes to the alarm as the integer Value read through the PropEditInt
            // view of the property object.
            if (Alarm != null)
            {
                ((IAlarm)Alarm).Priority.ValueInt = ((PropEditInt)value).Value;
            }
            SetChanged("LimitLoLoPriority");
        }
    }

    public TPropertyLimitAlarmLoLo()
    {
    }

    public TPropertyLimitAlarmLoLo(ITagNumeric tag, AlarmFields eAlarm)
        : base(tag, eAlarm)
    {
    }

    /// <summary>
    /// Rather than assigning whole property objects, this copies the value of one property from
    /// newValue into the object that is already held, via that object's SetValue.
    /// </summary>
    public override void SetValue(object newValue, string propertyName)
    {
        TPropertyLimitAlarmLoLo tPropertyLimitAlarmLoLo = newValue as TPropertyLimitAlarmLoLo;
        // Null input, or a type other than TPropertyLimitAlarmLoLo, leaves this object untouched.
        if (tPropertyLimitAlarmLoLo == null)
        {
            return;
        }
        // Only these four names have an effect; any other propertyName does nothing.
        if (propertyName == "IsLimitLoLoEnabled")
        {
            IsLimitLoLoEnabled.SetValue(tPropertyLimitAlarmLoLo.IsLimitLoLoEnabled, "Value");
        }
        else if (propertyName == "LimitLoLo")
        {
            ((Editors.PropertyObjects.PropEdit)LimitLoLo).SetValue((object)tPropertyLimitAlarmLoLo.LimitLoLo, "Text");
        }
        else if (propertyName == "LimitLoLoMessage")
        {
            ((Editors.PropertyObjects.PropEdit)LimitLoLoMessage).SetValue((object)tPropertyLimitAlarmLoLo.LimitLoLoMessage, "Text");
        }
        else if (propertyName == "LimitLoLoPriority")
        {
            ((Editors.PropertyObjects.PropEditInt)LimitLoLoPriority).SetValue((object)tPropertyLimitAlarmLoLo.LimitLoLoPriority, "Value");
        }
    }
}
