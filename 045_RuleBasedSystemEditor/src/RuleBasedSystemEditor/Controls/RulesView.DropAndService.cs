/*
 * Reorders action rows in the wpAllActions panel by drag and drop, and passes flowchart-rule
 * edits, key presses and commands on to blockView. The drop handler works out a target index and
 * moves the dragged Grid within the panel. It then moves that Grid's Action within
 * RulesConfiguration.Actions. Both moves use the same indexes, so the panel's children and Actions
 * must stay in the same order.
 */
using Microsoft.Win32;
using RuleBasedSystemEditor.Properties;
using ZentaDex.Libs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using WPFHelpers;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor.Controls
{
    public partial class RulesView : UserControl
    {
        #region Event Handlers

        private void HandleActionDrop(object sender, DragEventArgs e)
        {
            // Drops that carry no "ActionFormat" data are ignored.
            if (!e.Data.GetDataPresent("ActionFormat"))
                return;

            Grid currentAction = e.Data.GetData("ActionFormat") as Grid;
            if (currentAction == null)
                return;

            int firstCurrentActionIndex = wpAllActions.Children.IndexOf(currentAction);
            int lastMouseOverActionIndex = -1;
            Grid mouseOverAction = null;

            // For a drop on a Grid, the target is the first row other than the dragged one where
            // the pointer is above the row's top. A row also counts when the pointer is within its
            // height plus 2.5 and to its left.
            if (e.Source is Grid)
            {
                IEnumerator enumerator = wpAllActions.Children.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        FrameworkElement element = (FrameworkElement)enumerator.Current;
                        if (element == currentAction)
                            continue;
                        Point point = e.GetPosition(element);
                        if (point.Y < 0 || (point.Y < element.ActualHeight + 2.5 && point.X < 0))
                        {
                            Grid parentGrid = element as Grid;
                            if (parentGrid != null)
                            {
                                mouseOverAction = parentGrid;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    // The non-generic enumerator is disposed by hand if it supports IDisposable,
                    // as a foreach loop would do.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }

                if (mouseOverAction != null)
                {
                    lastMouseOverActionIndex = wpAllActions.Children.IndexOf(mouseOverAction);

                    // Removing the dragged row first shifts the later rows down by one. For
                    // example, dragging index 1 onto row 4 gives a target of 3, so the row lands
                    // just before the former row 4.
                    if (lastMouseOverActionIndex > firstCurrentActionIndex)
                        lastMouseOverActionIndex--;
                }
                else if (wpAllActions.Children.Count > 0)
                {
                    // When no row matched, the dragged row goes to the last position.
                    lastMouseOverActionIndex = wpAllActions.Children.Count - 1;
                }
            }
            else
            {
                Label actionLabel = e.Source as Label;
                if (actionLabel != null)
                {
                    // For a drop on a Label, the target is the label's enclosing Grid, and its
                    // index is used without adjustment.
                    mouseOverAction = WPFHelper.GetVisualParent<Grid>(actionLabel);
                    lastMouseOverActionIndex = wpAllActions.Children.IndexOf(mouseOverAction);
                }
            }

            // Nothing moves when no target was found, when the dragged row is not in the panel, or
            // when it would land where it already is.
            if (lastMouseOverActionIndex < 0 || firstCurrentActionIndex < 0 || lastMouseOverActionIndex == firstCurrentActionIndex)
                return;

            wpAllActions.Children.Remove(currentAction);
            wpAllActions.Children.Insert(lastMouseOverActionIndex, currentAction);
            Action draggedAction = currentAction.Tag as Action;
            if (draggedAction == null)
                return;

            // The handler is copied to a local before the null check. compoundDoHandler(true) and
            // compoundDoHandler(false) bracket the change to the Actions list, as do the
            // IsSelected toggles.
            CompoundDoHandler actionSelected = compoundDoHandler;
            if (actionSelected != null)
                actionSelected(true);
            draggedAction.IsSelected = true;
            // These are the panel indexes reused, which is why Actions must match the panel's
            // child order.
            RulesConfiguration.Actions.RemoveAt(firstCurrentActionIndex);
            RulesConfiguration.Actions.Insert(lastMouseOverActionIndex, draggedAction);

            actionSelected = compoundDoHandler;
            if (actionSelected != null)
                actionSelected(false);
            draggedAction.IsSelected = false;
        }

        #endregion Event Handlers

        #region External Service

        public void Export()
        {
        }

        public void Import()
        {
        }

        public void LoadBlocks()
        {
            // Hands all five configuration collections to blockView in one call.
            blockView.LoadBlocks(RulesConfiguration.Rules, RulesConfiguration.Actions, RulesConfiguration.LogicalOperators, RulesConfiguration.FlowchartRules, RulesConfiguration.Goals);
        }
        public void AddFlowchartRule(string name)
        {
            // Forwarding calls like this one do nothing while blockView is null.
            if (blockView != null)
                blockView.AddFlowchartRule(name);
        }
        public void DeleteFlowchartRule(string name)
        {
            if (blockView != null)
                blockView.DeleteFlowchartRule(name);
        }
        public void RenameFlowchartRule(string oldName, string newName)
        {
            if (blockView != null)
                blockView.RenameFlowchartRule(oldName, newName);
        }
        public void ExecuteKeyDown(KeyEventArgs e)
        {
            if (blockView != null)
                blockView.ExecuteKeyDown(e);
        }
        public void ExecuteCommand(string command)
        {
            if (blockView != null)
                blockView.ExecuteCommand(command);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            // Releases resources through Dispose(true), then stops the finalizer from running a
            // second cleanup.
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }

}
