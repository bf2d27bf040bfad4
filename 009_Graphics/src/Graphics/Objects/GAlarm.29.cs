/*
 * Backs an alarm grid graphic with five jobs: exporting language-aware JavaScript, reporting
 * errors, validating, managing filters at runtime, and adding tags at runtime. Error checking and
 * validation both walk the same set of brush, expression and alarm configuration members. The
 * filter methods share the activeFilters dictionary, whose "Group" entry holds a list of filter
 * strings. Every filter method sets hasScriptFilter. CleanFilter also resets whichever of
 * historyFilter and eventFilter exist. AddTags builds or reuses GAlarmItem entries in
 * alarmConfiguration.TagConfig, subscribes them to the alarm fields the alarm service reports, and
 * can pass them on to ApplyItems for history loading.
 */
using Kernel.Tag;
using Kernel.Engine;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel.Messages;
using Kernel;
using System.Windows;
using Kernel.Clients;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Collections.Generic;
using System.Linq;
using System;
using Kernel.Alarm;
using WPFHelpers.Controls;
using Kernel.Helpers;
using System.Collections;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Returns an empty string unless languages are enabled. Otherwise it builds JavaScript
        /// lines that look up the element whose id is Name.Text, set AlarmHeaderInfo and
        /// AlarmHeaders from the strings filled by RetrieveHeaders, and call draw.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string jsValues = "";

                if (LanguageHelper.IsLanguageEnabled)
                {
                    string headerText = "";
                    string headerLenght = "";
                    string eventDataContext = "";

                    // RetrieveHeaders fills all three strings through ref before any of them is
                    // concatenated below.
                    RetrieveHeaders(ref headerText, ref headerLenght, ref eventDataContext);

                    jsValues += "\t\t\t\tvar table" + Name.Text + " = document.getElementById('" + Name.Text + "');\n";
                    jsValues += "\t\t\t\t" + Name.Text + ".AlarmHeaderInfo = [" + eventDataContext + "];\n";
                    jsValues += "\t\t\t\t" + Name.Text + ".AlarmHeaders = " + headerText + ";\n";
                    jsValues += "\t\t\t\ttable" + Name.Text + ".draw();\n";

                    if (!string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        // UpdateLanguageExpression is called when LogicalExpr is still null, so
                        // that HasTagExpression below is read only after that call.
                        if (Tooltip.LogicalExpr == null)
                        {
                            Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                        }

                        // A static title is emitted only for tooltips without tag references.
                        if (!Tooltip.LogicalExpr.HasTagExpression)
                        {
                            jsValues += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        }
                    }
                }

                return jsValues;
            }
        }

        /// <summary>
        /// Returns the alarmGrid field itself, so callers work on the live grid instance.
        /// </summary>
        public DataGrid GetPreviewObject()
        {
            var component = Component;
            return alarmGrid;
        }

        public override bool HasError
        {
            get
            {
                // The || chain stops at the first member reporting an error and returns true.
                if (base.HasError || lineStyleBrush.HasError || alternatedLineStyleBrush.HasError || selectedLineStyleBrush.HasError || backgroundBrush.HasError ||
                    headerBackgroundBrush.HasError || headerForegroundBrush.HasError || selectedGridIndexExpr.HasError || activeUnackBrush.HasError || activeAckBrush.HasError ||
                    returnedUnackBrush.HasError || headerForegroundBrush.HasError || alarmConfiguration.HasError)
                    return true;

                return false;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // Uses the non-short-circuit & so every member is validated and appends its messages
            // to errors, even after an earlier one fails. The result is true only when every call
            // returns true. The base call receives fileName but an empty filePath.
            return
                base.Validate(ref errors, fileName, "") &
                lineStyleBrush.Validate("", ref errors, "Line Style", Name.Text, fileName, "") &
                alternatedLineStyleBrush.Validate("", ref errors, "Alternated Line Style", Name.Text, fileName, "") &
                selectedLineStyleBrush.Validate("", ref errors, "Selected Line Style", Name.Text, fileName, "") &
                backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName, "") &
                headerBackgroundBrush.Validate("", ref errors, "Header Background", Name.Text, fileName, "") &
                headerForegroundBrush.Validate("", ref errors, "Header Foreground", Name.Text, fileName, "") &
                selectedGridIndexExpr.Validate("", ref errors, "Selected Grid Index", Name.Text, fileName, "") &
                activeUnackBrush.Validate("", ref errors, "Active Unack Brush", Name.Text, fileName, "") &
                activeAckBrush.Validate("", ref errors, "Active Ack Brush", Name.Text, fileName, "") &
                returnedUnackBrush.Validate("", ref errors, "Returned Ack Brush", Name.Text, fileName, "") &
                headerForegroundBrush.Validate("", ref errors, "Event Brush", Name.Text, fileName, "") &
                alarmConfiguration.Validate("", ref errors, "Alarm Configuration", Name.Text, fileName, "");
        }

        #region filter
        
        /// <summary>
        /// Add the specified filter to the filters of alarms
        /// </summary>
        public void AddFilter(string newFilter)
        {
            // Makes sure activeFilters holds a "Group" list, creating the dictionary or the entry
            // when absent.
            List<object> filtersList;
            if (activeFilters != null)
            {
                if (activeFilters.ContainsKey("Group"))
                {
                    // If the existing "Group" value is not a List<object>, the as cast yields null
                    // and the filter below is not added.
                    filtersList = activeFilters["Group"] as List<object>;
                }
                else
                {
                    filtersList = new List<object>();
                    activeFilters.Add("Group", filtersList);
                }
            }
            else
            {
                activeFilters = new Dictionary<string, object>();
                filtersList = new List<object>();
                activeFilters.Add("Group", filtersList);
            }

            if (filtersList != null)
            {
                // Duplicates are not checked, so adding the same text twice stores it twice.
                // RefreshFilters(true) then reapplies the filters.
                filtersList.Add(newFilter);
                RefreshFilters(true);
            }

            // Set on every path, including when no filter was stored.
            hasScriptFilter = true;
        }

        /// <summary>
        /// Remove the specified filter from the filters of alarms
        /// </summary>
        public void RemoveFilter(string filterToRemove)
        {
            if (activeFilters != null && activeFilters.ContainsKey("Group"))
            {
                List<object> filtersList = activeFilters["Group"] as List<object>;
                if (filtersList != null)
                {
                    // Matches by string equality and removes only the first matching entry.
                    // Refresh runs only when something was actually removed.
                    var filterToRemoveObj = filtersList.FirstOrDefault(n => (string)n == filterToRemove);
                    if (filterToRemoveObj != null)
                    {
                        filtersList.Remove(filterToRemoveObj);
                        RefreshFilters(true);
                    }
                }
            }

            hasScriptFilter = true;
        }

        /// <summary>
        /// Cleans all filters
        /// </summary>
        public void CleanFilter()
        {
            // Clears, in order: the configured events filter, the runtime "Group" filters, and the
            // view's filtering.
            filtersCleared = true;
            alarmConfiguration.EventsFilter.EventsFilter.Clear();
            activeFilters?.Clear();
            alarmView?.Refresh();
            hasScriptFilter = true;

            if (historyFilter != null)
            {
                // The offset is reset to 0 so the next history query starts from the first record.
                // The list is emptied before reloading, so stale rows are not kept.
                historyFilter.Filters.Clear();
                historyFilter.Offset = 0;
                ClearAlarmList();
                RefreshKeepingScroll();
            }

            if (eventFilter != null)
            {
                // Same reset for the event filter, followed by RunEventLoop instead of a history
                // reload. When both filters exist, the list is cleared twice.
                eventFilter.Filters.Clear();
                eventFilter.Offset = 0;
                ClearAlarmList();
                RunEventLoop();
            }
        }
        #endregion
        #region additionalFunctions

        /// <summary>
        /// Clear the events grid
        /// </summary>
        public void ClearEvents()
        {
            // Only the Event alarm type clears the grid's items. Every other type logs
            // ClearEvents_TypeError and leaves the grid unchanged.
            if (alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.Event)
            {
                (alarmGrid.ItemsSource as IList<IOrderedAlarmEvent>).Clear();
            }
            else
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, StringTable.ClearEvents_TypeError);
            }
        }

        /// <summary>
        /// Add the given tag
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="getHist"></param>
        public void AddTag(string tagName, bool getHist = true)
        {
            // A null name is ignored. An empty name still reaches AddTags, which skips it.
            if (tagName != null)
            {
                List<string> tags = new List<string>();
                tags.Add(tagName);
                AddTags(tags, getHist);
            }
        }

        /// <summary>
        /// Add the given tags
        /// </summary>
        /// <param name="tagsName"></param>
        /// <param name="getHist"></param>
        public void AddTags(List<string> tagsName, bool getHist = true)
        {
            // Collects every processed item, whether reused or new, for the optional history load
            // at the end.
            List<GAlarmItem> list = new List<GAlarmItem>();
            for (int i = 0; i < tagsName.Count; i++)
            {
                var actualTag = tagsName[i];
                if (!string.IsNullOrEmpty(actualTag))
                {
                    // The name is normalized first, so the lookup and any new item both use the
                    // normalized form.
                    actualTag = NormalizeTagName(actualTag);

                    // Reuses an item already in the tag configuration, so a tag added twice shares
                    // one GAlarmItem.
                    GAlarmItem tagItem = alarmConfiguration.TagConfig.Items.FirstOrDefault(n => n.TagName.ToString() == actualTag);
                    if (tagItem == null)
                        tagItem = new GAlarmItem(actualTag);

                    // The alarm service returns the fields configured for the tag as flags. For
                    // example, flags with Hi and Lo set lead to exactly two TryAddField calls
                    // below.
                    var alarmFlag = (AlarmFields)alarmServiceClient.GetAlarmConfiguration(actualTag);
                    bool updateItems = false;
                    //if state is set
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.Hi) && TryAddField(tagItem, AlarmFields.Hi, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.Lo) && TryAddField(tagItem, AlarmFields.Lo, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.HiHi) && TryAddField(tagItem, AlarmFields.HiHi, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.LoLo) && TryAddField(tagItem, AlarmFields.LoLo, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.Deviation) && TryAddField(tagItem, AlarmFields.Deviation, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.Freeze) && TryAddField(tagItem, AlarmFields.Freeze, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.WatchDog) && TryAddField(tagItem, AlarmFields.WatchDog, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.True) && TryAddField(tagItem, AlarmFields.True, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.False) && TryAddField(tagItem, AlarmFields.False, actualTag))
                        updateItems = true;
                    if (AlarmUtils.IsChecked(alarmFlag, AlarmFields.Enumeration) && TryAddField(tagItem, AlarmFields.Enumeration, actualTag))
                        updateItems = true;

                    // Subscription happens once per tag, after all fields are tried, and only if
                    // at least one TryAddField returned true.
                    if (updateItems)
                        tagItem.Subscribe(this, engine, true, HasGroupColumn());

                    // Reused items are already in Items, so this check prevents a duplicate entry.
                    if (!alarmConfiguration.TagConfig.Items.Contains(tagItem))
                    {
                        alarmConfiguration.TagConfig.Items.Add(tagItem);
                    }

                    // Added even when no new field was subscribed.
                    list.Add(tagItem);
                }
            }
            // History is requested only when no reload is pending, getHist is true, and the type
            // is History or EventAndHistory.
            if (!ReloadPending && getHist)
            {
                if (alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.History || alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.EventAndHistory)
                {
                    ApplyItems(list);
                }
            }
        }
        #endregion
    }
}
