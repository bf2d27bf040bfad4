/*
 * Builds a tab control graphic object. The constructor creates the property holders with defaults:
 * 200 by 200, black foreground, white background, transparent header, zero corner radius and
 * spacing, and Top and Left as orientation choices. CreateComponent makes or reuses the
 * TabControlSV, sets the strip placement, refreshes the brush image sources and calls BuildTabs.
 * AddTab styles a TabItemSV from the current settings and appends it to tabItems. LoadContainer
 * and CleanContainer attach and detach this object as the container of the brush expressions and
 * of each configured tab item.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using ConfigSuite.Internationalization;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region Constructors

        public GTab()
        {
            List<string> NodeOrientations = new List<string>();

            backgroundBrush = new GPropBrush();
            foregroundBrush = new GPropBrush();
            orientationCombo = new GPropCombo();
            tabConfig = new GTabConfig();
            backgroundHeaderBrush = new GPropBrush();
            cornerRadius = new GCornerRadius();
            spacing = new GCornerRadius();
            format = new GFont();

            tabSizes = new List<(double, double)>();
            tabLocations = new List<(double, double)>();

            cache = new GPropCache(2);

            m_bHorizontalScroll = new GPropBool();
            m_bVerticalScroll = new GPropBool();
            backgroundNames = new List<string>();
            foregroundNames = new List<string>();
            backgroundKey = "";
            foregroundKey = "";

            // Size
            Size._Height = 200;
            Size._Width = 200;

            // Style
            NodeOrientations = new List<string> { StringTable.DisplayName_Top, StringTable.DisplayName_Left };

            orientationCombo.Options = NodeOrientations;

            cornerRadius.CornerRadius = 0;
            // The spacing value is not a radius; AddTab uses it as the gap between tab headers.
            spacing.CornerRadius = 0;

            foregroundBrush.SelectedBrush = Brushes.Black;
            foregroundBrush.ShowImage = Visibility.Collapsed;
            backgroundBrush.SelectedBrush = Brushes.White;
            backgroundHeaderBrush.SelectedBrush = Brushes.Transparent;
        }

        protected override FrameworkElement CreateComponent()
        {
            // After disposal no visual is produced and the caller receives null.
            if (disposed)
                return null;

            // The existing control is kept, so repeated calls restyle the same instance instead of
            // replacing it.
            if (m_oTab == null)
                m_oTab = new TabControlSV();

            m_oTab.Width = 200;
            m_oTab.Height = 200;
            // Any index of 0 or below, including -1 for no selection, places the strip on top;
            // index 1 docks it left.
            m_oTab.TabStripPlacement = Orientation.SelectedIndex <= 0 ? Dock.Top : Dock.Left;

            List<string> list = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, list, "*.gra", "");

            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            BackgroundHeader.UpdateImageSource();
            BuildTabs();

            return m_oTab;
        }

        public void AddTab(string header, string path, bool enabled = true, Visibility visibility = Visibility.Visible)
        {
            // Tabs added before CreateComponent has built the control are silently dropped.
            if (m_oTab == null)
                return;

            TabItemSV tab = new TabItemSV();

            bool isHorizontal = Orientation.SelectedIndex <= 0;

            double Nodesp = cornerRadius.CornerRadius;
            double MarginVal = spacing.CornerRadius;

            // For example, a radius of 4 gives (4,4,0,0) when horizontal, rounding the top
            // corners, and (4,0,0,4) when vertical, rounding the left corners.
            tab.TabItemCornerRadius = isHorizontal ? new System.Windows.CornerRadius(Nodesp, Nodesp, 0, 0) : new System.Windows.CornerRadius(Nodesp, 0, 0, Nodesp);
            // A spacing of 3 becomes a right margin of 3 on a top strip or a bottom margin of 3 on
            // a left strip.
            tab.TabItemMargin = isHorizontal ? new Thickness(0, 0, MarginVal, 0) : new Thickness(0, 0, 0, MarginVal);
            tab.TabItemHeaderBackground = backgroundHeaderBrush.SelectedBrush;
            tab.IsEnabled = enabled;
            tab.Visibility = visibility;
            // The foreground is read from the control when the tab is created, so later changes do
            // not reach tabs that already exist.
            tab.Foreground = m_oTab.Foreground;
            // An image brush is not used as the tab body background; white replaces it.
            tab.Background = Background.SelectedBrush is ImageBrush ? Brushes.White : Background.SelectedBrush;
            // When translation is enabled, the header text is used as a key for the language
            // lookup.
            tab.Header = LanguageHelper.IsLanguageEnabled ? LanguageHelper.GetLanguageValue(header) : header;
            tab.Tag = path;
            tab.Style = BuildTabStyle(false);
            // The tab is stored in tabItems only; this method does not add it to the control's
            // items.
            tabItems.Add(tab);
        }

        #endregion

        #region Container

        /// <summary>
        /// The method is called when the object is loaded into the container.
        /// It is used to have a pointer to the container for dynamic update of the object.
        /// </summary>
        public override void LoadContainer()
        {
            // On a thread named SaveHTMLThread, nothing is attached, including the base container
            // setup.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            // Update related tunnels
            foregroundBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
            backgroundHeaderBrush.Expression.Container = this;
            // Tab items are loaded after the brush expressions have been linked to this object.
            LoadComponentsData();
        }

        /// <summary>
        /// The method is called when the object is removed from the container.
        /// This is used to clear pointers.
        /// </summary>
        public override void CleanContainer()
        {
            base.CleanContainer();
            // Clean related tunnels
            foregroundBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
            backgroundHeaderBrush.Expression.Container = null;
            CleanComponentsData();
        }

        private void LoadComponentsData()
        {
            // Each entry in ColumnsFields is cast to GTabItem, so an entry of any other type
            // throws InvalidCastException.
            foreach (GTabItem item in tabConfig.ColumnsFields)
                item.LoadComponentData(this);
        }

        private void CleanComponentsData()
        {
            foreach (GTabItem item in tabConfig.ColumnsFields)
                item.CleanContainer();
        }

        #endregion
    }
}
