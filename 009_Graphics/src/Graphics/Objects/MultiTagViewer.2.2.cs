/*
 * Exposes a tag viewer's settings to the property grid: header and border brushes, a lazily built
 * brush wrapper, grid lines, header visibility, decimals and e-sign settings, each forwarding to a
 * backing field. The constructor sets a default size and empty tag paths before building controls.
 * A one-shot handler on the grid's Loaded event reads the column count and fixes column width and
 * row backgrounds. Two language overrides register column headers and refresh them when the
 * language changes, then defer to the base class.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json;
using ServiceCommonTypes;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Strings = ConfigSuite.Internationalization.StringTable;

namespace Graphics.Objects {
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals {

        //Properties

        #region Graphic Properties

        [Browsable(false)]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [OrderCategory(CategoryIndex.Brush)]
        [AttributeDisplayName(nameof(Strings.DisplayName_HeaderForeground))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Brushes_HeaderForeground))]
        [AttributeDescription(nameof(Strings.Description_HeaderForeground))]
        [OrderAttribute(2)]
        public GPropBrush HeaderForeground { get => headerForegroundBrush; set => headerForegroundBrush = value; }
        /// <summary>
        /// Hidden from the grid like the other brushes; order 1 puts it ahead of HeaderForeground,
        /// which has order 2.
        /// </summary>
        [Browsable(false)]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [OrderCategory(CategoryIndex.Brush)]
        [AttributeDisplayName(nameof(Strings.DisplayName_HeaderBackground))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Brushes_HeaderBackground))]
        [AttributeDescription(nameof(Strings.Description_HeaderBackground))]
        [OrderAttribute(1)]
        public GPropBrush HeaderBackground { get => headerBackgroundBrush; set => headerBackgroundBrush = value; }
        [Browsable(false)]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [OrderCategory(CategoryIndex.Brush)]
        [AttributeDisplayName(nameof(Strings.DisplayName_BorderColor))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Brushes_Border))]
        [AttributeDescription(nameof(Strings.Description_BorderColor))]
        [OrderAttribute(6)]
        public GPropBrush BorderColor { get => borderColorBrush; set => borderColorBrush = value; }
        /// <summary>
        /// Wrapper for editing this object's brushes as one grid entry.
        /// </summary>
        [AttributeDisplayName(nameof(Strings.DisplayName_GBrushes))]
        [AttributeCategory(nameof(Strings.Category_Brushes))]
        [OrderCategory(CategoryIndex.DeleteOrSelectCorrectGraph)]
        [AttributeDescription(nameof(Strings.Description_GBrushes))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Brushes))]

        public GBrushes _Brushes
        {
            get
            {
                // After disposal this returns null instead of rebuilding the wrapper, so callers
                // must handle a null result.
                if (disposed)
                    return null;
                // Built on the first read and then reused, with this object passed as its owner.
                if (brushes == null)
                    brushes = new GBrushes(this);
                return brushes;
            }
        }

        #endregion Graphic Properties

        #region GConfig

        [AttributeDisplayName(nameof(Strings.DisplayName_ShowGridLines))]
        [OrderCategory((short)CategoryIndex.ItemDimension)]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Config_ShowGridLines))]
        [AttributeDescription(nameof(Strings.Description_ShowGridLines))]
        public GPropBool ShowGridLines { get => showGridLines; set => showGridLines = value; }
        [AttributeDisplayName(nameof(Strings.DisplayName_ShowHeader))]
        [AttributeDescription(nameof(Strings.Description_ShowHeader))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Config_ShowHeader))]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [OrderCategory((short)CategoryIndex.Generic)]
        public GPropBool ShowHeader { get => showHeader; set => showHeader = value; }
        [AttributeDescription(nameof(Strings.Description_NumberOfDecimals))]
        [AttributeDisplayName(nameof(Strings.DisplayName_NumberOfDecimals))]
        [OrderCategory((short)CategoryIndex.ItemDimension)]
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Config_NumberOfDecimals))]
        public GNumberOfDecimals NumberOfDecimals { get => numberOfDecimals; set => numberOfDecimals = value; }
        /// <summary>
        /// Uses a literal category index of 7 instead of a CategoryIndex member.
        /// </summary>
        [AttributeCategory(nameof(Strings.Category_Configuration))]
        [OrderCategory((short)7)]
        [AttributeDescription(nameof(Strings.Description_Esign))]
        [AttributeDisplayName(nameof(Strings.DisplayName_Esign))]
        [AttributeTooltip(nameof(Strings.PropertyGrid_Config_Esign))]
        public GEsignConfig Esign
        {
            get => esignConfig;
            set => esignConfig = value;
        }

        #endregion GConfig

        /// <summary>
        /// Hidden from the grid; the getter returns the dictionary itself, and the setter replaces
        /// the reference instead of copying entries.
        /// </summary>
        [Browsable(false)]
        public Dictionary<int, bool> ColVisOnOpenValue { get => colVisOnOpenValues; set => colVisOnOpenValues = value; }

        //Constructors

        public MultiTagViewer()
        {
            try
            {
                // Default size of 200 by 200 for a new instance.
                this.Size._Height = 200.0;
                this.Size._Width = 200.0;
                // The tag path map starts empty before the controls are set up.
                tagPaths = new Dictionary<int, KeyValuePair<ITypeString, int[]>>();
                InitializeControls();
            }
            catch (Exception ex)
            {
                // Failures in setup are swallowed; they are logged only at runtime and otherwise
                // leave a partly built object without notice.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, ex);
            }
        }

        public void MultiTagViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // If the expression is not an integer, TryParse sets columnCount to 0.
            int.TryParse(this.SelectedGridIndex.Expression, out columnCount);

            ResizeLastColumn();
            UpdateRowBackgrounds(dataGrid);
            // Unsubscribes itself from the grid's Loaded event, so this setup runs only once per
            // subscription.
            this.dataGrid.Loaded -= MultiTagViewer_Loaded;
        }

        //Functions

        public override void UpdateLanguageExpression()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // Registers every non-null column's header text, and its graphic object's texts,
                // with the language dictionary.
                foreach (var row in config.ColumnsFields)
                {
                    if (row == null) continue;
                    LanguageHelper.UpdateLanguageDictionary(row.Header);
                    row.GraphicObject?.UpdateLanguageDictionary();
                }
            }

            // The base update runs whether or not language support is enabled.
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            // Returns before the base call when language support is off or no configuration
            // exists, so the base refresh is skipped too.
            if ((!Kernel.Helpers.LanguageHelper.IsLanguageEnabled) || (config == null))
                return;

            if (dataGrid != null)
            {
                // Bounded by both counts: with 3 grid columns and 2 configured fields, columns 0
                // and 1 get new headers, the loop breaks at 2 and the third header is unchanged.
                for (int i = 0; dataGrid.Columns.Count > i; i++)
                {
                    if (config.ColumnsFields.Count <= i)
                        break;
                    var currItem = config.ColumnsFields[i];
                    // WPF reads a single underscore in text content as an access-key marker, so
                    // doubling it makes a header such as "Tank_1" show its underscore.
                    dataGrid.Columns[i].Header = LanguageHelper.GetLanguageValue(currItem.Header).Replace("_", "__");
                }
            }
            base.UpdateLanguageChanged();
        }
    }
}
