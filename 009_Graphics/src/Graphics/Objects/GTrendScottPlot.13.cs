using ConfigSuite.Internationalization;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using SYROZA.SymbolFactory.API;
using System;
using System.Collections.Generic;
using System.Linq;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{
		#region "Funktionen"

#if false // repeat of GTrendScottPlot.11.2.cs
		/// <summary>
		/// Exports the trend data to a csv file.
		/// </summary>
		public bool ExportToCsv(string path)
		{
			// This stays null when there is no plot or no pen collection. ToList exports a
			// snapshot of the pens taken at this moment.
			List<Pena> tags = null;

			if (trendPlot != null && trendPlot.Pens != null)
				tags = trendPlot.Pens.ToList();

			return trendPlot != null ? trendPlot.ExportToCsv(path, tags) : false;
		}

		/// <summary>
		/// Exports the trend data to a csv file.
		/// </summary>
		/// <param name="tags">list of tags that should be considered</param>
		public bool ExportToCsv(string path, List<string> tags)
		{
			// Tag names that match no pen are skipped silently. If none match, the export is still
			// called with an empty pen list.
			if (tags == null) return false;
			var pens = new List<Pena>();
			foreach(var tag in tags)
			{
				var pen = FindPen(tag);
				if (pen != null) pens.Add(pen);
			}
			return trendPlot != null ? trendPlot.ExportToCsv(path, pens) : false;
		}

		/// <summary>
		/// Obtain the minimum value of the specified pen
		/// </summary>
		/// <param name="tagName">Name of the tag without the ressource</param>
		/// <returns>The Minimum value of the pen in the trend, or 0 if it does not exist</returns>
		public double GetPenMin(string tagName, bool onlyDisplayedData)
		{
			var pen = FindPen(tagName);
			if (pen == null)
			{
				RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.GFUNCTIONS, string.Format(StringTable.Trend_Function_Error_NoPen, '\"' + tagName + '\"'));
				return 0;
			}

			var spcValues = trendPlot?.GetSPCValues(pen, onlyDisplayedData);

			// GetSPCValues holds the minimum at index 0. A null array and an empty array both give
			// 0, so a 0 here cannot be told apart from a missing pen.
			return (spcValues is { Length: 0 }) ? 0 : (spcValues?[0] ?? 0);
		}
