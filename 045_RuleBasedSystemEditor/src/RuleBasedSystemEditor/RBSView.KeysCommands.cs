/*
 * Routes keyboard input, menu commands and model property-changing notifications for the
 * rule-based system view to the nested rules view, the zoom control and a set of per-property save
 * methods. Each public entry point except UpdateData first requires a non-null rules configuration
 * whose ModeView is 1, and otherwise does nothing. Plus and minus keys change the zoom here and
 * push the new level to the diagram, while other keys and all commands are forwarded to the rules
 * view. Property-changing events are dispatched by property name, so the save or capture method
 * runs while the old value is still in place.
 */
namespace RuleBasedSystemEditor
{
    using Controls;
    using Editors;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFHelpers.Controls;

    /// <summary>
    /// Interaction logic for RBSView.xaml
    /// </summary>
    public partial class RBSView : Grid, IView
    {
        #region RenameFlowchartRule

        public void RenameFlowchartRule(string oldName, string newName)
        {
            // The negated property pattern matches both a null configuration and any ModeView
            // other than 1, so the rename is skipped in either case.
            if (this.RulesView.RulesConfiguration is not { ModeView: 1 })
                return;

            this.RulesView.RenameFlowchartRule(oldName, newName);
        }

        #endregion

        #region HandleKeyDown

        public void ExecuteKeyDown(KeyEventArgs e)
        {
            if (this.RulesView.RulesConfiguration is not { ModeView: 1 })
                return;

            // Because && binds tighter than ||, OemPlus zooms in with any modifiers, while numpad
            // Add zooms in only when Control is the sole modifier.
            if (e.Key == Key.OemPlus || e.Key == Key.Add && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // The slider holds the base-2 logarithm of the zoom level, so the step is taken on
                // the linear level: a level of 1.0 becomes 1.025 and the slider is set to about
                // 0.0356.
                this.ZoomControler.ZoomSlider.Value = Math.Log(ZoomControler.ZoomLevel + .025, 2);

                // ZoomLevel is read again after the slider assignment and passed to the diagram;
                // this is skipped when blockView or its diagram is null.
                if (this.RulesView is { blockView.diagram: { } diagram })
                    diagram.UpdateZoomLevel(ZoomControler.ZoomLevel);
            }

            // The same precedence rule applies: OemMinus always zooms out, and numpad Subtract
            // does so only with Control alone.
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // A level of 1.0 becomes 0.975, which puts the slider at about -0.0365; for a
                // level of 0.025 or below, Math.Log gets zero or a negative number and returns
                // negative infinity or NaN.
                this.ZoomControler.ZoomSlider.Value = Math.Log(ZoomControler.ZoomLevel - .025, 2);

                if (this.RulesView is { blockView.diagram: { } diagram })
                    diagram.UpdateZoomLevel(ZoomControler.ZoomLevel);

                // Returning here keeps zoom-out keys from reaching the rules view, whereas the
                // zoom-in branch has no return and falls through to the forwarding below.
                return;
            }

            // Any key not consumed above, including a zoom-in key after zooming, is passed on to
            // the rules view.
            this.RulesView.ExecuteKeyDown(e);
        }

        #endregion

        #region HandleCommands

