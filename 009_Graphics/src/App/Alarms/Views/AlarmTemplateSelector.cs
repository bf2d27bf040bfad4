/*
 * Builds, for one column of an alarm list, a WPF data template that shows one property of an alarm
 * row as a TextBlock. The TextBlock is coloured according to the row's alarm state, and in some
 * columns it is also hidden for certain states. The constructor stores the column's property
 * descriptor, its alignment and the state brushes, and SelectTemplate reads them each time WPF
 * asks for a template for an item. The branch is picked by the descriptor's Name: EventTime,
 * AckTime, StartTime and ReturnTime get date text in the project's date-time format, Group shows
 * GroupString, and any other name binds the property of that name. No field changes after
 * construction, so one selector serves every row of its column.
 */
using System.ComponentModel;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Alarms.Views
{
    /// <summary>
    /// Each instance is tied to a single column. The branch taken depends only on the stored
    /// descriptor and never on the item, so every non-null row of that column gets the same kind of
    /// template.
    /// </summary>
    internal class AlarmTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Brushes set by the constructor. The CameTo, Returned, Acknowleged and
        /// AcknowlegedReturned brushes are the values the state triggers in SelectTemplate put into
        /// TextBlock.Foreground.
        /// </summary>
        private Brush Foreground, CameToAlarmForeground, ReturnedAlarmForeground, AcknowlegedAlarmForeground, AcknowlegedReturnedAlarmForeground;
        /// <summary>
        /// Describes the column. Only its Name is read: it picks the branch and, for EventTime and
        /// ordinary columns, also serves as the binding path.
        /// </summary>
        private PropertyDescriptor property;

        /// <summary>
        /// Copied onto every TextBlock the templates create, so all cells of the column line up the
        /// same way.
        /// </summary>
        private HorizontalAlignment HorizontalAlignment;

        /// <summary>
        /// Nothing is checked here. The property argument must be non-null by the time
        /// SelectTemplate runs, because its Name is read for every non-null item.
        /// </summary>
        public AlarmTemplateSelector(PropertyDescriptor property, HorizontalAlignment horizontalAlignment, Brush foreground, Brush cameToAlarmForeground, Brush returnedAlarmForeground, Brush acknowlegedAlarmForeground, Brush acknowlegedReturnedAlarmForeground)
        {
            this.property = property;
            this.HorizontalAlignment = horizontalAlignment;
            this.Foreground = foreground;
            this.CameToAlarmForeground = cameToAlarmForeground;
            this.ReturnedAlarmForeground = returnedAlarmForeground;
            this.AcknowlegedAlarmForeground = acknowlegedAlarmForeground;
            this.AcknowlegedReturnedAlarmForeground = acknowlegedReturnedAlarmForeground;
        }

        /// <summary>
        /// Called by WPF for each item the column shows. It builds a fresh DataTemplate on every
        /// call instead of caching one, so ProjectSettingsHandler.DateTimeFormatWithSeparator is
        /// read anew for each row that is templated.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item yields null, so no template is produced for it.
            if (item != null)
            {

                // Triggers are collected on the template itself. A setter without a TargetName
                // acts on the template's root element, which each branch sets to its TextBlock
                // through VisualTree.
                DataTemplate template = new DataTemplate();

                // Event time column: the text is bound to the EventTime property itself, the cell
                // is hidden while the state is CAME, and it is coloured by state like every other
                // column.
                if (property.Name == "EventTime")
                {
                    // FrameworkElementFactory only describes the TextBlock. A new TextBlock is
                    // instantiated from it for each cell that uses the template.
                    FrameworkElementFactory textBlock1 = new FrameworkElementFactory(typeof(TextBlock));
                    textBlock1.SetValue(TextBlock.HorizontalAlignmentProperty, this.HorizontalAlignment);
                    // Visibility.Hidden, unlike Collapsed, keeps the TextBlock's layout space, so
                    // the cell keeps its size when the time is hidden.
                    DataTrigger cameToAlarmTrigger = new DataTrigger();
                    // The trigger watches the row's AlarmStateEnum and re-evaluates whenever the
                    // row raises change notification for it. Its Value is compared with the bound
                    // EnumAlarmState by equality.
                    cameToAlarmTrigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    cameToAlarmTrigger.Value = EnumAlarmState.CAME;
                    cameToAlarmTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                    template.Triggers.Add(cameToAlarmTrigger);

                    cameToAlarmTrigger = new DataTrigger();
                    cameToAlarmTrigger.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWayToSource };
                    cameToAlarmTrigger.Value = 0;
                    cameToAlarmTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));

                    template.Triggers.Add(cameToAlarmTrigger);

                    DataTrigger came2Trigger = new DataTrigger();
                    came2Trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    came2Trigger.Value = EnumAlarmState.CAME;
                    came2Trigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));

                    template.Triggers.Add(came2Trigger);

                    // Each of the four foreground triggers compares AlarmStateEnum with a
                    // different value, so at most one of them matches a row at a time; for
                    // example, a row in CAME_AND_RETURNED takes ReturnedAlarmForeground. A state
                    // outside these four leaves Foreground unset by the template, and the
                    // TextBlock inherits it from the cell.
                    DataTrigger cameToAlarmForeground = new DataTrigger();
                    cameToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    cameToAlarmForeground.Value = EnumAlarmState.CAME;
                    cameToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, CameToAlarmForeground));
                    template.Triggers.Add(cameToAlarmForeground);



                    DataTrigger returnedToAlarmForeground = new DataTrigger();
                    returnedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    returnedToAlarmForeground.Value = EnumAlarmState.CAME_AND_RETURNED;
                    returnedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedAlarmForeground));
                    template.Triggers.Add(returnedToAlarmForeground);

                    DataTrigger acknowlegedToAlarmForeground = new DataTrigger();
                    acknowlegedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    acknowlegedToAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED;
                    acknowlegedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedAlarmForeground));
                    template.Triggers.Add(acknowlegedToAlarmForeground);

                    DataTrigger acknowlegedReturnedAlarmForeground = new DataTrigger();
                    acknowlegedReturnedAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };

                    acknowlegedReturnedAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                    acknowlegedReturnedAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedReturnedAlarmForeground));
                    template.Triggers.Add(acknowlegedReturnedAlarmForeground);


                    // StringFormat wraps the project format in a composite placeholder, so a
                    // format of yyyy-MM-dd HH:mm becomes {0:yyyy-MM-dd HH:mm}. The format only
                    // takes effect when the bound value is formattable, such as a DateTime; a
                    // plain string passes through unchanged.
                    textBlock1.SetBinding(TextBlock.TextProperty, new Binding(property.Name) { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true });
                    // The TextBlock becomes the template's root, which is the element the triggers
                    // added above act on.
                    template.VisualTree = textBlock1;
                }
                else if (property.Name == "AckTime")
                {
                    // Acknowledge time column: it is hidden in CAME and CAME_AND_RETURNED, the two
                    // states whose names carry no ACKED, so an alarm in either state shows an
                    // empty cell instead of a time.
                    FrameworkElementFactory textBlock2 = new FrameworkElementFactory(typeof(TextBlock));
                    textBlock2.SetValue(TextBlock.HorizontalAlignmentProperty, this.HorizontalAlignment);
                    DataTrigger alarmNotAckTrigger = new DataTrigger();
                    alarmNotAckTrigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    alarmNotAckTrigger.Value = EnumAlarmState.CAME;
                    alarmNotAckTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                    template.Triggers.Add(alarmNotAckTrigger);

                    DataTrigger returnedAlarmNotAckTrigger = new DataTrigger();
                    returnedAlarmNotAckTrigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    returnedAlarmNotAckTrigger.Value = EnumAlarmState.CAME_AND_RETURNED;
                    returnedAlarmNotAckTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                    template.Triggers.Add(returnedAlarmNotAckTrigger);
                    alarmNotAckTrigger = new DataTrigger();
                    alarmNotAckTrigger.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWayToSource };
                    alarmNotAckTrigger.Value = 0;
                    alarmNotAckTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                    template.Triggers.Add(alarmNotAckTrigger);

                    // Same state-to-brush mapping as the event time column, with one distinct
                    // state value per trigger.
                    DataTrigger cameToAlarmForeground = new DataTrigger();
                    cameToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    cameToAlarmForeground.Value = EnumAlarmState.CAME;
                    cameToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, CameToAlarmForeground));
                    template.Triggers.Add(cameToAlarmForeground);

                    DataTrigger returnedToAlarmForeground = new DataTrigger();
                    returnedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    returnedToAlarmForeground.Value = EnumAlarmState.CAME_AND_RETURNED;
                    returnedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedAlarmForeground));
                    template.Triggers.Add(returnedToAlarmForeground);

                    DataTrigger acknowlegedToAlarmForeground = new DataTrigger();
                    acknowlegedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                    acknowlegedToAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED;
                    acknowlegedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedAlarmForeground));
                    template.Triggers.Add(acknowlegedToAlarmForeground);

                    DataTrigger acknowlegedReturnedAlarmForeground = new DataTrigger();
                    acknowlegedReturnedAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };

                    acknowlegedReturnedAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                    acknowlegedReturnedAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedReturnedAlarmForeground));
                    template.Triggers.Add(acknowlegedReturnedAlarmForeground);

                    // The text comes from AckTimeDate rather than from the AckTime member the
                    // column is named for. It is formatted the same way as the other time columns.
                    textBlock2.SetBinding(TextBlock.TextProperty, new Binding("AckTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.TwoWay });
                    template.VisualTree = textBlock2;
                }
                else
                {
                    // Start time column: it has no visibility triggers, so the start time shows in
                    // every state, and only the foreground follows the state.
                    if (property.Name == "StartTime")
                    {
                        FrameworkElementFactory textBlock3 = new FrameworkElementFactory(typeof(TextBlock));
                        textBlock3.SetValue(TextBlock.HorizontalAlignmentProperty, this.HorizontalAlignment);

                        // These four triggers give the same mapping as above: CAME,
                        // CAME_AND_RETURNED, CAME_AND_ACKED and CAME_AND_ACKED_AND_RETURNED, each
                        // to its own brush.
                        DataTrigger cameToAlarmForeground = new DataTrigger();
                        cameToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        cameToAlarmForeground.Value = EnumAlarmState.CAME;
                        cameToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, CameToAlarmForeground));
                        template.Triggers.Add(cameToAlarmForeground);

                        DataTrigger returnedToAlarmForeground = new DataTrigger();
                        returnedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        returnedToAlarmForeground.Value = EnumAlarmState.CAME_AND_RETURNED;
                        returnedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedAlarmForeground));
                        template.Triggers.Add(returnedToAlarmForeground);

                        DataTrigger acknowlegedToAlarmForeground = new DataTrigger();
                        acknowlegedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        acknowlegedToAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED;
                        acknowlegedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedAlarmForeground));
                        template.Triggers.Add(acknowlegedToAlarmForeground);

                        DataTrigger acknowlegedReturnedAlarmForeground = new DataTrigger();
                        acknowlegedReturnedAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };

                        acknowlegedReturnedAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                        acknowlegedReturnedAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedReturnedAlarmForeground));
                        template.Triggers.Add(acknowlegedReturnedAlarmForeground);

                        // Binds StartTimeDate instead of the StartTime member named by the
                        // descriptor, using the same project date-time format.
                        textBlock3.SetBinding(TextBlock.TextProperty, new Binding("StartTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true });
                        template.VisualTree = textBlock3;

                    }
                    else if (property.Name == "ReturnTime")
                    {
                        // Return time column: it is hidden in CAME and CAME_AND_ACKED, the states
                        // whose names carry no RETURNED, so a return time shows only in the states
                        // that include RETURNED.
                        FrameworkElementFactory textBlock4 = new FrameworkElementFactory(typeof(TextBlock));
                        textBlock4.SetValue(TextBlock.HorizontalAlignmentProperty, this.HorizontalAlignment);

                        DataTrigger cameToAlarmTrigger = new DataTrigger();
                        cameToAlarmTrigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        cameToAlarmTrigger.Value = EnumAlarmState.CAME;
                        cameToAlarmTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                        template.Triggers.Add(cameToAlarmTrigger);

                        DataTrigger acknowlegedTrigger = new DataTrigger();
                        acknowlegedTrigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        acknowlegedTrigger.Value = EnumAlarmState.CAME_AND_ACKED;
                        acknowlegedTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
                        template.Triggers.Add(acknowlegedTrigger);



                        cameToAlarmTrigger = new DataTrigger();
                        cameToAlarmTrigger.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWayToSource };
                        cameToAlarmTrigger.Value = 0;
                        cameToAlarmTrigger.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));

                        template.Triggers.Add(cameToAlarmTrigger);




                        // The foreground triggers for this column follow the same pattern of one
                        // DataTrigger per state value, each bound to AlarmStateEnum.
                        DataTrigger cameToAlarmForeground = new DataTrigger();
                        cameToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        cameToAlarmForeground.Value = EnumAlarmState.CAME;
                        cameToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, CameToAlarmForeground));
                        template.Triggers.Add(cameToAlarmForeground);

                        DataTrigger returnedToAlarmForeground = new DataTrigger();
                        returnedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        returnedToAlarmForeground.Value = EnumAlarmState.CAME_AND_RETURNED;
                        returnedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedAlarmForeground));
                        template.Triggers.Add(returnedToAlarmForeground);

                        DataTrigger acknowlegedToAlarmForeground = new DataTrigger();
                        acknowlegedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        acknowlegedToAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                        acknowlegedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedAlarmForeground));
                        template.Triggers.Add(acknowlegedToAlarmForeground);

                        DataTrigger acknowlegedReturnedAlarmForeground = new DataTrigger();
                        acknowlegedReturnedAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };

                        acknowlegedReturnedAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                        acknowlegedReturnedAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedReturnedAlarmForeground));
                        template.Triggers.Add(acknowlegedReturnedAlarmForeground);



                        // Binds ReturnTimeDate, formatted with the same project date-time format
                        // as the other time columns.
                        textBlock4.SetBinding(TextBlock.TextProperty, new Binding("ReturnTimeDate") { StringFormat = "{0:" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true });
                        template.VisualTree = textBlock4;
                    }
                    else
                    {
                        // Every other column gets a plain text cell with no visibility triggers
                        // and no StringFormat, so its values appear through their default string
                        // conversion.
                        FrameworkElementFactory textBlock5 = new FrameworkElementFactory(typeof(TextBlock));
                        textBlock5.SetValue(TextBlock.HorizontalAlignmentProperty, this.HorizontalAlignment);
                        // Group is the one column here whose text comes from a different member,
                        // GroupString, instead of from the descriptor's own name.
                        if (property.Name == "Group")
                        {
                            textBlock5.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true });
                        }
                        else
                        {
                            // The binding path equals the column name, so a value only appears
                            // when the row object exposes a public property with exactly that
                            // name. Otherwise the binding fails and the cell stays empty.
                            textBlock5.SetBinding(TextBlock.TextProperty, new Binding(property.Name) { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true });
                        }

                        // The same four state triggers colour plain columns too, so a whole row
                        // shares one foreground for a given alarm state.
                        DataTrigger cameToAlarmForeground = new DataTrigger();
                        cameToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        cameToAlarmForeground.Value = EnumAlarmState.CAME;
                        cameToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, CameToAlarmForeground));
                        template.Triggers.Add(cameToAlarmForeground);

                        DataTrigger returnedToAlarmForeground = new DataTrigger();
                        returnedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        returnedToAlarmForeground.Value = EnumAlarmState.CAME_AND_RETURNED;
                        returnedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, ReturnedAlarmForeground));
                        template.Triggers.Add(returnedToAlarmForeground);

                        DataTrigger acknowlegedToAlarmForeground = new DataTrigger();
                        acknowlegedToAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };
                        acknowlegedToAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED;
                        acknowlegedToAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedAlarmForeground));
                        template.Triggers.Add(acknowlegedToAlarmForeground);

                        DataTrigger acknowlegedReturnedAlarmForeground = new DataTrigger();
                        acknowlegedReturnedAlarmForeground.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true };

                        acknowlegedReturnedAlarmForeground.Value = EnumAlarmState.CAME_AND_ACKED_AND_RETURNED;
                        acknowlegedReturnedAlarmForeground.Setters.Add(new Setter(TextBlock.ForegroundProperty, AcknowlegedReturnedAlarmForeground));
                        template.Triggers.Add(acknowlegedReturnedAlarmForeground);
                        // The root is assigned after the triggers, but the order does not matter,
                        // because the template is only sealed when WPF first uses it.
                        template.VisualTree = textBlock5;
                    }

                }

                // Every branch assigns VisualTree, so a non-null item always receives a template
                // whose root is a TextBlock.
                return template;
            }

            return null;
        }

    }
}
