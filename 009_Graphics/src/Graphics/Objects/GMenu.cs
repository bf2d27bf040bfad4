using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using Path = System.Windows.Shapes.Path;
using Windows = System.Windows;
using System.Windows.Markup;


namespace Graphics.Objects
{
#if false // repeat of GMenu.12.cs
    [DataContract(Name = "GMenu", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GMenu")]
#endif
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
#if false // repeat of GMenu.12.cs
        public Menu m_oMenu;
        private ScrollViewer scrollViewer;
#endif
        #region GMenu
#if false // repeat of GMenu.12.cs
        /// <summary>
        /// These DataMember names are the saved format. Renaming one stops existing designs from
        /// restoring that value.
        /// </summary>
        [DataMember(Name = "MenuConfig")]
        private GMenuConfig menuConfig;
        [DataMember(Name = "Background")]
        private GPropBrush backgroundBrush;
        [DataMember(Name = "Foreground")]
        private GPropBrush foregroundBrush;
#endif
#if false // repeat of GMenu.12.cs (m_oPressedBrush, font)
        [DataMember(Name = "PressedBrush")]
        private GPropBrush pressedBrush;
        [DataMember(Name = "Format")]
        private GFont m_oFormat;
#endif
#if false // repeat of GMenu.12.cs
        [DataMember(Name = "Orientation")]
        private GPropCombo orientationCombo;
#endif
        #endregion

        internal static GMenu Current;

        #region Properties

#if false // repeat of GMenu.12.cs
        [Browsable(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GMenu_NamePrefix;
            }
        }

        [AttributeTooltip("PropertyGrid_Config_MenuConfig")]
        [AttributeDescription("Description_MenuConfig")]
        [AttributeDisplayName("DisplayName_MenuConfig")]
        [OrderCategory(1)]
        [AttributeCategory("Category_Configuration")]
        public GMenuConfig MenuConfig
        {
            get { return this.menuConfig; }
            set
            {
                // Unlike the brush setters, this assignment raises no change notification. Format
                // and Orientation behave the same way.
                this.menuConfig = value;
            }
        }

        [AttributeDisplayName("DisplayName_Foreground")]
        [Browsable(false)]
        [AttributeDescription("Description_ForegroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        public GPropBrush Foreground
        {
            get { return this.foregroundBrush; }
            set
            {
                // SetChanging runs before the assignment and SetChanged runs after it, so
                // listeners can read the old brush and then the new one. Keep this order in the
                // other brush setters too.
                this.SetChanging("MForeground");

                this.foregroundBrush = value;
                this.SetChanged("Foreground");
            }
        }

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        public GPropBrush Background
        {
            get { return this.backgroundBrush; }
            set
            {
                this.SetChanging("MBackground");

                this.backgroundBrush = value;

                this.SetChanged("Background");
            }
        }

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_SelectedBrush")]
        [AttributeDescription("Description_SelectedBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_Selected")]
        public GPropBrush PressedBrush
        {
            get { return this.pressedBrush; }
            set
            {
                this.SetChanging("MPressedBrush");
                this.pressedBrush = value;
                this.SetChanged("PressedBrush");
            }
        }

        private GBrushes brushes;
        [AttributeTooltip("PropertyGrid_Brushes")]
        [OrderCategory(AttributeHelper.CategoryIndex.Brushes)]
        [AttributeCategory("Category_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal this returns null rather than building a new wrapper, so callers
                // must handle null.
                if (disposed)
                    return null;
                // The wrapper is created on first read and then reused, so every caller shares one
                // GBrushes bound to this menu.
                if (this.brushes == null)
                    this.brushes = new GBrushes(this);
                return this.brushes;
            }

        }

        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [OrderCategory(2)]
        public GFont Format
        {
            get { return this.m_oFormat; }
            set
            {
                this.m_oFormat = value;
            }
        }

        [AttributeDisplayName("DisplayName_GMenuOrientation")]
        [AttributeDescription("Description_GMenuOrientation")]
        [AttributeTooltip("PropertyGrid_Config_MenuOrientation")]
        [OrderCategory(3)]
        [AttributeCategory("Category_Configuration")]
        public GPropCombo Orientation
        {
            get { return this.orientationCombo; }
            set
            {
                this.orientationCombo = value;
            }
        }
#endif
        #endregion

        #region Private dictionnaries
#if false // repeat of GMenu.12.cs
        private Dictionary<GHotKeys, List<GTreeItem>> hotKeyItems;
#endif
#if false // the menu's measured width and height are GMenu.12.cs's layoutPass and maxItemHeight (GMenu.Fields.cs)
        int cachedWidth;
        int cachedHeight;
#endif
        #endregion

#if false // repeat of GMenu.12.cs
        public GMenu()
        {
            this.menuConfig = new GMenuConfig();
            this.backgroundBrush = new GPropBrush();
            this.foregroundBrush = new GPropBrush();
            this.pressedBrush = new GPropBrush();
            this.m_oFormat = new GFont();
            // Index 0 is the orientation a new menu starts with.
            this.orientationCombo = new GPropCombo { SelectedIndex = 0 };
            #region Init values
            // A new menu starts at 200×200 until the designer resizes it.
            Size._Height = 200;
            Size._Width = 200;

            // The text and pressed brushes hide their image option, while the background brush
            // keeps it.
            foregroundBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            foregroundBrush.ShowImage = System.Windows.Visibility.Collapsed;

            backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.White;

            pressedBrush.SelectedBrush = System.Windows.Media.Brushes.Gray;
            pressedBrush.ShowImage = System.Windows.Visibility.Collapsed;
            #endregion
        }
#endif
    }
}
