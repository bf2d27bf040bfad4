using ConfigSuite;
using System.Windows;
using Kernel.Tag;
using WPFHelpers.Controls;
using System.Windows.Media;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.TypeConverter;
using Graphics.Objects.ScriptObjects;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Graphics.Objects.ViewModel;

namespace Graphics.Objects
{
    /// <summary>
    /// This is a alarm list.
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, System.ICloneable, IEventHandler
    {
        #region "IAbstractGObject INTERFACE"
#if false // repeat of GAlarm.7.cs
        /// <summary>
        /// The grid and the stored Size are kept in step, so the object's recorded size matches
        /// what is drawn.
        /// </summary>
        public void Resize(int width, int height)
        {
            alarmGrid.Width = width;
            alarmGrid.Height = height;
            Size._Width = width;
            Size._Height = height;
        }

        [AttributeTooltip("PropertyGrid_Config_SelectedGridIndex"), AttributeDescription("Description_SelectedGridIndex"), AttributeCategory("Category_Configuration"), OrderCategory(2), AttributeDisplayName("DisplayName_SelectedGridIndex")]
        public GExpr SelectedGridIndex
        {
            get
            {
                return selectedGridIndex;
            }
            set
            {
                selectedGridIndex = value;
            }
        }
        /// <summary>
        /// Set the Grid style.
        /// </summary>
        /// <param name="oDataGridGridLinesVisibility"></param>
        public void SetLineStyle(System.Windows.Controls.DataGridGridLinesVisibility oDataGridGridLinesVisibility)
        {
            alarmGrid.GridLinesVisibility = oDataGridGridLinesVisibility;
        }

        /// <summary>
        /// Set the Grid style.
        /// </summary>
        /// <param name="oBrush"></param>
        public void SetLineBackgroundColor(System.Windows.Media.Brush oBrush)
        {
            alarmGrid.RowBackground = oBrush;
        }
#endif
        private void ApplyColumnStyle(System.Windows.Controls.DataGridColumn oDataGridColumn, Graphics.Objects.Properties.GAlarmPropItem oGAlarmPropItem)
        {
            Style columnHeaderStyle = new Style();

            // Only the header content alignment is styled; the cells keep their own alignment.
            Setter horizontalalign = new Setter(Control.HorizontalContentAlignmentProperty, oGAlarmPropItem.HorizontalAlign);
            columnHeaderStyle.Setters.Add(horizontalalign);

            // A new Style replaces any header style the column had before.
            oDataGridColumn.HeaderStyle = columnHeaderStyle;
        }
#if false // repeat of GAlarm.7.cs
        public override Size getDefaultSize()
        {
            return new Size(250d, 250d);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            // Each call builds a new wrapper around this object.
            return new AlarmViewerScripts.AlarmViewer(this);
        }

        public override System.Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.IGAlarmViewer);
        }
#endif
        #endregion
        
        /// <summary>
        /// Set the Filter handler for each GAlarmPropItem.
        /// </summary>
        /// <param name="selectedType"></param>
        /// <param name="oGAlarmPropItem"></param>
        /// <returns></returns>
        private bool MatchesPriority(VMAlarm selectedType, object oGAlarmPropItem)
        {
            // A null filter lets every alarm pass, and this check runs before the null check on
            // the alarm.
            if (oGAlarmPropItem == null)
                return true;

            // validate datagrid code filter here
            if (oGAlarmPropItem is System.Collections.Generic.IList<System.Object>)
            {
                var list = (System.Collections.Generic.IList<System.Object>)oGAlarmPropItem;

                // The comparison uses Equals on boxed values, so only list entries that are ints
                // equal to PriorityInt match; a string "3" or a long 3 does not.
                var oItem = list.FirstOrDefault(p => p.Equals(selectedType.PriorityInt));
                if (oItem != null)
                    return true;
                return false;
            }

            int value = 0;
            // A single filter value must parse as an int, otherwise the alarm is rejected even
            // when the alarm itself is null.
            if (!int.TryParse(oGAlarmPropItem.ToString(), out value))
                return false;

            // Reached only for a numeric filter, so a null alarm passes here but a null alarm with
            // a list filter throws on PriorityInt.
            if (selectedType == null)
                return true;
            if (selectedType.PriorityInt != value)
                return false;

            return true;
        }

        /// <summary>
        /// Set the Filter type handler for each GAlarmPropItem.
        /// </summary>
        /// <param name="selectedType"></param>
        /// <param name="oGAlarmPropItem"></param>
        /// <returns></returns>
        private bool MatchesAlarmType(VMAlarm selectedType, object oGAlarmPropItem)
        {
            // Unlike the priority and state filters, a null filter rejects every alarm here.
            if (selectedType == null)
                return false;
            if (oGAlarmPropItem == null)
                return false;

            if (oGAlarmPropItem is System.Collections.Generic.IList<System.Object>)
            {
                // Each list entry is cast to AlarmFields, so a list holding anything else throws
                // InvalidCastException; names are compared without case.
                var tmp = ((System.Collections.Generic.IList<System.Object>)oGAlarmPropItem).FirstOrDefault(p => (
                       (selectedType.AlarmType.ToString().ToLower() == ((Kernel.Alarm.AlarmFields)p).ToString().ToLower())));
                if (tmp != null)
                    return true;
                return false;
            }

            Kernel.Alarm.AlarmFields type = selectedType.AlarmType;
            if (type.ToString().ToLower() != oGAlarmPropItem.ToString().ToLower())
                return false;
            return true;
        }

