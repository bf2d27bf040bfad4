/*
 * Exposes the enabled flag, limit, message and priority of a low-limit alarm as editable
 * properties over fields held by the TPropertyLimitAlarm base. Each setter stores the new property
 * object, copies its value into the attached Alarm when there is one, and then reports the change
 * by property name through SetChanged. SetValue copies a single named property from another
 * instance of this type.
 */
using System.Windows;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using TagsEditor.Classes;

namespace TagsEditor.PropertyObjects;

public class TPropertyLimitAlarmLo : TPropertyLimitAlarm
{
    [AttributeDescription("Description_IsEnabled")]
    [AttributeDisplayName("DisplayName_IsEnabled")]
    public PropBool IsLimitLoEnabled
    {
        get
        {
            return m_bIsEnabled;
        }
        set
        {
            m_bIsEnabled = value;
            // Without an attached Alarm, only the property object is kept; the change is still
            // reported below.
            if (Alarm != null)
            {
                ((IAlarmEnabled)Alarm).IsEnabled.ValueBool = value.Value;
            }
            // The name passed here is the property's own name, which is the same string that
            // SetValue matches on.
            SetChanged("IsLimitLoEnabled");
        }
    }

    [AttributeDisplayName("DisplayName_Limit")]
    [AttributeDescription("Description_Limit")]
    public PropEditEnabled LimitLo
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
                // The limit reaches the alarm as the editor's text through ValueString, not as a
                // number.
                Alarm.Limit.ValueString = ((PropEdit)value).Text;
            }
            SetChanged("LimitLo");
        }
    }

    [AttributeDisplayName("DisplayName_Message")]
    [AttributeDescription("Description_Message")]
    public PropEditEnabled LimitLoMessage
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
            SetChanged("LimitLoMessage");
        }
    }

    [AttributeDescription("Description_Priority")]
    [AttributeDisplayName("DisplayName_Priority")]
    public PropEditIntEnabled LimitLoPriority
    {
        get
        {
            return m_nPriority;
        }
        set
        {
            m_nPriority = value;
            if (Alarm != null)
            {
                ((IAlarm)Alarm).Priority.ValueInt = ((PropEditInt)value).Value;
            }
            SetChanged("LimitLoPriority");
        }
    }

    public TPropertyLimitAlarmLo()
    {
    }

    public TPropertyLimitAlarmLo(ITagNumeric tag, AlarmFields eAlarm)
        : base(tag, eAlarm)
    {
    }

    /// <summary>
    /// Copies the property chosen by propertyName from newValue into this object's existing
    /// property objects through their own SetValue calls, so the property setters above are not
    /// invoked here.
    /// </summary>
    public override void SetValue(object newValue, string propertyName)
    {
        TPropertyLimitAlarmLo tPropertyLimitAlarmLo = newValue as TPropertyLimitAlarmLo;
        // A null newValue is ignored, and so is an object of another type, including the LoLo
        // variant that shares the same base.
        if (tPropertyLimitAlarmLo == null)
        {
            return;
        }
        // A property name that matches none of the four branches changes nothing.
        if (propertyName == "IsLimitLoEnabled")
        {
            IsLimitLoEnabled.SetValue(tPropertyLimitAlarmLo.IsLimitLoEnabled, "Value");
        }
        else if (propertyName == "LimitLo")
        {
            ((PropEdit)LimitLo).SetValue((object)tPropertyLimitAlarmLo.LimitLo, "Text");
        }
        else if (propertyName == "LimitLoMessage")
        {
            ((PropEdit)LimitLoMessage).SetValue((object)tPropertyLimitAlarmLo.LimitLoMessage, "Text");
        }
        else if (propertyName == "LimitLoPriority")
        {
            ((PropEditInt)LimitLoPriority).SetValue((object)tPropertyLimitAlarmLo.LimitLoPriority, "Value");
        }
    }
}
