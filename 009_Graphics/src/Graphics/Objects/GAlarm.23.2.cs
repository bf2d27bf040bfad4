/*
 * Brings a deserialized GAlarm into a consistent state. Members that are absent from the stream
 * get default objects. Five standalone settings are moved into the single alarm configuration
 * object and then released. Every brush property is then set to show its opacity editor and hide
 * its image and dynamic options, and brush visibility is refreshed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// The OnDeserialized attribute makes the serializer call this once all fields are
        /// restored, so the null checks below cover members the stored object did not contain.
        /// </summary>
        [OnDeserialized]
        void InitializeAfterDeserialize(System.Runtime.Serialization.StreamingContext context)
        {
            // The grid index property is re-enabled and relabelled on every load, whatever state
            // was stored.
            if (this.selectedGridIndex != null)
            {
                this.selectedGridIndex.IsEnabled = true;
                this.selectedGridIndex.PropertyName = "Selected Grid Index";
            }

            if (this.showGridLines == null)
            {
                this.showGridLines = new GPropBool();
            }

            if (this.font == null)
            {
                this.font = new GFont();
            }

            // The configuration must exist before the blocks below call SetValue on it, so this
            // check has to stay ahead of them.
            if (this.alarmConfiguration == null)
            {
                this.alarmConfiguration = new GAlarmPropertiesConfiguration();
            }

            // Each standalone setting, when present, is copied into the configuration under a
            // fixed key, then disposed and set to null, which leaves the configuration as its only
            // holder. The same pattern repeats for the grid, tag, date and filter settings.
            if (this.alarmType != null)
            {
                this.alarmConfiguration.SetValue(this.alarmType, "AlarmType");
                this.alarmType.Dispose();
                this.alarmType = null;
            }

            if (this.configEditor != null)
            {
                this.alarmConfiguration.SetValue(this.configEditor, "GridConfig");
                this.configEditor.Dispose();
                this.configEditor = null;
            }

            if (this.alarmTags != null)
            {
                this.alarmConfiguration.SetValue(this.alarmTags, "TagConfig");
                this.alarmTags.Dispose();
                this.alarmTags = null;
            }

            if (this.alarmDates != null)
            {
                this.alarmConfiguration.SetValue(this.alarmDates, "AlarmDates");
                this.alarmDates.Dispose();
                this.alarmDates = null;
            }

            if (this.eventsFilter != null)
            {
                this.alarmConfiguration.SetValue(this.eventsFilter, "EventsFilter");
                this.eventsFilter.Dispose();
                this.eventsFilter = null;
            }

            if (this.background == null)
            {
                this.background = new GPropBrush();
            }

            if (this.headerBackground == null)
            {
                this.headerBackground = new GPropBrush();
            }

            if (this.headerForeground == null)
            {
                this.headerForeground = new GPropBrush();
            }

            if(this.alarmServiceClient == null)
            {
                this.alarmServiceClient = new Kernel.Clients.AlarmServiceClients();
            }

            // A newly created esign configuration starts with HasEsign off.
            if (this.esign == null)
            {
                this.esign = new GEsignConfig();
                this.esign.HasEsign = false;
            }

            // The font is never null at this point, because it was created above if missing. A
            // size of 0 counts as unset, so a stored font with size 0 loads with size 12.
            if (this.font != null && this.font.Size == 0)
            {
                this.font.Size = 12;
            }

            // The default order combo holds Date at index 0 and Priority at index 1, with Date
            // selected.
            if(this.order == null)
            {
                this.order = new GPropCombo();

                this.order.Options.Add(AlarmOrder.Date.ToString());
                this.order.Options.Add(AlarmOrder.Priority.ToString());
                this.order.SelectedIndex = 0;
            }

            // These ten brush fields are used without null checks. Background, headerBackground
            // and headerForeground were created above if missing, but the other seven must already
            // have been restored from the stream.
            this.lineStyle.OpacityVisibility = Visibility.Visible;
            this.selectedLineStyle.OpacityVisibility = Visibility.Visible;
            this.alternatedLineStyle.OpacityVisibility = Visibility.Visible;
            this.background.OpacityVisibility = Visibility.Visible;
            this.headerBackground.OpacityVisibility = Visibility.Visible;
            this.headerForeground.OpacityVisibility = Visibility.Visible;
            this.activeAckBrush.OpacityVisibility = Visibility.Visible;
            this.activeUnackBrush.OpacityVisibility = Visibility.Visible;
            this.returnedUnackBrush.OpacityVisibility = Visibility.Visible;
            this.eventBrush.OpacityVisibility = Visibility.Visible;

            // Image and dynamic options are hidden for the same ten brushes.
            this.lineStyle.ShowImage = Visibility.Collapsed;
            this.selectedLineStyle.ShowImage = Visibility.Collapsed;
            this.alternatedLineStyle.ShowImage = Visibility.Collapsed;
            this.background.ShowImage = Visibility.Collapsed;
            this.headerBackground.ShowImage = Visibility.Collapsed;
            this.headerForeground.ShowImage = Visibility.Collapsed;
            this.activeAckBrush.ShowImage = Visibility.Collapsed;
            this.activeUnackBrush.ShowImage = Visibility.Collapsed;
            this.returnedUnackBrush.ShowImage = Visibility.Collapsed;
            this.eventBrush.ShowImage = Visibility.Collapsed;

            this.lineStyle.ShowDynamic = Visibility.Collapsed;
            this.selectedLineStyle.ShowDynamic = Visibility.Collapsed;
            this.alternatedLineStyle.ShowDynamic = Visibility.Collapsed;
            this.background.ShowDynamic = Visibility.Collapsed;
            this.headerBackground.ShowDynamic = Visibility.Collapsed;
            this.headerForeground.ShowDynamic = Visibility.Collapsed;
            this.activeAckBrush.ShowDynamic = Visibility.Collapsed;
            this.activeUnackBrush.ShowDynamic = Visibility.Collapsed;
            this.returnedUnackBrush.ShowDynamic = Visibility.Collapsed;
            this.eventBrush.ShowDynamic = Visibility.Collapsed;

            // This runs only after all the flags above are set.
            this.UpdateBrushVisibility();

            // Auto scroll defaults to on, unlike showGridLines, which gets a plain GPropBool.
            if (this.autoScroll == null)
            {
                this.autoScroll = new GPropBool() { Value = true };
            }
        }
    }
}