#if false // repeat of GAlarm.7.cs
        /// <summary>
        /// Set the Filter state handler for each GAlarmPropItem.
        /// </summary>
        /// <param name="selectedState"></param>
        /// <param name="oGAlarmPropItem"></param>
        /// <returns></returns>
        private bool MatchesAlarmState(VMAlarm selectedState, object oGAlarmPropItem)
        {
            // A null alarm never passes this filter, while a null filter lets every alarm pass.
            if (selectedState == null)
                return false;
            if (oGAlarmPropItem == null)
                return true;

            if (oGAlarmPropItem is System.Collections.Generic.IList<System.Object>)
            {
                bool isMatch = false;
                using (var it_1 = ((System.Collections.Generic.IList<System.Object>)oGAlarmPropItem).GetEnumerator())
                {
                    while (it_1.MoveNext())
                    {
                        var item = it_1.Current;
                        var state = selectedState.AlarmStateEnum;
                        if (item == null)
                            continue;

                        var csTmp = item.ToString().ToLower();
                        // The "active" filter also accepts ACKED, so an acknowledged alarm still
                        // counts as active; ACKED likewise appears under "acked". An alarm can
                        // pass more than one state filter.
                        if (csTmp == "active")
                        {
                            if (state == Kernel.Alarm.EnumAlarmState.ACKED || state == Kernel.Alarm.EnumAlarmState.ACTIVE)
                                isMatch = true;
                        }
                        else if (csTmp == "acked")
                        {
                            if (state == Kernel.Alarm.EnumAlarmState.ACKED || state == Kernel.Alarm.EnumAlarmState.ACKED_NORMALIZED)
                                isMatch = true;
                        }
                        else if (csTmp == "normalized")
                        {
                            if (state == Kernel.Alarm.EnumAlarmState.ACKED_NORMALIZED || state == Kernel.Alarm.EnumAlarmState.NORMALIZED)
                                isMatch = true;
                        }
                    }
                }
                // A list passes when any entry matches; entries other than "active", "acked" or
                // "normalized" never match, so an empty list rejects every alarm.
                return isMatch;
            }

            var selectedAlarmState = selectedState.AlarmStateEnum;
            var selectedText = oGAlarmPropItem.ToString().ToLower();
            if (selectedText == "active")
            {
                return selectedAlarmState == Kernel.Alarm.EnumAlarmState.ACKED
                    || selectedAlarmState == Kernel.Alarm.EnumAlarmState.ACTIVE;
            }
            if (selectedText == "acked")
            {
                return selectedAlarmState == Kernel.Alarm.EnumAlarmState.ACKED
                    || selectedAlarmState == Kernel.Alarm.EnumAlarmState.ACKED_NORMALIZED;
            }
            if (selectedText == "normalized")
            {
                return selectedAlarmState == Kernel.Alarm.EnumAlarmState.ACKED_NORMALIZED
                    || selectedAlarmState == Kernel.Alarm.EnumAlarmState.NORMALIZED;
            }
            return false;
        }

        /// <summary>
        /// Set the Filter message handler for each GAlarmPropItem.
        /// </summary>
        /// <param name="selectedAlarm"></param>
        /// <param name="oGAlarmPropItem"></param>
        /// <returns></returns>
        private bool MatchesMessagePattern(VMAlarm selectedAlarm, object oGAlarmPropItem)
        {
            // Null alarm or null filter rejects the alarm; a non-string, non-list filter is also
            // rejected below.
            if (selectedAlarm == null)
                return false;
            if (oGAlarmPropItem == null)
                return false;

            if (oGAlarmPropItem is System.Collections.Generic.IList<System.Object>)
            {
                string regex;
                bool matches = false;
                using (var it_1 = ((System.Collections.Generic.IList<System.Object>)oGAlarmPropItem).GetEnumerator())
                {
                    while (it_1.MoveNext())
                    {
                        regex = it_1.Current as string;
                        if (regex == null)
                            continue;
                        // The recursive call takes the plain string branch, so each list entry is
                        // one pattern and the first match ends the search; an empty list or a list
                        // holding no strings gives false.
                        if (MatchesMessagePattern(selectedAlarm, regex) == true)
                        {
                            matches = true;
                            break;
                        }
                    }
                }
                return matches;
            }

            string sWhere = oGAlarmPropItem as string;
            if (sWhere == null) //ignore other scenarios
                return false;

            // Escaping first makes every regex metacharacter in the pattern literal; "%" is not a
            // metacharacter, so it survives escaping and only it acts as a wildcard below.
            sWhere = Regex.Escape(sWhere);

            // if this, the string is started with a "%"
            if (sWhere.StartsWith('%'))
            {
                //remove the leading %
                sWhere = sWhere.Substring(1);
            }
            else //string is not started with a "%"
            {
                // Without a leading "%" the pattern is anchored to the start of the message, so
                // "ABC" does not match "xABC".
                sWhere = $"^{sWhere}";
            }

            //the string end in a "%": (e.g. "ABC%")
            if (sWhere.EndsWith('%'))
            {
                //remove the ended %
                sWhere = sWhere.Substring(0, sWhere.Length - 1);
            }
            else
            {
                // Without a trailing "%" the pattern is anchored to the end, so "ABC%" matches
                // "ABCdef" but "ABC" matches only "ABC", ignoring case.
                sWhere += "$";
            }

            //% -> .*
            sWhere = sWhere.Replace("%", ".*");

            // Worked example: "%Pump%" becomes "Pump" with no anchors and matches anywhere;
            // "Pump%1" becomes "^Pump.*1$".
            return Regex.IsMatch(selectedAlarm.MessageString, sWhere, RegexOptions.IgnoreCase);
        }
#endif
    }
}
