/*
 * Shows one rule expression as read-only text and opens an editing dialog for it when configured,
 * then refreshes the display from the edited object. The constructor sets the grid's data context
 * to the expression and binds text blocks through a shared converter. An assertion list is shown
 * instead as a stack of rows built by FillAssertions. Configure rebuilds the bindings after a
 * confirmed edit, because the edit may change the kind of condition expression. Three events
 * (delete, changed, compound insert or delete) let the owner react, and each has register and
 * unregister methods that keep one subscription per handler method.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Properties;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for RuleExpressionConfig.xaml
    /// </summary>
    public partial class RuleExpressionConfig : UserControl
    {
        #region Attributes
        /// <summary>
        /// The expression being displayed; it is passed to the dialog and to every raised event,
        /// and it is tested again after editing to pick the right layout.
        /// </summary>
        private RuleExpression editedExpression;
        /// <summary>
        /// Used only to build the edit dialog.
        /// </summary>
        private string editedDocumentPath;
        /// <summary>
        /// Created lazily and shared by all text bindings; it stays null after construction for an
        /// assertion list, so Configure creates it when needed.
        /// </summary>
        private RuleExpressionConverter converter;
        #endregion

        #region Properties
        #endregion

        #region Construction and destruction
        /// <summary>
        /// With a null expression, the method returns right after InitializeComponent, so no data
        /// context or binding is set.
        /// </summary>
        public RuleExpressionConfig(RuleExpression ruleExpression, string documentPath)
        {
            InitializeComponent();

            editedExpression = ruleExpression;
            editedDocumentPath = documentPath;

            if (editedExpression == null)
                return;

            // All relative binding paths below, such as "Property" or "ConditionExpression.Type",
            // resolve against this expression through the grid's data context.
            gConfig.DataContext = ruleExpression;

            #region Stack panels visibility
            // BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so tbNot
            // shows only when the expression's Not flag is set.
            var booleanToVisibilityConverter = new BooleanToVisibilityConverter();

            Binding spNotVisibility = new Binding
            {
                Converter = booleanToVisibilityConverter,
                ConverterParameter = StringTable.Rbs_Rules_Value
            };

            spNotVisibility.Path = new PropertyPath("Not");
            tbNot.SetBinding(TextBlock.VisibilityProperty, spNotVisibility);

            // These three bindings have no converter, so the named source properties must supply
            // values the Visibility property accepts.
            gExtraValue.SetBinding(UIElement.VisibilityProperty, new Binding("ExtraColumnsVisibility"));

            gTagAlarmed.SetBinding(TextBlock.VisibilityProperty, new Binding("TagAlarmedVisibility"));

            spAssertions.SetBinding(UIElement.VisibilityProperty, new Binding("AssertionsVisibility"));
            #endregion

            // An assertion list replaces the single property, operator and value layout, and the
            // method returns before any text binding or the converter is created.
            AssertionConditionalExpression assertions = editedExpression.ConditionExpression as AssertionConditionalExpression;
            if (assertions != null)
            {
                spProperty.Visibility = Visibility.Collapsed;
                spOperator.Visibility = Visibility.Collapsed;
                spValue.Visibility = Visibility.Collapsed;
                FillAssertions(assertions);
                return;
            }

            if (converter == null)
                converter = new RuleExpressionConverter();

            #region Values to show

            // Property
            Binding bindingLeft = new Binding("Property")
            {
                Converter = converter,
                ConverterParameter = StringTable.Rbs_Rules_Property
            };
            bindingLeft.Path = new PropertyPath("Property");
            tbProperty.SetBinding(TextBlock.TextProperty, bindingLeft);

            // Operator
            Binding bindingOperator = new Binding("Operator")
            {
                Converter = converter,
                ConverterParameter = StringTable.Rbs_Rules_Operator
            };
            bindingOperator.Path = new PropertyPath("Operator");
            tbOperator.SetBinding(TextBlock.TextProperty, bindingOperator);

            // Value
            Binding bindingRight = new Binding("Value")
            {
                Converter = converter,
                ConverterParameter = StringTable.Rbs_Rules_Value
            };
            bindingRight.Path = new PropertyPath("Value");
            tbValue.SetBinding(TextBlock.TextProperty, bindingRight);

            // A range condition has a second bound, so its lower operator and value get their own
            // text blocks.
            if (editedExpression.ConditionExpression is IConditionBetween)
            {
                // Value (min)
                Binding bindingOperatorExtra = new Binding("ConditionExpression.OperatorBefore")
                {
                    Converter = converter,
                    ConverterParameter = StringTable.Rbs_Rules_Operator
                };
                bindingOperatorExtra.Path = new PropertyPath("ConditionExpression.OperatorBefore");
                tbOperatorExtra.SetBinding(TextBlock.TextProperty, bindingOperatorExtra);

                // ValueExtra
                Binding bindingRightExtra = new Binding("ConditionExpression.ValueBefore")
                {
                    Converter = converter,
                    ConverterParameter = StringTable.Rbs_Rules_Value
                };
                bindingRightExtra.Path = new PropertyPath("ConditionExpression.ValueBefore");
                tbValueExtra.SetBinding(TextBlock.TextProperty, bindingRightExtra);
            }

            // Only a tag-alarmed condition has a Type to show; for other kinds tbTagAlarmedType
            // keeps no binding.
            if (editedExpression.ConditionExpression is TagAlarmedConditionExpression)
            {
                // Tag alarmed type
                Binding bindingTagAlarmedType = new Binding("ConditionExpression.Type")
                {
                    Converter = converter,
                    ConverterParameter = StringTable.Rbs_Rules_Condition_Type
                };
                bindingTagAlarmedType.Path = new PropertyPath("ConditionExpression.Type");
                tbTagAlarmedType.SetBinding(TextBlock.TextProperty, bindingTagAlarmedType);
            }

            #endregion
        }
        #endregion

        #region Event handling

        #region 'DeleteExpression' event

        public delegate void DeleteExpressionHandler(RuleExpression obj);
        /// <summary>
        /// Event handler used when the expression must be deleted.
        /// </summary>
        public event DeleteExpressionHandler DeleteExpressionEvent;
        /// <summary>
        /// If anything is subscribed, every entry with the same method is removed first, so
        /// registering one handler twice leaves a single subscription.
        /// </summary>
        public void RegisterDeleteExpression(DeleteExpressionHandler handler)
        {
            if (DeleteExpressionEvent != null) UnregisterDeleteExpression(handler);
            DeleteExpressionEvent += handler;
        }

        /// <summary>
        /// Matching compares only the delegate's Method, not its target, so entries for the same
        /// method bound to other instances are removed as well.
        /// </summary>
        public void UnregisterDeleteExpression(DeleteExpressionHandler handler)
        {
            if (DeleteExpressionEvent == null)
                return;
            var invocationList = DeleteExpressionEvent.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var mi = invocationList[i];
                if (mi.Method == handler.Method)
                    DeleteExpressionEvent -= (DeleteExpressionHandler)mi;
            }
        }
        #endregion

        #region 'ExpressionChanged' event
        public delegate void ExpressionChangedHandler(RuleExpression obj);
        /// <summary>
        /// Event handler used when the expression has changed.
        /// </summary>
        #pragma warning disable 108
        public event ExpressionChangedHandler ExpressionChangedEvent;
        #pragma warning restore 108
        public void RegisterExpressionChanged(ExpressionChangedHandler handler)
        {
            if (ExpressionChangedEvent != null)
                UnregisterExpressionChanged(handler);
            ExpressionChangedEvent += handler;
        }

        public void UnregisterExpressionChanged(ExpressionChangedHandler handler)
        {
            if (ExpressionChangedEvent == null)
                return;
            var invocationList = ExpressionChangedEvent.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var mi = invocationList[i];
                if (mi.Method == handler.Method)
                    ExpressionChangedEvent -= (ExpressionChangedHandler)mi;
            }
        }
        #endregion

        #region 'CompoundDo' event

        public delegate void CompoundDoHandler(bool value);

        /// <summary>
        /// Event handler used when the expression is a compound, and the user
        /// adds or deletes an element to the expression.
        /// The parameter indicates if it is inserting an element (true) or
        /// deleting it (false).
        /// </summary>
        public event CompoundDoHandler CompoundDoEvent;
        public void RegisterCompoundDo(CompoundDoHandler handler)
        {
            if (CompoundDoEvent != null) UnregisterCompoundDo(handler);
            CompoundDoEvent += handler;
        }


        public void UnregisterCompoundDo(CompoundDoHandler handler)
        {
            if (CompoundDoEvent == null)
                return;
            var invocationList = CompoundDoEvent.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var mi = invocationList[i];
                // Unlike the other two unregister methods, this subtracts the given handler itself
                // for each method match, which removes only a delegate equal to it in both method
                // and target.
                if (mi.Method == handler.Method)
                    CompoundDoEvent -= handler;
            }
        }
        #endregion

        /// <summary>
        /// Opens the modal edit dialog on a mouse click and, if the user confirms, redraws this
        /// control for whatever kind of condition the expression now holds.
        /// </summary>
        private void Configure(object sender, MouseButtonEventArgs e)
        {
            EditRuleExpressionDlg editDlg = new EditRuleExpressionDlg(editedExpression, editedDocumentPath, null);

            // Registered before ShowDialog so compound add or delete actions inside the dialog are
            // relayed through this control's CompoundDoEvent, and unregistered once the dialog
            // closes.
            editDlg.RegisterCompoundDo(OnCompoundDo);

            // Taken before the dialog runs, so it records whether the condition was a range before
            // editing; the checks after the dialog compare it with the new kind.
            bool isBetween = ((editedExpression.ConditionExpression is IConditionBetween));

            Binding bindingTagAlarmedType;

            // DialogResult is a nullable bool, and the display is refreshed only when it is
            // exactly true; a cancelled or closed dialog changes nothing here.
            editDlg.ShowDialog();
            var result = editDlg.DialogResult;


            editDlg.UnregisterCompoundDo(OnCompoundDo);

            AssertionConditionalExpression expression = editedExpression.ConditionExpression as AssertionConditionalExpression;
            if (result == true)
            {
                // For an assertion list the single-value panels are hidden and the rows rebuilt,
                // and ExpressionChangedEvent is not raised on this path.
                if (expression != null)
                {
                    spProperty.Visibility = Visibility.Collapsed;
                    spOperator.Visibility = Visibility.Collapsed;
                    spValue.Visibility = Visibility.Collapsed;
                    FillAssertions(expression);
                }
                else
                {
                    // The property, operator and value bindings are set here as well, because the
                    // constructor skips them for a control built for an assertion list.
                    if (converter == null)
                        converter = new RuleExpressionConverter();
                    tbProperty.SetBinding(TextBlock.TextProperty, new Binding("Property") { Converter = converter, ConverterParameter = StringTable.Rbs_Rules_Property });
                    tbOperator.SetBinding(TextBlock.TextProperty, new Binding("Operator") { Converter = converter, ConverterParameter = StringTable.Rbs_Rules_Operator });
                    tbValue.SetBinding(TextBlock.TextProperty, new Binding("Value") { Converter = converter, ConverterParameter = StringTable.Rbs_Rules_Value });

                    // If the condition was a range and no longer is, the extra operator and value
                    // texts are cleared; if it was not and now is, they are bound.
                    if (isBetween)
                    {
                        // ClearValue removes the old binding, so stale lower-bound text from the
                        // previous range condition does not remain.
                        if (!(editedExpression.ConditionExpression is IConditionBetween))
                        {
                            tbOperatorExtra.ClearValue(TextBlock.TextProperty);
                            tbValueExtra.ClearValue(TextBlock.TextProperty);
                        }

                        if (editedExpression.ConditionExpression is TagAlarmedConditionExpression)
                            tbTagAlarmedType.SetBinding(TextBlock.TextProperty, new Binding("ConditionExpression.Type") { Converter = converter, ConverterParameter = StringTable.Rbs_Rules_Condition_Type });
                    }
                    else
                    {
                        // Here the condition was not a range before editing, so the lower-bound
                        // bindings may not exist yet and are created now.
                        if (editedExpression.ConditionExpression is IConditionBetween)
                        {
                            if (converter == null)
                                converter = new RuleExpressionConverter();

                            Binding bindingOperatorExtra;
                            Binding bindingRightExtra;

                            bindingOperatorExtra = new Binding("ConditionExpression.OperatorBefore")
                            {
                                Converter = converter,
                                ConverterParameter = StringTable.Rbs_Rules_Operator
                            };
                            bindingOperatorExtra.Path = new PropertyPath("ConditionExpression.OperatorBefore");
                            tbOperatorExtra.SetBinding(TextBlock.TextProperty, bindingOperatorExtra);

                            bindingRightExtra = new Binding("ConditionExpression.ValueBefore")
                            {
                                Converter = converter,
                                ConverterParameter = StringTable.Rbs_Rules_Value
                            };
                            bindingRightExtra.Path = new PropertyPath("ConditionExpression.ValueBefore");
                            tbValueExtra.SetBinding(TextBlock.TextProperty, bindingRightExtra);
                        }

                        if (editedExpression.ConditionExpression is TagAlarmedConditionExpression)
                        {
                            bindingTagAlarmedType = new Binding("ConditionExpression.Type")
                            {
                                Converter = converter,
                                ConverterParameter = StringTable.Rbs_Rules_Condition_Type
                            };
                            bindingTagAlarmedType.Path = new PropertyPath("ConditionExpression.Type");
                            tbTagAlarmedType.SetBinding(TextBlock.TextProperty, bindingTagAlarmedType);
                        }
                    }

                    // Made visible again because a previous edit or the constructor may have
                    // collapsed them for an assertion list.
                    spValue.Visibility = Visibility.Visible;
                    spProperty.Visibility = Visibility.Visible;
                    spOperator.Visibility = Visibility.Visible;

                    // Raised only after a confirmed edit of a non-assertion expression, once the
                    // display has been rebound.
                    if (ExpressionChangedEvent != null)
                        ExpressionChangedEvent(editedExpression);
                }
            }
        }

        #region Delete Expression
        /// <summary>
        /// Any answer other than Yes aborts; this control does not remove itself, so subscribers
        /// must do the deletion.
        /// </summary>
        private void DeleteExpression(object sender, MouseButtonEventArgs e)
        {
            if (System.Windows.MessageBox.Show(StringTable.RBS_Question_Delete, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            
            // The delegate is copied to a local first so that it cannot become null between the
            // check and the call.
            DeleteExpressionHandler handler = DeleteExpressionEvent;
            if (handler != null)
                handler(editedExpression);
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Called when the expression has changed.
        /// </summary>
        /// <param name="value">Value of the element inserted (true) or deleted (false) from the compound.</param>
        private void OnCompoundDo(bool value)
        {
            // Passes the dialog's insert (true) or delete (false) flag on unchanged to this
            // control's subscribers.
            CompoundDoHandler handler = CompoundDoEvent;
            if (handler != null)
                handler(value);
        }

        /// <summary>
        /// Rebuilds the assertion panel, adding one row per entry in the order the collection gives
        /// them.
        /// </summary>
        private void FillAssertions(AssertionConditionalExpression a)
        {
            // Cleared before the null check, so a null argument still leaves an empty panel and
            // removes rows from an earlier fill.
            spAssertions.Children.Clear();

            if (a == null)
                return;

            foreach (AssertionConditional ac in a.AssertionConditionals)
            {
                RbsHelper.InsertAssertion(ac, spAssertions, null, null);
            }
        }
        #endregion
        #endregion
    }
}
