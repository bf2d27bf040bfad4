using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel.Tag;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using AvalonDock;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Documents;
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Web.WebView2.Core;
using WPFHelpers;
using DynamicExpresso;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.SqlServer.Server;
using System.Dynamic;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace Graphics.Objects {
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals {
#if false // repeat of GTrend.cs
        /// <summary>
        /// Serialized pen, toolbar and brush settings of the trend; the DataMember names form the
        /// stored layout, so renaming one drops that value from screens saved earlier.
        /// </summary>
        [DataMember(Name = "TrendDefinitions")]
        private GTrendDefinitions trendDefinitions = new GTrendDefinitions();
        /// <summary>
        /// IsRequired = false lets screens saved without these brushes still load; the field then
        /// keeps whatever deserialization leaves, so null checks before use matter.
        /// </summary>
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush = new GPropBrush();
        [DataMember(Name = "PlotAreaBrush", IsRequired = false)]
        private GPropBrush plotAreaBrush = new GPropBrush();
        [DataMember(Name = "ToolbarBrush", IsRequired = false)]
        private GPropBrush toolbarBrush = new GPropBrush();
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };
        [DataMember(Name = "TrendShownSettings")]
        private GTrendShownSettings trendShownSettings = new GTrendShownSettings();
#endif

#if false // the fields of GTrend.cs under this version's names (GTrend.Members.cs binds the names to them)
        private SuiteTrendObject suiteTrendObject;
#endif
#if false // repeat of GTrend.cs
        private ScrollViewer scrollViewer;
#endif
#if false // the fields of GTrend.cs under this version's names (GTrend.Members.cs binds the names to them)
        private Grid grid;
        private bool isPreviewPending;
        private DateTime lastInteractionTime;
#endif
#if false // repeat of GTrend.cs
        private ITagProperty initialDateTag = null;
        private ITagProperty endDateTag = null;
#endif
#if false // the fields of GTrend.cs under this version's names (GTrend.Members.cs binds the names to them)
        private IEvent tagEvent, secondTagEvent;
        private DateTime? beginDate = null;
#endif
#if false // repeat of GTrend.cs
        private DateTime? endDate = null;
#endif
#if false // the fields of GTrend.cs under this version's names (GTrend.Members.cs binds the names to them)
        private DateTime createdAt = DateTime.Now, lastRefreshTime = DateTime.Now;
#endif
#if false // repeat of GTrend.cs
        private TimeSpan? duration;
        CancellationTokenSource cancellationSource;
        CancellationToken cancellationToken;
#endif
#if false // the fields of GTrend.cs under this version's names (GTrend.Members.cs binds the names to them)
        Dictionary<IPena, Dictionary<string, string>> penSettings = new Dictionary<IPena, Dictionary<string, string>>();
        private string displayText = "";
#endif

#if false // repeat of GTrend.cs
        private int interval = 2000;
        private GTrendConverter converter;
        private GBrushes brushes;

        public GTrend() {
            TrendDefinitions.SetDefaultValues();
            backgroundBrush.SelectedBrush = Brushes.Transparent;
            plotAreaBrush.SelectedBrush = Brushes.Transparent;
            toolbarBrush.SelectedBrush = new SolidColorBrush(Color.FromRgb(238, 245, 253));
        }

        [System.ComponentModel.Browsable(false)]
        public override string NamePrefix { get { return StringTable.GTrend_NamePrefix; } }

        /// <summary>
        /// Reuses the scroll viewer, grid and trend control if they already exist, so calling this
        /// again keeps the live chart and its state instead of starting over.
        /// </summary>
        protected override FrameworkElement CreateComponent() {
            if (scrollViewer == null) {
                scrollViewer = new ScrollViewer();
            }
            if (grid == null) {
                grid = new Grid();
            }

            // A new converter is made on every call, even when the chart itself is reused.
            converter = new GTrendConverter(this);

            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            // The toolbar and column flags are only read when the chart is first built; later
            // changes to TrendShownSettings do not reach a chart that already exists.
            if (suiteTrendObject == null) {
                List<string> initialTags = null;
                // When extra pens are limited, the allowed tag list is the additional pens plus
                // every starting pen's tag with "@" removed, each added once; otherwise null is
                // passed.
                if (trendDefinitions != null && trendDefinitions.LimitAdditionalPens) {
                    initialTags = trendDefinitions.CloneAdditionalPens();
                    foreach (Pena pen in trendDefinitions.InitialPens) {
                        // Tags are compared after removing "@", so "@A" and "A" count as the same
                        // pen and only "A" is stored.
                        if (!initialTags.Contains(pen.Tag.Replace("@", ""))) {
                            initialTags.Add(pen.Tag.Replace("@", ""));
                        }
                    }
                }

                // The arguments are positional booleans whose order must match the constructor
                // exactly; swapping two compiles and quietly switches the wrong button or column.
                suiteTrendObject = new SuiteTrendObject(
                    initialTags,
                    TrendDefinitions.ShowPenArea,
                    TrendDefinitions.StartPaused,
                    TrendShownSettings.ShowPlay.Value,
                    TrendShownSettings.ShowPause.Value,
                    TrendShownSettings.ShowAddPen.Value,
                    TrendShownSettings.ShowSingleMultiScale.Value,
                    TrendShownSettings.ShowAdjustScale.Value,
                    TrendShownSettings.ShowPensDatagrid.Value,
                    TrendShownSettings.ShowZoomPositive.Value,
                    TrendShownSettings.ShowZoomNegative.Value,
                    TrendShownSettings.ShowCursorColor.Value,
                    TrendShownSettings.ShowTag.Value,
                    TrendShownSettings.ShowDescription.Value,
                    TrendShownSettings.ShowSample.Value,
                    TrendShownSettings.ShowLineStyle.Value,
                    TrendShownSettings.ShowThickness.Value,
                    TrendShownSettings.ShowPenColor.Value,
                    TrendShownSettings.ShowInterpolated.Value,
                    TrendShownSettings.ShowMin.Value,
                    TrendShownSettings.ShowCursorValue.Value,
                    TrendShownSettings.ShowMax.Value,
                    TrendShownSettings.ShowReset.Value,
                    TrendShownSettings.ShowMarker.Value,
                    TrendShownSettings.ShowShowLegend.Value,
                    TrendShownSettings.ShowHide.Value,
                    TrendShownSettings.ShowSPC.Value,
                    TrendShownSettings.ShowRemove.Value,
                    TrendShownSettings.ShowTagValue.Value
                );

                suiteTrendObject.trendObject.Plotter.DefaultContextMenu = new SuiteDefaultContextMenu();
                // Width and height are set only at creation, so a later resize reaches the grid
                // below but not the chart control.
                suiteTrendObject.Width = Size._Width;
                suiteTrendObject.Height = Size._Height;
            }

            // The grid is reused, so the control is added only when the grid does not hold it yet:
            // a WPF element may have only one parent.
            if (!grid.Children.Contains(suiteTrendObject)) {
                grid.Children.Add(suiteTrendObject);
            }
            grid.Width = Size._Width;
            grid.Height = Size._Height;

            scrollViewer.Content = grid;

            // The background goes on the whole control and the plot-area brush only on the central
            // plotting grid; each may also get an animated GIF layer.
            if (suiteTrendObject != null && Background != null) {
                suiteTrendObject.Background = Background.SelectedBrush;
                Background.CreateGifBackground(suiteTrendObject);
                suiteTrendObject.trendObject.Plotter.CentralGrid.Background = PlotAreaBrush.SelectedBrush;
                PlotAreaBrush.CreateGifBackground(suiteTrendObject.trendObject.Plotter.CentralGrid);
            }

            return scrollViewer;
        }

        public override void LoadContainer() {
            // Work done on the HTML export thread skips linking, so brush expressions there stay
            // without a container and are not evaluated against the screen.
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread") {
                return;
            }
            base.LoadContainer();
            // Brush expressions resolve tags through this object, so they are linked once the base
            // load has run and unlinked in CleanContainer so they no longer refer to this object.
            plotAreaBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
        }
        public override void CleanContainer() {
            base.CleanContainer();
            plotAreaBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
        }
#endif
    }
}