        public void ExecuteCommand(string command)
        {
            // Commands that arrive while the configuration is null or ModeView is not 1 are
            // dropped.
            if (RulesView.RulesConfiguration is { ModeView: 1 })
            {
                this.RulesView.ExecuteCommand(command);
                
                return;   
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns true when the item is a T, or is an ArrayList compound memento holding a T at
        /// any depth; each entry from 0 to Size - 1 is read with PeekAt and checked recursively, so
        /// a compound holding another compound that holds a T yields true.
        /// </summary>
        private bool ContainsItemOfType<T>(object item)
        {
            if (item is T)
                return true;

            if (item is Memento.CompoundMemento<ArrayList> lm)
                for (var j = 0; j < lm.Size; ++j)
                    if (this.ContainsItemOfType<T>(lm.PeekAt(j)))
                        return true;

            return false;
        }

        #endregion

        #region UpdateData

        public void UpdateData()
        {
            // Refreshing the view consists only of giving keyboard focus to this grid.
            Keyboard.Focus(this);
        }

        #endregion

        #region HandlePropertyChanging

        /// <summary>
        /// Each property name maps to exactly one save or capture method, and names not listed fall
        /// through the switch and are ignored.
        /// </summary>
        private void OnModelPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Enable":
                    this.SaveRuleSetsEnabled();
                    break;

                case "Size":
                    // Size changes are not recorded while IsUpdatingCanvasSize is set, so canvas
                    // resizes made by the view itself are left out.
                    if (!this.IsUpdatingCanvasSize)
                        this.SaveDocumentSize();
                    break;

                case "Frequency":
                    this.SaveRuleSetsFrequency();
                    break;

                case "RuleSetsDescription":
                    this.SaveRuleSetsDescription();
                    break;

                case "Trigger":
                    this.SaveRuleSetsTrigger();
                    break;

                case "Fact":
                    this.SaveFactValue();
                    break;

                case "Facts_Remove":
                    this.SaveSelectedFact();
                    break;

                case "Facts_Add":
                    this.SaveFactCount();
                    break;

                case "Assertion":
                    this.CaptureAssertionMemento();
                    break;

                case "Assertions_Remove":
                    this.CaptureSelectedAssertionIndex();
                    break;

                case "Assertions_Add":
                    this.CaptureAssertionCount();
                    break;

                case "Actions_Remove":
                    this.CaptureActionMemento();
                    break;

                case "Actions_Add":
                    this.CaptureActionIndexMemento();
                    break;

                case "Rule_NextOperator":
                    this.CaptureRuleMemento();
                    break;

                case "Rules_Remove":
                    this.CapturePreviousRuleMemento();
                    break;

                case "Rules_Add":
                    this.CaptureRuleIndexMemento();
                    break;

                case "RulesExpression_Remove":
                    this.CaptureRuleExpressionState();
                    break;

                case "RulesExpression_Add":
                    this.CaptureExpressionRuleState();
                    break;

                case "LogicalOperator_Remove":
                    this.CaptureLogicalOperatorState();
                    break;

                case "LogicalOperator_Add":
                    this.RecordLogicalOperatorPosition();
                    break;

                case "FlowchartRules_Remove":
                    this.CaptureFlowchartRuleState();
                    break;

                case "FlowchartRules_Add":
                    this.SaveFlowchartRuleState2();
                    break;

                case "Goals_Remove":
                    this.SaveGoalState2();
                    break;

                case "Goals_Add":
                    this.SaveGoalIndexState();
                    break;

                case "Action":
                    this.SaveActionState();
                    break;

                case "IsEnabled":
                    this.SaveIsEnabledState();
                    break;

                case "Priority":
                    this.SavePriorityState();
                    break;

                case "RuleDescription":
                    this.SaveRuleDescriptionState();
                    break;

                case "RuleFrequency":
                    this.SaveRuleFrequencyState();
                    break;

                case "RuleTrigger":
                    this.SaveRuleTriggerState();
                    break;

                case "RuleDatabasePrefix":
                    this.SaveDatabasePrefixState();
                    break;

                case "RuleExpression":
                    this.SaveRuleExpressionsState();
                    break;

                case "LogicalOperator":
                    this.SaveLogicalOperatorState();
                    break;

                // Both the collection name and the single-item name share one save method.
                case "FlowchartRules":
                case "FlowchartRule":
                    this.SaveFlowchartRuleState();
                    break;

                case "Goal":
                    this.SaveGoalState();
                    break;

                case "ModeView":
                    this.SaveRuleModeViewState();
                    break;

                // Connector info changes reuse the RuleExpression save method rather than having
                // their own.
                case "SvConnectorInfo":
                    this.SaveRuleExpressionsState();
                    break;
            }
        }

        #endregion
    }
}
