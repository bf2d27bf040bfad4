/*
 * Sets up change tracking for a multi-tag viewer. Its brushes, line styles, selection indices,
 * config and layout properties get handlers for their changing and changed events, except while
 * the application is being validated. The brush, line-style and config objects are then told
 * whether the viewer is subscribed, and config gets a callback that looks up screen tags from the
 * parent document. When the viewer is subscribed, or the program is the runtime, expression-value
 * handlers on the brushes, styles, selection indices and each column item are first removed and
 * then added again. Exceptions are caught and logged only at runtime, and the method returns false
 * on both paths.
 */
using System;
using System.Collections.Generic;
using Kernel.Messages;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, System.ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Returns false on both the normal and the exception path, so a caller cannot tell from
        /// the result whether registration finished.
        /// </summary>
        public override bool SetNotificationChange()
        {
            try
            {
                // The base registration runs first and shares this try block, so an exception from
                // it skips every registration below.
                base.SetNotificationChange();

                // During validation by the logical compiler only the changed and changing
                // listeners are skipped; the SetNotificationChanges calls, the screen tag callback
                // and the expression handlers below still run.
                if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                {
                    // Each brush and line style registers on itself and on its Expression, so
                    // edits to either the fixed value or the bound expression reach
                    // ProcessPropertyChanged. The two selection indices and the plain properties
                    // register only on themselves.
                    backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForegroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    headerForegroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    headerBackgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColorBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    borderColorBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    lineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    lineStyle.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    alternatedLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    alternatedLineStyle.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedLineStyle.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedLineStyle.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedGridIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedArrayIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    config.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    showGridLines.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    showHeader.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    font.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    rowHeight.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    spaceBetweenCells.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    esignConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);

                    // Registers the same set of members as the changed block above, with the two
                    // selection indices placed last instead of in the middle.
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerForegroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    headerBackgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColorBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    borderColorBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    lineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    lineStyle.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    alternatedLineStyle.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyle.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedLineStyle.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    config.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    showGridLines.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    showHeader.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    font.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    rowHeight.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    spaceBetweenCells.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedGridIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedArrayIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                // Only the four brushes, the three line styles and config receive the subscription
                // state. Font, row height, spacing, decimals and the index properties are not
                // passed IsSubscribed.
                backgroundBrush.SetNotificationChanges(IsSubscribed);
                headerForegroundBrush.SetNotificationChanges(IsSubscribed);
                headerBackgroundBrush.SetNotificationChanges(IsSubscribed);
                borderColorBrush.SetNotificationChanges(IsSubscribed);
                lineStyle.SetNotificationChanges(IsSubscribed);
                alternatedLineStyle.SetNotificationChanges(IsSubscribed);
                selectedLineStyle.SetNotificationChanges(IsSubscribed);
                config.SetNotificationChanges(IsSubscribed);

                // Config fetches screen tags through this callback, so the lookup uses whatever
                // ParentDocument holds at the time config asks, not when registration happened.
                config.RegisterOnGetScreenTag(GetScreenTagDictionary);

                // Because of the OR, expression handlers are attached at runtime even when
                // IsSubscribed is false. In the editor they are attached only when IsSubscribed is
                // true.
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    //
                    //  Unregister all
                    backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    borderColorBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    headerBackgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    headerForegroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    lineStyle.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedLineStyle.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    alternatedLineStyle.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedGridIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedArrayIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    // Column items are cleared through their own removal method, which takes no
                    // handler argument, before each gets AcceptExpression again below.
                    foreach (MultiTagViewerItem item in config.ColumnsFields)
                    {
                        item.RemoveItemExpressionValueHandler();
                    }

                    //
                    //  Register all
                    backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    borderColorBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    headerBackgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    headerForegroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    lineStyle.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedLineStyle.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    alternatedLineStyle.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedGridIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedArrayIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    // Covers only the columns in ColumnsFields at this moment. A column added
                    // afterwards gets AcceptExpression only when this method runs again.
                    foreach (MultiTagViewerItem item in config.ColumnsFields)
                    {
                        item.AddItemExpressionValueHandler(AcceptExpression);
                    }
                }
            }
            catch (Exception er)
            {
                // Outside the runtime the exception is discarded with no log entry.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Document, er);
                }
            }

            return false;
        }

        /// <summary>
        /// Supplies the screen tag dictionary that config requests through RegisterOnGetScreenTag.
        /// </summary>
        private Dictionary<string, string> GetScreenTagDictionary()
        {
            // Returns null in two cases: when there is no parent document, and when the parent
            // document has no ScreenTags. Config has to handle that null.
            if (this.ParentDocument != null && this.ParentDocument.ScreenTags != null)
                return ParentDocument.ScreenTags.Dic;
            return null;
        }
    }
}
