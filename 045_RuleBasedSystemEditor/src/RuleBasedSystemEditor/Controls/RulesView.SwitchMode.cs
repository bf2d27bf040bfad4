/*
 * Switches the rules editor between a block-diagram mode and a structure mode, and styles the two
 * mode buttons. The click handler refuses to switch while the document is dirty. It asks before
 * discarding existing rules, actions and logical operators, and empties them between two
 * OnCompoundDoEvent calls. It then calls SwitchMode and stores the new mode in
 * RulesConfiguration.ModeView. SwitchMode shows one content panel and collapses the other, and
 * hover handlers swap button foregrounds between white and DefaultBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Dialogs;


namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaktionslogik für RulesView.xaml
    /// </summary>
    public partial class RulesView : UserControl
    {
        private void OnViewSwitchClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            RBSView view = DataContext as RBSView;
            RBSDocument doc = view?.Document as RBSDocument;

            if (view == null) return;

            // Unsaved changes block any switch with a warning, and this check runs before the
            // sender is examined.
            if (doc != null && doc.IsDirty)
            {
                MessageBox.Show(StringTable.Rules_SwitchMode_IsDirty, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (element == null) return;

            // Only a sender named "btBlocks" selects mode 1 (blocks); any other name selects 0
            // (structure).
            int mode = element?.Name == "btBlocks" ? 1 : 0;

            if (RulesConfiguration != null && RulesConfiguration.ModeView != mode)
            {
                bool hasContent = RulesConfiguration.Rules.Count != 0
                    || RulesConfiguration.Actions.Count != 0
                    || RulesConfiguration.LogicalOperators.Count != 0;

                // An empty configuration switches without a prompt; answering No skips clearing
                // and switching.
                if (!hasContent || MessageBox.Show(StringTable.Rule_ModeView_Changing, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    OnCompoundDoEvent(true);

                    // Items are always removed at index 0 until the count reaches zero, so
                    // shifting indices never skip an entry. Each one is marked selected just
                    // before removal, and a rule's expressions are emptied before the rule itself.
                    while (RulesConfiguration.Rules.Count > 0)
                    {
                        Rule rule = RulesConfiguration.Rules[0];

                        while (rule.Expressions.Count > 0)
                        {
                            rule.Expressions[0].IsSelected = true;
                            rule.Expressions.RemoveAt(0);
                        }

                        RulesConfiguration.Rules[0].IsSelected = true;
                        RulesConfiguration.Rules.RemoveAt(0);
                    }

                    while (RulesConfiguration.Actions.Count > 0)
                    {
                        RulesConfiguration.Actions[0].IsSelected = true;
                        RulesConfiguration.Actions.RemoveAt(0);
                    }

                    while (RulesConfiguration.LogicalOperators.Count > 0)
                    {
                        RulesConfiguration.LogicalOperators[0].IsSelected = true;
                        RulesConfiguration.LogicalOperators.RemoveAt(0);
                    }

                    // SwitchMode runs after clearing and before ModeView is updated.
                    SwitchMode(mode == 1);

                    RulesConfiguration.ModeView = mode;

                    OnCompoundDoEvent(false);

                    view.UpdateZoomVisibility();
                }
            }

            // Raised even when nothing changed, for example when the mode already matches, the
            // user declined, or RulesConfiguration is null.
            SwitchModeHandler?.Invoke(mode == 1);
        }

        /// <summary>
        /// When there is no RBSView DataContext, doc is null; when RulesConfiguration is null, an
        /// empty description is passed.
        /// </summary>
        public void SwitchMode(bool isBlockSettings)
        {
            RBSDocument doc = DataContext is RBSView viewControl ? viewControl.Document as RBSDocument : null;

            if (isBlockSettings)
            {
                blockView.InitDiagram(RulesConfiguration != null ? RulesConfiguration.Description : "", doc);

                UpdateModeButtons(btBlocks, btStructure);

                // The white foreground is skipped while the pointer is over the button, leaving
                // the hover handlers in charge.
                if (!btBlocks.IsMouseOver)
                    btBlocks.Foreground = Brushes.White;

                ContentBlocks.Visibility = Visibility.Visible;
                ContentStructure.Visibility = Visibility.Collapsed;

                LoadBlocks();
            }
            else
            {
                UpdateModeButtons(btStructure, btBlocks);

                if (!btStructure.IsMouseOver)
                    btStructure.Foreground = Brushes.White;

                ContentBlocks.Visibility = Visibility.Collapsed;
                ContentStructure.Visibility = Visibility.Visible;

                RestoreStructureComponents();
            }
        }

        /// <summary>
        /// Restores DefaultBrush only on buttons currently showing a white foreground.
        /// </summary>
        private void ToggleButtonHighlight(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;

            if (b == null) return;

            if (b.Foreground == Brushes.White)
                b.Foreground = DefaultBrush;
        }

        private void HighlightButton(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;

            if (b == null) return;

            // After UpdateModeButtons, only the active button has a DefaultBrush background, so
            // only it turns white on hover.
            if (b.Background != DefaultBrush) return;

            b.Foreground = Brushes.White;
        }

        /// <summary>
        /// The active button gets a DefaultBrush background at full opacity; the other gets a white
        /// background at 0.35 opacity.
        /// </summary>
        private void UpdateModeButtons(Button activeButton, Button oButton)
        {
            oButton.Foreground = DefaultBrush;
            oButton.Background = Brushes.White;

            activeButton.Foreground = DefaultBrush;
            activeButton.Background = DefaultBrush;

            activeButton.Opacity = 1;
            oButton.Opacity = 0.35;
        }

        public void RestoreStructureComponents()
        {
            RestoreRules();
            RestoreActions();
        }

        public Point GetPosition(DragEventArgs e) 
        {
            // Falls back to (0, 0) when blockView is null.
            return blockView?.GetPosition(e) ?? new Point(0, 0);
        }

        private void RefreshRules()
        {
            if (RulesConfiguration == null) return;

            // The view is rebuilt only when at least one rule exists.
            if (RulesConfiguration.Rules.Count > 0)
                BuildRulesView();
        }
    }
}
