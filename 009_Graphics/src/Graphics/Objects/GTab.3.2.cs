using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.RuntimeConfiguration;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
#if false // repeat of GTab.3.cs
        /// <summary>
        /// Does nothing unless the viability check passes.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!base.CheckViability())
            {
                return;
            }
            base.LoadComponentData();
            if (!foregroundBrush.DynamicChanged && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                m_oTab.Foreground = foregroundBrush.SelectedBrush;
            }
            // At runtime the background is applied only when subscribed. The GIF background is set
            // later on the dispatcher so that the brush is in place first.
            if (!backgroundBrush.DynamicChanged && (base.IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
            {
                m_oTab.Background = backgroundBrush.SelectedBrush;
                DispatcherObject?.InvokeAsync(new Action(ApplyGifBackground));
            }
            if (!base.IsSubscribed)
            {
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    tabConfig.ColumnsFields.CollectionChanged += OnTabsChanged;
                    m_oTab.SelectionChanged += OnSelectionChanged;
                }
            }
            else
            {
                // A subscribed tab with no configured tab items has its collection cleared.
                if (TabConfig.ColumnsFields.Count == 0)
                {
                    tabItems.Clear();
                }
                // At runtime, selection changes have to reach the TabControl, so the design-time
                // handler that swallows them is removed.
                m_oTab.SelectionChanged -= OnSelectionChanged;
                m_oTab.Loaded += OnTabLoaded;
            }
            bool bSelected = false;
            foreach (TabItem tabItem in ((ItemsControl)m_oTab).Items)
            {
                ((Control)tabItem).Foreground = ((Control)m_oTab).Foreground;
                ((Control)tabItem).Background = ((!(Background.SelectedBrush is ImageBrush)) ? Background.SelectedBrush : System.Windows.Media.Brushes.White);
                ((FrameworkElement)tabItem).Style = CreateTabStyle(false);
                // Selects the first tab that is both visible and enabled and deselects all the
                // others. If no tab qualifies, the first tab is selected as a fallback.
                if (!bSelected && ((UIElement)tabItem).Visibility == Visibility.Visible && ((UIElement)tabItem).IsEnabled)
                {
                    tabItem.IsSelected = true;
                    bSelected = true;
                }
                else
                {
                    tabItem.IsSelected = false;
                }
            }
            if (!bSelected && m_oTab.Items.Count > 0)
            {
                ((TabItem)m_oTab.Items[0]).IsSelected = true;
            }
            foreach (GTabItem tabItem in tabConfig.ColumnsFields)
            {
                tabItem.LoadComponentData(this);
            }
            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            BackgroundHeader.UpdateImageSource();
            if (orientationCombo.Options == null)
            {
                orientationCombo.Options = new List<string>() { StringTable.DisplayName_Top, StringTable.DisplayName_Left };
            }
            else if (orientationCombo.Options.Count == 0)
            {
                orientationCombo.Options = new List<string>() { StringTable.DisplayName_Top, StringTable.DisplayName_Left };
            }
            // A negative index is treated as Top. Index 0 places the strip at the top, and any
            // other index places it on the left.
            if (orientationCombo.SelectedIndex < 0)
            {
                orientationCombo.SelectedIndex = 0;
            }
            switch (orientationCombo.SelectedIndex)
            {
                case 0:
                    m_oTab.TabStripPlacement = Dock.Top;
                    break;
                default:
                    m_oTab.TabStripPlacement = Dock.Left;
                    break;
            }
            // The top-left corner is kept square so that it meets the tab strip, and the other
            // three corners use the configured radius.
            double dRadius = cornerRadius.CornerRadius;
            m_oTab.TabCornerRadius = new CornerRadius(0, dRadius, dRadius, dRadius);
            m_oTab.Style = CreateTabStyle(true);
        }
#endif

        /// <summary>
        /// Runs only when subscribed. The tab is shown with the pending-change flag set, and then
        /// each tab's visibility and enabled state is applied from its settings.
        /// </summary>
        private void OnTabLoaded(object sender, RoutedEventArgs e)
        {
            hasPendingChange = true;
            UpdateTabVisibility();
        }

        private void UpdateTabVisibility()
        {
            int iIndex = 0;
            foreach (GTabItem tabItem in tabConfig.ColumnsFields)
            {
                bool bVisible = false;
                bool bEnabled = false;
                // Only literal "true"/"false" expressions are applied here. Any other expression
                // leaves that tab's state unchanged.
                if (bool.TryParse(tabItem.IsVisible.Expression, out bVisible))
                {
                    setVisibility(iIndex, tabItem.IsVisible.ExpressionBool);
                }
                if (bool.TryParse(tabItem.IsEnabled.Expression, out bEnabled))
                {
                    setIsEnabled(iIndex, tabItem.IsEnabled.ExpressionBool);
                }
                iIndex++;
            }
            if (TabConfig.ColumnsFields.Count <= 0)
            {
                return;
            }
            bool bResult = false;
            // If the first tab's visibility is a non-empty expression that is not a literal bool,
            // the current selection is kept as it is.
            if (!string.IsNullOrEmpty(TabConfig.ColumnsFields[0].IsVisible.Expression) && !bool.TryParse(TabConfig.ColumnsFields[0].IsVisible.Expression, out bResult))
            {
                return;
            }
            // When the first tab is literally visible, its default selection stands and no other
            // tab is searched for.
            if (bResult)
            {
                return;
            }
            // This also covers an empty first expression, where bResult stays false. The first tab
            // whose expression is literally "true" is selected instead.
            GTabItem visibleTab = TabConfig.ColumnsFields.FirstOrDefault((GTabItem g) => bool.TryParse(g.IsVisible.Expression, out bResult) && bResult);
            // If no tab is literally visible, the whole tab control is collapsed rather than left
            // showing no selection.
            if (visibleTab != null)
            {
                m_oTab.SelectedIndex = TabConfig.ColumnsFields.IndexOf(visibleTab);
            }
            else
            {
                m_oTab.Visibility = Visibility.Collapsed;
            }
        }

#if false // repeat of GTab.3.cs
        /// <summary>
        /// This handler is attached only in the designer, where it marks selection changes as
        /// handled so they do not bubble up to parent elements.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((RoutedEventArgs)e).Handled = true;
        }
#endif
    }
}
