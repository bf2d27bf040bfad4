/*
 * Builds one read-only DataGrid column for the alarm view from a GAlarmPropItem, choosing cell
 * content and sort path by the selected alarm type index. For index 0 it binds a TextBlock to an
 * IAlarm member and adds data triggers that recolor the text by AlarmState.ValueInt. For index 2
 * it binds to IUserEvent members and uses a single event brush. For 1 and 3 it hands cell creation
 * to an AlarmTemplateSelector, and any other index leaves the column without a cell template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Alarm;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Translates the header only when language support is enabled. When prop.Prop is null,
        /// index 0 or 2 still gets a TextBlock but with no text binding and no sort path, and index
        /// 1 or 3 gets neither a template nor a sort path.
        /// </summary>
        private DataGridColumn BuildAlarmColumn (GAlarmPropItem prop) {
            DataGridTemplateColumn column = new DataGridTemplateColumn ();

            string header = prop.Header;
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                header = LanguageHelper.GetLanguageValue (header);

            // WPF column headers treat a single underscore as an access-key marker, so each one is
            // doubled to keep it visible; "Alarm_Text" becomes "Alarm__Text" and still shows as
            // "Alarm_Text".
            column.Header = header.Replace ("_", "__");

            column.IsReadOnly = true;

            ApplyHeaderStyle (column, prop);

            // Index 0 builds the template for IAlarm rows, with state-dependent colors set by the
            // triggers below.
            if (this.alarmConfiguration.AlarmType.SelectedIndex == 0) {
                DataTemplate cellTemplate = new DataTemplate ();
                cellTemplate.DataType = typeof (IAlarm);
                FrameworkElementFactory mtp = new FrameworkElementFactory (typeof (TextBlock));

                if (prop.Prop != null) {
                    // ITagProperty members are wrappers, so the binding and the sort path both go
                    // through an inner value such as ValueString or ValueInt, and clicking the
                    // header sorts by the value that is shown. An ITagProperty name not listed
                    // here gets neither a binding nor a sort path.
                    if (prop.Prop.PropertyType.Equals (typeof (ITagProperty))) {
                        string propName = prop.Prop.Name;
                        if (propName == "Message") {
                            column.SortMemberPath = "Message.ValueString";
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("Message.ValueString") { Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                        else if (propName == "Priority") {
                            column.SortMemberPath = "Priority.ValueInt";
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("Priority.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                        else if (propName == "Group") {
                            column.SortMemberPath = "GroupString";
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("GroupString") { Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                        else if (propName == "StartTime") {
                            column.SortMemberPath = "StartTimeDate";
                            // The date format string is read from project settings when the column
                            // is built, so columns that already exist keep the old format if the
                            // setting changes later.
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("StartTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                        else if (propName == "ReturnTime") {
                            column.SortMemberPath = "ReturnTimeDate";
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("ReturnTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                        else if (propName == "AckTime") {
                            column.SortMemberPath = "AckTimeDate";
                            mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("AckTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                    }
                    else if (prop.Prop.Name == "Type") {
                        column.SortMemberPath = "TypeAlarm";
                        mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("TypeAlarm") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else {
                        // Any other plain property is bound and sorted by its own name.
                        column.SortMemberPath = prop.Prop.Name;
                        mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding (prop.Prop.Name) { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                }

                mtp.SetValue (TextBlock.HorizontalAlignmentProperty, prop.HorizontalAlign);

                // The ReturnTime column gets extra Visibility setters so its cell stays blank
                // unless the alarm is in state 2.
                bool isReturnTime = prop.Prop != null && prop.Prop.Name == "ReturnTime";

                // Hides ReturnTime when AlarmState is 0. This trigger is created for every column
                // but is only filled in and added when isReturnTime is true; otherwise the same
                // object is reused for state 1 below.
                DataTrigger dt = new DataTrigger ();
                if (isReturnTime) {
                    dt.Binding = new System.Windows.Data.Binding ("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                    dt.Value = 0;
                    dt.Setters.Add (new Setter (TextBlock.VisibilityProperty, Visibility.Hidden));
                    cellTemplate.Triggers.Add (dt);
                    // A fresh trigger is needed here because the one above is already in the
                    // template, and changing it would change its condition.
                    dt = new DataTrigger ();
                }

                dt.Binding = new System.Windows.Data.Binding ("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                dt.Value = 1;
                if (isReturnTime)
                    dt.Setters.Add (new Setter (TextBlock.VisibilityProperty, Visibility.Hidden));
                // SelectedBrush is read once here, so a later change to ActiveUnackBrush does not
                // recolor columns that were already built.
                dt.Setters.Add (new Setter (TextBlock.ForegroundProperty, this.ActiveUnackBrush.SelectedBrush));
                cellTemplate.Triggers.Add (dt);

                dt = new DataTrigger ();
                dt.Binding = new System.Windows.Data.Binding ("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                dt.Value = 3;
                if (isReturnTime)
                    dt.Setters.Add (new Setter (TextBlock.VisibilityProperty, Visibility.Hidden));
                dt.Setters.Add (new Setter (TextBlock.ForegroundProperty, this.ActiveAckBrush.SelectedBrush));
                cellTemplate.Triggers.Add (dt);

                dt = new DataTrigger ();
                dt.Binding = new System.Windows.Data.Binding ("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                // State 2 never hides the text. Trace for ReturnTime: state 0, 1 or 3 gives a
                // hidden cell, and state 2 gives visible text in ReturnedUnackBrush.
                dt.Value = 2;
                dt.Setters.Add (new Setter (TextBlock.ForegroundProperty, this.ReturnedUnackBrush.SelectedBrush));
                cellTemplate.Triggers.Add (dt);

                cellTemplate.VisualTree = mtp;
                column.CellTemplate = cellTemplate;
            }
            else if (this.alarmConfiguration.AlarmType.SelectedIndex == 2) {
                DataTemplate cellTemplate = new DataTemplate ();
                cellTemplate.DataType = typeof (IUserEvent);
                FrameworkElementFactory mtp = new FrameworkElementFactory (typeof (TextBlock));

                // When Prop is null, propName is null, so none of the branches below match and the
                // cell has no text binding.
                string propName = prop.Prop != null ? prop.Prop.Name : null;
                if (propName == "Message") {
                    column.SortMemberPath = "MessageString";
                    mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("MessageString") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propName == "Priority") {
                    column.SortMemberPath = "PriorityInt";
                    mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("PriorityInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propName == "Group") {
                    column.SortMemberPath = "GroupString";
                    mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("GroupString") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (prop.Prop != null) {
                    column.SortMemberPath = prop.Prop.Name;
                    if (prop.Prop.Name == "EventTime") {
                        // EventTime is formatted with the same project date format that the alarm
                        // time columns use.
                        mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding (prop.Prop.Name) { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                    }
                    else {
                        mtp.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding (prop.Prop.Name) { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                }

                // Every event cell uses EventBrush; unlike index 0, no triggers vary the color.
                mtp.SetValue (TextBlock.ForegroundProperty, EventBrush.SelectedBrush);
                mtp.SetValue (TextBlock.HorizontalAlignmentProperty, prop.HorizontalAlign);
                cellTemplate.VisualTree = mtp;
                column.CellTemplate = cellTemplate;
            }
            else if (this.alarmConfiguration.AlarmType.SelectedIndex == 1 || this.alarmConfiguration.AlarmType.SelectedIndex == 3) {
                if (prop.Prop != null) {
                    column.SortMemberPath = prop.Prop.Name;
                    // For these two indexes the selector gets the property and all of the brushes,
                    // and it picks each cell's template at runtime.
                    column.CellTemplateSelector = new AlarmViews.AlarmTemplateSelector (prop.Prop, prop.HorizontalAlign, ActiveUnackBrush.SelectedBrush, ActiveAckBrush.SelectedBrush, ReturnedUnackBrush.SelectedBrush, ActiveAckBrush.SelectedBrush, EventBrush.SelectedBrush);
                }
            }

            // The width is applied on every path, including the ones where no cell template was
            // set.
            column.Width = prop.Width;
            return column;
        }
    }
}
