/*
 * GMenu holds the serialized settings of a menu (configuration tree, brushes, font and
 * orientation) and builds a WPF Menu control from them. CreateComponent makes the Menu once and
 * reuses it. On each call it picks a horizontal or vertical StackPanel as the items panel from the
 * orientation selection, then fills the items from the configuration tree. When running as viewer,
 * it wraps the menu in a ScrollViewer sized to the object's Size. That viewer shows a scrollbar
 * only when the estimated total extent of the items exceeds that size. The brush setters bracket
 * each assignment with the base change notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using System.ComponentModel;
using Graphics.Objects;
using ConfigSuite.Internationalization;

using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using Graphics;

namespace Graphics.Objects
{
    /// <summary>
    /// Darstellung des GMenu.
    /// </summary>
    [DataContract(Name = "GMenu", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GMenu")]
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        #region Attributes
        /// <summary>
        /// Steuerelement für das GMenu in der WPF. 
        /// </summary>
        public System.Windows.Controls.Menu m_oMenu;

        /// <summary>
        /// Viewer für das GMenu.
        /// Das GMenu kann in einem Container angezeigt werden
        /// </summary>
        private ScrollViewer scrollViewer;

        /// <summary>
        /// Menukonfiguration.
        /// </summary>
        [DataMember(Name = "MenuConfig")]
        private GMenuConfig menuConfig;

        /// <summary>
        /// Die Hintergrundfarbe.
        /// Normalerweise wird sie auf White = RGB(255,255,255) gestellt.
        /// </summary>
        [DataMember(Name = "Background")]
        private GPropBrush backgroundBrush;

        /// <summary>
        /// Vordergrundfarbe.
        /// </summary>
        [DataMember(Name = "Foreground")]
        private GPropBrush foregroundBrush;

        /// <summary>
        /// Hervorhebungsfarbe.
        /// </summary>
        [DataMember(Name = "PressedBrush")]
        private GPropBrush m_oPressedBrush;

        /// <summary>
        /// Definition der Schriftart.
        /// </summary>
        [DataMember(Name = "Format")]
        private GFont font;

        /// <summary>
        /// Ausrichtung des Menus.
        /// </summary>
        [DataMember(Name = "Orientation")]
        private GPropCombo orientationCombo;

        /// <summary>
        /// Backing field for _Brushes, created lazily on first read rather than in the constructor.
        /// </summary>
        private GBrushes brushes;

        /// <summary>
        /// Hotkeys
        /// </summary>
        private Dictionary<GHotKeys, List<GTreeItem>> hotKeyItems;

        private int layoutPass;
        private int maxItemHeight;
        #endregion

        #region nicht DataMember
        /// <summary>
        /// Namenspräfix für das Objekt.
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                // The prefix comes from the localized string table, so it follows the active UI
                // language.
                return StringTable.GMenu_NamePrefix;
            }
        }

        /// <summary>
        /// MenuConfig.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Config_MenuConfig")]
        [AttributeDescription("Description_MenuConfig")]
        [AttributeDisplayName("DisplayName_MenuConfig")]
        [OrderCategory(1)]
        [AttributeCategory("Category_Configuration")]
        public GMenuConfig MenuConfig
        {
            get
            {
                return menuConfig;
            }
            set
            {
                // Unlike the brush setters, this setter stores the value without
                // SetChanging/SetChanged calls.
                menuConfig = value;
            }
        }

        /// <summary>
        /// Vordergrundfarbe.
        /// Normalerweise wird sie auf Black = RGB(0,0,0) gestellt.
        /// </summary>
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get
            {
                return foregroundBrush;
            }
            set
            {
                // The new brush is stored between SetChanging and SetChanged, so the change
                // notification surrounds the assignment.
                base.SetChanging("MForeground");
                foregroundBrush = value;
                this.SetChanged("Foreground");
            }
        }

        /// <summary>
        /// Die Hintergrundfarbe.
        /// Normalerweise wird sie auf White = RGB(255,255,255) gestellt.
        /// </summary>
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                // Same bracketing of the assignment by SetChanging and SetChanged as in
                // Foreground.
                base.SetChanging("MBackground");
                backgroundBrush = value;
                this.SetChanged("Background");
            }
        }

        /// <summary>
        /// Farbe wenn das Menu ausgewählt ist
        /// </summary>
        [AttributeDisplayName("DisplayName_SelectedBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_Selected")]
        [AttributeDescription("Description_SelectedBrush")]
        [Browsable(false)]
        public GPropBrush PressedBrush
        {
            get
            {
                return m_oPressedBrush;
            }
            set
            {
                // Same bracketing of the assignment by SetChanging and SetChanged as in Foreground
                // and Background.
                base.SetChanging("MPressedBrush");
                m_oPressedBrush = value;
                this.SetChanged("PressedBrush");
            }
        }
        #endregion

        #region Klassenvariablen
        /// <summary>
        /// Brushes
        /// </summary>
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeCategory("Category_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDescription("Description_GBrushes")]
        public GBrushes _Brushes
        {
            get
            {
                // Once the object is disposed the getter returns null instead of building a new
                // GBrushes, so callers must handle null.
                if (disposed)
                {
                    return null;
                }

                // Created on first access with this menu as argument and cached, so every later
                // read returns the same instance.
                if (brushes == null)
                {
                    brushes = new GBrushes(this);
                }

                return brushes;
            }
        }

        /// <summary>
        /// Die benutzten Fonts (Format = Schriftart & Schriftgröße ).
        /// </summary>
        [OrderCategory(2)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        public GFont Format
        {
            get
            {
                return font;
            }
            set
            {
                // Stored without change notification, like MenuConfig and Orientation.
                font = value;
            }
        }

        /// <summary>
        /// Ausrichtung des Menus vertikal oder Horizontal.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Config_MenuOrientation")]
        [AttributeDescription("Description_GMenuOrientation")]
        [AttributeDisplayName("DisplayName_GMenuOrientation")]
        [OrderCategory(3)]
        [AttributeCategory("Category_Configuration")]
        public GPropCombo Orientation
        {
            get
            {
                return orientationCombo;
            }
            set
            {
                orientationCombo = value;
            }
        }
        #endregion

        /// <summary>
        /// Konstruktor
        /// </summary>
        public GMenu()
        {
            // Every member read later by CreateComponent is created here, so a freshly constructed
            // menu never has null configuration, brushes or font.
            menuConfig = new GMenuConfig();
            backgroundBrush = new GPropBrush();
            foregroundBrush = new GPropBrush();
            m_oPressedBrush = new GPropBrush();
            font = new GFont();

            orientationCombo = new GPropCombo();
            // With the option list that CreateComponent assigns (horizontal first), index 0 is the
            // horizontal layout.
            orientationCombo.SelectedIndex = 0;

            // Default extent of 200 by 200; in viewer mode these values also size the
            // ScrollViewer.
            Size._Height = 200;
            Size._Width = 200;

            // Defaults are black text on a white background with gray as pressed color; the image
            // part is collapsed for foreground and pressed brush but left unchanged for the
            // background.
            Foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            Foreground.ShowImage = System.Windows.Visibility.Collapsed;
            Background.SelectedBrush = System.Windows.Media.Brushes.White;
            PressedBrush.SelectedBrush = System.Windows.Media.Brushes.Gray;
            PressedBrush.ShowImage = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Erzeugt das Steuerelement für das Menu.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            // A disposed menu yields no control at all.
            if (disposed)
            {
                return null;
            }

            // MENU
            if (m_oMenu == null)
            {
                // The Menu is created only on the first call; later calls reuse it and only
                // replace its items panel and items.
                m_oMenu = new System.Windows.Controls.Menu();
                m_oMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                // ItemsPanelTemplate --------------------------
                FrameworkElementFactory factoryWrapPanel = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
                // This horizontal panel is only the initial template; the orientation branch below
                // assigns a new template on every call anyway.
                factoryWrapPanel.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                factoryWrapPanel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
                factoryWrapPanel.SetValue(Panel.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
                m_oMenu.ItemsPanel = new System.Windows.Controls.ItemsPanelTemplate(factoryWrapPanel);
                factoryWrapPanel = null;
            }

            //Menu generieren
            List<string> oList = new List<string>
            {
                StringTable.GMenuOrientation_Horizontal,
                StringTable.GMenuOrientation_Vertical
            };
            // The options are reassigned on each call so the list always holds the current
            // localized texts that the comparison below relies on.
            Orientation.Options = oList;

            // The selection is matched by its localized text: only an exact match with the
            // vertical text gives a vertical panel, and any other value, including none, falls
            // back to horizontal.
            if (Orientation.SelectedValue == StringTable.GMenuOrientation_Vertical)
            {
                FrameworkElementFactory factoryWrapPanelVertical = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
                factoryWrapPanelVertical.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
                factoryWrapPanelVertical.SetValue(StackPanel.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
                factoryWrapPanelVertical.SetValue(Panel.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
                m_oMenu.ItemsPanel = new System.Windows.Controls.ItemsPanelTemplate(factoryWrapPanelVertical);
                m_oMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                factoryWrapPanelVertical = null;
            }
            else
            {
                FrameworkElementFactory factoryWrapPanelHorizontal = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
                factoryWrapPanelHorizontal.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                factoryWrapPanelHorizontal.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
                factoryWrapPanelHorizontal.SetValue(Panel.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
                m_oMenu.ItemsPanel = new System.Windows.Controls.ItemsPanelTemplate(factoryWrapPanelHorizontal);
                factoryWrapPanelHorizontal = null;
            }

            // Items are generated after the panel template is set, from the tree items stored in
            // the menu configuration.
            FromGTree(menuConfig.TreeViewItems);

            // Only in viewer mode is the menu wrapped in a ScrollViewer; otherwise the bare Menu
            // is returned.
            if (ConfigSuite.RuntimeConfiguration.Program.IsViewer)
            {
                double dHeight = 0;
                double dWidth = 0;
                if (m_oMenu.Items.Count > 0)
                {
                    // The first item's Height and Width serve as the estimate for every item. If
                    // they were never set explicitly they are NaN, every comparison below is
                    // false, and the scrollbars stay hidden.
                    dHeight = ((System.Windows.FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Height;
                    dWidth = ((System.Windows.FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Width;
                }

                if (scrollViewer == null)
                {
                    // The viewer is built once, and its size and background are taken from Size
                    // and Background only at that moment, so later changes to them do not reach an
                    // existing viewer.
                    scrollViewer = new ScrollViewer();
                    scrollViewer.Height = Size._Height;
                    scrollViewer.Width = Size._Width;
                    scrollViewer.Background = Background.SelectedBrush;
                }

                if (Orientation.SelectedValue == StringTable.GMenuOrientation_Vertical)
                {
                    // Example: items 30 high and 8 of them give 240, more than a height of 200, so
                    // the vertical bar is shown and the menu is made 240 high so that it overflows
                    // the viewer and can be scrolled.
                    if (m_oMenu.Items.Count > 0 && dHeight * m_oMenu.Items.Count > Size._Height)
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        m_oMenu.Height = dHeight * m_oMenu.Items.Count;
                    }
                    else
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                }
                else
                {
                    // Horizontal counterpart: items 50 wide and 3 of them give 150, which fits a
                    // width of 200, so both bars stay hidden and the menu width is left unchanged.
                    if (m_oMenu.Items.Count > 0 && dWidth * m_oMenu.Items.Count > Size._Width)
                    {
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        m_oMenu.Width = dWidth * m_oMenu.Items.Count;
                    }
                    else
                    {
                        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                }

                // The same menu is set as content again on every call; the viewer, not the menu,
                // is what the caller places in the layout.
                scrollViewer.Content = m_oMenu;
                return scrollViewer;
            }

            // Outside viewer mode the caller gets the Menu itself, without scrolling.
            return m_oMenu;
        }
    }
}
