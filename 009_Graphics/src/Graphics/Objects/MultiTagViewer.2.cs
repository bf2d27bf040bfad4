/*
 * Exposes the viewer's header, border, brush, grid-line, header-visibility, decimal and e-sign
 * settings as property-grid entries, each passing straight through to a plain field with no
 * validation or change notification. The constructor sets a 200 by 200 default size, a fresh
 * array-type map and default styles. The Loaded handler reads the selected grid index and adjusts
 * the grid once, then detaches itself. The two language overrides first register column headers
 * for translation and later write the translated text onto the matching grid columns by index.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.EsignConfig;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Tag.ItemSource;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Tipi;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Properties
        /// <summary>
        /// Hidden from the property grid by Browsable(false) even though it carries category and
        /// display attributes, so it is only set from code.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Third)]
        [AttributeDisplayName("DisplayName_HeaderForeground")]
        [AttributeDescription("Description_HeaderForeground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderForeground")]
        [Order(2)]
        [Browsable(false)]
        public Graphics.Objects.Properties.GPropBrush HeaderForeground
        {
            get
            {
                return headerForeground;
            }
            set
            {
                headerForeground = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Third)]
        [AttributeDisplayName("DisplayName_HeaderBackground")]
        [AttributeDescription("Description_HeaderBackground")]
        [AttributeTooltip("PropertyGrid_Brushes_HeaderBackground")]
        [Order(1)] 
        [Browsable(false)]
        public Graphics.Objects.Properties.GPropBrush HeaderBackground
        {
            get
            {
                return headerBackground;
            }
            set
            {
                headerBackground = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Third)]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeDescription("Description_BorderColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [Order(6)]
        [Browsable(false)]
        public Graphics.Objects.Properties.GPropBrush BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }

        /// <summary>
        /// Read-only; the collection is created lazily on first read with this viewer as its owner,
        /// and later reads return the same instance.
        /// </summary>
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Fourth)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public Graphics.Objects.Properties.GBrushes _Brushes
        {
            get
            {
                // Checked before the lazy creation so that reading the property after disposal
                // returns null rather than building a new collection for a disposed viewer.
                if (disposed)
                    return null;
                if (brushCollection == null)
                    brushCollection = new GBrushes(this);
                return brushCollection;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        [AttributeDisplayName("DisplayName_ShowGridLines")]
        [AttributeDescription("Description_ShowGridLines")]
        [AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        public Graphics.Objects.Properties.GPropBool ShowGridLines
        {
            get
            {
                return showGridLines;
            }
            set
            {
                showGridLines = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_ShowHeader")]
        [AttributeDescription("Description_ShowHeader")]
        [AttributeTooltip("PropertyGrid_Config_ShowHeader")]
        public Graphics.Objects.Properties.GPropBool ShowHeader
        {
            get
            {
                return showHeader;
            }
            set
            {
                showHeader = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public Graphics.Objects.Properties.GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return numberOfDecimals;
            }
            set
            {
                numberOfDecimals = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)7)]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        public Graphics.Objects.Properties.GEsignConfig Esign
        {
            get
            {
                return esign;
            }
            set
            {
                esign = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid; the setter swaps the whole dictionary reference, so
        /// anyone still holding the previous dictionary will not see entries added to the new one.
        /// </summary>
        [Browsable(false)]
        public Dictionary<int,bool> ColVisOnOpenValue { get => columnVisibilityOnOpen; set => columnVisibilityOnOpen = value; }

        #endregion Properties

        #region Constructors

        public MultiTagViewer()
        {
            // Any exception here is caught and logged only when running in runtime mode; otherwise
            // it is swallowed, and the object is still constructed with whatever was set before
            // the failure.
            try
            {
                Size._Height = 200;
                Size._Width = 200;
                // Each instance gets its own empty map, so instances never share array-type
                // entries.
                arrayTypes = new Dictionary<int, KeyValuePair<ITypeString, int[]>>();
                ResetStyles();
            }
            catch (Exception ex)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphic_Live, ex);
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs once: TryParse leaves lastSelectedGridIndex at 0 when the expression is not an
        /// integer (for example "3" gives 3, "abc" gives 0). The last column is then fitted and the
        /// selected-row background applied before the handler removes itself from dataGrid.Loaded,
        /// so later reloads do not repeat these steps.
        /// </summary>
        public void MultiTagViewer_Loaded(object sender, RoutedEventArgs e)
        {
            int.TryParse(SelectedGridIndex.Expression, out lastSelectedGridIndex);
            FitLastColumnToWidth();
            ApplySelectedRowBackground(dataGrid);
            dataGrid.Loaded -= MultiTagViewer_Loaded;
        }

        /// <summary>
        /// Registers each column header, and the column's graphic object if it has one, with the
        /// language dictionary; null column entries are skipped, and the base call runs whether or
        /// not language support is enabled.
        /// </summary>
        public override void UpdateLanguageExpression()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                foreach (var item in config.ColumnsFields)
                {
                    if (item != null)
                    {
                        Kernel.Helpers.LanguageHelper.UpdateLanguageDictionary(item.Header);
                        if (item?.GraphicObject != null)
                        {
                            item.GraphicObject.UpdateLanguageDictionary();
                        }
                    }
                }
            }
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                if (config != null)
                {
                    // Column field i is paired with grid column i; fields beyond the grid's column
                    // count are skipped, and nothing is written if the grid does not exist yet.
                    for (int i = 0; i < config.ColumnsFields.Count; i++)
                    {
                       if (dataGrid != null)
                       {
                           if(dataGrid.Columns.Count > i)
                           {
                                // The translated text has each underscore doubled so WPF's
                                // access-key handling shows a literal underscore: "Tag_Name"
                                // becomes "Tag__Name" and displays as "Tag_Name".
                                dataGrid.Columns[i].Header = Kernel.Helpers.LanguageHelper.GetLanguageValue(config.ColumnsFields[i].Header).Replace("_", "__");
                           }
                       }
                    }
                    // Unlike UpdateLanguageExpression, the base method is reached only when
                    // language support is enabled and config is non-null, so in any other case the
                    // base update is skipped entirely.
                    base.UpdateLanguageChanged();
                }
            }
        }

        #endregion Methods
    }
}
