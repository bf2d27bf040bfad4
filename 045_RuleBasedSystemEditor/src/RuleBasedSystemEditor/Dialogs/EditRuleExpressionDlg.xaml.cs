/*
 * Lets the user pick a condition type for a rule expression from a popup list and edit its
 * parameters in one of nine template controls hosted in the dialog. The constructor builds the
 * condition list, loads shared autocomplete facts and, when an expression is given, shows the
 * template named by the expression's Condition, filled with its values. Picking a different list
 * entry shows that condition's template in its reset state instead of loading values. On OK, the
 * condition name, Not flag and template fields are written back into the expression, between
 * compound-do notifications of true and then false. Closing the dialog swaps the shared
 * autocomplete fact dictionary for an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Helpers;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using AssertionConditionalExpression = RuleBasedSystemEditor.Properties.ConditionExpression.AssertionConditionalExpression;

namespace RuleBasedSystemEditor.Dialogs
{
    public partial class EditRuleExpressionDlg
    {
        /// <summary>
        /// Each name becomes one list box item, and the same strings are the case labels in
        /// InitTemplates, SetTemplate and OKButton_Click, so a name missing from those switches
        /// falls through to the default template. The list is an instance field, so the
        /// constructor's extra entry affects only this dialog.
        /// </summary>
        public List<string> _rbsConditionsTypes = new List<string>
            {"Default Condition", "DateTime After", "DateTime Before", "DateTime Equal", "DateTime Between",
            "String Length", "Numeric Between", "Tag Quality", "Tag Alarmed", "Aggregate Functions"};

        private RuleExpression _expression;
        private string _docPath;
        /// <summary>
        /// Backing delegate for CompoundDoEvent; it holds the combined handlers and is null when
        /// none are subscribed.
        /// </summary>
        private CompoundDoHandler _compoundDoHandler;

        /// <summary>
        /// The accessors use a compare-exchange loop instead of a lock: build the new combined
        /// delegate from a snapshot, and swap it in only if the field still holds that snapshot; if
        /// another thread changed it in between, CompareExchange returns the newer value and the
        /// loop retries from it.
        /// </summary>
        public event CompoundDoHandler CompoundDoEvent
        {
            add
            {
                var existingHandlers = _compoundDoHandler;
                CompoundDoHandler previousHandlers;
                do
                {
                    previousHandlers = existingHandlers;
                    var newHandlers = (CompoundDoHandler) Delegate.Combine(previousHandlers, value);
                    existingHandlers = Interlocked.CompareExchange(ref _compoundDoHandler, newHandlers, previousHandlers);
                } while (existingHandlers != previousHandlers);
            }

            // Same loop as add; Delegate.Remove yields null once the last handler is gone, which
            // leaves _compoundDoHandler null.
            remove
            {
                var existingHandlers = _compoundDoHandler;
                CompoundDoHandler previousHandlers;
                do
                {
                    previousHandlers = existingHandlers;
                    var newHandlers = (CompoundDoHandler) Delegate.Remove(previousHandlers, value);
                    existingHandlers = Interlocked.CompareExchange(ref _compoundDoHandler, newHandlers, previousHandlers);
                } while (existingHandlers != previousHandlers);
            }
        }

        /// <summary>
        /// Removing first means registering the same handler again replaces it rather than adding a
        /// second copy that would fire twice per OK.
        /// </summary>
        public void RegisterCompoundDo(CompoundDoHandler handler)
        {
            if (_compoundDoHandler != null)
                UnregisterCompoundDo(handler);
            CompoundDoEvent += handler;
        }

        public void UnregisterCompoundDo(CompoundDoHandler handler)
        {
            if (_compoundDoHandler == null)
                return;

            var invocationList = _compoundDoHandler.GetInvocationList();
            for (var i = 0; i < invocationList.Length; i++)
            {
                // The Method comparison only decides whether to try removing; the -= that follows
                // goes through Delegate.Remove, which matches both target and method and drops the
                // last matching entry.
                if (invocationList[i].Method == handler.Method)
                {
                    CompoundDoEvent -= handler;
                    break;
                }
            }
        }

        public EditRuleExpressionDlg(RuleExpression expression, string docPath, List<AssertionConditionalExpression> assertions)
        {
            // This must run before FillConditions, which turns the list into list box items.
            if (!RbsHelper.IsBasicRule(docPath))
                _rbsConditionsTypes.Add("Assertion");

            InitializeComponent();
            _docPath = docPath;
            FillConditions();
            // With no expression, tbHeader keeps its markup text, no template is loaded,
            // autocomplete is not filled, and OK just closes the dialog.
            if (expression != null)
            {
                _expression = expression;
                tbHeader.Text = _expression.Condition;
                InitTemplates();
                FillAutoComplete(assertions);
            }

            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The handler unsubscribes itself so the dialog holds no reference to it after
            // closing.
            Closed -= OnClosed;
            // AutoCompleteHelper.AutoCompleteFacts is static, so without this reset the facts
            // loaded for this document would stay visible to later editors.
            AutoCompleteHelper.AutoCompleteFacts = new Dictionary<string, IFact>();
        }

        private void FillConditions()
        {
            // Items are added in list order, so "Assertion", when present, is always last.
            foreach (var item in _rbsConditionsTypes.Select(condition => new ListBoxItem
            {
                Content = condition
            }))
            {
                lbConditions.Items.Add(item);

            }
        }

        private void FillAutoComplete(List<AssertionConditionalExpression> assertions)
        {
            AutoCompleteHelper.AutoCompleteFacts = RbsHelper.FillAutoCompleteFacts(_docPath, assertions);
        }

        private void InitTemplates()
        {
            if (_expression == null)
                return;

            ckNot.IsChecked = _expression.Not;
            // tbHeader.Text holds the expression's Condition here; any unknown text selects the
            // default template. The three single-date conditions share dateOneTemplate.
            switch (tbHeader.Text)
            {
                case "DateTime After":
                    SetDateOneTemplate();
                    break;
                case "String Length":
                    SetStringLengthTemplate();
                    break;
                case "Numeric Between":
                    SetNumericBetweenTemplate();
                    break;
                case "Tag Quality":
                    SetTagQualityTemplate();
                    break;
                case "Tag Alarmed":
                    SetTagAlarmedTemplate();
                    break;
                case "DateTime Equal":
                    SetDateOneTemplate();
                    break;
                case "DateTime Between":
                    SetDateTwoTemplate();
                    break;
                case "Aggregate Functions":
                    SetAggregateFunctionsTemplate();
                    break;
                case "DateTime Before":
                    SetDateOneTemplate();
                    break;
                case "Assertion":
                    SetAssertionTemplate();
                    break;
                default:
                    SetDefaultTemplate();
                    break;
            }
        }

        private void lbConditions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Re-selecting the condition already shown returns here, so the template is not reset
            // and the user's edits survive.
            if (tbHeader.Text == lbConditions.SelectedValue?.ToString())
                return;
            pCondition.IsOpen = false;
            tbHeader.Text = lbConditions.SelectedValue?.ToString();
            SetTemplate();
        }

        /// <summary>
        /// Unlike InitTemplates, this resets the chosen template instead of loading the
        /// expression's values into it.
        /// </summary>
        private void SetTemplate()
        {
            if (_expression == null)
                return;

            // The Not box is reloaded from the expression, so an unsaved toggle is lost when the
            // condition changes.
            ckNot.IsChecked = _expression.Not;
            // Only the assertion template sets Height, so it is restored here first; e.g.
            // switching from Assertion to String Length brings the height back to 125 before the
            // width changes.
            Height = 125;
            switch (tbHeader.Text)
            {
                case "DateTime After":
                    ResetDateOneTemplate();
                    break;
                case "String Length":
                    ResetStringLengthTemplate();
                    break;
                case "Numeric Between":
                    ResetNumericBetweenTemplate();
                    break;
                case "Tag Quality":
                    ResetTagQualityTemplate();
                    break;
                case "Tag Alarmed":
                    ResetTagAlarmedTemplate();
                    break;
                case "DateTime Equal":
                    ResetDateOneTemplate();
                    break;
                case "DateTime Between":
                    ResetDateTwoTemplate();
                    break;
                case "Aggregate Functions":
                    ResetAggregateFunctionsTemplate();
                    break;
                case "DateTime Before":
                    ResetDateOneTemplate();
                    break;
                case "Assertion":
                    ResetAssertionTemplate();
                    break;
                default:
                    ResetDefaultTemplate();
                    break;
            }
        }

        /// <summary>
        /// Each Set method hides every template, sizes the window to its own template's
        /// ControlWidth, then loads the expression into that template.
        /// </summary>
        private void SetDefaultTemplate()
        {
            HideAllTemplates();
            Width = defaultTemplate.ControlWidth;
            defaultTemplate.InitTemplate(_expression);
        }
        
        private void SetDateOneTemplate()
        {
            HideAllTemplates();
            Width = dateOneTemplate.ControlWidth;
            // The header text is passed because one date control serves After, Equal and Before
            // and needs to know which of them it is editing.
            dateOneTemplate.InitTemplate(_expression, tbHeader.Text);
        }

        private void SetDateTwoTemplate()
        {
            HideAllTemplates();
            Width = dateTwoTemplate.ControlWidth;
            dateTwoTemplate.InitTemplate(_expression);
        }

        private void SetStringLengthTemplate()
        {
            HideAllTemplates();
            Width = stringLengthTemplate.ControlWidth;
            stringLengthTemplate.InitTemplate(_expression);
        }
        
        private void SetNumericBetweenTemplate()
        {
            HideAllTemplates();
            Width = numericBetweenTemplate.ControlWidth;
            numericBetweenTemplate.InitTemplate(_expression);
        }

        private void SetTagQualityTemplate()
        {
            HideAllTemplates();
            Width = tagQualityTemplate.ControlWidth;
            tagQualityTemplate.InitTemplate(_expression);
        }

        private void SetTagAlarmedTemplate()
        {
            HideAllTemplates();
            Width = tagAlarmedTemplate.ControlWidth;
            tagAlarmedTemplate.InitTemplate(_expression);
        }

        private void SetAggregateFunctionsTemplate()
        {
            HideAllTemplates();
            Width = aggregateFunctionsTemplate.ControlWidth;
            // The available aggregate functions are refreshed from the document before the
            // expression's values are applied to the control.
            aggregateFunctionsTemplate.UpdateAggregateFunctions(_docPath);
            aggregateFunctionsTemplate.InitTemplate(_expression);
        }

        private void SetAssertionTemplate()
        {
            HideAllTemplates();
            Width = assertionTemplate.ControlWidth;
            // Unlike the other templates, the assertion template also sets the window height.
            Height = assertionTemplate.ControlHeight;
            assertionTemplate.InitTemplate(_expression);
        }

        /// <summary>
        /// Each Reset method mirrors its Set counterpart but calls ResetTemplate, which takes no
        /// expression.
        /// </summary>
        private void ResetDefaultTemplate()
        {
            HideAllTemplates();
            Width = defaultTemplate.ControlWidth;
            defaultTemplate.ResetTemplate();
        }

        private void ResetDateOneTemplate()
        {
            HideAllTemplates();
            Width = dateOneTemplate.ControlWidth;
            // As in SetDateOneTemplate, the header text tells the shared control which date
            // comparison it is resetting.
            dateOneTemplate.ResetTemplate(tbHeader.Text);
        }

        private void ResetDateTwoTemplate()
        {
            HideAllTemplates();
            Width = dateTwoTemplate.ControlWidth;
            dateTwoTemplate.ResetTemplate();
        }

        private void ResetStringLengthTemplate()
        {
            HideAllTemplates();
            Width = stringLengthTemplate.ControlWidth;
            stringLengthTemplate.ResetTemplate();
        }

        private void ResetNumericBetweenTemplate()
        {
            HideAllTemplates();
            Width = numericBetweenTemplate.ControlWidth;
            numericBetweenTemplate.ResetTemplate();
        }

        private void ResetTagQualityTemplate()
        {
            HideAllTemplates();
            Width = tagQualityTemplate.ControlWidth;
            tagQualityTemplate.ResetTemplate();
        }

        private void ResetTagAlarmedTemplate()
        {
            HideAllTemplates();
            Width = tagAlarmedTemplate.ControlWidth;
            tagAlarmedTemplate.ResetTemplate();
        }

        private void ResetAggregateFunctionsTemplate()
        {
            HideAllTemplates();
            Width = aggregateFunctionsTemplate.ControlWidth;
            aggregateFunctionsTemplate.UpdateAggregateFunctions(_docPath);
            aggregateFunctionsTemplate.ResetTemplate();
        }

        private void ResetAssertionTemplate()
        {
            HideAllTemplates();
            Width = assertionTemplate.ControlWidth;
            Height = assertionTemplate.ControlHeight;
            assertionTemplate.ResetTemplate();
        }

        /// <summary>
        /// Hidden keeps each template's layout space, unlike Collapsed; the nine controls listed
        /// here are the same nine the switches choose between.
        /// </summary>
        private void HideAllTemplates()
        {
            defaultTemplate.Visibility = Visibility.Hidden;
            dateOneTemplate.Visibility = Visibility.Hidden;
            dateTwoTemplate.Visibility = Visibility.Hidden;
            stringLengthTemplate.Visibility = Visibility.Hidden;
            numericBetweenTemplate.Visibility = Visibility.Hidden;
            tagQualityTemplate.Visibility = Visibility.Hidden;
            tagAlarmedTemplate.Visibility = Visibility.Hidden;
            aggregateFunctionsTemplate.Visibility = Visibility.Hidden;
            assertionTemplate.Visibility = Visibility.Hidden;
        }

        private void Select_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selecting the current header's entry first makes the open list match what is shown,
            // and lbConditions_SelectionChanged returns early for a selection equal to the header.
            lbConditions.SelectedValue = tbHeader.Text;
            pCondition.IsOpen = !pCondition.IsOpen;
            // Fire-and-forget: after 300 ms StaysOpen is cleared, so a later click outside the
            // popup can close it; the discard drops the task on purpose.
            _ = CloseAfterDelay();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Without an expression there is nothing to write back, and no compound-do
            // notification is sent.
            if (_expression == null)
            {
                DialogResult = true;
                return;
            }

            // Copying the delegate into a local means an unsubscribe between the null check and
            // the call cannot leave a null reference to invoke.
            var compoundDo = _compoundDoHandler;
            compoundDo?.Invoke(true);

            // IsSelected is true only while the template writes its fields and is cleared again
            // below.
            _expression.IsSelected = true;
            _expression.Condition = tbHeader.Text;
            _expression.Not = ckNot.IsChecked.Value;

            // The chosen condition name picks which template writes its fields, using the same
            // grouping as InitTemplates, with unmatched names going to the default template.
            switch (_expression.Condition)
            {
                case "Tag Quality":
                    tagQualityTemplate.FinilizeTemplate(_expression);
                    break;
                case "String Length":
                    stringLengthTemplate.FinilizeTemplate(_expression);
                    break;
                case "Numeric Between":
                    numericBetweenTemplate.FinilizeTemplate(_expression);
                    break;                
                case "Tag Alarmed":
                    tagAlarmedTemplate.FinilizeTemplate(_expression);
                    break;
                case "DateTime Equal":
                    dateOneTemplate.FinilizeTemplate(_expression);
                    break;
                case "DateTime After":
                    dateOneTemplate.FinilizeTemplate(_expression);
                    break;
                case "DateTime Between":
                    dateTwoTemplate.FinilizeTemplate(_expression);
                    break;
                case "Aggregate Functions":
                    aggregateFunctionsTemplate.FinilizeTemplate(_expression);
                    break;
                case "DateTime Before":
                    dateOneTemplate.FinilizeTemplate(_expression);
                    break;
                case "Assertion":
                    assertionTemplate.FinilizeTemplate(_expression);
                    break;
                default:
                    defaultTemplate.FinilizeTemplate(_expression);
                    break;
            }
            _expression.IsSelected = false;

            // The field is read again, so handlers added or removed during the finalize step are
            // honoured for the closing notification.
            compoundDo = _compoundDoHandler;
            compoundDo?.Invoke(false);

            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void pCondition_Closed(object sender, EventArgs e)
        {
            // StaysOpen is set back to true for the next opening; only CloseAfterDelay clears it,
            // 300 ms after each toggle.
            pCondition.StaysOpen = true;
        }

        private async Task CloseAfterDelay()
        {
            await Task.Delay(300);
            // Dispatcher.Invoke runs StayOpen on the dispatcher thread, since the popup may only
            // be changed there.
            Dispatcher.Invoke(StayOpen);
        }

        private void StayOpen()
        {
            pCondition.StaysOpen = false;
        }
    }
}
