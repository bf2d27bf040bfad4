/*
 * Keeps a graph's chart control in step with its configuration objects: SetNotificationChange
 * wires every editable property (title, config, legend, decimals) to the shared change handlers,
 * and at runtime also hooks the config to screen tags and the engine. UpdatePreview reapplies the
 * whole visual state in one pass, with grid lines last because they depend on the chart's actual
 * axes. A screen-tag change drops the engine subscription, lets the subclass rebuild its series,
 * then subscribes again. CompiledObject and UpdatingProperties pass straight through to the
 * config's compiled object and the isRendering flag.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region Changes
        /// <summary>
        /// Applies the config's horizontal and vertical grid-line switches to each display axis of
        /// the chart; pie graphs have no axes to style, so they return at once.
        /// </summary>
        public void updateGridLinesVisibility()
        {
            if (this is GPieGraph)
                return;

            // ActualAxes holds the axes the chart is really using, so axes added automatically get
            // styled too.
            foreach (Axis axis in _chart.ActualAxes)
            {
                if (axis is DisplayAxis displayAxis)
                {
                    // Y axes draw the horizontal lines, so they follow ShowHorizontalLines; X axes
                    // follow ShowVerticalLines.
                    if (axis.Orientation == AxisOrientation.Y)
                    {
                        Style horizontalGridLineStyle = new Style(typeof(Line));
                        horizontalGridLineStyle.Setters.Add(new Setter(Line.StrokeProperty, Brushes.Gray));
                        displayAxis.ShowGridLines = Config.ShowHorizontalLines.Value;
                        // The style is cleared first and set again only when lines are shown, so
                        // turning lines off leaves no gray style behind.
                        displayAxis.GridLineStyle = null;
                        if (Config.ShowHorizontalLines.Value)
                        {
                            displayAxis.GridLineStyle = horizontalGridLineStyle;
                        }
                    }
                    else if (axis.Orientation == AxisOrientation.X)
                    {
                        Style verticalGridLineStyle = new Style(typeof(Line));
                        verticalGridLineStyle.Setters.Add(new Setter(Line.StrokeProperty, Brushes.Gray));
                        displayAxis.ShowGridLines = Config.ShowVerticalLines.Value;
                        displayAxis.GridLineStyle = null;
                        if (Config.ShowVerticalLines.Value)
                        {
                            displayAxis.GridLineStyle = verticalGridLineStyle;
                        }
                    }
                }
            }
        }
        #endregion

        #region IGNotifyPropertyChange
        /// <summary>
        /// Runs the base registration first and stops with false if it fails; while the application
        /// is only being validated it reports success without hooking any handlers.
        /// </summary>
        public override bool SetNotificationChange()
        {
            if (!base.SetNotificationChange())
                return false;

            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return true;

            Title.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            Title.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            Config.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            Config.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            TitleFormat.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            TitleFormat.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            TitleHorizontalAlignment.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            TitleHorizontalAlignment.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            LegendFormat.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            LegendFormat.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            // Width and height are separate editable values, so each needs its own changing,
            // changed and validation hooks.
            LegendSize.Width.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            LegendSize.Height.RegisterOnPropertyChanging(this.ProcessPropertyChanging);

            LegendSize.Width.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            LegendSize.Height.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            // Routes legend size edits through ValidateLegendSize before they are accepted.
            LegendSize.Width.RegisterOnAcceptValueDouble(ValidateLegendSize);
            LegendSize.Height.RegisterOnAcceptValueDouble(ValidateLegendSize);

            numberOfDecimals.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            numberOfDecimals.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            // Screen tags and engine subscription exist only at runtime, so the editor never
            // subscribes.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                Config.SetNotificationChanges();
                Config.RegisterGetScreenTag(GetScreenTags);
                Config.RegisterScreenTagChangedEvent(Config_ScreenTagChangedEvent);
                // Subscribes only if the graph is already marked subscribed, so this call does not
                // start a subscription on its own.
                if (IsSubscribed)
                {
                    Config.Subscribe(engine, true, this);
                }
            }
            return true;
        
        }

        /// <summary>
        /// Returns false with the localized legend-size message to reject the edit, or true to
        /// accept newValue as given; a null previous value compares as false and is accepted.
        /// </summary>
        private bool ValidateLegendSize(GValidatedPropEditDouble sender, ref double newValue, double? prevValue, ref string error)
        {
            if (prevValue < 0)
            {
                error = StringTable.LegendSize_Error;
                return false;
            }
            
            return true;
        }
        #endregion Changes

        #region DataContext
        [System.ComponentModel.Browsable(false)]
        public override IDocumentLogic CompiledObject
        {
            get
            {
                return Config.CompiledObject;
            }
            set
            {
                Config.CompiledObject = value;
            }
        }
        /// <summary>
        /// Exposes the isRendering flag under another name; it is hidden from the property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool UpdatingProperties
        {
            get
            {
                return isRendering;
            }
            set
            {
                isRendering = value;
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes from the engine, lets the subclass rebuild its series, then subscribes
        /// again, so the rebuild runs while the graph is not subscribed.
        /// </summary>
        public void Config_ScreenTagChangedEvent()
        {
            Config.Subscribe(engine, false, this);

            this.UpdateSeries();

            Config.Subscribe(engine, true, this);
        }

        /// <summary>
        /// Does nothing here; subclasses that have series override it.
        /// </summary>
        public virtual void UpdateSeries()
        { }

        /// <summary>
        /// Gets a Disctionary of ScreenTags for this graph
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetScreenTags()
        {
            // Falls back to a new empty dictionary when the document, its screen tags or their
            // dictionary is null, so callers never get null.
            if (ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
                return ParentDocument.ScreenTags.Dic;
            else
                return new Dictionary<string, string>();
        }

        #region Layout Controls

        #region IEventHandler Members

        /// <summary>
        /// Elaborates the specified event.
        /// </summary>
        /// <param name="ev">The event.</param>
        public virtual void ProcessEvent(IEvent ev)
        { }

        #endregion
        #endregion

        #region Preview

        /// <summary>
        /// Reapplies every visual setting from Config to the chart, in the order the styles build
        /// on each other.
        /// </summary>
        public virtual void UpdatePreview()
        {
            _chart.Background = Config.BackgroundColor.SelectedBrush;

            // The GIF background refresh is queued on the dispatcher rather than run inline, and
            // is skipped when no dispatcher is available.
            Dispatcher dispatcher = DispatcherObject;

            if (dispatcher != null)
            {
                dispatcher.InvokeAsync(new Action(RefreshGifBackground));
            }

            createPlotAreaStyle(Config.PlotAreaColor.SelectedBrush);
            updateGridBorder(Config.ShowGridBorder.Value);
            // Passing null refreshes the legend without a specific change driving it.
            updateLegend(null);
            updateTitleStyle();
            SetLegendItemStyle();

            updateRoundValues();
            // Grid lines are set last, after the other styles have been applied to the chart.
            updateGridLinesVisibility();
        }

        #endregion
    }
}
