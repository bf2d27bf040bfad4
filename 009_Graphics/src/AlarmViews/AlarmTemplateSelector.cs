/*
 * Builds a WPF DataTemplate for one column of an alarm or event list, picked per item. Each
 * template holds a single TextBlock whose Text is bound to the property named by the stored
 * descriptor and whose alignment is the stored one. For alarms, data triggers on the alarm state
 * set its foreground from the brushes passed to the constructor. For user events, the foreground
 * is fixed. SelectTemplate builds a new template on every call and handles three kinds of item: an
 * IAlarmEvent wrapper holding either an Alarm or an Event, a bare IAlarm, and a bare IUserEvent.
 */
namespace AlarmViews
{
    internal class AlarmTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Held as object, although the constructor takes a PropertyDescriptor. Only its Name is
        /// read, after a cast to MemberDescriptor. If it is null, SelectTemplate returns null for
        /// every item.
        /// </summary>
        private object propertyDescriptor;
        private System.Windows.HorizontalAlignment horizontalAlignment;
        /// <summary>
        /// The brushes go unchanged into Setter and SetValue calls. activeBrush colours Active,
        /// resetBrush colours ActiveAck, and inactiveBrush colours ReturnedUnack. For ReturnedAck,
        /// inactiveBrush or acknowledgedBrush is chosen when the template is built.
        /// </summary>
        private object activeBrush;
        private object resetBrush;
        private object inactiveBrush;
        private object acknowledgedBrush;
        /// <summary>
        /// The only foreground given to user-event templates, applied directly rather than through
        /// triggers.
        /// </summary>
        private object eventBrush;

        /// <summary>
        /// Only stores its arguments. Nothing is checked, so null brushes or a null descriptor
        /// reach SelectTemplate as they are.
        /// </summary>
        public AlarmTemplateSelector(System.ComponentModel.PropertyDescriptor propertyDescriptor, System.Windows.HorizontalAlignment horizontalAlignment, System.Windows.Media.Brush activeBrush, System.Windows.Media.Brush resetBrush, System.Windows.Media.Brush inactiveBrush, System.Windows.Media.Brush acknowledgedBrush, System.Windows.Media.Brush eventBrush)
        {
            this.propertyDescriptor = propertyDescriptor;
            this.horizontalAlignment = horizontalAlignment;
            this.activeBrush = activeBrush;
            this.resetBrush = resetBrush;
            this.inactiveBrush = inactiveBrush;
            this.acknowledgedBrush = acknowledgedBrush;
            this.eventBrush = eventBrush;
        }

