/*
 * Builds and configures a WPF tab control for a graphics object. The constructor sets default
 * size, brushes, corner radius, spacing and orientation choices. CreateComponent creates the
 * TabControlSV only on its first call and afterwards reuses it, calling RebuildTabs either way.
 * AddTab does nothing until that control exists; it styles each TabItemSV from the current brush,
 * radius, spacing and orientation settings and appends it to tabItems. LoadContainer and
 * CleanContainer attach or detach the three brush expressions and pass loading or cleaning on to
 * every GTabItem in tabConfig.ColumnsFields.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region Constructor
        public GTab()
        {
            Size._Width = 200;
            Size._Height = 200;

            backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.White;
            foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;

            cornerRadius.CornerRadius = 0;
            Spacing2.CornerRadius = 0;
            foregroundBrush.ShowImage = Visibility.Collapsed;

            backgroundHeaderBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;

            // The list order fixes the indexes: Top is 0 and Left is 1.
            List<string> orientationOptions = new List<string>() { StringTable.DisplayName_Top, StringTable.DisplayName_Left };
            orientationCombo.Options = orientationOptions;
        }
        #endregion

        #region Override method
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            // Later calls reuse the existing control, so the same instance is returned each time.
            if (m_oTab != null)
            {
                RebuildTabs();
                return m_oTab;
            }

            List<string> availablesFiles = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, availablesFiles, "*.gra", "");

            m_oTab = new TabControlSV();
            m_oTab.Tag = this;
            m_oTab.Height = 200;
            m_oTab.Width = 200;

            m_oTab.TabStripPlacement = System.Windows.Controls.Dock.Top;

            // Image sources are refreshed before the tabs are rebuilt.
            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            BackgroundHeader.UpdateImageSource();

            RebuildTabs();

            return m_oTab;
        }

        public void AddTab(string header, string path, bool enabled = true, Visibility visibility = Visibility.Visible)
        {
            // Tabs can only be added once CreateComponent has created the control.
            if (m_oTab == null)
                return;

            TabItemSV tabItemSV = new TabItemSV();
            TabItem newTab = tabItemSV;

            tabItemSV.Header = LanguageHelper.IsLanguageEnabled ? LanguageHelper.GetLanguageValue(header) : header;
            tabItemSV.Tag = path;
            tabItemSV.Style = CreateTabStyle(false);
            tabItemSV.Visibility = visibility;

            tabItemSV.Foreground = m_oTab.Foreground;

            // An image background is replaced by plain white on the tab item.
            tabItemSV.Background = Background.SelectedBrush is ImageBrush ? System.Windows.Media.Brushes.White : Background.SelectedBrush;
            tabItemSV.TabItemHeaderBackground = backgroundHeaderBrush.SelectedBrush;

            double rounded = cornerRadius.CornerRadius;
            // Index 0 (Top) and -1 (no selection) both count as the top layout.
            bool IsVertical = Orientation.SelectedIndex <= 0;

            double rounded2 = Spacing2.CornerRadius;

            // With a spacing of 5, top tabs get a right margin of 5 and left tabs get a bottom
            // margin of 5.
            tabItemSV.TabItemMargin = IsVertical ? new System.Windows.Thickness(0, 0, rounded2, 0) : new System.Windows.Thickness(0, 0, 0, rounded2);

            // With a radius of 4, top tabs round their top-left and top-right corners and left
            // tabs round their top-left and bottom-left corners.
            tabItemSV.TabItemCornerRadius = IsVertical ? new System.Windows.CornerRadius(rounded, rounded, 0, 0) : new System.Windows.CornerRadius(rounded, 0, 0, rounded);

            tabItemSV.IsEnabled = enabled;

            tabItems.Add(newTab);
        }
        #endregion

        #region Constructor/Destructor
        public override void LoadContainer()
        {
            // Nothing is loaded when running on a thread named SaveHTMLThread.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            backgroundBrush.Expression.Container = this;
            foregroundBrush.Expression.Container = this;
            backgroundHeaderBrush.Expression.Container = this;

            LoadTabItemsData();
        }

        public override void CleanContainer()
        {
            base.CleanContainer();

            backgroundBrush.Expression.Container = null;
            foregroundBrush.Expression.Container = null;
            backgroundHeaderBrush.Expression.Container = null;

            CleanTabItems();
        }
        #endregion
        #region Private
        /// <summary>
        /// Each tab item loads its data with this object as its container.
        /// </summary>
        private void LoadTabItemsData()
        {
            foreach (GTabItem lOTabPanel in tabConfig.ColumnsFields)
                lOTabPanel.LoadComponentData(this);
        }

        private void CleanTabItems()
        {
            foreach (GTabItem lOTabPanel in tabConfig.ColumnsFields)
                lOTabPanel.CleanContainer();
        }
        #endregion
    }
}
