/*
 * Helpers for a trend control that read the focus state of the start and end date pickers' inner
 * text boxes, push new start and end dates into the bound StartDate and EndDate properties unless
 * the user is typing in them, and add, update and remove pens. The inner text boxes are looked up
 * once in the visual tree and cached in fields, which all date helpers share. A pen added from the
 * dialog is registered, scaled, subscribed to the engine and given its SPC pens, in that order.
 */
using ConfigSuite;
using ConfigSuite.ConfigurationFile;
using Graphics.BaseObjects;
using Graphics.Dialogs;
using Graphics.Windows;
using LibVLCSharp.Shared;
using Microsoft.Win32;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Logica di interazione per TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl
    {
        private bool IsStartDateFocused()
        {
            bool focused = false;
            // Invoke blocks until the UI thread has run the lambda, so focused holds the real
            // answer when returned, even when called from another thread.
            Dispatcher.Invoke(() =>
            {
                // The inner TextBox is found once and cached; later calls reuse it.
                if (startDateTextBox == null && oStartDataTimePicker != null)
                    startDateTextBox = WPFHelpers.WPFHelper.FindVisualChild<TextBox>(oStartDataTimePicker);
                if (startDateTextBox != null)
                    focused = startDateTextBox.IsFocused;
            });
            return focused;
        }
        private bool IsEndDateFocused()
        {
            bool focused = false;
            Dispatcher.Invoke(() =>
            {
                if (endDateTextBox == null && oEndDataTimePicker != null)
                    endDateTextBox = WPFHelpers.WPFHelper.FindVisualChild<TextBox>(oEndDataTimePicker);
                if (endDateTextBox != null)
                    focused = endDateTextBox.IsFocused;
            });
            return focused;
        }

        /// <summary>
        /// Checking adds the SPC pen with the current thickness and line index; unchecking looks it
        /// up by tag and column, e.g. tag "T1" and column "UCL" give "T1_UCL", then removes it and
        /// passes it to RelinkSpcPen.
        /// </summary>
        private void EditSpcPen(Pena oPena, string sSpCol, bool bChecked)
        {
            if (bChecked)
            {
                AddSpcPen(oPena, sSpCol, SpcThickness, SpcLineIndex);
                return;
            }

            Pena spcPen = GetSpcPen(oPena, $"{oPena.Tag}_{sSpCol}");
            if (spcPen != null)
            {
                RemovePen(spcPen);
                RelinkSpcPen(oPena, spcPen);
            }
        }
        private void _editScaleAddedPen_Click(object sender, RoutedEventArgs e)
        {
            TrendPenaDlg scaleAddedPenaDlg = new TrendPenaDlg(new Pena(null), null, true, additionalPens, true);
            try
            {
                scaleAddedPenaDlg.Owner = WPFHelpers.WPFHelper.GetVisualParent<Window>(sender as Visual);
                if (scaleAddedPenaDlg.Owner != null)
                    scaleAddedPenaDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                scaleAddedPenaDlg.ShowDialog();
            }
            catch
            {
            }
            if (scaleAddedPenaDlg.DialogResult != true)
                return;
            // Tags are compared upper-cased, so a tag that matches an existing pen ignoring case
            // adds nothing.
            if (pens.FirstOrDefault(p => p.Tag.ToUpper() == scaleAddedPenaDlg.Edited.Tag.ToUpper()) != null)
                return;

            // The index is the position of the first Colors property whose value, read against
            // this control, has the same string form as PenColor; FindIndex gives -1 when none
            // matches.
            scaleAddedPenaDlg.Edited.PenColorValue = Enumerable.ToList(scaleAddedPenaDlg.Edited.Colors).FindIndex(oItem => oItem.GetValue(this, null).ToString().Equals((scaleAddedPenaDlg.Edited.PenColor).ToString()));
            scaleAddedPenaDlg.Edited.NumberOfDecimals = NumberOfDecimals;
            AddPen(scaleAddedPenaDlg.Edited);
            UpdateScaleAddedPen(scaleAddedPenaDlg.Edited);

            scaleAddedPenaDlg.Edited.Subscribe(engine, true);
            InitializeSpcPens(scaleAddedPenaDlg.Edited);
        }

        /// <summary>
        /// Same string-form comparison as above, for any property list and value.
        /// </summary>
        private int GetColorIndex(IEnumerable<PropertyInfo> colors, object value)
        {
            return Enumerable.ToList(colors).FindIndex(oProp => oProp.GetValue(this, null).ToString().Equals(value.ToString()));
        }

        private PropertyInfo GetPropertyByName(string name)
        {
            // Returns the first public property of this control with exactly that name, or null.
            return Enumerable.FirstOrDefault(GetType().GetProperties(), c => c.Name == name);
        }

        /// <summary>
        /// Both updates are queued with BeginInvoke and run later on the UI thread; each date is
        /// skipped while its text box has focus, so live updates do not overwrite what the user is
        /// typing.
        /// </summary>
        private void UpdateDateValues(DateTime startDate, DateTime endDate)
        {
            bool startFocused = false;
            Dispatcher.BeginInvoke(() =>
            {
                if (startDateTextBox == null)
                    startDateTextBox = WPFHelpers.WPFHelper.FindVisualChild<TextBox>(oStartDataTimePicker);
                if (startDateTextBox != null)
                    startFocused = startDateTextBox.IsFocused;
                if (!startFocused)
                {
                    this.startDate = startDate;
                    RaisePropertyChanged("StartDate");
                }
            });

            bool endFocused = false;
            Dispatcher.BeginInvoke(() =>
            {
                if (endDateTextBox == null)
                    endDateTextBox = WPFHelpers.WPFHelper.FindVisualChild<TextBox>(oEndDataTimePicker);
                if (endDateTextBox != null)
                    endFocused = endDateTextBox.IsFocused;
                if (!endFocused)
                {
                    currentEndDate = endDate;
                    RaisePropertyChanged("EndDate");
                }
            });
        }

        void FocusDateTimeTextbox(string name)
        {
            // Looks up the named element "{name}TextBox"; if none exists or it is not a TextBox,
            // nothing happens.
            TextBox textB = FindName($"{name}TextBox") as TextBox;
            if (textB != null)
            {
                textB.Focus();
                // SelectAll is queued to run after the Focus call, rather than inside it.
                Dispatcher.BeginInvoke(() => {
                    textB.SelectAll();
                });
            }
        }
    }
}
