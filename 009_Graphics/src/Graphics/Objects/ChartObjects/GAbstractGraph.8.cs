/*
 * Turns property notifications from the chart's title, config, legend, title format and decimals
 * sub-objects into chart-level change notifications. It also keeps the background and plot-area
 * brushes in step with their color properties, logs non-positive axis intervals and refreshes the
 * preview. The changing and changed handlers map the same senders, so a change is announced before
 * it happens and recorded after. It also converts an editor brush into a GPropBrush and adds a
 * script entry for the title expression when that expression needs runtime evaluation.
 */
using Editors;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WPFHelpers.Collections;
using WPFHelpers.Compilers;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects.ChartObjects
{
  public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
  {
    protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // This branch does not return, and Title is not in the sender list below, so a Title
      // notification also reaches the base handler at the end.
      if (sender == Title && e.PropertyName != "IsCommonPropertyEqual")
      {
        this.UpdateTitle();
        SetChanged("Title");
      }

      // The brush is reassigned only when both objects exist and their brushes differ, so an equal
      // brush is never set again.
      if (e.PropertyName == "BackgroundColor" && this.chartConfig.BackgroundBrush != null &&
          this.chartConfig.BackgroundColor != null &&
          this.chartConfig.BackgroundBrush.SelectedBrush != this.chartConfig.BackgroundColor.SelectedBrush)
      {
        this.chartConfig.BackgroundBrush.SelectedBrush =
          this.chartConfig.BackgroundColor.SelectedBrush;
      }
      else if (e.PropertyName == "PlotAreaColor" && this.chartConfig.PlotAreaBrush != null &&
               this.chartConfig.PlotAreaColor != null &&
               this.chartConfig.PlotAreaBrush.SelectedBrush != this.chartConfig.PlotAreaColor.SelectedBrush)
      {
        this.chartConfig.PlotAreaBrush.SelectedBrush =
          this.chartConfig.PlotAreaColor.SelectedBrush;
      }

      if (sender == this.Config || sender == this.LegendFormat || sender == TitleHorizontalAlignment ||
          sender == TitleFormat || sender == LegendSize.Height || sender == LegendSize.Width)
      {
        // Selection and visibility names are view state, so they return before SetChanged and
        // never mark the chart changed or refresh the preview.
        if (e.PropertyName == "SelectedSerie" || e.PropertyName == "SeriesIndex" ||
            e.PropertyName == "SerieVisibility" || e.PropertyName == "ColorVisibility" ||
            e.PropertyName == "PieVisibility" || e.PropertyName == "IsCommonPropertyEqual")
        {
          return;
        }

        // Removing a category refreshes the preview without recording a change.
        if (e.PropertyName == "RemovingCategory")
        {
          UpdatePreview();
          return;
        }

        if (e.PropertyName == "ConfigIsEnabled")
        {
          return;
        }

        // A non-positive interval only logs a warning and processing goes on. For example, an
        // IntervalAxisX of 0 logs the warning and still reaches SetChanged("IntervalAxisX").
        if (e.PropertyName == "IntervalAxisX")
        {
          if (Config.IntervalAxisX.Value <= 0)
          {
            Logger.Log(MessageSeverity.Warning, new MessageData(StringTable.GAbstractGraph_NegativeIntervalAxis, ParentDocument.Name));
          }
        }
        else if (e.PropertyName == "IntervalAxisY" && Config.IntervalAxisY.Value <= 0)
        {
          Logger.Log(MessageSeverity.Warning, new MessageData(StringTable.GAbstractGraph_NegativeIntervalAxis, ParentDocument.Name));
        }

        // Brushes are rebuilt only after initialization, and only while the parent document has
        // unsaved changes.
        if (this.initialized && this.ParentDocument != null && this.ParentDocument.IsDirty)
        {
          this.updateBrushes(false);
        }

        SetChanged(e.PropertyName);
        // The preview is not refreshed during application validation or while IsSubscribed is set.
        if (!LogicalCompiler.ValidatingApplication && !base.IsSubscribed)
        {
          UpdatePreview();
        }
      }
      else if (sender == numberOfDecimals)
      {
        SetChanged("NumberOfDecimals");
      }
      else
      {
        base.ProcessPropertyChanged(sender, e);
      }
    }

    /// <summary>
    /// Each sub-object is mapped to a chart-level name that is announced before the change, and
    /// IsCommonPropertyEqual is ignored. Config passes its own property name through, except for
    /// the view-state names that the changed handler also drops.
    /// </summary>
    protected override void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
      if (sender == this.Title)
      {
        if (e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging("ChartTitle");
      }
      else if (sender == this.TitleHorizontalAlignment)
      {
        if (e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging("ChartTitleHorizontalAlignment");
      }
      else if (sender == this.TitleFormat)
      {
        if (e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging("ChartTitleFormat");
      }
      else if (sender == this.LegendFormat)
      {
        if (e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging("ChartLegendFormat");
      }
      else if (sender == this.LegendSize.Height || sender == this.LegendSize.Width)
      {
        if (e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging("ChartLegendSize");
      }
      else if (sender == this.Config)
      {
        if (e.PropertyName != "SelectedSerie" &&
            e.PropertyName != "SeriesIndex" &&
            e.PropertyName != "SerieVisibility" &&
            e.PropertyName != "ColorVisibility" &&
            e.PropertyName != "PieVisibility" &&
            e.PropertyName != "IsCommonPropertyEqual")
          base.SetChanging(e.PropertyName);
      }
      else if (sender == this.numberOfDecimals)
      {
        base.SetChanging("NumberOfDecimals");
      }
      else
      {
        base.ProcessPropertyChanging(sender, e);
      }
    }
    /// <summary>
    /// Copies an editor brush into a new GPropBrush. A dynamic brush first gets a "_default_" entry
    /// holding its selected brush, and the source's own entries come after it.
    /// </summary>
    public GPropBrush PropBrushToGPropBrush(Editors.PropertyObjects.PropBrush propBrush)
    {
      GPropBrush propBrush1 = new GPropBrush();
      propBrush1.SelectedBrush = propBrush.SelectedBrush;
      if (propBrush.IsDynamic)
      {
        DynamicColorColumns dynamicColorColumns =
          new DynamicColorColumns();
        dynamicColorColumns.Value = "_default_";
        dynamicColorColumns.Color = propBrush.SelectedBrush;
        propBrush1.DynamicColors =
          new PHIObservableCollectionWpf<DynamicColorColumns>();
        propBrush1.DynamicColors.Add(dynamicColorColumns);
      }

      if (propBrush.DynamicColors != null)
      {
        // Entries are cloned, so the new brush does not share DynamicColorColumns objects with the
        // source.
        foreach (DynamicColorColumns dynamicColors in propBrush.DynamicColors)
          propBrush1.DynamicColors.Add(
            dynamicColors.Clone() as DynamicColorColumns);
      }

      // The expression wrapper is created if missing before the source text is copied into it.
      if (propBrush1.Expression == null)
        propBrush1.Expression = new GExpr();
      propBrush1.Expression.Expression = propBrush.Expression;
      propBrush1.IsDynamic = propBrush.IsDynamic;
      return propBrush1;
    }
    public override IList<CsToJsObject> CsToJsObjectsList
    {
      get
      {
        IList<CsToJsObject> csToJsObjectsList = base.CsToJsObjectsList;
        var extraCode = "";
        // The title expression is wrapped as a variable assignment so the parser handles it as a
        // statement, and trailing newlines are trimmed from the result.
        var expression = "var a = " + Title.Expression + ";";
        expression = ParentDocument.Parse(expression, out extraCode, false, false).TrimEnd('\n');
        // If parsing yields no extra code and the expression holds no '@', the title needs no
        // script, so the base list is returned unchanged.
        if (string.IsNullOrEmpty(extraCode) && !Title.Expression.Contains(@"@"))
        {
          return csToJsObjectsList;
        }

        // A title with an error is logged and marks the document as having an error, and no script
        // entry is added for it.
        if (Title.HasError)
        {
          var message = new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException, Name.Text, Title.PropertyName, Title.Error));
          AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(message, ParentDocument);
          ParentDocument.HasError = true;
        }
        else
        {
          // The entry's name comes from the title's logical function name and its return type is
          // "void".
          csToJsObjectsList.Add(new CsToJsObject(GenerateCsToJsFunctionName(((ILogicalUnit)Title.LogicalExpr).FunctionName), expression, Title.AssignValueToFirstTag, "void"));
        }

        return csToJsObjectsList;
      }
    }
  }
}
