/*
 * Builds one read-only DataGrid column for the alarm grid from a GAlarmPropItem, which supplies
 * the header, property, alignment and width. The cell content depends on
 * alarmConfiguration.AlarmType.SelectedIndex. Index 0 gives a TextBlock bound to IAlarm members
 * and colored by alarm state through data triggers. Index 2 gives a TextBlock bound to IUserEvent
 * members in a single event color. Indexes 1 and 3 hand the choice to an
 * AlarmColumnTemplateSelector, and any other index leaves the column with only its header and
 * width.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AlarmTemplates;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Private Methods

        /// <summary>
        /// Header style, sort path and cell template are all set on the same new column, so each
        /// branch only has to fill in its cell content before the shared width is applied at the
        /// end.
        /// </summary>
        private DataGridColumn CreateAlarmColumn(GAlarmPropItem item)
        {
            // Colonna
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            var header = item.Header;
            if (LanguageHelper.IsLanguageEnabled && item != null) header = LanguageHelper.GetLanguageValue(header);
            // Doubling each underscore makes WPF show it as a literal character instead of
            // treating it as an access-key marker in the column header.
            column.Header = header.Replace("_", "__");
            column.IsReadOnly = true;
            ApplyColumnStyle(column, item);

            // Index 0 renders alarms, so the template is typed to IAlarm and the bindings below
            // point at IAlarm members.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                // Template di cella testo semplice
                DataTemplate cellTemplate = new DataTemplate();
                cellTemplate.DataType = typeof(IAlarm);
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));

                if (item.Prop != null)
                {
                    // Tag-typed properties are bound to a value inside the tag or to a flattened
                    // property, and the sort path always matches the binding so sorting uses the
                    // shown value. A tag property whose name is not one of the six handled here
                    // gets neither a binding nor a sort path and shows an empty cell.
                    if (item.Prop.PropertyType.Equals(typeof(ITagProperty)))
                    {
                        string propName = item.Prop.Name;
                        if (propName == "Message")
                        {
                            column.SortMemberPath = "Message.ValueString";
                            factory.SetBinding(TextBlock.TextProperty, new Binding("Message.ValueString") { Mode = BindingMode.OneWay });
                        }
                        else if (propName == "Priority")
                        {
                            column.SortMemberPath = "Priority.ValueInt";
                            factory.SetBinding(TextBlock.TextProperty, new Binding("Priority.ValueInt") { Mode = BindingMode.OneWay });
                        }
                        else if (propName == "Group")
                        {
                            column.SortMemberPath = "GroupString";
                            factory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay });
                        }
                        else if (propName == "StartTime")
                        {
                            column.SortMemberPath = "StartTimeDate";
                            // The format string is built from the project setting, so a setting of
                            // dd/MM/yyyy HH:mm would produce the StringFormat {0:dd/MM/yyyy
                            // HH:mm}.
                            factory.SetBinding(TextBlock.TextProperty, new Binding("StartTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                        }
                        else if (propName == "ReturnTime")
                        {
                            column.SortMemberPath = "ReturnTimeDate";
                            factory.SetBinding(TextBlock.TextProperty, new Binding("ReturnTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                        }
                        else if (propName == "AckTime")
                        {
                            column.SortMemberPath = "AckTimeDate";
                            factory.SetBinding(TextBlock.TextProperty, new Binding("AckTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                        }
                    }
                    else if (item.Prop.Name == "Type")
                    {
                        column.SortMemberPath = "TypeAlarm";
                        factory.SetBinding(TextBlock.TextProperty, new Binding("TypeAlarm") { Mode = BindingMode.OneWay });
                    }
                    else
                    {
                        // Non-tag properties other than Type bind and sort by their own name.
                        column.SortMemberPath = item.Prop.Name;
                        factory.SetBinding(TextBlock.TextProperty, new Binding(item.Prop.Name) { Mode = BindingMode.OneWay });
                    }
                }

                // Imposta l'allineamento orizzontale
                HorizontalAlignment horizontalAlignment = item.HorizontalAlign;
                // Alignment is applied even when no binding was set, so a column without Prop
                // still gets an aligned, empty TextBlock.
                factory.SetValue(TextBlock.HorizontalAlignmentProperty, horizontalAlignment);

                DataTrigger dtr = new DataTrigger();
                // For the ReturnTime column, state 0 hides the cell. A fresh trigger is then
                // created so that the state 1 setters below are not added to this
                // already-registered state 0 trigger.
                if (item.Prop != null && item.Prop.Name == "ReturnTime")
                {
                    dtr.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                    dtr.Value = 0;
                    dtr.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Hidden));
                    cellTemplate.Triggers.Add(dtr);
                    dtr = new DataTrigger();
                }

                // State 1 uses the active-unacknowledged color. The ReturnTime cell is also hidden
                // in this state.
                dtr.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                dtr.Value = 1;
                if (item.Prop != null && item.Prop.Name == "ReturnTime")
                {
                    dtr.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Hidden));
                }
                dtr.Setters.Add(new Setter(TextBlock.ForegroundProperty, ActiveUnackBrush.SelectedBrush));
                cellTemplate.Triggers.Add(dtr);

                // State 3 uses the active-acknowledged color, and ReturnTime is again hidden. As a
                // result ReturnTime is visible only in state 2 or in states not listed here.
                DataTrigger dtr3 = new DataTrigger();
                dtr3.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                dtr3.Value = 3;
                if (item.Prop != null && item.Prop.Name == "ReturnTime")
                {
                    dtr3.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Hidden));
                }
                dtr3.Setters.Add(new Setter(TextBlock.ForegroundProperty, ActiveAckBrush.SelectedBrush));
                cellTemplate.Triggers.Add(dtr3);

                // State 2 uses the returned-unacknowledged color without hiding anything. For
                // example, an alarm with AlarmState.ValueInt 2 shows its return time in
                // ReturnedUnackBrush.
                DataTrigger dtr2 = new DataTrigger();
                dtr2.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                dtr2.Value = 2;
                dtr2.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedUnackBrush.SelectedBrush));
                cellTemplate.Triggers.Add(dtr2);

                // The TextBlock factory becomes the root of every generated cell, and the triggers
                // above act on that TextBlock.
                cellTemplate.VisualTree = factory;
                column.CellTemplate = cellTemplate;
            }
            else if (alarmConfiguration.AlarmType.SelectedIndex == 2)
            {
                // Template di cella testo semplice
                DataTemplate cellTemplate = new DataTemplate();
                // Index 2 renders user events, which expose flat string and int members, so no tag
                // sub-paths are needed.
                cellTemplate.DataType = typeof(IUserEvent);
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));

                // A column without a property gets no sort path and no binding.
                string propName = item.Prop != null ? item.Prop.Name : null;
                if (propName == "Message")
                {
                    column.SortMemberPath = "MessageString";
                    factory.SetBinding(TextBlock.TextProperty, new Binding("MessageString") { Mode = BindingMode.OneWay });
                }
                else if (propName == "Priority")
                {
                    column.SortMemberPath = "PriorityInt";
                    factory.SetBinding(TextBlock.TextProperty, new Binding("PriorityInt") { Mode = BindingMode.OneWay });
                }
                else if (propName == "Group")
                {
                    column.SortMemberPath = "GroupString";
                    factory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay });
                }
                else if (item.Prop != null)
                {
                    column.SortMemberPath = item.Prop.Name;
                    if (item.Prop.Name == "EventTime")
                    {
                        // EventTime uses the same project date format as the alarm time columns.
                        factory.SetBinding(TextBlock.TextProperty, new Binding(item.Prop.Name) { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                    }
                    else
                    {
                        factory.SetBinding(TextBlock.TextProperty, new Binding(item.Prop.Name) { Mode = BindingMode.OneWay });
                    }
                }

                // Events get one foreground for every row, since this branch adds no state
                // triggers.
                factory.SetValue(TextBlock.ForegroundProperty, EventBrush.SelectedBrush);

                // Imposta l'allineamento orizzontale
                HorizontalAlignment horizontalAlignment = item.HorizontalAlign;
                factory.SetValue(TextBlock.HorizontalAlignmentProperty, horizontalAlignment);

                cellTemplate.VisualTree = factory;
                column.CellTemplate = cellTemplate;
            }
            else if (alarmConfiguration.AlarmType.SelectedIndex == 1 || alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                // Indexes 1 and 3 let the selector build each cell from the property, alignment
                // and brushes. A column without Prop gets no sort path and no cell template.
                if (item.Prop != null)
                {
                    column.SortMemberPath = item.Prop.Name;
                    column.CellTemplateSelector = new AlarmColumnTemplateSelector(item.Prop,
                        item.HorizontalAlign, ActiveUnackBrush.SelectedBrush, ActiveAckBrush.SelectedBrush, ReturnedUnackBrush.SelectedBrush, ActiveAckBrush.SelectedBrush, EventBrush.SelectedBrush);
                }
            }

            // Imposta larghezza
            column.Width = item.Width;
            // Width is set for every branch, including an unhandled alarm type index.
            return column;
        }
        #endregion
    }
}
