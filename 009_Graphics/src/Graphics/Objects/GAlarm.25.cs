/*
 * After deserialization, fills in defaults for any fields still null and reapplies fixed display
 * flags to the row, background, header and alarm-state brushes. It moves five standalone edit
 * properties into the alarmConfiguration store under named keys, then disposes and clears them. It
 * rebuilds the sort-order options while keeping the stored choice. It calls ShouldShowAlarmBrushes
 * last, once everything it may read is in place.
 */
using System;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using Kernel.Clients;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// The serializer calls this after it has filled the fields, so each null check below
        /// covers stored data that lacked that field.
        /// </summary>
        [OnDeserialized]
        void RestoreAfterDeserialize(StreamingContext c)
        {
            // A missing auto-scroll setting starts switched on.
            if (autoScrollProp == null)
                autoScrollProp = new GPropBool { Value = true };
            if (alarmServiceClient == null)
                alarmServiceClient = new AlarmServiceClients();
            // A missing e-signature configuration starts with e-signature turned off.
            if (esignConfig is null)
                esignConfig = new GEsignConfig() { HasEsign = false };
            // GEsignConfig has no Esign part (GAlarm.23.2.cs sets only the font's default size here).
            {
                if (gFont != null && gFont.Size == 0)
                    gFont.Size = 12;
            }

            // This must exist before the migration blocks below, which all write into it.
            if (alarmConfiguration == null)
                alarmConfiguration = new();
            // Each edit property is copied into alarmConfiguration under a fixed key, then
            // disposed and set to null. A later save stores null, so later loads skip the block.
            if (alarmDatesEdit != null)
            {
                alarmConfiguration.SetValue(alarmDatesEdit, "AlarmDates");
                alarmDatesEdit.Dispose();
                alarmDatesEdit = null;
            }
            if (alarmTypeCombo != null)
            {
                alarmConfiguration.SetValue(alarmTypeCombo, "AlarmType");
                alarmTypeCombo.Dispose();
                alarmTypeCombo = null;
            }

            if (configEdit != null)
            {
                alarmConfiguration.SetValue(configEdit, "GridConfig");
                configEdit.Dispose();
                configEdit = null;
            }

            if (alarmTagsEdit != null)
            {
                alarmConfiguration.SetValue(alarmTagsEdit, "TagConfig");
                alarmTagsEdit.Dispose();
                alarmTagsEdit = null;
            }


            if (eventsFilterEdit != null)
            {
                alarmConfiguration.SetValue(eventsFilterEdit, "EventsFilter");
                eventsFilterEdit.Dispose();
                eventsFilterEdit = null;
            }

            // ShowImage and ShowDynamic are set on every load, not only for new brushes, so they
            // override whatever values were stored.
            if (lineStyleBrush == null)
                lineStyleBrush = new GPropBrush();
            lineStyleBrush.ShowImage = System.Windows.Visibility.Hidden;
            lineStyleBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (alternatedLineStyleBrush == null)
                alternatedLineStyleBrush = new();
            alternatedLineStyleBrush.ShowImage = System.Windows.Visibility.Hidden;
            alternatedLineStyleBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (selectedLineStyleBrush == null)
                selectedLineStyleBrush = new();
            selectedLineStyleBrush.ShowImage = System.Windows.Visibility.Hidden;
            selectedLineStyleBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (backgroundBrush == null)
                backgroundBrush = new();
            backgroundBrush.ShowImage = System.Windows.Visibility.Hidden;
            backgroundBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (headerBackgroundBrush == null)
                headerBackgroundBrush = new();
            headerBackgroundBrush.ShowImage = System.Windows.Visibility.Hidden;
            headerBackgroundBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (headerForegroundBrush == null)
                headerForegroundBrush = new();
            headerForegroundBrush.ShowImage = System.Windows.Visibility.Hidden;
            headerForegroundBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            // Being enabled and having its display name are also reapplied after every load.
            if (selectedGridIndexExpr == null)
                selectedGridIndexExpr = new();
            selectedGridIndexExpr.IsEnabled = true;
            selectedGridIndexExpr.PropertyName = "Selected Grid Index";

            // The alarm-state brushes also turn OpacityVisibility on. The event brush below leaves
            // it as loaded.
            if (activeUnackBrush == null)
                activeUnackBrush = new();
            activeUnackBrush.ShowImage = System.Windows.Visibility.Hidden;
            activeUnackBrush.ShowDynamic = System.Windows.Visibility.Collapsed;
            activeUnackBrush.OpacityVisibility = System.Windows.Visibility.Visible;

            if (activeAckBrush == null)
                activeAckBrush = new();
            activeAckBrush.ShowImage = System.Windows.Visibility.Hidden;
            activeAckBrush.ShowDynamic = System.Windows.Visibility.Collapsed;
            activeAckBrush.OpacityVisibility = System.Windows.Visibility.Visible;

            if (returnedUnackBrush == null)
                returnedUnackBrush = new();
            returnedUnackBrush.ShowImage = System.Windows.Visibility.Hidden;
            returnedUnackBrush.ShowDynamic = System.Windows.Visibility.Collapsed;
            returnedUnackBrush.OpacityVisibility = System.Windows.Visibility.Visible;

            if (eventBrush == null)
                eventBrush = new();
            eventBrush.ShowImage = System.Windows.Visibility.Hidden;
            eventBrush.ShowDynamic = System.Windows.Visibility.Collapsed;

            if (showGridLinesProp == null)
                showGridLinesProp = new();

            // A null font gets a new GFont whose size is left at that type's default. An existing
            // font of size 0 gets 12.
            if (gFont == null)
                gFont = new();
            else
                if (gFont.Size == 0)
                gFont.Size = 12;

            // Zero stays the index when there is no stored combo.
            int storedOrderIndex = 0;
            if (orderCombo == null)
                orderCombo = new GPropCombo();
            else
            {
                // The index is read before Clear because the option list is rebuilt from scratch.
                storedOrderIndex = orderCombo.SelectedIndex;
                orderCombo.Options.Clear();
            }
            // The options are added in a fixed order, so indexes mean Date = 0 and Priority = 1.
            // For example, a stored 1 restores Priority, and a stored 5 falls back to 0.
            orderCombo.Options.Add(AlarmOrder.Date.ToString());
            orderCombo.Options.Add(AlarmOrder.Priority.ToString());
            // After every load the stored sort order is kept; a new or out-of-range index starts at
            // the first option, Date.
            orderCombo.SelectedIndex = storedOrderIndex >= 0 && storedOrderIndex < orderCombo.Options.Count ? storedOrderIndex : 0;

            // Runs only after every field above has been restored, so it sees none of them null.
            ShouldShowAlarmBrushes();
        }
    }
}