#endif

		/// <summary>
		/// Obtain the maximum value of the specified pen
		/// </summary>
		/// <param name="tagName">Name of the tag without the ressource</param>
		/// <returns>The Maximum value of the pen in the trend, or 0 if it does not exist</returns>
		public double GetPenMax(string tagName, bool onlyDisplayedData)
		{
			var pen = FindPen(tagName);
			if (pen == null)
			{
				RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.GFUNCTIONS, string.Format(StringTable.Trend_Function_Error_NoPen, '\"' + tagName + '\"'));
				return 0;
			}

			var spcValues = trendPlot?.GetSPCValues(pen, onlyDisplayedData);

			// The maximum is at index 1. An array with fewer than two entries gives 0.
			return (spcValues is { Length: <= 1 }) ? 0 : (spcValues?[1] ?? 0);
		}

		/// <summary>
		/// Obtain the mean value of the specified pen
		/// </summary>
		/// <param name="tagName">Name of the tag without the ressource</param>
		/// <returns>The mean value of the pen in the trend, or 0 if it does not exist</returns>
		public double GetPenAvg(string tagName, bool onlyDisplayedData)
		{
			var pen = FindPen(tagName);
			if (pen == null)
			{
				RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.GFUNCTIONS, string.Format(StringTable.Trend_Function_Error_NoPen, '\"' + tagName + '\"'));
				return 0;
			}

			var spcValues = trendPlot?.GetSPCValues(pen, onlyDisplayedData);

			// The mean is at index 2. An array with fewer than three entries gives 0.
			return (spcValues is { Length: <= 2 }) ? 0 : (spcValues?[2] ?? 0);
		}

		/// <summary>
		/// Obtain the count of values in the selected pen
		/// </summary>
		/// <param name="tagName">Name of the tag without the ressource</param>
		/// <returns>The count of the pen in the trend, or 0 if it does not exist</returns>
		public double GetPenCount(string tagName, bool onlyDisplayedData)
		{
			var pen = FindPen(tagName);
			if (pen == null)
			{
				RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.GFUNCTIONS, string.Format(StringTable.Trend_Function_Error_NoPen, '\"' + tagName + '\"'));
				return 0;
			}

			var spcValues = trendPlot?.GetSPCValues(pen, onlyDisplayedData);

			// The count is at index 6. An array of seven or fewer entries, or a null array, gives
			// 0.
			return (spcValues is { Length: <= 6 }) ? 0 : (spcValues?[6] ?? 0);
		}


		#endregion

		#region "Methods"

		public override object Clone()
		{
			// Each property object is replaced by the result of its own Clone, so edits on the
			// copy do not reach the original's objects through these references.
			var clone = (GTrendScottPlot)base.Clone();

			clone.TrendDefinitions = TrendDefinitions.Clone() as GTrendDefinitions;
			clone.Background = Background.Clone() as GPropBrush;
			clone.PlotAreaBrush = PlotAreaBrush.Clone() as GPropBrush;
			clone.FontColor = FontColor.Clone() as GPropBrush;
			clone.GridColor = GridColor.Clone() as GPropBrush;
			clone.LegendBackground = LegendBackground.Clone() as GPropBrush;
			clone.LegendBorderColor = LegendBorderColor.Clone() as GPropBrush;
			clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;

			clone.TrendShownSettings = TrendShownSettings.Clone() as GTrendShownSettings;

			clone.RefreshTime = RefreshTime.Clone() as ValidatedPropEditInt;

			return clone;
		}

		public override void UpdateLanguageExpression()
		{
			base.UpdateLanguageExpression();

			if (!LanguageHelper.IsLanguageEnabled)
				return;

			foreach (Pena pen in TrendDefinitions.InitialPens)
			{
				if (!string.IsNullOrEmpty(pen.OriginalDescription))
				{
					// Only descriptions marked with '@' or '#' are entered in the language
					// dictionary.
					if (pen.OriginalDescription.Contains('@') || pen.OriginalDescription.Contains('#'))
					{
						LanguageHelper.UpdateLanguageDictionary(pen.OriginalDescription);
					}
				}
			}
		}

		public override string getIndex()
		{
			return "trendScottPlot";
		}

		public override bool HasError
		{
			get
			{
				if (trendDefinitions.HasError || backgroundBrush.HasError || plotAreaBrush.HasError || fontColorBrush.HasError || gridColorBrush.HasError || legendBackgroundBrush.HasError || legendBorderColor.HasError || base.HasError)
					return true;

				return false;
			}
		}

		public override void UpdateLanguageChanged()
		{
			foreach (Pena pen in TrendDefinitions.InitialPens)
			{
				if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
				{
					if (string.IsNullOrEmpty(pen.OriginalDescription)) continue;

					// Only descriptions marked with '@' or '#' are translated. Plain descriptions
					// keep their current text.
					if (pen.OriginalDescription.Contains('@') || pen.OriginalDescription.Contains('#'))
					{
						pen.Description = Kernel.Helpers.LanguageHelper.GetLanguageValue(pen.OriginalDescription);
					}
				}
				else
					pen.Description = Kernel.Helpers.LanguageExpressions.RemoveLanguageEncapsuluation2(pen.OriginalDescription);
			}
			// The base update runs after the pen descriptions have been refreshed.
			base.UpdateLanguageChanged();
		}

		///<inheritdoc/>
		public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
		{
			// The base check is called without filePath.
			bool result = base.Validate(ref errors, fileName);

			// The single & is deliberate: every part is validated and adds its messages to errors,
			// even after an earlier part has failed.
			result &= trendDefinitions.Validate("", ref errors, "Trend Configuration", Name.Text, fileName)
				& backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName)
				& plotAreaBrush.Validate("", ref errors, "PlotAreaBrush", Name.Text, fileName)
				& fontColorBrush.Validate("", ref errors, "FontColor", Name.Text, fileName)
				& gridColorBrush.Validate("", ref errors, "GridColor", Name.Text, fileName)
				& legendBackgroundBrush.Validate("", ref errors, "LegendBackground", Name.Text, fileName)
				& legendBorderColor.Validate("", ref errors, "LegendBorderColor", Name.Text, fileName)
				;

			return result;
		}

		#endregion
	}
}
