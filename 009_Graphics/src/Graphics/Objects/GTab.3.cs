/*
 * Applies the stored tab configuration to the underlying tab view and finishes the setup once that
 * view has loaded. LoadComponentData sets the brushes and wires events differently for subscribed,
 * design-time and plain runtime use. It then styles every tab, picks an initial selection, lets
 * each configured tab item load, and sets strip placement and corners. In the subscribed case, the
 * view's Loaded event runs UpdateTabItems, which applies literal boolean visibility and enabled
 * flags by position. It can also move the selection or collapse the whole control.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        protected override void LoadComponentData()
        {
            // Nothing is configured when the base viability check fails.
            if (!base.CheckViability())
                return;

            base.LoadComponentData();

            if (!foregroundBrush.DynamicChanged && !RuntimeConfiguration.Program.IsRuntime)
                m_oTab.Foreground = foregroundBrush.SelectedBrush;

            // The background is applied when subscribed or outside runtime; the GIF background is
            // queued on the dispatcher so it runs after this method returns.
            if (!backgroundBrush.DynamicChanged && (base.IsSubscribed || !RuntimeConfiguration.Program.IsRuntime))
            {
                m_oTab.Background = backgroundBrush.SelectedBrush;
                var dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(new Action(ApplyGifBackground));
            }

            if (base.IsSubscribed)
            {
                if (TabConfig.ColumnsFields.Count == 0)
                    tabItems.Clear();
                // When subscribed, selection changes are no longer swallowed, and per-tab flags
                // wait until the view has loaded.
                m_oTab.SelectionChanged -= OnSelectionChanged;
                m_oTab.Loaded += OnTabViewLoaded;
            }
            else if (!RuntimeConfiguration.Program.IsRuntime)
            {
                // Outside runtime, edits to the tab list are tracked and selection changes are
                // swallowed.
                tabConfig.ColumnsFields.CollectionChanged += OnTabsChanged;
                m_oTab.SelectionChanged += OnSelectionChanged;
            }

            bool tabSelected = false;
            foreach (TabItem tabItem in m_oTab.Items)
            {
                tabItem.Foreground = m_oTab.Foreground;
                // Tabs get white instead of an image brush.
                tabItem.Background = Background.SelectedBrush is ImageBrush ? Brushes.White : Background.SelectedBrush;
                tabItem.Style = BuildTabStyle(false);

                // Only the first tab that is visible and enabled is selected, and every other tab
                // is cleared; for tabs [hidden, visible, visible], index 1 is selected.
                if (!tabSelected && tabItem.Visibility == Visibility.Visible && tabItem.IsEnabled)
                {
                    tabItem.IsSelected = true;
                    tabSelected = true;
                }
                else
                {
                    tabItem.IsSelected = false;
                }
            }

            // If no tab qualifies, the first item is selected anyway.
            if (!tabSelected && m_oTab.Items.Count > 0)
                ((TabItem)m_oTab.Items[0]).IsSelected = true;

            foreach (GTabItem oCol in tabConfig.ColumnsFields)
                oCol.LoadComponentData(this);

            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            BackgroundHeader.UpdateImageSource();

            if (orientationCombo.Options == null || orientationCombo.Options.Count == 0)
                orientationCombo.Options = new List<string>() { StringTable.DisplayName_Top, StringTable.DisplayName_Left };

            if (orientationCombo.SelectedIndex < 0)
                orientationCombo.SelectedIndex = 0;

            // Index 0 means Top; any other index means Left.
            if (orientationCombo.SelectedIndex == 0)
                m_oTab.TabStripPlacement = Dock.Top;
            else
                m_oTab.TabStripPlacement = Dock.Left;

            double radius = cornerRadius.CornerRadius;
            // The top-left corner stays square; a radius of 4 gives (0, 4, 4, 4).
            m_oTab.TabCornerRadius = new CornerRadius(0d, radius, radius, radius);
            m_oTab.Style = BuildTabStyle(true);
        }

        private void OnTabViewLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            UpdateTabItems();
        }

        private void UpdateTabItems()
        {
            int recViewCol = 0;
            foreach (GTabItem oCol in tabConfig.ColumnsFields)
            {
                // Only expressions that parse as booleans are applied, and recViewCol maps each
                // config entry to its tab by order.
                if (bool.TryParse(oCol.IsVisible.Expression, out _))
                    setVisibility(recViewCol, oCol.IsVisible.ExpressionBool);
                if (bool.TryParse(oCol.IsEnabled.Expression, out _))
                    setIsEnabled(recViewCol, oCol.IsEnabled.ExpressionBool);
                recViewCol++;
            }

            if (TabConfig.ColumnsFields.Count <= 0)
                return;

            TabItemState state = new TabItemState();
            state.ParsedVisible = false;

            // A non-empty first-tab expression that is not a boolean stops here, and so does
            // "true"; an empty expression or "false" goes on to look for another tab.
            if (!string.IsNullOrEmpty(TabConfig.ColumnsFields[0].IsVisible.Expression)
                && !bool.TryParse(TabConfig.ColumnsFields[0].IsVisible.Expression, out state.ParsedVisible))
                return;

            if (state.ParsedVisible)
                return;

            // If no configured tab passes IsTabVisible, the whole control is hidden.
            GTabItem visibleTab = TabConfig.ColumnsFields.FirstOrDefault(state.IsTabVisible);
            if (visibleTab == null)
            {
                m_oTab.Visibility = Visibility.Collapsed;
                return;
            }

            m_oTab.SelectedIndex = TabConfig.ColumnsFields.IndexOf(visibleTab);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops it from bubbling to parent elements.
            e.Handled = true;
        }
    }
}
