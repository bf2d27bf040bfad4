/*
 * Feeds a trend pen from one engine tag, merges stored history into its series, and checks that
 * its tag text resolves. SubscribeToTag registers this pen as the event handler and sets isActive;
 * until then ProcessEvent drops every event. Each live value then goes to plotValue, to dataPoints
 * while the viewport runs, or to the receivedPoints buffer while paused or without a viewport.
 * GetHistory, AddHistory and SetPoints add points to Source.Collection, skipping any point that
 * CheckTokenAlive finds within the interval of an existing one. Validate sets hasError and can
 * append messages to the caller's list.
 */
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WPFHelpers.Converters;

namespace Graphics.Objects.Trend
{
	public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
	{
		private void SubscribeToTag(ITagProperty value, IEngine engine)
		{
			// A second call does nothing once eventSource exists. A null tag or engine leaves
			// isActive false, so events stay ignored.
			if (eventSource != null) return;

			if (value == null) return;

			if (engine == null) return;

			eventSource = engine.CreateEvent(EngEventType.Screen, TagEventType.PropertyChange);
			eventSource.Handler = this;
			// ProcessEvent reads Info back and casts it to ITagProperty, so it must carry the tag
			// property.
			eventSource.Info = value;
			eventSource.Id = 2;
			value.Subscribe(eventSource, true, false);
			isActive = true;

			// This seeds the series with the current value, stamped now, before any change event
			// arrives.
			if (Source != null)
				Source.Collection.Add(new DatePoint { Value = value.ValueReal, Timestamp = DateTime.Now });
		}

		private static string GetTagName(object s)
		{
			// For example, "area/sub/Tag1" gives "Tag1". Text without a slash comes back
			// unchanged.
			if (((string)s).Contains('/'))
				return ((string)s).Split('/').Last();
			else
				return (string)s;
		}

		/// <summary>
		/// This returns the live buffer itself, not a copy.
		/// </summary>
		public List<ITimedDataPoint> ReceivedPointsOnPaused { get { return receivedPoints; } }

		public void ProcessEvent(IEvent ev)
		{
			DateTime timestamp = default(DateTime);
			string valueString = default(string);
			List<ITimedDataPoint> localReceivedPointsOnPaused = default(List<ITimedDataPoint>);

			ITagProperty tagProp = default(ITagProperty);

			// Events that arrive before subscription or after disposal are dropped.
			if (!isActive)
				return;

			if (isDisposed)
				return;

			tagProp = ev.Info as ITagProperty;

			if (tagProp == null)
				return;

			timestamp = DateTime.Now;

			// plotValue takes priority over the viewport path. Its x value is the OLE Automation
			// date.
			if (plotValue != null)
			{
				plotValue.AddRealPoint(timestamp.ToOADate(), tagProp.ValueReal);
			}
			else if (viewport != null && !viewport.IsPaused)
			{
				if (dataPoints != null)
					dataPoints.Add(new DatePoint { Value = tagProp.ValueReal, Timestamp = timestamp });
			}
			else
			{
				// The graph is paused or has no viewport: keep the points for later
				if (receivedPoints == null)
					receivedPoints = new List<ITimedDataPoint>();

				// The buffer is locked while the point is added.
				localReceivedPointsOnPaused = receivedPoints;

				lock (localReceivedPointsOnPaused)
				{
					receivedPoints.Add(new DatePoint { Value = tagProp.ValueReal, Timestamp = DateTime.Now });
				}
			}

			valueString = tagProp.ValueString;

			// Only double tags go through the converter, using NumberOfDecimals and the current
			// culture. Other types keep the raw string.
			if (tagProp.Type == EnumTagType.Ieee754Double)
				valueString = new ExponentialToDoubleConverter()
					.Convert(valueString, tagProp.GetType(), NumberOfDecimals, System.Globalization.CultureInfo.CurrentCulture).ToString();

			// TagValue is updated on every accepted event, whichever branch stored the point.
			TagValue = valueString;
		}

		public void GetHistory(DateTime start, DateTime end, long interval, System.Windows.Threading.Dispatcher dispatcher)
		{
			if (IsSpc)
				return;

			if (isDisposed)
				return;

			HistoryItem[] vet = HistoryClientHelper.getTagHistory(Tag, start, end, interval);
			// The history client is closed right after the single query.
			HistoryClientHelper.Close();
			AddHistory(vet, interval, dispatcher);
		}

		public void AddHistory(HistoryItem[] vet, long interval, System.Windows.Threading.Dispatcher dispatcher)
		{
			if (isDisposed)
				return;

			if (IsSpc)
				return;

			if (vet == null)
				return;

			List<ITimedDataPoint> points = new List<ITimedDataPoint>();

			for (int i = 0; i < vet.Length; i++)
			{
				var datapoint = vet[i];

				// Values that don't parse as numbers are skipped.
				if (!double.TryParse(datapoint.Value, out double pval))
					continue;

				// Ignore double points
				if (Source.Collection.Any(tp => CheckTokenAlive(tp.Timestamp, datapoint.Timestamp, interval)))
					continue;

				points.Add(new DatePoint { Value = pval, Timestamp = datapoint.Timestamp });
			}

			if (points.Count > 0)
				Source.AddHistory(points);

			// This runs even when no point was added.
			Source.UpdateFirstVirtualPoint(dispatcher);
		}

		public void SetPoints(List<ITimedDataPoint> points, long interval, System.Windows.Threading.Dispatcher dispatcher)
		{
			foreach (ITimedDataPoint p in points)
			{
				// The collection grows inside the loop, so a point near an earlier point from the
				// same list is also skipped.
				if (!Source.Collection.Any(tp => CheckTokenAlive(tp.Timestamp, p.Timestamp, interval))) //Insere somente quando nao existe ponto no intervalo
				{
					Source.Collection.Add(p);
					Source.UpdateFirstVirtualPoint(dispatcher);
				}
			}
		}

		public bool CheckTokenAlive(DateTime created, DateTime timeToCompare, long interval)
		{
			TimeSpan diff;

			if (timeToCompare > created)
				diff = timeToCompare - created;
			else
				diff = created - timeToCompare;

			// The gap is absolute and floored to whole milliseconds, and the bound is inclusive. A
			// gap of 1000.7 ms gives 1000, so it matches an interval of 1000. An interval of 0
			// matches only points in the same millisecond.
			return Math.Floor(diff.TotalMilliseconds) <= interval;
		}

		public bool HasError { get { return hasError; } }

		public bool Validate(ref List<MessageData> errors, Dictionary<string, string> screenTagsDic, string propertyName = "", string objectName = "", string fileName = "")
		{
			// Empty tag text counts as valid.
			if (string.IsNullOrEmpty(tagText))
			{
				hasError = false;
				return !hasError;
			}

			GeneralTagEnumerator tagEnumerator = null;
			ScreenTagEnumerator screenTagEnumerator = null;

			string txt = tagText;

			object obj = null;

			if (!txt.StartsWith('@'.ToString()))
				txt = "@" + txt;

			tagEnumerator = new GeneralTagEnumerator(txt, screenTagsDic);

			// The first token is found with the screen dictionary, then looked up by a second
			// enumerator without it.
			if (tagEnumerator.MoveNext())
			{
				using (GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator(txt, null))
				{
					obj = generalTagEnumerator.FindTag(tagEnumerator.Current);
				}
			}

			bool isDrawing = false;

			if (obj == null)
			{
				// Fallback: the leading '@' is dropped and '#' is added, so the text is retried as
				// a screen tag.
				var tagName = txt;

				if (tagName.StartsWith('@'.ToString()))
					tagName = tagName.Substring(1);

				if (!tagName.StartsWith('#'.ToString()))
					tagName = "#" + tagName;

				screenTagEnumerator = new ScreenTagEnumerator(tagName);

				if (screenTagEnumerator.MoveNext() && screenTagEnumerator.Current.IsValid(screenTagsDic))
				{
					if (tagName.StartsWith('#'.ToString()))
						tagName = tagName.Substring(1);

					obj = ScreenTagEnumerator.GetMember(tagName, screenTagsDic);

					// A name that is in the dictionary but has no member counts as a drawing and
					// passes.
					if (obj == null && screenTagsDic.ContainsKey(tagName))
					{
						isDrawing = true;
					}
				}
			}

			if (obj != null || isDrawing)
			{
				hasError = false;
			}
			else
			{
				// Both enumerators can add a message for the same failure.
				if (tagEnumerator != null && tagEnumerator.Current != null)
					errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", tagEnumerator.Current.ErrorCode.Key, tagEnumerator.Current.ErrorCode.Value), objectName, propertyName), fileName));

				if (screenTagEnumerator != null && (screenTagEnumerator).Current != null)
					errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", (screenTagEnumerator).Current.ErrorCode.Key, (screenTagEnumerator).Current.ErrorCode.Value), objectName, propertyName), fileName));

				hasError = true;
			}

			// The enumerators are disposed only after the messages have read their Current error
			// codes.
			if (tagEnumerator != null)
			{
				tagEnumerator.Dispose();
				tagEnumerator = null;
			}

			if (screenTagEnumerator != null)
			{
				screenTagEnumerator.Dispose();
				screenTagEnumerator = null;
			}

			return !hasError;
		}

		public void Dispose()
		{
			// Cleanup runs through Dispose(bool); suppressing finalization avoids a second pass.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
