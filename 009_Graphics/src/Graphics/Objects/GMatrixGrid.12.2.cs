/*
 * Wires the matrix grid object into the property-notification framework and resets its runtime
 * state. SetNotificationChange attaches ProcessPropertyChanged to every configurable property,
 * then splits on subscription/runtime mode: in that mode it detaches AcceptExpression from the
 * five expression-bearing properties, otherwise it also attaches ProcessPropertyChanging and
 * AcceptExpression. GetScreenTags supplies the data source with the parent document's screen tags.
 * SetObjectInitValues clears grid selection and puts the tag name and navigation depth back to
 * their initial values, refreshing z-order and navigation buttons only when those values actually
 * change.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ConfigSuite;
using ConfigSuite.AttributeHelper;

using Kernel;
using Kernel.Tag;
using Kernel.Logic;

using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Always returns false, on both exit paths. Any property added to the grid must be added
        /// to each relevant list below, or it will miss the corresponding notifications.
        /// </summary>
        public override bool SetNotificationChange()
        {
            // The base setup runs first, so IsSubscribed and the base registrations are in place
            // before this class adds its own.
            base.SetNotificationChange();

            // The method is passed rather than a dictionary, so the tags come from whatever
            // ParentDocument is set at the moment the delegate is invoked.
            dataSource.RegisterScreenTag(GetScreenTags);

            // Only these nine color properties receive the IsSubscribed flag; the index, size and
            // font properties do not.
            columnHeaderBackground.SetNotificationChanges(IsSubscribed);
            columnHeaderFgd.SetNotificationChanges(IsSubscribed);
            rowHeaderBackground.SetNotificationChanges(IsSubscribed);
            rowHeaderForeground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);
            foreground.SetNotificationChanges(IsSubscribed);
            lineColor.SetNotificationChanges(IsSubscribed);
            alternatedLineColor.SetNotificationChanges(IsSubscribed);
            selectedLine.SetNotificationChanges(IsSubscribed);

            // While the application is being validated, no change handlers are attached, here or
            // in the second block below.
            if (!LogicalCompiler.ValidatingApplication)
            {
                dataSource.RegisterOnPropertyChanged(ProcessPropertyChanged);
                columnIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                rowIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                depthIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectedValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
                inputEnable.RegisterOnPropertyChanged(ProcessPropertyChanged);
                cellAutoSize.RegisterOnPropertyChanged(ProcessPropertyChanged);
                columnHeaderBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                columnHeaderFgd.RegisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeaderBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeaderForeground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                lineColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                alternatedLineColor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectedLine.RegisterOnPropertyChanged(ProcessPropertyChanged);
                rowHeight.RegisterOnPropertyChanged(ProcessPropertyChanged);
                columnWidth.RegisterOnPropertyChanged(ProcessPropertyChanged);
                showGridLines.RegisterOnPropertyChanged(ProcessPropertyChanged);
                font.RegisterOnPropertyChanged(ProcessPropertyChanged);
                numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            // In subscribed or runtime mode, AcceptExpression is removed from the five expression
            // properties, so a registration left by an earlier call in design mode does not stay
            // active. The early return also skips the ProcessPropertyChanging registrations.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                dataSource.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                columnIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                rowIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                depthIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                selectedValue.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                return false;
            }

            // Reached only when not subscribed and not at runtime, so changing handlers exist only
            // in that mode.
            if (!LogicalCompiler.ValidatingApplication)
            {
                dataSource.RegisterOnPropertyChanging(ProcessPropertyChanging);
                columnIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                rowIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                depthIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                selectedValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
                inputEnable.RegisterOnPropertyChanging(ProcessPropertyChanging);
                cellAutoSize.RegisterOnPropertyChanging(ProcessPropertyChanging);
                columnHeaderBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                columnHeaderFgd.RegisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeaderBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeaderForeground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                background.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                lineColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                alternatedLineColor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                selectedLine.RegisterOnPropertyChanging(ProcessPropertyChanging);
                rowHeight.RegisterOnPropertyChanging(ProcessPropertyChanging);
                columnWidth.RegisterOnPropertyChanging(ProcessPropertyChanging);
                showGridLines.RegisterOnPropertyChanging(ProcessPropertyChanging);
                font.RegisterOnPropertyChanging(ProcessPropertyChanging);
                numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
                esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // This list must match the unregister list above: these same five properties accept
            // expressions, and a property added to one list but not the other would keep or lose
            // its handler when switching modes.
            dataSource.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            columnIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            rowIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            depthIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            selectedValue.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            return false;
        }

        /// <summary>
        /// Yields an empty dictionary when the object has no parent document, so the data source
        /// never receives null from this callback.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags()
        {
            if (ParentDocument == null) return new DictionaryOfScreenTags();
            return ParentDocument.ScreenTags;
        }

        #region Init object and objects cicle

        /// <summary>
        /// The preview is refreshed only after the base class has initialized its cache functions.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            RefreshPreview();
        }

        /// <summary>
        /// Returns the grid to its starting state: no selection, the initial tag name and depth 0.
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // Cell selection and item selection are cleared separately (the next line uses the
            // MultiSelector cast), so neither selection mode keeps highlighted entries.
            this.dataGrid.UnselectAllCells();
            (this.dataGrid as MultiSelector).UnselectAll();
            // UpdateZIndex runs only when the tag name really changes; if CurrentTagName already
            // equals dataSource.InitialValue, nothing is done.
            if (CurrentTagName != dataSource.InitialValue)
            {
                CurrentTagName = dataSource.InitialValue;
                UpdateZIndex();
            }

            // For example, a grid left at depth 2 drops back to 0 and its navigation buttons are
            // updated; at depth 0 the buttons are left untouched.
            if (currentDepth != 0)
            {
                currentDepth = 0;
                UpdateNavigationButtons();
            }
        }
        #endregion
    }
}
