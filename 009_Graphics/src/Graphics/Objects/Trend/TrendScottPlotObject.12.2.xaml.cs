/*
 * Partial class of a WPF trend chart control that supplies bindable properties for the chart's
 * time range, cursor and tag text, each raising PropertyChanged by name. The cursor colour list is
 * built once by reflection over the static properties of ScottPlot.Colors and cached;
 * CursorColorIndex maps between an index into that list and cursorColor. StartDate and EndDate
 * update the chart only when not paused; while paused they write ViewStart or ViewEnd instead. Key
 * handlers for the duration box and two static date helpers complete the file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;
using System;
using ConfigSuite.ProjectSettings;
using ScottPlot;
using ScottPlot.Plottables;


namespace Graphics.Objects.Trend
{
	public partial class TrendScottPlotObject : UserControl,INotifyPropertyChanged, IDisposable
	{
		
		#region SetValueFromIO

		/// <summary>
		/// True exactly when a cursor line exists on the plot.
		/// </summary>
		public bool IsEnabledCursorButton
		{
			get { return cursorLine != null; }
		}

		public int CursorColorIndex
		{
			get
			{
				// Fast path: if the cached index, or 0 when it is -1, still names the current
				// cursor colour (compared by string form), it is returned without a search.
				if (CursorColors[selectedCursorColorIndex == -1 ? 0 : selectedCursorColorIndex].GetValue(this, null).ToString().Equals(cursorColor.ToString()))
					return selectedCursorColorIndex;

				// Otherwise a linear search runs; FindIndex yields -1 when no colour matches, and
				// the next call then checks index 0 first.
				selectedCursorColorIndex = CursorColors.ToList().FindIndex(x => x.GetValue(this, null).ToString().Equals(cursorColor.ToString()));
				return selectedCursorColorIndex;
			}
			set
			{
				// Setting the same index does nothing and raises no notification.
				if (selectedCursorColorIndex == value)
					return;
				// The value indexes CursorColors directly, so an out-of-range index throws.
				Color newColor = (Color)CursorColors[value].GetValue(this, null);

				if (!cursorColor.ToString().Equals(newColor.ToString()))
				{
					cursorColor = newColor;
					// Only an existing cursor line is recoloured and the chart refreshed;
					// otherwise only cursorColor changes.
					if (cursorLine != null)
					{
						cursorLine.Color = cursorColor;
						Trend.Refresh();
					}
				}

				selectedCursorColorIndex = value;
				RaisePropertyChanged("CursorColorIndex");
			}

		}

		public Color CursorColor
		{
			get { return cursorColor; }
		}
		
		public List<PropertyInfo> CursorColors
		{
			get
			{
				// colorNamesByArgb doubles as the built flag, so the list is built and sorted on
				// first access only and then returned from the cache.
				if (colorNamesByArgb == null)
				{
					colorNamesByArgb = new Dictionary<string, string>();
					cursorColors = new List<PropertyInfo>();
					List<string> colorsToExclude = new ()
					{
						"C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9"
					};
					
					foreach (var propertyInfo in typeof(ScottPlot.Colors).GetProperties().ToList())
					{
						var colorValue = propertyInfo.GetValue(this, null);
						if (colorValue != null)
						{
							// Skips a property whose colour string matches one already collected,
							// so each distinct colour appears once, under the first name met.
							if (cursorColors.FirstOrDefault(z => z.GetValue(this, null).ToString().Equals(colorValue.ToString())) == null)
							{
								if ((propertyInfo.Name != "") && (!colorsToExclude.Contains(propertyInfo.Name)))
								{
									if (propertyInfo.GetValue(this, null) is Color color)
									{
										// The ARGB value in upper-case hex is the key; if a key
										// repeats, the later name replaces the earlier one.
										var value = color.ARGB.ToString("X");
										if (colorNamesByArgb.ContainsKey(value))
										{
											colorNamesByArgb[value] = propertyInfo.Name;
										}
										else
										{
											colorNamesByArgb.Add(value,propertyInfo.Name);
										}
									}
									cursorColors.Add(propertyInfo);
								}
							}
						}
					}

					if (propertyComparer == null)
					{
						propertyComparer = new PropertyInfoComparer();
					}
					
					// Sorted once in place, so indexes stay stable across later reads.
					cursorColors.Sort(propertyComparer);
					return cursorColors;
				}

				return cursorColors;
			}
		}

		public bool ShowTimestampArea
		{
			get { return isDateTimeAxis; }
			set
			{
				if (isDateTimeAxis == value)
					return;
				isDateTimeAxis = value;
				RaisePropertyChanged("ShowTimestampArea");
			}
		}

		/// <summary>
		/// Date and time that represents the left border of the chart.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				if (startDate == value)
					return;
				
				// While paused, the value goes to ViewStart and returns early: startDate,
				// notifications and the chart stay unchanged.
				if (isPaused)
				{
					ViewStart = value;
					return;
				}

				startDate = value;
				RaisePropertyChanged("StartDate");
				RaisePropertyChanged("EndDate");
				UpdateStartDate(startDate);

				// When a RepeatButton has focus, focus moves back to the start date box through
				// BeginInvoke, after the dispatcher finishes its current work.
				if (Keyboard.FocusedElement is RepeatButton)
				{
					var dispatcher = Dispatcher;
					if (dispatcher == null)
						return;

					dispatcher.BeginInvoke(new Action(FocusStartDateTextBox));
				}
			}
		}

		/// <summary>
		/// Date and time represents the right border of the chart.
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				if (endDate == value)
					return;
				
				// Same paused redirection as StartDate, here to ViewEnd.
				if (isPaused)
				{
					ViewEnd = value;
					return;
				}

				endDate = value;
				RaisePropertyChanged("StartDate");
				RaisePropertyChanged("EndDate");
				UpdateEndDate(endDate);

				if (Keyboard.FocusedElement is RepeatButton)
				{
					var dispatcher = Dispatcher;
					if (dispatcher == null)
						return;

					dispatcher.BeginInvoke(new Action(FocusEndDateTextBox));
				}

			}
		}

		public TimeSpan Duration
		{
			get
			{
				return Duration2;
			}
			set
			{
				if (Duration2 == value)
					return;
				Duration2 = value;
				RaisePropertyChanged("Duration");
				RaisePropertyChanged("InitialDate");
				RaisePropertyChanged("EndDate");
				UpdateDuration(Duration2);
				
			}
		}
		
		public DateTime CursorTimestamp
		{
			get
			{
				return cursorTimestamp;
			}
			set
			{
				// No equality check, so every set raises both notifications, even for an unchanged
				// value.
				cursorTimestamp = value;
				RaisePropertyChanged("CursorTimestamp");
				RaisePropertyChanged("CursorTimestampString");
			}
		}
		public string CursorTimestampString
		{
			get
			{
				return   cursorTimestamp.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
			}
			set
			{
				// Parsing uses the project format and invariant culture; text in any other layout
				// throws FormatException.
				cursorTimestamp = DateTime.ParseExact(value,ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture);
				RaisePropertyChanged("CursorTimestamp");
				RaisePropertyChanged("CursorTimestampString");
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
				if (cursorVisibility == value)
					return;
				cursorVisibility = value;
				RaisePropertyChanged("CursorTimestampVisibility");
				RaisePropertyChanged("IsEnabledCursorButton");

				
				// Collapsing the cursor clears every pen's cursor value; making it visible again
				// sets none.
				if (cursorVisibility == Visibility.Collapsed)
				{
					foreach (IPena pena in pens)
					{
						pena.CursorValue = null;
					}

				}
			}
		}
		
		public string TagEndDate
		{
			get { return lastFilePath; }
			set
			{
				if (lastFilePath == value)
					return;
				
				// Values starting with '@' are validated as tags before being stored; any other
				// text is stored as is.
				if (value.StartsWith('@'.ToString()))
				{
					ValidationHelper.ValidateTag(value);
				}
				lastFilePath = value;
				RaisePropertyChanged("TagEndDate");
			}
		}

		public string TagInitialDate
		{
			get { return cursorTimeText; }
			set
			{
				if (cursorTimeText == value)
					return;
				

				if (value.StartsWith('@'.ToString()))
				{
					ValidationHelper.ValidateTag(value);
				}
				cursorTimeText = value;
				RaisePropertyChanged("TagInitialDate");
			}
		}

		#endregion
		
		#region Events

		private void OnResetClicked(object sender, RoutedEventArgs e)
		{
			ParseDuration();
		}
		
		private void OnDurationKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Return applies the typed duration; Escape re-raises Duration so the binding restores
			// the box text, then moves focus to the chart.
			if (e.Key == Key.Return)
			{
				ParseDuration();
				return;
			}
			if (e.Key == Key.Escape)
			{
				RaisePropertyChanged("Duration");
				Trend.Focus();
				return;
			}
			// On any other key, the box text is captured into dateFormat, only while dateFormat is
			// null or empty.
			if (string.IsNullOrEmpty(dateFormat))
			{
				dateFormat = txtDuration.Text;
			}
		}
		
		#endregion

		/// <summary>
		/// Compares fields down to milliseconds, so sub-millisecond ticks and Kind are ignored;
		/// 10:00:00.0001 and 10:00:00.0009 count as equal.
		/// </summary>
		private static bool AreDateTimesEqual(DateTime a, DateTime b)
		{
			return a.Year == b.Year && a.Month == b.Month && a.Day == b.Day &&
			       a.Hour == b.Hour && a.Minute == b.Minute && a.Second == b.Second && a.Millisecond == b.Millisecond;
		}

		/// <summary>
		/// Returns the value of the latest key strictly before pointer, or "" when the collection
		/// is null or no key qualifies; with keys 10:00 "a" and 10:05 "b" and pointer 10:05, the
		/// result is "a".
		/// </summary>
		private static string FindLatestBefore(DateTime pointer, Dictionary<DateTime, string> collection)
		{
			if (collection == null)
				return "";
      
			DateTime best = DateTime.MinValue;
			string lastValue = "";

			foreach (KeyValuePair<DateTime, string> pair in collection)
			{
				// If we have valid time-value pair that is
				// closer to time and is before given time,
				// we remember it.
				if (pair.Key < pointer && pair.Key > best)
				{
					best = pair.Key;
					lastValue = pair.Value;
				}
			}

			return lastValue;
		}
	}
}
