/*
 * Picks a WPF DataTemplate for each grid cell that shows a TagViewerItem. The templates are
 * assigned from outside through the public properties. SelectTemplate ignores the item it is given
 * and reads the row's TagViewerItem from the DataContext of the enclosing DataGridCell. It then
 * chooses a template first by the row's Property name and then by the runtime type of its Value.
 * Generic is the fallback.
 */
using System.Windows;
using System.Windows.Controls;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using Kernel.Helpers;

namespace Editors.Controls;

public class TagViewerDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each field backs the property of the same name. A template that is never assigned stays
    /// null, and SelectTemplate returns null whenever that case is chosen.
    /// </summary>
    private DataTemplate genericTemplate;

    private DataTemplate readOnlyTemplate;

    private DataTemplate tagPropertyTemplate;

    private DataTemplate tagPropertyBoolTemplate;

    private DataTemplate tagPropertyCommTemplate;

    private DataTemplate tagManagerTemplate;

    private DataTemplate limitAlarmTemplate;

    private DataTemplate deviationAlarmTemplate;

    private DataTemplate watchDogAlarmTemplate;

    private DataTemplate freezeAlarmTemplate;

    private DataTemplate booleanAlarmTemplate;

    private DataTemplate commUriTemplate;

    private DataTemplate boolTemplate;

    private DataTemplate nullTemplate;

    private DataTemplate tagNamePropertyTemplate;

    public DataTemplate Generic
    {
        get
        {
            return genericTemplate;
        }
        set
        {
            genericTemplate = value;
        }
    }

    public DataTemplate ReadOnly
    {
        get
        {
            return readOnlyTemplate;
        }
        set
        {
            readOnlyTemplate = value;
        }
    }

    public DataTemplate TagProperty
    {
        get
        {
            return tagPropertyTemplate;
        }
        set
        {
            tagPropertyTemplate = value;
        }
    }

    public DataTemplate TagPropertyBool
    {
        get
        {
            return tagPropertyBoolTemplate;
        }
        set
        {
            tagPropertyBoolTemplate = value;
        }
    }

    public DataTemplate TagPropertyComm
    {
        get
        {
            return tagPropertyCommTemplate;
        }
        set
        {
            tagPropertyCommTemplate = value;
        }
    }

    public DataTemplate TagManager
    {
        get
        {
            return tagManagerTemplate;
        }
        set
        {
            tagManagerTemplate = value;
        }
    }

    public DataTemplate LimitAlarm
    {
        get
        {
            return limitAlarmTemplate;
        }
        set
        {
            limitAlarmTemplate = value;
        }
    }

    public DataTemplate DeviationAlarm
    {
        get
        {
            return deviationAlarmTemplate;
        }
        set
        {
            deviationAlarmTemplate = value;
        }
    }

    public DataTemplate WatchDogAlarm
    {
        get
        {
            return watchDogAlarmTemplate;
        }
        set
        {
            watchDogAlarmTemplate = value;
        }
    }

    public DataTemplate FreezeAlarm
    {
        get
        {
            return freezeAlarmTemplate;
        }
        set
        {
            freezeAlarmTemplate = value;
        }
    }

    public DataTemplate BooleanAlarm
    {
        get
        {
            return booleanAlarmTemplate;
        }
        set
        {
            booleanAlarmTemplate = value;
        }
    }

    public DataTemplate CommUri
    {
        get
        {
            return commUriTemplate;
        }
        set
        {
            commUriTemplate = value;
        }
    }

    public DataTemplate Bool
    {
        get
        {
            return boolTemplate;
        }
        set
        {
            boolTemplate = value;
        }
    }

    public DataTemplate Null
    {
        get
        {
            return nullTemplate;
        }
        set
        {
            nullTemplate = value;
        }
    }

    public DataTemplate TagNameProperty
    {
        get
        {
            return tagNamePropertyTemplate;
        }
        set
        {
            tagNamePropertyTemplate = value;
        }
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The container must be a ContentPresenter whose Parent is a DataGridCell, or the member
        // access throws. The row comes from that cell's DataContext, not from the item argument.
        TagViewerItem val = ((FrameworkElement)(container as ContentPresenter).Parent as DataGridCell).DataContext as TagViewerItem;
        // A cell whose DataContext is not a TagViewerItem, or is null, gets Generic.
        if (val == null)
        {
            return Generic;
        }
        string property = val.Property;
        // Rows named Type, StringType or AtomicName always get ReadOnly, whatever their Value
        // holds. All other names fall through to the type checks below.
        if (!(property == "Type") && !(property == "StringType") && !(property == "AtomicName"))
        {
            // The tests run in order and the first match wins, so TagNameProperty is taken before
            // the TagProperty test is reached.
            if (val.Value is Kernel.Tag.TagNameProperty)
            {
                return TagNameProperty;
            }
            if (val.Value is Kernel.Tag.TagProperty)
            {
                // A tag's Boolean type wins over the row name, so a Boolean TagProperty on the
                // Comm row gets TagPropertyBool, not TagPropertyComm.
                if (((Kernel.Tag.TagProperty)val.Value).Type == EnumTagType.Boolean)
                {
                    return TagPropertyBool;
                }
                // The Comm row gets its own template only for non-Boolean TagProperty values.
                // Other value types on that row use the type checks below.
                if (property == "Comm")
                {
                    return TagPropertyComm;
                }
                return TagProperty;
            }
            if (val.Value is Kernel.Tag.TagManager)
            {
                return TagManager;
            }
            // The alarm tests are also first-match. A value that satisfies more than one of them
            // gets the template of the earliest test.
            if (val.Value is Kernel.Alarm.LimitAlarm)
            {
                return LimitAlarm;
            }
            if (val.Value is Kernel.Alarm.FreezeAlarm)
            {
                return FreezeAlarm;
            }
            if (val.Value is Kernel.Alarm.DeviationAlarm)
            {
                return DeviationAlarm;
            }
            if (val.Value is Kernel.Alarm.WatchDogAlarm)
            {
                return WatchDogAlarm;
            }
            if (val.Value is Kernel.Alarm.BooleanAlarm)
            {
                return BooleanAlarm;
            }
            if (val.Value is Kernel.Helpers.CommURI)
            {
                return CommUri;
            }
            // This matches a boxed bool Value only after the Kernel types above have been ruled
            // out.
            if (val.Value is bool)
            {
                return Bool;
            }
            // A null Value fails every is test above, so it can only reach Null here.
            if (val.Value == null)
            {
                return Null;
            }
            // Any non-null Value of a type not listed above, such as a number or string, gets
            // Generic.
            return Generic;
        }
        return ReadOnly;
    }
}
