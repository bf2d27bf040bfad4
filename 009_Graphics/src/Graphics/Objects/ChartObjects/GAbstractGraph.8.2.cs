using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ChartObjects.ApareanceTab;
using Graphics.Objects.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ValidationResult;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Serializers;
using Kernel.Tag;
using Kernel.Utils;
using WPFHelpers.Compilers;
using WPFHelpers.Collections;

namespace Graphics.Objects.ChartObjects
{
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Properties

        #region INumberOfDecimals
#if false // repeat of GAbstractGraph.7.cs
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(7)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]        
        public GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return numberOfDecimals;
            }
            set
            {
                numberOfDecimals = value;
            }
        }
#endif
        #endregion

        #endregion        

        #region Property Changes

        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Title sender is not in the list checked further down, so after this it also
            // reaches the base handler.
            if (sender == Title && e.PropertyName != "IsCommonPropertyEqual")
            {
                UpdateTitle();
                SetChanged("Title");
            }

            if (e.PropertyName == "BackgroundColor")
            {
                // The reference check keeps the same brush from being assigned again, so no extra
                // change notification is raised when the colour and the brush already share one
                // brush object.
                if (chartConfig.BackgroundBrush is not null && chartConfig.BackgroundColor is not null
                    && !ReferenceEquals(chartConfig.BackgroundBrush.SelectedBrush, chartConfig.BackgroundColor.SelectedBrush))
                {
                    chartConfig.BackgroundBrush.SelectedBrush = chartConfig.BackgroundColor.SelectedBrush;
                }
            }
            else if (e.PropertyName == "PlotAreaColor")
            {
                if (chartConfig.PlotAreaBrush is not null && chartConfig.PlotAreaColor is not null
                    && !ReferenceEquals(chartConfig.PlotAreaBrush.SelectedBrush, chartConfig.PlotAreaColor.SelectedBrush))
                {
                    chartConfig.PlotAreaBrush.SelectedBrush = chartConfig.PlotAreaColor.SelectedBrush;
                }
            }

            if (sender == Config || sender == LegendFormat || sender == TitleHorizontalAlignment || sender == TitleFormat || sender == LegendSize.Height || sender == LegendSize.Width)
            {
                // Selection and visibility changes return before SetChanged, so they are never
                // recorded as edits and never refresh the preview.
                if (e.PropertyName is "SelectedSerie" or "SeriesIndex" or "SerieVisibility" or "ColorVisibility" or "PieVisibility")
                {
                    return;
                }
                else if (e.PropertyName is "IsCommonPropertyEqual" or "RemovingCategory" or "ConfigIsEnabled")
                {
                    return;
                }

                if (e.PropertyName == "IntervalAxisX")
                {
                    // Zero also counts as invalid. The value is only logged and is kept as it is.
                    if (Config.IntervalAxisX.Value <= 0)
                    {
                        Logger.Log(LogLevel.MessageSeverity.ERROR, new MessageData(StringTable.GAbstractGraph_NegativeIntervalAxis, ParentDocument.Name));
                    }
                }
                else if (e.PropertyName == "IntervalAxisY")
                {
                    if(Config.IntervalAxisY.Value <= 0)
                    {
                        Logger.Log(LogLevel.MessageSeverity.ERROR, new MessageData(StringTable.GAbstractGraph_NegativeIntervalAxis, ParentDocument.Name));
                    }                
                }

                // Brushes are rebuilt only after initialisation and only once the document has
                // unsaved changes, which skips this work while loading.
                if (isInitialized && ParentDocument is not null && ParentDocument.IsDirty)
                {
                    updateBrushes(false);
                }

                // The change is recorded before the early return below, so it is stored even when
                // the preview is not refreshed.
                SetChanged(e.PropertyName);

                // The preview is not redrawn while the application is being validated or while
                // IsSubscribed is set.
                if (LogicalCompiler.ValidatingApplication || IsSubscribed)
                {
                    return;
                }

                UpdatePreview();
            }
            else if (sender == NumberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
            }
            else
            {
                // Senders that are none of the chart's own settings go to the base handler.
                base.ProcessPropertyChanged(sender, e);
            }
        }

        protected override void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == Title)
            {
                if (e.PropertyName != "IsCommonPropertyEqual")
                {
                    // The recorded name is ChartTitle here, while the changed handler uses Title.
                    SetChanging("ChartTitle");
                }    
            }            
            else if (sender == LegendFormat)
            {
                if (e.PropertyName != "IsCommonPropertyEqual")
                {
                    SetChanging("ChartLegendFormat");
                }    
            }
            else if (sender == LegendSize.Width || sender == LegendSize.Height)
            {
                if (e.PropertyName != "IsCommonPropertyEqual")
                {
                    SetChanging("ChartLegendSize");
                }    
            }
            else if (sender == TitleFormat)
            {
                if (e.PropertyName != "IsCommonPropertyEqual")
                {
                    SetChanging("ChartTitleFormat");
                }    
            }
            else if (sender == TitleHorizontalAlignment)
            {
                if (e.PropertyName != "IsCommonPropertyEqual")
                {
                    SetChanging("ChartTitleHorizontalAlignment");
                }    
            }
            else if (sender == Config)
            {
                // These are the same names the changed handler ignores, so every pending change
                // here matches a recorded change there.
                if (e.PropertyName != "IsCommonPropertyEqual" && e.PropertyName != "SelectedSerie" && e.PropertyName != "SeriesIndex" && e.PropertyName != "SerieVisibility" && e.PropertyName != "ColorVisibility" && e.PropertyName != "PieVisibility")
                {
                    SetChanging(e.PropertyName);
                }
            }
            else if (sender == NumberOfDecimals)
            {
                // Every change from NumberOfDecimals is recorded, with no property-name filter.
                SetChanging("NumberOfDecimals");
            }
            else
            {
                base.ProcessPropertyChanging(sender, e);
            }      
        }

        #endregion

        #region Methods

        public GPropBrush PropBrushToGPropBrush(PropBrush propBrush)
        {
            GPropBrush result = new GPropBrush();
            result.SelectedBrush = propBrush.SelectedBrush;
            if (propBrush.IsDynamic)
            {
                WPFHelpers.Controls.DynamicColorColumns defaultdynamicColor = new WPFHelpers.Controls.DynamicColorColumns();
                // The default entry is added first, so it sits at index 0 ahead of the cloned
                // entries.
                defaultdynamicColor.Value = "_default_";
                defaultdynamicColor.Color = propBrush.SelectedBrush;
                result.DynamicColors = new PHIObservableCollectionWpf<WPFHelpers.Controls.DynamicColorColumns>();
                result.DynamicColors.Add(defaultdynamicColor);
            }

            if (propBrush.DynamicColors is not null)
            {
                foreach (WPFHelpers.Controls.DynamicColorColumns dynamicColor in propBrush.DynamicColors)
                {
                    // Each entry is cloned, so edits to the result do not reach the source brush.
                    result.DynamicColors.Add(dynamicColor.Clone() as WPFHelpers.Controls.DynamicColorColumns);
                }
            }

            // An Expression is created only when GPropBrush has none, so the copied expression
            // text always has a target.
            if (result.Expression is null)
            {
                result.Expression = new GExpr();
            }
            result.Expression.Expression = propBrush.Expression;
            result.IsDynamic = propBrush.IsDynamic;
            return result;
        }

        #endregion

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> result = base.CsToJsObjectsList;

                string stringToParse;

                // The title expression is wrapped in an assignment so it is parsed as a full
                // statement. Trailing newlines are trimmed from the result.
                string function = "var a = " + this.Title.Expression + ";";

                function = this.ParentDocument.Parse(function, out stringToParse, false, false).TrimEnd('\n');

                // A function is exported only when parsing leaves text behind or the expression
                // contains '@'. A title with neither produces no script.
                if (!string.IsNullOrEmpty(stringToParse) || this.Title.Expression.Contains('@'))
                {
                    // If the title has an error, a log message is written, the document is marked
                    // as failed, and no function is added.
                    if (this.Title.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, this.Name.Text, this.Title.PropertyName, this.Title.Error)), this.ParentDocument);
                        this.ParentDocument.HasError = true;
                    }
                    else
                    {
                        result.Add(new CsToJsObject(this.GenerateCsToJsFunctionName(this.Title.LogicalExpr.FunctionName), function, this.Title.AssignValueToFirstTag, "void"));
                    }
                }

                return result;

            }
        }

    }
}
