/*
 * Hosts a trend chart inside a scroll viewer. The constructor sets defaults for the serialized
 * settings: transparent background and plot area, a light toolbar colour, and default decimals.
 * CreateComponent builds the SuiteTrendObject, places it in a grid sized to this object and
 * applies the background and plot-area brushes. It reuses the viewer, grid and chart once they
 * exist. LoadContainer and CleanContainer attach and detach this object as the container of those
 * two brushes' expressions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System.Threading;
using Graphics.Objects.Trend;
using System.Windows.Media;


namespace Graphics.Objects
{
    /// <summary>
    /// Trend chart object.
    /// </summary>
	public partial class GTrend
		: AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
	{       
		[DataMember(Name = "TrendDefinitions")]
		private GTrendDefinitions trendDefinitions;
		/// <summary>
		/// The brush members have IsRequired = false, so serialized data without them still loads;
		/// the other marked fields are not flagged that way.
		/// </summary>
		[DataMember(Name = "Background", IsRequired = false)]
		private GPropBrush backgroundBrush;
		[DataMember(Name = "PlotAreaBrush", IsRequired = false)]
		private GPropBrush plotAreaBrush;
		[DataMember(Name = "ToolbarBrush", IsRequired = false)]
		private GPropBrush toolbarBrush;
		[DataMember(Name = "NumberOfDecimals")]
		private GNumberOfDecimals numberOfDecimals;
		[DataMember(Name = "TrendShownSettings")]
		private GTrendShownSettings trendShownSettings;
		/// <summary>
		/// These fields carry no DataMember attribute, so they are runtime state and are not
		/// written with the configuration.
		/// </summary>
		private SuiteTrendObject suiteTrend;
		private ScrollViewer scrollViewer;
		private System.Windows.Controls.Grid containerGrid;
		private bool isReady;
		private DateTime lastMouseActionTime;

		private ITagProperty initialDateTag;
		private ITagProperty endDateTag;

		private IEvent firstTagEvent;
		private IEvent secondTagEvent;

		private DateTime? initialDate;
		private DateTime? endDate;
		private DateTime lastEndDateUpdate = DateTime.Now;
		private DateTime endTime = DateTime.Now;
		private TimeSpan? duration;
		private CancellationTokenSource cancellationSource;
		private CancellationToken cancellationToken;
		private Dictionary<IPena, Dictionary<string, string>> penProperties = new Dictionary<IPena, Dictionary<string, string>>();
		private string legendText = "";
		private int interval = 2000;
		private GTrendConverter converter;
		private GBrushes brushes;
		internal static GTrend Instance;

		/// <summary>
		/// UseDefault = true makes the decimals setting start from its default instead of an
		/// explicit count.
		/// </summary>
		public GTrend()
		{
			trendDefinitions = new GTrendDefinitions();
			backgroundBrush = new GPropBrush();
			plotAreaBrush = new GPropBrush();
			toolbarBrush = new GPropBrush();
			numberOfDecimals = new GNumberOfDecimals();
			numberOfDecimals.UseDefault = true;
			trendShownSettings = new GTrendShownSettings();


			TrendDefinitions.SetDefaultValues();
			backgroundBrush.SelectedBrush = Brushes.Transparent;
			plotAreaBrush.SelectedBrush = Brushes.Transparent;
			toolbarBrush.SelectedBrush = new SolidColorBrush(Color.FromRgb(238, 245, 253));
        }

        [System.ComponentModel.Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GTrend_NamePrefix;
            }
        }

        protected override System.Windows.FrameworkElement CreateComponent()
		{
			// The viewer and grid are created only on the first call and reused afterwards, so
			// repeated calls keep one visual tree. The converter, however, is replaced on every
			// call.
			if (scrollViewer == null)
				scrollViewer = new ScrollViewer();

			if (containerGrid == null)
				containerGrid = new System.Windows.Controls.Grid();
			converter = new GTrendConverter(this);
			scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			if (suiteTrend == null)
			{
				List<string> additionalPens = null;
				// With LimitAdditionalPens set, the allowed extra pens start as a clone of the
				// configured list. Each initial pen's tag, stripped of "@", is then appended if
				// missing. For example, a configured list ["A"] with initial pens "@A" and "@B"
				// becomes ["A", "B"]. Otherwise additionalPens stays null and is passed to the
				// chart as null.
				if (trendDefinitions != null && trendDefinitions.LimitAdditionalPens)
				{
					additionalPens = trendDefinitions.CloneAdditionalPens();

					foreach (Pena pena in trendDefinitions.InitialPens)
					{
						if (additionalPens == null || additionalPens.Contains(pena.Tag.Replace("@", "")) == false)
						{
							if (additionalPens != null)
								additionalPens.Add(pena.Tag.Replace("@", ""));
						}
					}
				}

				// The chart and its toolbar and column visibility flags are fixed here on the
				// first build. Later calls do not rebuild it, so changed shown settings do not
				// reach an existing chart.
				suiteTrend = new SuiteTrendObject(additionalPens, TrendDefinitions.ShowPenArea, TrendDefinitions.StartPaused, TrendShownSettings.ShowPlay.Value, TrendShownSettings.ShowPause.Value, TrendShownSettings.ShowAddPen.Value, TrendShownSettings.ShowSingleMultiScale.Value, TrendShownSettings.ShowAdjustScale.Value, TrendShownSettings.ShowPensDatagrid.Value, TrendShownSettings.ShowZoomPositive.Value, TrendShownSettings.ShowZoomNegative.Value, TrendShownSettings.ShowCursorColor.Value, TrendShownSettings.ShowTag.Value, TrendShownSettings.ShowDescription.Value, TrendShownSettings.ShowSample.Value, TrendShownSettings.ShowLineStyle.Value, TrendShownSettings.ShowThickness.Value, TrendShownSettings.ShowPenColor.Value, TrendShownSettings.ShowInterpolated.Value, TrendShownSettings.ShowMin.Value, TrendShownSettings.ShowCursorValue.Value, TrendShownSettings.ShowMax.Value, TrendShownSettings.ShowReset.Value, TrendShownSettings.ShowMarker.Value, TrendShownSettings.ShowShowLegend.Value, TrendShownSettings.ShowHide.Value, TrendShownSettings.ShowSPC.Value, TrendShownSettings.ShowRemove.Value, TrendShownSettings.ShowTagValue.Value);
				suiteTrend.trendObject.Plotter.DefaultContextMenu = new SuiteDefaultContextMenu();
				// The chart is sized only when created, while the grid below is resized on every
				// call.
				suiteTrend.Width = Size._Width;
				suiteTrend.Height = Size._Height;
			}
			// The Contains check stops the same chart being added to the grid a second time on
			// repeated calls.
			if (!containerGrid.Children.Contains(suiteTrend))
				containerGrid.Children.Add(suiteTrend);
			containerGrid.Width = Size._Width;
			containerGrid.Height = Size._Height;
			scrollViewer.Content = containerGrid;
			// The plot-area brush is applied inside this check as well, so it is skipped whenever
			// Background is null.
			if (suiteTrend != null && Background != null)
			{
				suiteTrend.Background = Background.SelectedBrush;
				Background.CreateGifBackground(suiteTrend);
				suiteTrend.trendObject.Plotter.CentralGrid.Background = PlotAreaBrush.SelectedBrush;
				PlotAreaBrush.CreateGifBackground(suiteTrend.trendObject.Plotter.CentralGrid);
			}
			return scrollViewer;
        }

        public override void LoadContainer()
		{
			// On a thread named "SaveHTMLThread" nothing happens: neither the base load nor the
			// expression container assignment runs.
			if (Thread.CurrentThread.Name != "SaveHTMLThread")
			{
				base.LoadContainer();
				plotAreaBrush.Expression.Container = this;
				backgroundBrush.Expression.Container = this;
			}
		}

        /// <summary>
        /// Runs unconditionally, unlike LoadContainer, and clears the expression containers after
        /// the base cleanup.
        /// </summary>
        public override void CleanContainer()
		{
			base.CleanContainer();
			plotAreaBrush.Expression.Container = null;
			backgroundBrush.Expression.Container = null;
		}

    }
}
