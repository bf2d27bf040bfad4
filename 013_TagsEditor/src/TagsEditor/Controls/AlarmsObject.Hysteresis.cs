/*
 * Handles the alarms control's hysteresis edit button. It opens a HysteresisConfig dialog over the
 * current Items. On OK, it copies each returned row's four hysteresis strings onto the alarm with
 * the same tag name, and sets the enabled flag of every limit whose string isn't "0". The edits
 * are bracketed by undoRedoHandler calls.
 */
using AlarmsEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Serialization;
using Kernel;
using Kernel.Tag;
using System.Xml.Linq;
using WPFHelpers;
using static Kernel.Tag.TagManager;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {

        private void EditHysteresisClick(object sender, RoutedEventArgs e)
        {
            var dlg = new HysteresisConfig(Items);
            // ShowDialog returns a nullable bool, and only true counts as confirmation, so
            // cancelling or closing leaves Items unchanged.
            var dr = dlg.ShowDialog();
            if (dr.HasValue && dr.Value)
            {
                // Invoked with true before the first change and false after the last, framing all
                // edits of this click.
                if (undoRedoHandler != null)
                    undoRedoHandler.Invoke(true);
                foreach (var item in dlg.Items)
                {
                    // Rows are matched by TagName, and the first alarm wins on duplicates. Dialog
                    // rows with no matching alarm are skipped.
                    var alarm = Items.FirstOrDefault(i => i.TagName == item.TagName);
                    if (alarm == null)
                        continue;

                    // Enable every limit that has a hysteresis
                    if (item.LoLoHysteresis != "0")
                        alarm.LoLoIsEnabled = true;
                    if (item.LoHysteresis != "0")
                        alarm.LoIsEnabled = true;
                    if (item.HiHysteresis != "0")
                        alarm.HiIsEnabled = true;
                    if (item.HiHiHysteresis != "0")
                        alarm.HiHiIsEnabled = true;

                    // The values are copied even when they are "0", so a zero overwrites the old
                    // hysteresis while the limit's enabled flag stays as it was.
                    alarm.LoLoHysteresis = item.LoLoHysteresis;
                    alarm.LoHysteresis = item.LoHysteresis;
                    alarm.HiHysteresis = item.HiHysteresis;
                    alarm.HiHiHysteresis = item.HiHiHysteresis;
                }
                if (undoRedoHandler != null)
                    undoRedoHandler.Invoke(false);
            }
        }
    }
}
