/*
 * Builds parts of the rules view and runs a small floating operator picker. Clicking the add label
 * in a rule section, or clicking Apply when rules exist, opens an EditOperatorDlg near the mouse,
 * and the caller subscribes its own handler to the dialog's Closed event to act on the choice.
 * ShowOperatorDialog closes any earlier picker through the shared editOperatorDialog field and
 * hooks preview mouse and key handlers on the owner window, so any click or Escape there closes
 * the picker. DetachDialogHandlers unhooks those handlers and clears the field. FindOwnerWindow
 * prefers the floating dock window that shows this document and falls back to the main window.
 */
namespace RuleBasedSystemEditor.Controls
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using AvalonDock;
    using ConfigSuite.Internationalization;
    using RuleBasedSystemEditor.Dialogs;
    using RuleBasedSystemEditor.Properties;

    /// <summary>
    /// Interaction logic für RulesView.xaml
    /// </summary>
    public partial class RulesView : UserControl
    {
        #region methods
        #region internal methods
        /// <summary>
        /// Creates an expanded Expander that holds a vertical stack, adds it to spRules, and
        /// returns the stack so the caller can append rows. The stack's first row is a two-column
        /// grid with a splitter in the auto-width column and the plus-add label in the other. A
        /// click on that label looks up the enclosing StackPanel and acts only if that panel's Tag
        /// holds a Rule.
        /// </summary>
        private StackPanel CreateRuleSection()
        {
            Expander expander = new Expander() { IsExpanded = true };
            StackPanel spExpanders = new StackPanel() { Orientation = Orientation.Vertical };

            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition());

            GridSplitter gs = CreateSplitter();

            Label addButton = new Label() { Content = StringTable.Rbs_Rules_PlusAdd };
            addButton.HorizontalContentAlignment = HorizontalAlignment.Left;
            addButton.HorizontalAlignment = HorizontalAlignment.Left;
            addButton.PreviewMouseDown += OnRuleLabelMouseDown;

            // A disabled splitter cannot be dragged, so it only takes up the first column.
            gs.IsEnabled = false;
            g.Children.Add(gs);
            Grid.SetColumn(gs, 0);

            g.Children.Add(addButton);
            Grid.SetColumn(addButton, 1);

            spExpanders.Children.Add(g);
            expander.Content = spExpanders;
            spRules.Children.Add(expander);
            return spExpanders;
        }

        /// <summary>
        /// Captures this view, the enclosing panel and its rule in a ClickContext, then opens the
        /// picker with the add option, no minus option and "And" preselected. Nothing opens when no
        /// enclosing StackPanel is found or its Tag is not a Rule.
        /// </summary>
        private void OnRuleLabelMouseDown(object sender, RoutedEventArgs e)
        {
            ClickContext context = new ClickContext();
            context.View = this;
            context.Panel = WPFHelpers.WPFHelper.GetVisualParent<StackPanel>(sender as Visual);
            if (context.Panel != null)
            {
                context.Rule = context.Panel.Tag as Rule;
                if (context.Rule != null)
                {
                    ShowOperatorDialog(true, false, "And");
                    if (editOperatorDialog != null)
                        editOperatorDialog.Closed += context.OnOperatorChosen;
                }
            }
        }

        /// <summary>
        /// With no rules, Apply creates the first rule directly and refreshes the rule status
        /// without asking for an operator. Otherwise it opens the picker with the minus option
        /// instead of add, and OnOperatorSelectionChanged handles the choice.
        /// </summary>
        private void OnApplyClicked(object sender, RoutedEventArgs e)
        {
            if (RulesConfiguration.Rules.Count == 0)
            {
                AddNewRule();
                RulesConfiguration.UpdateRuleStatus();
            }
            else
            {
                ShowOperatorDialog(false, true, "And");
                if (editOperatorDialog != null)
                    editOperatorDialog.Closed += OnOperatorSelectionChanged;
            }
        }

        private void ShowOperatorDialog(bool showAdd, bool showMinus, string defaultValue)
        {
            // compute the position for editor ListBox
            Point position = Mouse.GetPosition(null);
            // Closes the previous picker so that only the newest one stays open.
            if (editOperatorDialog != null)
                editOperatorDialog.CloseDlg(true);

            Window mainWindow = FindOwnerWindow();
            if (mainWindow != null)
            {
                // Removing the handlers before adding them keeps each attached once, even when the
                // picker is opened many times.
                mainWindow.PreviewMouseDown -= OnDialogMouseDown;
                mainWindow.PreviewKeyDown -= OnDialogKeyDown;
                mainWindow.PreviewMouseDown += OnDialogMouseDown;
                mainWindow.PreviewKeyDown += OnDialogKeyDown;
                // Shifts the window-relative mouse point by the window origin. For example, mouse
                // (100, 40) in a window at Left 200, Top 50 gives (310, 90). If no owner is found,
                // the point stays window-relative and the dialog gets no Owner.
                position.X += mainWindow.Left + 10;        // 10 is the absolute size of border
                position.Y += mainWindow.Top;
            }

            editOperatorDialog = new EditOperatorDlg(showAdd, showMinus, defaultValue, position);
            editOperatorDialog.Owner = mainWindow;
            editOperatorDialog.Show();
        }

        /// <summary>
        /// Returns null only when there is no application or main window. It scans the main
        /// window's owned windows for a DockableFloatingWindow whose content is an unanchored
        /// FloatingDockablePane and whose title, with asterisks stripped, equals the document name.
        /// </summary>
        private Window FindOwnerWindow()
        {
            Window rbsWindow = null;

            if ((Application.Current != null) && (Application.Current.MainWindow != null))
            {
                RBSView rbs = DataContext as RBSView;
                RBSDocument hbrElement = rbs?.Document as RBSDocument;

                if (hbrElement != null)
                {
                    IEnumerator windowEnum = Application.Current.MainWindow.OwnedWindows.GetEnumerator();
                    try
                    {
                        while (windowEnum.MoveNext())
                        {
                            DockableFloatingWindow wnd = windowEnum.Current as DockableFloatingWindow;
                            if (wnd?.ContentTitle != null)
                            {
                                string title = wnd.ContentTitle.ToString();
                                // Stripping asterisks lets a title such as "Rules*" match a
                                // document named "Rules".
                                if (title.Contains("*"))
                                    title = title.Replace("*", "");

                                if ((wnd.Content is FloatingDockablePane floating) && (floating.Anchor == AnchorStyle.None) && (title == hbrElement.Name))
                                {
                                    rbsWindow = wnd;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        (windowEnum as IDisposable)?.Dispose();
                    }
                }

                if (rbsWindow == null)
                    rbsWindow = Application.Current.MainWindow;
            }

            return rbsWindow;
        }

        /// <summary>
        /// Handles the 'Escape' key for the AND-NOT-OR-Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDialogKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through, and e.Handled is not set, so Escape still reaches later
            // handlers.
            if (e.Key == Key.Escape)
            {
                if (editOperatorDialog != null)
                {
                    editOperatorDialog.CloseDlg(true);
                    editOperatorDialog = null;
                }
            }
        }

        /// <summary>
        /// A press on an add label first tunnels through this window handler, closing the old
        /// picker, before the label's own handler opens a new one.
        /// </summary>
        private void OnDialogMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (editOperatorDialog != null)
            {
                editOperatorDialog.CloseDlg(true);
                editOperatorDialog = null;
            }
        }

        private void OnDialogClosed(object sender, System.EventArgs e)
        {
            DetachDialogHandlers();
        }

        /// <summary>
        /// Unhooks from the window that FindOwnerWindow returns at this moment, then clears the
        /// field without closing the dialog.
        /// </summary>
        private void DetachDialogHandlers()
        {
            Window wnd = FindOwnerWindow();
            if (wnd != null)
            {
                wnd.PreviewMouseDown -= OnDialogMouseDown;
                wnd.PreviewKeyDown -= OnDialogKeyDown;
            }
            if (editOperatorDialog != null)
                editOperatorDialog = null;
        }

        /// <summary>
        /// Create the operator label for one rule and add it to the rules panel
        /// </summary>
        /// <param name="rule">rule as object</param>
        private void AddOperatorLabel(Rule rule)
        {
            string op = rule.NextOperator;
            // A null or empty NextOperator is shown as "And". The text is upper-cased, so "or" is
            // displayed as "OR".
            if (string.IsNullOrEmpty(op))
                op = "And";

            Label addButton = new Label();
            addButton.Width = 50;
            addButton.Height = 25;
            addButton.HorizontalAlignment = HorizontalAlignment.Left;
            addButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            addButton.VerticalContentAlignment = VerticalAlignment.Center;
            addButton.FontWeight = FontWeights.Bold;
            addButton.Foreground = Brushes.White;
            addButton.Background = HeaderBrush;
            addButton.Margin = new Thickness(0, 3, 0, 3);
            addButton.Padding = new Thickness(2.0, 0, 2.0, 0);
            addButton.Content = op.ToUpper();
            // The label keeps its rule in Tag, next to the Btn_Modifier_Click handler.
            addButton.Tag = rule;
            addButton.PreviewMouseDown += Btn_Modifier_Click;

            spRules.Children.Add(addButton);
        }
        #endregion
        #endregion
    }
}
