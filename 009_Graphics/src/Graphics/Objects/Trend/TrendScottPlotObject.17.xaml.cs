using ConfigSuite.ProjectSettings;
using Graphics.Helpers;
using Microsoft.Research.DynamicDataDisplay;
using ScottPlot;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics.Objects.Trend
{
	/// <summary>
	/// Interaction logic for TrendScottPlotObject.xaml
	/// </summary>
	public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
	{
#if false // repeat of TrendScottPlotObject.12.2.xaml.cs
		public DateTime EndDate
		{
			get
			{
				return currentEndDate;
			}
			set
			{
				if (currentEndDate == value)
					return;

				// While paused, the new end is only stored in endTime. The shown range and
				// currentEndDate stay as they are, and no change is raised.
				if (isPaused)
				{
					endTime = value;
					return;
				}

				currentEndDate = value;
				RaisePropertyChanged("StartDate");
				RaisePropertyChanged("EndDate");
				UpdateEndDate(currentEndDate);

				// A RepeatButton step keeps keyboard focus, so BeginInvoke hands focus back to the
				// end date box once the current input has been processed.
				if (Keyboard.FocusedElement is System.Windows.Controls.Primitives.RepeatButton)
				{
					var dispatcher = this.Dispatcher;
					if (dispatcher != null)
						dispatcher.BeginInvoke(new Action(FocusEndDateTextBox));
				}
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return duration;
			}
			set
			{
				if (duration == value)
					return;

				duration = value;
				RaisePropertyChanged("Duration");
				RaisePropertyChanged("InitialDate");
				RaisePropertyChanged("EndDate");
				UpdateDuration(duration);
			}
		}

		public DateTime CursorTimestamp
		{
			get
			{
				return this.cursorTimestamp;
			}
			set
			{
				this.cursorTimestamp = value;
				this.RaisePropertyChanged("CursorTimestamp");
				this.RaisePropertyChanged("CursorTimestampString");
			}
		}

		public String CursorTimestampString
		{
			get
			{
				return cursorTimestamp.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
			}

			set
			{
				// ParseExact throws on text that does not match the format, leaving the timestamp
				// unchanged.
				this.cursorTimestamp = DateTime.ParseExact(value, ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture);
				this.RaisePropertyChanged("CursorTimestamp");
				this.RaisePropertyChanged("CursorTimestampString");
			}
		}

		public Visibility CursorTimestampVisibility
		{
			get
			{
				return cursorVisibility;
			}
			set
			{
				if (cursorVisibility != value)
				{
					cursorVisibility = value;
					RaisePropertyChanged("CursorTimestampVisibility");
					RaisePropertyChanged("IsEnabledCursorButton");
					if (cursorVisibility == Visibility.Collapsed)
					{
						foreach (Pena pen in this.pens)
							((IPena)pen).CursorValue = null;
					}
				}
			}
		}

		public string TagEndDate
		{
			get
			{
				return exportPath;
			}
			set
			{
				if (exportPath != value)
				{
					if (value.StartsWith("@"))
						ValidationHelper.ValidateTag(value);

					exportPath = value;
					RaisePropertyChanged("TagEndDate");
				}
			}
		}

		public string TagInitialDate
		{
			get
			{
				return screenshotPath;
			}
			set
			{
				if (screenshotPath != value)
				{
					if (value.StartsWith("@"))
						ValidationHelper.ValidateTag(value);

					screenshotPath = value;
					RaisePropertyChanged("TagInitialDate");
				}
			}
		}
#endif

		private void OnApplyDurationClick(object sender, RoutedEventArgs e)
		{
			ApplyDuration();
		}

#if false // repeat of TrendScottPlotObject.12.2.xaml.cs
		/// <summary>
		/// Applies the duration on Enter, restores it on Escape and keeps the text typed before the first change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDurationKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				this.ApplyDuration();
			}
			else if (e.Key == Key.Escape)
			{
				// Re-raising Duration makes the binding reload the stored value, which discards
				// the typed text.
				RaisePropertyChanged("Duration");
			}
			else
			{
				// KeyDown runs before the key changes the text, so this keeps the text from before
				// the first edit until a successful apply clears it.
				if (String.IsNullOrEmpty(durationText))
					durationText = txtDuration.Text;
				return;
			}

			this.Trend.Focus();
		}
#endif

		private void ApplyDuration()
		{
			bool durationChanged = false;
			TimeSpan t;

			if (TimeSpan.TryParse(txtDuration.Text, out t) == true)
			{
				// Fractions of a second are always dropped, and a zero or negative day part is
				// discarded. For example, "02:30:15.5" becomes 02:30:15.
				if (t.Days <= 0)
					t = new TimeSpan(t.Hours, t.Minutes, t.Seconds);
				else
					t = new TimeSpan(t.Days, t.Hours, t.Minutes, t.Seconds);

				// This compares against the span on screen, so applying the same span again leaves
				// durationText in place.
				if (GetVisibleDuration() != t)
				{
					this.Duration = t;
					durationChanged = true;
				}
			}

			if (durationChanged)
				durationText = null;
		}

		public bool ShowPenArea
		{
			get { return showPenArea; }
			set
			{
				if (showPenArea != value)
				{
					showPenArea = value;
					RaisePropertyChanged("ShowPenArea");
				}
			}
		}

		public ObservableCollection<Pena> Pens { get { return pens; } }

		private void OnResetPenLimitsClick(object sender, RoutedEventArgs e)
		{
			// With several scales, only the selected pen and its series return to their initial
			// limits.
			if (isMultiScale)
			{
				var pen = gridPens.SelectedItem as Pena;

				if (pen == null) return;

				pen.Min = pen.InitialMin;
				pen.Max = pen.InitialMax;

				foreach (var serie in GetSpcsFromPen(pen))
				{
					serie.Min = serie.InitialMin;
					serie.Max = serie.InitialMax;
				}
				UpdateScaleAddedPen(pen);
			}
			else
			{
				InitMinMaxPen();

				SetLimitsY();
			}
		}

		private void OnRemovePenClick(object sender, RoutedEventArgs e)
		{
			var pen = gridPens.SelectedItem as Pena;

			if (pen == null) return;

			RemovePen(pen);
		}

		private void OnCheckBoxLoaded(object sender, RoutedEventArgs e)
		{
			var checkBoxPen = sender as System.Windows.Controls.CheckBox;
			if (checkBoxPen == null) return;

			checkBoxes.Add(checkBoxPen);

			// Loaded can fire again when the checkbox re-enters the visual tree, and unsubscribing
			// keeps it in checkBoxes only once.
			checkBoxPen.Loaded -= OnCheckBoxLoaded;
		}
	}
}
