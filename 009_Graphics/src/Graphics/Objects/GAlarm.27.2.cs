/*
 * Part of the GAlarm alarm grid object that emits the browser script to draw its alarm table,
 * reports and validates the error state of its style and configuration properties, and manages its
 * filters. Group filters live in the filterData dictionary under the "Group" key, and every filter
 * change sets IsFilterPending. History filters are reset through both the historyFilter field and
 * the HistoryFilter property. Tags are added by reading their alarm flags from alarmServiceClient,
 * updating the matching GAlarmItem, subscribing it when needed, and publishing the affected items
 * for some alarm types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects.PropertyWindow;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Communication;
using Kernel.DataAccess.Permissions;
using Kernel.Devices;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Tag.Config;
using WPFHelpers.Controls;
using Xceed.Wpf.Toolkit.Core.Converters;

namespace Graphics.Objects;

public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
{
    #region HTML

    /// <summary>
    /// Returns an empty string when language support is disabled. Otherwise it returns tab-indented
    /// script lines that find the element named after Name.Text, assign the header info and header
    /// table, and call draw(). A static tooltip title is appended only when a tooltip expression
    /// exists.
    /// </summary>
    public override string HTMLLanguageCode
    {
        get
        {
            var objectName = Name.Text;
            var str = "";
            if (!LanguageHelper.IsLanguageEnabled)
                return str;

            var table = "";
            var columns = "";
            var header = "";
            // Fills the table and header strings by reference, and these are inserted into the
            // script below.
            BuildColumnDefinitions(ref table, ref columns, ref header);

            str += $"\t\t\t\tvar table{objectName} = document.getElementById('{objectName}');\n";
            str += $"\t\t\t\t{objectName}.AlarmHeaderInfo = [{header}];\n";
            str += $"\t\t\t\t{objectName}.AlarmHeaders = {table};\n";
            str += $"\t\t\t\ttable{objectName}.draw();\n";

            if (string.IsNullOrEmpty(Tooltip.Expression))
                return str;

            // The logical expression is built from the tooltip text on demand, so HasTagExpression
            // can be read on the next line.
            if (Tooltip.LogicalExpr == null)
                Tooltip.UpdateLanguageExpression(Tooltip.Expression);

            // Only tooltips without tag expressions are written as a fixed title attribute.
            if (!Tooltip.LogicalExpr.HasTagExpression)
                str += $"\t\t\t\tdocument.getElementById('{objectName}').title = {LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true)}";

            return str;
        }
    }
    #endregion HTML
    public DataGrid GetPreviewObject()
    {
        // The value of Component is discarded; the property is read only so that its getter runs
        // before alarmGrid is returned.
        _ = Component;
        return alarmGrid;
    }

    public override bool HasError
    {
        get
        {
            // Short-circuits at the first property that reports an error.
            return base.HasError
                   || lineStyle.HasError
                   || alternatedLineStyle.HasError
                   || selectedLineStyle.HasError
                   || background.HasError
                   || headerBackground.HasError
                   || headerForeground.HasError
                   || selectedGridIndex.HasError
                   || activeUnackBrush.HasError
                   || activeAckBrush.HasError
                   || returnedUnackBrush.HasError
                   || eventBrush.HasError
                   || alarmConfiguration.HasError;
        }
    }

    public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
    {
        // The non-short-circuit & makes every Validate call run, so each property adds its own
        // messages to errors even after an earlier one fails. The base call always receives an
        // empty file path.
        return base.Validate(ref errors, fileName, "")
               & lineStyle.Validate("", ref errors, "Line Style", Name.Text, fileName)
               & alternatedLineStyle.Validate("", ref errors, "Alternated Line Style", Name.Text, fileName)
               & selectedLineStyle.Validate("", ref errors, "Selected Line Style", Name.Text, fileName)
               & background.Validate("", ref errors, "Background", Name.Text, fileName)
               & headerBackground.Validate("", ref errors, "Header Background", Name.Text, fileName)
               & headerForeground.Validate("", ref errors, "Header Foreground", Name.Text, fileName)
               & selectedGridIndex.Validate("", ref errors, "Selected Grid Index", Name.Text, fileName)
               & activeUnackBrush.Validate("", ref errors, "Active Unack Brush", Name.Text, fileName)
               & activeAckBrush.Validate("", ref errors, "Active Ack Brush", Name.Text, fileName)
               & returnedUnackBrush.Validate("", ref errors, "Returned Ack Brush", Name.Text, fileName)
               & eventBrush.Validate("", ref errors, "Event Brush", Name.Text, fileName)
               & alarmConfiguration.Validate("", ref errors, "Alarm Configuration", Name.Text, fileName);
    }

    /// <summary>
    /// Creates the filter dictionary on first use and appends the filter to the "Group" list, with
    /// duplicates allowed. If a "Group" entry exists but is not a List&lt;object&gt;, nothing is
    /// added and no refresh happens, yet the filter is still marked pending.
    /// </summary>
    public void AddFilter(string newFilter)
    {
        if (filterData == null)
            filterData = new Dictionary<string, object>();

        List<object> list;
        if (filterData.ContainsKey("Group"))
        {
            list = filterData["Group"] as List<object>;
        }
        else
        {
            list = new List<object>();
            filterData.Add("Group", list);
        }

        if (list != null)
        {
            list.Add(newFilter);
            RefreshView(true);
        }

        IsFilterPending = true;
    }

    /// <summary>
    /// Removes only the first entry equal to the given name. The (string) cast throws if the list
    /// holds a non-string item. IsFilterPending is set on every path, even when nothing was
    /// removed.
    /// </summary>
    public void RemoveFilter(string filterToRemove)
    {
        if (filterData != null)
        {
            if (filterData.ContainsKey("Group"))
            {
                if (filterData["Group"] is not List<object> list)
                {
                    IsFilterPending = true;
                    return;
                }

                var filter = list.FirstOrDefault(item => (string)item == filterToRemove);
                if (filter != null)
                {
                    list.Remove(filter);
                    RefreshView(true);
                }
            }
        }

        IsFilterPending = true;
    }

    public void CleanFilter()
    {
        // Marks a clear as pending before the event filter, the group filters and the view are
        // reset.
        clearPending = true;
        alarmConfiguration.EventsFilter.EventsFilter.Clear();
        filterData?.Clear();
        alarmView?.Refresh();
        IsFilterPending = true;

        // The history field and the HistoryFilter property are handled separately. When both are
        // set, alarms are disposed and reloaded twice, first through ReloadFilteredAlarms and then
        // through ReloadHistoryAlarms, each time with the offset back at 0.
        if (historyFilter != null)
        {
            historyFilter.Filters.Clear();
            historyFilter.Offset = 0;
            DisposeAndClearAlarms();
            ReloadFilteredAlarms();
        }

        if (HistoryFilter == null)
            return;

        HistoryFilter.Filters.Clear();
        HistoryFilter.Offset = 0;
        DisposeAndClearAlarms();
        ReloadHistoryAlarms();
    }
    public void ClearEvents()
    {
        // Clearing is allowed only when the alarm type index is 2. If ItemsSource is not an
        // IList<IOrderedAlarmEvent>, the as cast yields null and Clear throws.
        if (alarmConfiguration.AlarmType.SelectedIndex == 2)
        {
            ((alarmGrid.ItemsSource as IList<IOrderedAlarmEvent>)!).Clear();
        }
        else
        {
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.GraphicObject, StringTable.ClearEvents_TypeError);
        }
    }

    public void AddTag(string tagName, bool getHist = true)
    {
        // A null name is ignored, and the tag is passed on as a one-item list.
        if (tagName == null)
            return;

        var list = new List<string> { tagName };
        AddTags(list, getHist);
    }

    public void AddTags(List<string> tagsName, bool getHist = true)
    { 
        // Collects every item touched in this call so they can be published together at the end.
        List<GAlarmItem> activeList = new List<GAlarmItem>();

        for (int i = 0; i < tagsName.Count; i++)
        {
            string tagName = tagsName[i];
            if (!string.IsNullOrEmpty(tagName))
            {
                // Items are matched by short name, so an existing configured item is reused
                // instead of being duplicated.
                tagName = GetTagShortName(tagName);

                GAlarmItem alarmItem = alarmConfiguration.TagConfig.Items.FirstOrDefault((GAlarmItem item) => item.Tag == tagName);

                if (alarmItem == null)
                {
                    alarmItem = new GAlarmItem(tagName);
                }

                // Each of the ten alarm fields is checked in turn. Thanks to &&, UpdateAlarmFlag
                // runs only for flags set in the service configuration, and a single true result
                // is enough to require a subscription.
                var alarmFlags = alarmServiceClient.GetAlarmConfiguration(tagName);
                bool needsSubscription = false;
                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.HIGH) && UpdateAlarmFlag(alarmItem, AlarmFields.HIGH, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.LOW) && UpdateAlarmFlag(alarmItem, AlarmFields.LOW, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.HIHI) && UpdateAlarmFlag(alarmItem, AlarmFields.HIHI, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.LOLO) && UpdateAlarmFlag(alarmItem, AlarmFields.LOLO, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.HIGH2) && UpdateAlarmFlag(alarmItem, AlarmFields.HIGH2, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.LOW2) && UpdateAlarmFlag(alarmItem, AlarmFields.LOW2, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.ABS_DEV) && UpdateAlarmFlag(alarmItem, AlarmFields.ABS_DEV, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.REL_DEV) && UpdateAlarmFlag(alarmItem, AlarmFields.REL_DEV, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.RATE_POSITIVE) && UpdateAlarmFlag(alarmItem, AlarmFields.RATE_POSITIVE, tagName))
                {
                    needsSubscription = true;
                }

                if (AlarmUtils.IsChecked((AlarmFields)alarmFlags, AlarmFields.RATE_NEGATIVE) && UpdateAlarmFlag(alarmItem, AlarmFields.RATE_NEGATIVE, tagName))
                {
                    needsSubscription = true;
                }

                if (needsSubscription)
                {
                    // Subscription is forced with the object's current subscription mode.
                    alarmItem.Subscribe(this, engine, force: true, GetSubscriptionMode());
                }

                // New items are added to the configuration once; reused items are already present.
                if (!alarmConfiguration.TagConfig.Items.Contains(alarmItem))
                {
                    alarmConfiguration.TagConfig.Items.Add(alarmItem);
                }
                activeList.Add(alarmItem);
            }
        }
        // The condition reduces to no pending changes and getHist true, and it holds only for
        // alarm type index 1 or 3. For example, AddTag("T", false) updates and subscribes the item
        // but publishes nothing.
        if (!(hasPendingChanges || !getHist) && (alarmConfiguration.AlarmType.SelectedIndex == 3 || alarmConfiguration.AlarmType.SelectedIndex == 1))
        {
            PublishAlarms(activeList);
        }
    }
}
