/*
 * This part of GAlarm tests a VMAlarm against filter values for alarm type, lifecycle state and
 * message text, and it handles sizing, styling, scripting and container hooks for the alarm grid.
 * Each filter predicate takes either a single value or an IList<object> of values, and returns
 * false when the alarm or the filter is null. LoadContainer attaches the SelectedGridIndex
 * expression to this object, and CleanContainer detaches it.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Controls;
using WPFHelpers.Converters;

using Parameter = DynamicExpresso.Parameter;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;


#pragma warning disable S125, S1871, S1135 // Sections of code should not be commented out
#pragma warning disable S1104 // Fields should not have public accessibility
#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// A list filter is passed element by element to AlarmFilterContext.MatchesAlarmType, and
        /// the search stops at the first element it accepts. Any other filter matches when its text
        /// equals the alarm type's name, ignoring case, so a filter "HIGH" matches a type whose
        /// name is "High".
        /// </summary>
        private bool MatchesAlarmState(VMAlarm a, object b)
        {
            AlarmFields ss;
            // The context is built before the null checks, and its Alarm property must be set
            // before MatchesAlarmType reads it.
            var context = new AlarmFilterContext();
            context.Alarm = a;

            if (context.Alarm == null)
                return false;

            if (b == null)
                return false;

            if (b is IList<object> filters)
            {
                return filters.FirstOrDefault(context.MatchesAlarmType) != null;
            }

            ss = context.Alarm.AlarmType;
            return ss.ToString().ToLower() == b.ToString().ToLower();
        }

        /// <summary>
        /// Keywords map onto EnumAlarmState as follows: "active" is Active or ActiveAck, "acked" is
        /// ActiveAck or ReturnedAck, and "normalized" is ReturnedAck or ReturnedUnack. Any other
        /// keyword or state gives false.
        /// </summary>
        private bool MatchesStateFilter(VMAlarm a, object b)
        {
            if (a == null || b == null)
                return false;

            if (b is IList<object> filters)
            {
                // In list form the alarm passes if any keyword covers its state, and null elements
                // are skipped. For example, ["acked","normalized"] with ReturnedUnack fails
                // "acked", passes "normalized" and returns true.
                bool validAlarm = false;

                var currLifeCycle = a.AlarmStateEnum;

                foreach (var filterOpt in filters)
                {
                    if (filterOpt == null)
                        continue;

                    var filterOptStr = filterOpt.ToString().ToLower();
                    if (filterOptStr == "active")
                    {
                        if (currLifeCycle == EnumAlarmState.ActiveAck)
                            validAlarm = true;
                        else if (currLifeCycle == EnumAlarmState.Active)
                            validAlarm = true;
                    }
                    else if (filterOptStr == "acked")
                    {
                        if (currLifeCycle == EnumAlarmState.ActiveAck)
                            validAlarm = true;
                        else if (currLifeCycle == EnumAlarmState.ReturnedAck)
                            validAlarm = true;
                    }
                    else if (filterOptStr == "normalized")
                    {
                        if (currLifeCycle == EnumAlarmState.ReturnedAck)
                            validAlarm = true;
                        else if (currLifeCycle == EnumAlarmState.ReturnedUnack)
                            validAlarm = true;
                    }
                }

                return validAlarm;
            }

            var state = a.AlarmStateEnum;
            var filterStr = b.ToString().ToLower();
            if (filterStr == "active")
            {
                if (state == EnumAlarmState.ActiveAck)
                    return true;
                if (state == EnumAlarmState.Active)
                    return true;

                return false;
            }
            else if (filterStr == "acked")
            {
                if (state == EnumAlarmState.ActiveAck)
                    return true;
                if (state == EnumAlarmState.ReturnedAck)
                    return true;

                return false;
            }
            else if (filterStr == "normalized")
            {
                if (state == EnumAlarmState.ReturnedAck)
                    return true;
                if (state == EnumAlarmState.ReturnedUnack)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Matches MessageString against a pattern where % acts as a wildcard, ignoring case. A
        /// list is checked by calling this method again on each string element, and elements that
        /// are not strings are ignored.
        /// </summary>
        private bool MatchesMessagePattern(VMAlarm a, object b)
        {
            if (a == null || b == null)
                return false;

            if (b is IList<object> filters)
            {
                foreach (var filter in filters)
                {
                    var filterPattern = filter as string;
                    if (filterPattern != null && MatchesMessagePattern(a, filterPattern))
                        return true;
                }

                return false;
            }

            var pattern = b as string;
            // A filter that is neither a list nor a string never matches.
            if (pattern == null)
                return false;

            // Escape pattern
            pattern = Regex.Escape(pattern);

            // A leading % removes the start anchor
            if (pattern.StartsWith('%'))
                pattern = pattern.Substring(1);
            else
                pattern = "^" + pattern;

            // A trailing % removes the end anchor
            if (pattern.EndsWith('%'))
                pattern = pattern.Substring(0, pattern.Length - 1);
            else
                pattern = pattern + "$";

            // Replace % with wildcards
            pattern = pattern.Replace("%", ".*");

            // Traced examples: "%pump%" loses both % signs and both anchors, leaving "pump", which
            // matches anywhere in the message. "a%b" becomes "^a.*b$". "Pump%" becomes "^Pump",
            // which matches messages that start with Pump. Regex.Escape leaves % alone, so the %
            // checks still see the user's wildcards.
            return Regex.IsMatch(a.MessageString, pattern, RegexOptions.IgnoreCase);
        }

        #region IEventHandler Members

        /// <summary>
        /// Sets both the grid control and the stored Size, keeping the displayed size and the saved
        /// size in step.
        /// </summary>
        public void Resize(int width, int height) {
            alarmGrid.Width = width;
            alarmGrid.Height = height;

            Size._Width = width;
            Size._Height = height;
        }

        #endregion

        /// <summary>
        /// This expression is bound to its owning object only between LoadContainer and
        /// CleanContainer.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedGridIndex")]
        [AttributeTooltip("PropertyGrid_Config_SelectedGridIndex")]
        [AttributeDisplayName("DisplayName_SelectedGridIndex")]
        [OrderCategory(2)]
        public GExpr SelectedGridIndex
        {
            get
            {
                return selectedGridIndexExpr;
            }
            set
            {
                selectedGridIndexExpr = value;
            }
        }

        public void SetLineStyle(DataGridGridLinesVisibility oDataGridGridLinesVisibility)
        {
            alarmGrid.GridLinesVisibility = oDataGridGridLinesVisibility;
        }

        /// <summary>
        /// Replaces the column's whole header style with a new Style. That style carries only the
        /// item's horizontal content alignment, so any earlier header setters are dropped.
        /// </summary>
        private void ApplyHeaderStyle(DataGridColumn oDataGridcolumn, GAlarmPropItem oGAlarmMultiItem)
        {
            Style oStyle = new Style();
            oStyle.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, oGAlarmMultiItem.HorizontalAlign));
            oDataGridcolumn.HeaderStyle = oStyle;
        }

        public void SetLineBackgroundColor(Brush oBrush)
        {
            alarmGrid.RowBackground = oBrush;
        }

        /// <summary>
        /// New alarm viewers start at 250 by 250.
        /// </summary>
        public override Size getDefaultSize()
        {
            return new Size(250, 250);
        }

        public override Type getScriptWrapper()
        {
            return typeof(ScriptObjects.IGAlarmViewer);
        }

        public override ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            // Each call returns a new script-side wrapper around this instance.
            return new global::AlarmViewerScripts.AlarmViewer(this);
        }

        public override void LoadContainer()
        {
            // On a thread named "SaveHTMLThread", neither the base load nor the expression binding
            // takes place.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();
            // Runs after the base load so the expression is bound only once the object's own
            // container work is done.
            selectedGridIndexExpr.Container = this;
        }

        public override void CleanContainer()
        {
            // Undoes what LoadContainer set up, including the expression's link back to this
            // object.
            base.CleanContainer();
            selectedGridIndexExpr.Container = null;
        }
    }
}