        /// <summary>
        /// Tests the item's type in a fixed order: the IAlarmEvent wrapper, then IAlarm, then
        /// IUserEvent. It returns a fresh template or null. The selected template is not cached, so
        /// the date format and the ReturnedAck colour are read anew each time a template is built.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Without a descriptor there is no property name to bind, so no template is produced.
            if (propertyDescriptor == null)
            {
                return null;
            }
            System.Windows.DataTemplate dataTemplate = null;
            // The wrapper's Alarm is tested before its Event, so a wrapper that has both is shown
            // as an alarm.
            if (item is Graphics.Objects.Properties.IAlarmEvent)
            {
                if (((Graphics.Objects.Properties.IAlarmEvent)item).Alarm is not null)
                {
                    dataTemplate = new System.Windows.DataTemplate();
                    // DataType is informational here, because the selector supplies the template
                    // directly. Binding paths resolve against the TextBlock's data context.
                    dataTemplate.DataType = typeof(Kernel.Alarm.IAlarm);
                    System.Windows.FrameworkElementFactory frameworkElementFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                    // The descriptor name chooses the binding path. Several names map to a
                    // differently named source property, for example "Priority" binds PriorityInt
                    // and "Message" binds MessageString.
                    string propertyName = ((System.ComponentModel.MemberDescriptor)propertyDescriptor).Name;
                    if (propertyName == "Message")
                    {
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("MessageString") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "Priority")
                    {
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("PriorityInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "Group")
                    {
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("GroupString") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "StartTime")
                    {
                        // The StringFormat is composed as "{0:" + format + "}", so a format such
                        // as yyyy-MM-dd HH:mm becomes {0:yyyy-MM-dd HH:mm}. The project setting is
                        // read now, so a later change of the setting affects only templates built
                        // after it.
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("StartTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                    }
                    else if (propertyName == "ReturnTime")
                    {
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("ReturnTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                    }
                    else if (propertyName == "AckTime")
                    {
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("AckTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                    }
                    else if (propertyName == "EventTime")
                    {
                        // EventTime keeps its own name as the path. It binds TwoWay with
                        // SourceUpdated notification and uses the same project date format.
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.TwoWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", NotifyOnSourceUpdated = true });
                    }
                    else
                    {
                        // Any other name binds directly to a property of that name. If the data
                        // context has no such property, the WPF binding fails without an exception
                        // and the text stays empty.
                        frameworkElementFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    // The triggers are added in a fixed order and each one tests a single value,
                    // so at most one state trigger matches at a time. The ReturnTime visibility
                    // trigger can match together with them.
                    System.Windows.DataTrigger dataTrigger = new System.Windows.DataTrigger();
                    // A ReturnTime cell gets an extra trigger that hides it when
                    // AlarmState.ValueInt equals 0. A new trigger object is then taken so the
                    // state triggers do not overwrite this one's binding.
                    if (propertyName == "ReturnTime")
                    {
                        dataTrigger.Binding = new System.Windows.Data.Binding("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                        dataTrigger.Value = 0;
                        dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                        dataTemplate.Triggers.Add(dataTrigger);
                        // Without this reassignment, the next line would rebind the trigger
                        // already added to the template, and the ValueInt test would be lost.
                        dataTrigger = new System.Windows.DataTrigger();
                    }
                    dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    // Active uses activeBrush. For a ReturnTime cell it is also hidden, and so is
                    // ActiveAck below. The return time is therefore visible only in the returned
                    // states, unless the ValueInt trigger hides it.
                    dataTrigger.Value = Kernel.Alarm.EnumAlarmState.Active;
                    if (propertyName == "ReturnTime")
                    {
                        dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                    }
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, activeBrush));
                    dataTemplate.Triggers.Add(dataTrigger);
                    dataTrigger = new System.Windows.DataTrigger();
                    dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    // ActiveAck uses resetBrush.
                    dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ActiveAck;
                    if (propertyName == "ReturnTime")
                    {
                        dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                    }
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, resetBrush));
                    dataTemplate.Triggers.Add(dataTrigger);
                    dataTrigger = new System.Windows.DataTrigger();
                    dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    // ReturnedUnack uses inactiveBrush and never hides the ReturnTime cell.
                    dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ReturnedUnack;
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, inactiveBrush));
                    dataTemplate.Triggers.Add(dataTrigger);
                    dataTrigger = new System.Windows.DataTrigger();
                    dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                    dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ReturnedAck;
                    // The ReturnedAck colour is fixed here from LastAlarmStateEnum as it stands at
                    // build time. If the last state was ActiveAck, a ReturnedAck row shows
                    // inactiveBrush; otherwise it shows acknowledgedBrush. A later change of
                    // LastAlarmStateEnum does not change this template.
                    if (((Graphics.Objects.Properties.IAlarmEvent)item).Alarm.LastAlarmStateEnum == Kernel.Alarm.EnumAlarmState.ActiveAck)
                    {
                        dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, inactiveBrush));
                    }
                    else
                    {
                        dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, acknowledgedBrush));
                    }
                    dataTemplate.Triggers.Add(dataTrigger);
                    // Alignment is set on the factory, so every TextBlock created from this
                    // template carries it.
                    frameworkElementFactory.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, horizontalAlignment);
                    // The TextBlock factory becomes the template's root. The template is returned
                    // without being added to any resource.
                    dataTemplate.VisualTree = frameworkElementFactory;
                    return dataTemplate;
                }
                else if (((Graphics.Objects.Properties.IAlarmEvent)item).Event is not null)
                {
                    dataTemplate = new System.Windows.DataTemplate();
                    dataTemplate.DataType = typeof(Kernel.Alarm.IUserEvent);
                    System.Windows.FrameworkElementFactory frameworkElementFactory2 = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                    string propertyName = ((System.ComponentModel.MemberDescriptor)propertyDescriptor).Name;
                    if (propertyName == "Message")
                    {
                        frameworkElementFactory2.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("MessageString") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "Priority")
                    {
                        frameworkElementFactory2.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("PriorityInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "Group")
                    {
                        frameworkElementFactory2.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("GroupString") { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    else if (propertyName == "EventTime")
                    {
                        // The wrapper event branch formats EventTime with the project date format.
                        // The bare IUserEvent branch below does not.
                        frameworkElementFactory2.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.TwoWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}", NotifyOnSourceUpdated = true });
                    }
                    else
                    {
                        frameworkElementFactory2.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.OneWay });
                    }
                    // The foreground is set once with eventBrush, and no trigger overrides it.
                    frameworkElementFactory2.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, eventBrush);
                    frameworkElementFactory2.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, horizontalAlignment);
                    dataTemplate.VisualTree = frameworkElementFactory2;
                    return dataTemplate;
                }
                // A wrapper that holds neither an Alarm nor an Event yields no template.
                return null;
            }
            else if (item is Kernel.Alarm.IAlarm)
            {
                dataTemplate = new System.Windows.DataTemplate();
                dataTemplate.DataType = typeof(Kernel.Alarm.IAlarm);
                System.Windows.FrameworkElementFactory frameworkElementFactory3 = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                // The same name-to-path mapping as the wrapper branch, checked in a different
                // order; since each name matches only one case, the order does not change the
                // result.
                string propertyName = ((System.ComponentModel.MemberDescriptor)propertyDescriptor).Name;
                if (propertyName == "Message")
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("MessageString") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propertyName == "Priority")
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("PriorityInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propertyName == "StartTime")
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("StartTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                }
                else if (propertyName == "ReturnTime")
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("ReturnTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                }
                else if (propertyName == "AckTime")
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("AckTimeDate") { Mode = System.Windows.Data.BindingMode.OneWay, StringFormat = "{0:" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator + "}" });
                }
                else if (propertyName == "Group")
                {
                    // Group binds GroupString TwoWay with SourceUpdated notification, while the
                    // other branches bind it OneWay.
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("GroupString") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true });
                }
                else
                {
                    frameworkElementFactory3.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                // The same ReturnTime visibility trigger as in the wrapper branch, followed by a
                // fresh trigger for the Active state.
                System.Windows.DataTrigger dataTrigger = new System.Windows.DataTrigger();
                if (propertyName == "ReturnTime")
                {
                    dataTrigger.Binding = new System.Windows.Data.Binding("AlarmState.ValueInt") { Mode = System.Windows.Data.BindingMode.OneWay };
                    dataTrigger.Value = 0;
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                    dataTemplate.Triggers.Add(dataTrigger);
                    dataTrigger = new System.Windows.DataTrigger();
                }
                dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                dataTrigger.Value = Kernel.Alarm.EnumAlarmState.Active;
                if (propertyName == "ReturnTime")
                {
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                }
                dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, activeBrush));
                dataTemplate.Triggers.Add(dataTrigger);
                dataTrigger = new System.Windows.DataTrigger();
                dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ActiveAck;
                // As in the wrapper branch, a ReturnTime cell is hidden while ActiveAck is in
                // effect.
                if (propertyName == "ReturnTime")
                {
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.UIElement.VisibilityProperty, System.Windows.Visibility.Hidden));
                }
                dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, resetBrush));
                dataTemplate.Triggers.Add(dataTrigger);
                dataTrigger = new System.Windows.DataTrigger();
                dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ReturnedUnack;
                dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, inactiveBrush));
                dataTemplate.Triggers.Add(dataTrigger);
                dataTrigger = new System.Windows.DataTrigger();
                dataTrigger.Binding = new System.Windows.Data.Binding("AlarmStateEnum") { Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnSourceUpdated = true };
                dataTrigger.Value = Kernel.Alarm.EnumAlarmState.ReturnedAck;
                // Here LastAlarmStateEnum is read from the item itself instead of from a wrapper.
                // The ReturnedAck colour is still frozen at build time.
                if (((Kernel.Alarm.IAlarm)item).LastAlarmStateEnum == Kernel.Alarm.EnumAlarmState.ActiveAck)
                {
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, inactiveBrush));
                }
                else
                {
                    dataTrigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.TextBlock.ForegroundProperty, acknowledgedBrush));
                }
                dataTemplate.Triggers.Add(dataTrigger);
                frameworkElementFactory3.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, horizontalAlignment);
                dataTemplate.VisualTree = frameworkElementFactory3;
                return dataTemplate;
            }
            else if (item is Kernel.Alarm.IUserEvent)
            {
                dataTemplate = new System.Windows.DataTemplate();
                dataTemplate.DataType = typeof(Kernel.Alarm.IUserEvent);
                System.Windows.FrameworkElementFactory frameworkElementFactory4 = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                string propertyName = ((System.ComponentModel.MemberDescriptor)propertyDescriptor).Name;
                if (propertyName == "Message")
                {
                    frameworkElementFactory4.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("MessageString") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propertyName == "Priority")
                {
                    frameworkElementFactory4.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("PriorityInt") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else if (propertyName == "Group")
                {
                    frameworkElementFactory4.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("GroupString") { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                else
                {
                    frameworkElementFactory4.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.OneWay });
                }
                // A fixed eventBrush foreground, as for a wrapped event, with no state triggers.
                frameworkElementFactory4.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, eventBrush);
                frameworkElementFactory4.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, horizontalAlignment);
                dataTemplate.VisualTree = frameworkElementFactory4;
                return dataTemplate;
            }
            // Reached only for an item of none of the three handled types, when dataTemplate is
            // still null, so null is returned.
            return dataTemplate;
        }
    }
}
