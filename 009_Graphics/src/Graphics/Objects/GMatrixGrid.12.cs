/*
 * Connects the matrix grid's property objects to change notification and expression events, and
 * resets the grid's view state when initial values are applied. SetNotificationChange passes the
 * subscription flag to the colour properties and attaches ProcessPropertyChanged unless the
 * application is being validated. It then either detaches AcceptExpression (when subscribed or at
 * runtime) or attaches ProcessPropertyChanging and AcceptExpression. InitializeCacheFunctions
 * refreshes the preview after the base caches are set up. SetObjectInitValues clears the selection
 * and returns the current tag and page to their starting values.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Kernel.Tag;
using Kernel.Logic;
using Kernel;
using ConfigSuite;

namespace Graphics.Objects
{
  public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
  {
    /// <summary>
    /// Returns false on every path, after the base registration has run.
    /// </summary>
    public override bool SetNotificationChange()
    {
      base.SetNotificationChange();
      // Passes a delegate rather than a dictionary, so the screen tags are read from the parent
      // document at the moment they are asked for.
      dataSource.RegisterScreenTag(new GPropEditTag.ScreenTags(GetScreenTags));
      // Only the nine colour properties get the subscription flag; the other properties just get
      // handlers below.
      columnHeaderBgd.SetNotificationChanges(IsSubscribed);
      columnHeaderFgd.SetNotificationChanges(IsSubscribed);
      rowHeaderBgd.SetNotificationChanges(IsSubscribed);
      rowHeaderFgd.SetNotificationChanges(IsSubscribed);
      background.SetNotificationChanges(IsSubscribed);
      foreground.SetNotificationChanges(IsSubscribed);
      lineColor.SetNotificationChanges(IsSubscribed);
      alternatedLineColor.SetNotificationChanges(IsSubscribed);
      selectedLine.SetNotificationChanges(IsSubscribed);
      // While the application is being validated no change handlers are attached, so property
      // edits during validation don't reach ProcessPropertyChanged.
      if (!LogicalCompiler.ValidatingApplication)
      {
        dataSource.RegisterOnPropertyChanged(ProcessPropertyChanged);
        columnIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
        rowIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
        depthIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
        selectedValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
        inputEnable.RegisterOnPropertyChanged(ProcessPropertyChanged);
        cellAutoSize.RegisterOnPropertyChanged(ProcessPropertyChanged);
        columnHeaderBgd.RegisterOnPropertyChanged(ProcessPropertyChanged);
        columnHeaderFgd.RegisterOnPropertyChanged(ProcessPropertyChanged);
        rowHeaderBgd.RegisterOnPropertyChanged(ProcessPropertyChanged);
        rowHeaderFgd.RegisterOnPropertyChanged(ProcessPropertyChanged);
        background.RegisterOnPropertyChanged(ProcessPropertyChanged);
        foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
        lineColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
        alternatedLineColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
        selectedLine.RegisterOnPropertyChanged(ProcessPropertyChanged);
        rowHeight.RegisterOnPropertyChanged(ProcessPropertyChanged);
        columnWidth.RegisterOnPropertyChanged(ProcessPropertyChanged);
        showGridLines.RegisterOnPropertyChanged(ProcessPropertyChanged);
        gFont.RegisterOnPropertyChanged(ProcessPropertyChanged);
        numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
        esign.RegisterOnPropertyChanged(ProcessPropertyChanged);
      }
      // Only the five properties that can hold expressions (data source, the three indexes and the
      // selected value) take part in expression acceptance. When subscribed or at runtime,
      // AcceptExpression is detached from them.
      if (IsSubscribed || Program.IsRuntime)
      {
        dataSource.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
        columnIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
        rowIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
        depthIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
        selectedValue.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
      }
      else
      {
        // Changing handlers are attached only in this branch, so they are not added when the
        // object is subscribed or at runtime. They cover the same properties as the changed
        // handlers above.
        if (!LogicalCompiler.ValidatingApplication)
        {
          dataSource.RegisterOnPropertyChanging(ProcessPropertyChanging);
          columnIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
          rowIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
          depthIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
          selectedValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
          inputEnable.RegisterOnPropertyChanging(ProcessPropertyChanging);
          cellAutoSize.RegisterOnPropertyChanging(ProcessPropertyChanging);
          columnHeaderBgd.RegisterOnPropertyChanging(ProcessPropertyChanging);
          columnHeaderFgd.RegisterOnPropertyChanging(ProcessPropertyChanging);
          rowHeaderBgd.RegisterOnPropertyChanging(ProcessPropertyChanging);
          rowHeaderFgd.RegisterOnPropertyChanging(ProcessPropertyChanging);
          background.RegisterOnPropertyChanging(ProcessPropertyChanging);
          foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
          lineColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
          alternatedLineColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
          selectedLine.RegisterOnPropertyChanging(ProcessPropertyChanging);
          rowHeight.RegisterOnPropertyChanging(ProcessPropertyChanging);
          columnWidth.RegisterOnPropertyChanging(ProcessPropertyChanging);
          showGridLines.RegisterOnPropertyChanging(ProcessPropertyChanging);
          gFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
          numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
          esign.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }
        // AcceptExpression is attached here, so expression acceptance is only active when neither
        // subscribed nor at runtime.
        dataSource.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        columnIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        rowIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        depthIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        selectedValue.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
      }
      return false;
    }

    /// <summary>
    /// A null ParentDocument yields a new empty dictionary, so callers of the registered delegate
    /// always get a non-null result.
    /// </summary>
    private DictionaryOfScreenTags GetScreenTags() => ParentDocument == null ? new DictionaryOfScreenTags() : ParentDocument.ScreenTags;

    public override void InitializeCacheFunctions()
    {
      base.InitializeCacheFunctions();
      // Runs after the base call so the preview is rebuilt with the freshly initialised caches.
      RefreshPreview();
    }

    public override void SetObjectInitValues()
    {
      base.SetObjectInitValues();
      // Both calls are made so that neither cell selections nor row selections survive the reset.
      dataGrid.UnselectAllCells();
            dataGrid.UnselectAll();
      // The tag name and Z-order are touched only when they differ from the data source's initial
      // value, which skips a redundant UpdateZIndex.
      if (CurrentTagName != dataSource.InitialValue)
      {
        CurrentTagName = dataSource.InitialValue;
        UpdateZIndex();
      }
      // The page goes back to index 0, and the pager buttons are updated only when the page
      // actually changed.
      if (currentIndex != 0)
      {
        currentIndex = 0;
        UpdatePagerButtons();
      }
    }
  }
}
