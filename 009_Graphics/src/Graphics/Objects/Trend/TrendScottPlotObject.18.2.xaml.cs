/*
 * Partial section of a WPF trend control that adds pens from a dialog, shows or hides SPC lines
 * for a pen, copies date picker values into the start and end dates, and formats cursor readouts.
 * The date handlers and focus checks share lazily cached picker text boxes. Pens added through the
 * dialog join the shared pens collection and are subscribed to engine. The cursor formatter
 * creates one exponent converter on first use and reuses it.
 */
using System;
using System.Linq;
using WPFHelpers;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using WPFHelpers.Converters;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {

    #region openContextMenu

    /// <summary>
    /// Shows a modal pen dialog for a new blank pen, owned by the window that contains state when
    /// state is a Visual; errors from showing it are swallowed.
    /// </summary>
    private void openContextMenu(object state)
    {
      var oPenaMenu = new Graphics.Dialogs.TrendPenaDlg(new Pena(null), null, true, additionalPenNames, true);
      try
      {
        oPenaMenu.Owner = WPFHelper.GetVisualParent<Window>(state as Visual);

        if (oPenaMenu.Owner != null)
        {
          oPenaMenu.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        oPenaMenu.ShowDialog();
      }
      catch
      {
        // ignored
      }
      // Only an explicit true result goes on, so closing or cancelling the dialog, or a failure to
      // show it, adds nothing.
      var looad = oPenaMenu.DialogResult;
      if (looad != true)
      {
        return;
      }

      // Tags are compared by ToUpper, so "temp1" counts as a duplicate of "TEMP1" and the new pen
      // is dropped.
      if (pens.FirstOrDefault(p => p.Tag.ToUpper() == oPenaMenu.Edited.Tag.ToUpper()) != null)
      {
        return;
      }

      // Stores the index in Colors of the entry whose value text matches PenColor, or -1 when none
      // matches.
      oPenaMenu.Edited.PenColorValue = oPenaMenu.Edited.Colors.ToList().FindIndex(oItem => oItem.GetValue(this, null).ToString().Equals(oPenaMenu.Edited.PenColor.ToString()));
      oPenaMenu.Edited.NumberOfDecimals = NumberOfDecimals;
      AddPen(oPenaMenu.Edited);
      UpdateScaleAddedPen(oPenaMenu.Edited);
      oPenaMenu.Edited.Subscribe(engine, true);
      InitializeSpcPens(oPenaMenu.Edited);
    }

    #endregion

    #region updateShowingValues

    private void updateShowingValues(Pena p, string spcValue, bool isReplacing)
    {
      // Replacing adds the SPC line; otherwise the pen tagged "<Tag>_<spcValue>" is looked up,
      // e.g. "P1_UCL" for tag "P1" and value "UCL", then removed and passed to LinkSpc.
      if (isReplacing)
      {
        AddSpcPen(p, spcValue, SpcThickness, SpcLineIndex);
        return;
      }
      var tmp = GetSpcPen(p, $"{p.Tag}_{spcValue}");
      // Does nothing when no such SPC pen exists.
      if (tmp == null) return;

      RemovePen(tmp);
      LinkSpc(p, tmp);
    }

    #endregion


    #region calendaFocusEvents



        #region initiateTimeComponent

        private void OnEndDatePickerLoaded(DateTime endDate2)
        {
          if (endDateTextBox == null)
            endDateTextBox = WPFHelper.FindVisualChild<TextBox>(oEndDataTimePicker);
          var isTextBoxFocused = false;
          if (endDateTextBox != null)
            isTextBoxFocused = endDateTextBox.IsFocused;
          // Leaves the date alone while its text box has focus, so text being typed is not
          // overwritten.
          if (isTextBoxFocused) return;
          endDate = endDate2;
          RaisePropertyChanged("EndDate");
        }

        /// <summary>
        /// Returns whether the start text box has focus, or false when it cannot be found.
        /// </summary>
        private bool OnStartTextBoxLostFocus()
        {
          if (startDateTextBox == null && oStartDataTimePicker != null)
          {
            startDateTextBox = WPFHelper.FindVisualChild<TextBox>(oStartDataTimePicker);
          }
          if (startDateTextBox == null) return false;
          return startDateTextBox.IsFocused;
        }
        private bool OnEndTextBoxLostFocus()
        {
          if (endDateTextBox == null && oEndDataTimePicker != null)
          {
            endDateTextBox = WPFHelper.FindVisualChild<TextBox>(oEndDataTimePicker);
          }
          if (endDateTextBox == null) return false;
          return endDateTextBox.IsFocused;
        }
        private void OnStartDatePickerLoaded(DateTime startDate2)
        {
          if (startDateTextBox == null)
            startDateTextBox = WPFHelper.FindVisualChild<TextBox>(oStartDataTimePicker);
          var isTextBoxFocused = false;
          if (startDateTextBox != null)
            isTextBoxFocused = startDateTextBox.IsFocused;
          if (isTextBoxFocused) return;
          startDate = startDate2;
          RaisePropertyChanged("StartDate");
        }

        #endregion

    #endregion

        private static void SelectAllText(TextBox editor)
        {
          editor.SelectAll();
        }

        private void updateCursor(Pena p)
        {
          if (p.CursorValue.HasValue)
          {
            if (p.IsFloat)
            {
              if (exponentConverter == null)
                exponentConverter = new ExponentialToDoubleConverter();
              // Float pens are formatted with NumberOfDecimals as the converter parameter and the
              // current thread culture; a null result gives an empty string.
              var v = exponentConverter.Convert(p.CursorValue, typeof(double), p.NumberOfDecimals, Thread.CurrentThread.CurrentCulture);
              p.CursorValueString = v == null ? "" : v.ToString();
            }
            else p.CursorValueString = p.CursorValue.ToString();
          }
          else p.CursorValueString = "";
        }
        
  }
}
