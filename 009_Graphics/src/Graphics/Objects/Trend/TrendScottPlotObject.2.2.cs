using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Interface.KernelTableHelper;
using Kernel.Messages;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects.Trend
{
	/// <summary>
	/// Classe que implementa o Trend utilizando ScottPlot.
	/// </summary>
	public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Inicializar pen do trend.
		/// </summary>
		/// <param name="tagName">Tag</param>
		/// <param name="description">Descrição da tag</param>
		/// <param name="lineStyle">Estilo da linha da tag</param>
		/// <param name="thickness">Espessura da linha da tag</param>
		/// <param name="penColor">Cor da linha da pen</param>
		/// <param name="interpol">Se deve permitir interpolação</param>
		/// <param name="marker">Tipo do marker da pen</param>
		/// <param name="showLegend">Se deve mostrar na legenda</param>
		/// <param name="showSpcMin">Indica se é para mostrar a linha de valor minimo da pen</param>
		/// <param name="showSpcMax">Indica se é para mostrar a linha de valor máximo da pen</param>
		/// <param name="showSpcAvg">Indica se é para mostrar a linha de valor médio da pen</param>
		/// <param name="showSpcDev">Indica se é para mostrar as linhas dos desvios padrões da pen</param>
		/// <param name="spcDevSigma">Número de linhas a serem exibidas dos desvios padrões</param>
		/// <param name="numberOfDecimals">Número de casas decimais do valor da Tag</param>
		/// <param name="compiledObject">Tela atual</param>
		public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma, int numberOfDecimals, IDocumentLogic compiledObject)
		{
			if (string.IsNullOrEmpty(tagName))
				return;

			// Pens are keyed by the tag text as passed in, so a second call with the same name,
			// screen-relative or not, adds nothing.
			if (pens.FirstOrDefault(p => p.OriginalTag == tagName) != null)
				return;

			string normalizedTagName = tagName;

			// A leading '#' marks a screen-relative tag: the rest of the name is looked up on the
			// current screen, and if that gives null the name is kept unchanged.
			if (tagName.StartsWith('#') && compiledObject is not null)
			{
				object screenTagValue = compiledObject.getScreenTagValue(tagName[1..]);
				if (screenTagValue != null)
					normalizedTagName = screenTagValue.ToString();
			}

			Pena newPen = new(null);
			newPen.OriginalTag = tagName;
			newPen.Tag = normalizedTagName;
			newPen.CompiledObject = compiledObject;
			newPen.NumberOfDecimals = numberOfDecimals;

			if (description == "?????")
				description = string.Empty;

			newPen.Description = description;

			// This overwrites the OriginalTag set above with the resolved name, so later lookups
			// by the '#' form will not find this pen.
			newPen.OriginalTag = newPen.Tag;

			newPen.IndexLineStyle = lineStyle;
			newPen.Thickness = thickness;

			newPen.IsInterpol = interpol;

			newPen.IndexMarkerType = marker;

			newPen.ShowInLegend = showLegend;

			newPen.SPC_Min = showSpcMin;
			newPen.SPC_Max = showSpcMax;
			newPen.SPC_Average = showSpcAvg;
			newPen.SPC_StandardDeviation = showSpcDev;
			// The sigma count is 1-based while the index is 0-based, so spcDevSigma 1 gives index
			// 0 and 3 gives index 2.
			newPen.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1; 

			try
			{
				BrushConverter converter = new();
				newPen.PenColor = converter.ConvertFromString(penColor) as SolidColorBrush;
			}
			catch (Exception)
			{
				// An unparsable or null colour string falls back to black and logs an error naming
				// the tag, so the pen is still added.
				BrushConverter converter = new();
				newPen.PenColor = converter.ConvertFromString("Black") as SolidColorBrush;
				RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Library, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_PenColorParameter, tagName));
			}

			if (!newPen.Min.HasValue || !newPen.Max.HasValue)
			{
				string tagType = Kernel.Tag.ViewerTagManager.GetTagType(newPen.Tag);

				// Numeric tags take their scale from tag properties 9 and 10; if a value does not
				// parse as a double, InitialMin or InitialMax keeps its earlier value.
				if (tagType == "Integer" || tagType == "Float")
				{
					if (double.TryParse(((object)Kernel.Tag.ViewerTagManager.GetTagProperty(newPen.Tag, 9, false).Value).ToString(), out double initialMin))
						newPen.InitialMin = initialMin;

					if (double.TryParse(((object)Kernel.Tag.ViewerTagManager.GetTagProperty(newPen.Tag, 10, false).Value).ToString(), out double initialMax))
						newPen.InitialMax = initialMax;

					newPen.Min = newPen.InitialMin;
					newPen.Max = newPen.InitialMax;
				}
				else if (tagType == "Boolean")
				{
					// Boolean tags get a fixed range of -0.2 to 1.2, which leaves a margin around
					// 0 and 1 so the line does not lie on the plot edge.
					newPen.InitialMin = -0.2;
					newPen.InitialMax = 1.2;
					newPen.Min = newPen.InitialMin;
					newPen.Max = newPen.InitialMax;
				}
			}

			AddPen(newPen);

			UpdateScaleAddedPen(newPen);

			newPen.Subscribe(engine, true);

			InitializeSpcPens(newPen);

			// A paused chart does not redraw by itself, so it is refreshed here to show the new
			// pen.
			if (isPaused)
				Refresh();
		}

		public void AddPen(Pena p)
		{
			if (p == null)
				return;

			TimeSpan visibleTimeSpan = GetVisibleTimeSpan();

			// The bottom axis holds OLE Automation dates; if its maximum is not a valid date, the
			// current time is used as the end of the window.
			double axisMax = Trend.Plot.Axes.Bottom.Max;
			DateTime today;
			try
			{
				today = DateTime.FromOADate(axisMax);
			}
			catch
			{
				today = DateTime.Now;
			}

			HistoryItem[] history = null;

			if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				// Only the visible time span, ending at the axis maximum, is loaded from history.
				history = Kernel.AppClient.HistoryClientHelper.getTagHistory(p.Tag, today - visibleTimeSpan, today, 1);

				Kernel.AppClient.HistoryClientHelper.Close();
			}
			else
			{
				// In design mode three random points in [-100, 100] at the start, middle and end
				// of the axis show how the pen will look; if the axis limits are not valid dates,
				// history stays null.
				double[] values = ScottPlot.Generate.RandomSample(3, -100, 100);
				try
				{
					DateTime start = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Min);
					DateTime now = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max);
					DateTime middle = start.Add((now - start) / 2);
					history = new[] {
						new HistoryItem
						{
							Timestamp = start,
							Value = values[0].ToString(),
							Quality = 192,
							TagName = p.Tag
						},
						new HistoryItem
						{
							Timestamp = middle,
							Value = values[1].ToString(),
							Quality = 192,
							TagName = p.Tag
						},
						new HistoryItem
						{
							Timestamp = now,
							Value = values[2].ToString(),
							Quality = 192,
							TagName = p.Tag
						}
					};
				}
				catch
				{
				}
			}

			// The plot is locked while the pen and its history are added, so this does not run at
			// the same time as other code that locks the same plot.
			lock (this.Trend)
			{
				AddPen(p, history);
			}
		}
	}
}
