/*
 * Builds, for one grid column, a TextBlock template whose text binding and foreground colour
 * depend on the kind of row item and the alarm state. The constructor fixes the column's property
 * descriptor, alignment and five brushes, and SelectTemplate reads them for each item. Alarm rows,
 * and alarm events that carry an alarm, get state-driven DataTriggers. User events, and alarm
 * events that carry only an event, get one fixed event brush. A new template is built on every
 * call, so nothing is cached between rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Graphics.Objects.Properties;
using Kernel.Alarm;

namespace AlarmTemplates
{
    /// <summary>
    /// Chooses a per-item cell template for a single alarm-list column, so one instance serves
    /// exactly one column.
    /// </summary>
    internal class AlarmColumnTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Stores the column property and the brush for each alarm state. The brushes are applied
        /// later as Setter values and SetValue arguments, so the constructor does no checking.
        /// </summary>
        public AlarmColumnTemplateSelector(System.ComponentModel.PropertyDescriptor property, HorizontalAlignment horizontalAlignment, System.Windows.Media.Brush newBrush,
            System.Windows.Media.Brush acknowledged2Brush, System.Windows.Media.Brush acknowledgedBrush, System.Windows.Media.Brush identifiedBrush, System.Windows.Media.Brush eventBrush)
        {
            _property = property;
            _horizontalAlignment = horizontalAlignment;
            _newBrush = newBrush;
            _acknowledged2Brush = acknowledged2Brush;
            _acknowledgedBrush = acknowledgedBrush;
            _identifiedBrush = identifiedBrush;
            _eventBrush = eventBrush;
        }
        /// <summary>
        /// Tests the item in a fixed order: IAlarmEvent, then IAlarm, then IUserEvent. An item that
        /// implements more than one interface takes the first matching branch. Returns null when no
        /// column property was given or the item matches none of these.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Without a column property there is no name to bind to, so no template is produced.
            if (_property == null)
                return null;
            DataTemplate template = null;
            DataTrigger trigger;
            // The column name chooses the source path. "Message", "Priority" and "Group" map to
            // the MessageString, PriorityInt and GroupString paths, and the time columns map to
            // their ...Date paths. Any other name is bound as it stands.
            string propertyName = _property.Name;


            // An alarm event wraps either an alarm or a user event. The alarm, when present, takes
            // precedence and gets the same styling as a plain IAlarm row.
            if (item is IAlarmEvent)
            {
                IAlarmEvent alarmEvent = item as IAlarmEvent;
                // Checked before Event, so an event that has both an Alarm and an Event is shown
                // with alarm colouring.
                if (alarmEvent.Alarm != null)
                {
                    template = new DataTemplate();
                    template.DataType = typeof(IAlarm);
                    FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
                    // Date columns wrap the project format into a composite format string. For
                    // example, a setting of "dd.MM.yyyy HH:mm:ss" gives "{0:dd.MM.yyyy HH:mm:ss}".
                    if (propertyName == "Message")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("MessageString") { Mode = BindingMode.OneWay });
                    else if (propertyName == "Priority")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("PriorityInt") { Mode = BindingMode.OneWay });
                    else if (propertyName == "Group")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay });
                    else if (propertyName == "StartTime")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("StartTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                    else if (propertyName == "ReturnTime")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("ReturnTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                    else if (propertyName == "AckTime")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding("AckTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                    else if (propertyName == "EventTime")
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                    else
                        textFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { Mode = BindingMode.OneWay });

                    // The first trigger object is reused for the ActiveState case unless the
                    // column is ReturnTime, which first needs its own extra trigger.
                    trigger = new DataTrigger();
                    // Hides the return time while the bound AlarmState.ValueInt equals 0. None of
                    // the later triggers set Visibility, so none of them can make the cell visible
                    // again while this one applies.
                    if (propertyName == "ReturnTime")
                    {
                        trigger.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                        trigger.Value = 0;
                        trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                        template.Triggers.Add(trigger);
                        trigger = new DataTrigger();
                    }
                    // While the alarm is Active it is drawn with the new-alarm brush, and a
                    // ReturnTime cell is also hidden because the alarm has not returned yet.
                    trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    trigger.Value = EnumAlarmState.Active;
                    if (propertyName == "ReturnTime")
                        trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                    trigger.Setters.Add(new Setter(Control.ForegroundProperty, _newBrush));
                    template.Triggers.Add(trigger);

                    // Active and acknowledged: drawn with the second acknowledged brush, and
                    // ReturnTime is hidden as in the Active case.
                    trigger = new DataTrigger();
                    trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    trigger.Value = EnumAlarmState.ActiveAck;
                    if (propertyName == "ReturnTime")
                        trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                    trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledged2Brush));
                    template.Triggers.Add(trigger);

                    // Returned but not acknowledged: drawn with the acknowledged brush, and
                    // ReturnTime stays visible.
                    trigger = new DataTrigger();
                    trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    trigger.Value = EnumAlarmState.ReturnedUnack;
                    trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledgedBrush));
                    template.Triggers.Add(trigger);

                    // Returned and acknowledged: the brush depends on the state the alarm passed
                    // through before it returned.
                    trigger = new DataTrigger();
                    trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    trigger.Value = EnumAlarmState.ReturnedAck;
                    // LastAlarmStateEnum is read once, while the template is being built. A later
                    // change to it does not swap the setter until a new template is selected.
                    if (alarmEvent.Alarm.LastAlarmStateEnum == EnumAlarmState.ActiveAck)
                        trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledgedBrush));
                    else
                        trigger.Setters.Add(new Setter(Control.ForegroundProperty, _identifiedBrush));
                    template.Triggers.Add(trigger);

                    // Alignment is set on the factory, so every TextBlock created from this
                    // template shares the column's alignment.
                    textFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, _horizontalAlignment);
                    template.VisualTree = textFactory;
                    return template;
                }
                // An alarm event with neither an alarm nor an event leaves template null, so the
                // cell gets no template.
                if (alarmEvent.Event == null)
                    return template;

                // User-event styling: the same path mapping without the alarm time columns, and no
                // triggers because events carry no alarm state.
                template = new DataTemplate();
                template.DataType = typeof(IUserEvent);
                FrameworkElementFactory eventFactory = new FrameworkElementFactory(typeof(TextBlock));
                if (propertyName == "Message")
                    eventFactory.SetBinding(TextBlock.TextProperty, new Binding("MessageString") { Mode = BindingMode.OneWay });
                else if (propertyName == "Priority")
                    eventFactory.SetBinding(TextBlock.TextProperty, new Binding("PriorityInt") { Mode = BindingMode.OneWay });
                else if (propertyName == "Group")
                    eventFactory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay });
                else if (propertyName == "EventTime")
                    eventFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                else
                    eventFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { Mode = BindingMode.OneWay });
                // Events get a single fixed colour set directly on the factory, not through
                // triggers.
                eventFactory.SetValue(TextBlock.ForegroundProperty, _eventBrush);
                eventFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, _horizontalAlignment);
                template.VisualTree = eventFactory;
                return template;
            }

            // Reached only for items that are not IAlarmEvent. The triggers and path mapping here
            // match the alarm-event branch, but the ReturnedAck colour is taken from the item
            // itself.
            if (item is IAlarm)
            {
                template = new DataTemplate();
                template.DataType = typeof(IAlarm);
                FrameworkElementFactory alarmFactory = new FrameworkElementFactory(typeof(TextBlock));
                // Unlike the alarm-event branch, there is no EventTime case here, so an
                // "EventTime" column falls through to a direct binding on that name.
                if (propertyName == "Message")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("MessageString") { Mode = BindingMode.OneWay });
                else if (propertyName == "Priority")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("PriorityInt") { Mode = BindingMode.OneWay });
                else if (propertyName == "StartTime")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("StartTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                else if (propertyName == "ReturnTime")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("ReturnTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                else if (propertyName == "AckTime")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("AckTimeDate") { StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", Mode = BindingMode.OneWay });
                else if (propertyName == "Group")
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                else
                    alarmFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { Mode = BindingMode.OneWay });

                // Same trigger sequence as the alarm-event branch. Active and ActiveAck hide
                // ReturnTime, and the returned states leave it visible.
                trigger = new DataTrigger();
                if (propertyName == "ReturnTime")
                {
                    trigger.Binding = new Binding("AlarmState.ValueInt") { Mode = BindingMode.OneWay };
                    trigger.Value = 0;
                    trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                    template.Triggers.Add(trigger);
                    trigger = new DataTrigger();
                }
                // Active uses the new-alarm brush, and for a ReturnTime column it also hides the
                // cell.
                trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                trigger.Value = EnumAlarmState.Active;
                if (propertyName == "ReturnTime")
                    trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                trigger.Setters.Add(new Setter(Control.ForegroundProperty, _newBrush));
                template.Triggers.Add(trigger);

                // ActiveAck uses the second acknowledged brush.
                trigger = new DataTrigger();
                trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                trigger.Value = EnumAlarmState.ActiveAck;
                if (propertyName == "ReturnTime")
                    trigger.Setters.Add(new Setter { Property = UIElement.VisibilityProperty, Value = Visibility.Hidden });
                trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledged2Brush));
                template.Triggers.Add(trigger);

                // ReturnedUnack uses the acknowledged brush.
                trigger = new DataTrigger();
                trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                trigger.Value = EnumAlarmState.ReturnedUnack;
                trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledgedBrush));
                template.Triggers.Add(trigger);

                trigger = new DataTrigger();
                trigger.Binding = new Binding("AlarmStateEnum") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                trigger.Value = EnumAlarmState.ReturnedAck;
                // The cast is valid because this block runs only when item is IAlarm. The previous
                // state chooses between the acknowledged brush and the identified brush.
                if (((IAlarm)item).LastAlarmStateEnum == EnumAlarmState.ActiveAck)
                    trigger.Setters.Add(new Setter(Control.ForegroundProperty, _acknowledgedBrush));
                else
                    trigger.Setters.Add(new Setter(Control.ForegroundProperty, _identifiedBrush));
                template.Triggers.Add(trigger);

                // The built TextBlock factory becomes the visual tree, and the finished template
                // is returned for this one item.
                alarmFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, _horizontalAlignment);
                template.VisualTree = alarmFactory;
                return template;
            }
            // Anything other than the three handled interfaces gets no template.
            if (!(item is IUserEvent)) return null;
            template = new DataTemplate();
            template.DataType = typeof(IUserEvent);
            FrameworkElementFactory userEventFactory = new FrameworkElementFactory(typeof(TextBlock));

            // Plain user events map only Message, Priority and Group. Time columns are bound by
            // their raw names, with no date format applied.
            if (propertyName == "Message")
                userEventFactory.SetBinding(TextBlock.TextProperty, new Binding("MessageString") { Mode = BindingMode.OneWay });
            else if (propertyName == "Priority")
                userEventFactory.SetBinding(TextBlock.TextProperty, new Binding("PriorityInt") { Mode = BindingMode.OneWay });
            else if (propertyName == "Group")
                userEventFactory.SetBinding(TextBlock.TextProperty, new Binding("GroupString") { Mode = BindingMode.OneWay });
            else
                userEventFactory.SetBinding(TextBlock.TextProperty, new Binding(propertyName) { Mode = BindingMode.OneWay });
            // Same fixed event colour and column alignment as for user events wrapped in an alarm
            // event.
            userEventFactory.SetValue(TextBlock.ForegroundProperty, _eventBrush);
            userEventFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, _horizontalAlignment);
            template.VisualTree = userEventFactory;
            return template;
        }
        /// <summary>
        /// Supplies the column name that drives every path and trigger choice. When it is null,
        /// SelectTemplate returns null for every item.
        /// </summary>
        private System.ComponentModel.PropertyDescriptor _property;
        /// <summary>
        /// Applied to every generated TextBlock, whatever the item type.
        /// </summary>
        private HorizontalAlignment _horizontalAlignment;
        /// <summary>
        /// Foreground for Active alarms.
        /// </summary>
        private object _newBrush;
        /// <summary>
        /// Foreground for ActiveAck alarms.
        /// </summary>
        private object _acknowledged2Brush;
        /// <summary>
        /// Foreground for ReturnedUnack alarms, and for ReturnedAck alarms whose previous state was
        /// ActiveAck.
        /// </summary>
        private object _acknowledgedBrush;
        /// <summary>
        /// Foreground for ReturnedAck alarms whose previous state was anything other than
        /// ActiveAck.
        /// </summary>
        private object _identifiedBrush;
        /// <summary>
        /// Single foreground for all user-event rows.
        /// </summary>
        private object _eventBrush;
    }
}
