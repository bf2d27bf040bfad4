/*
 * Exposes a button's brushes and configuration objects as property-grid properties, with localized
 * keys for names, descriptions and tooltips and numeric category ordering. The four brush
 * properties are hidden from the grid. They are reached instead through the _Brushes wrapper,
 * which is built lazily with this button as its owner. Brush setters wrap the field assignment in
 * SetChanging and SetChanged calls. Every configuration property simply reads or writes its
 * backing field with no notification, so replacing one of those objects raises no change call from
 * this code.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Memento;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Graphics.Objects
{
    /// <summary>
    /// button
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, Properties.INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        #region GBrushes (_Brushes)
        /// <summary>
        /// Browsable(false) keeps this brush out of the grid's own property list; the grid shows
        /// the brushes only through the _Brushes property below, and code can still set this one
        /// directly.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                // SetChanging runs before the field is replaced and SetChanged after it, so the
                // old brush is still in place during the first call; keep this order if more work
                // is added to the setter.
                SetChanging("BBackground");
                backgroundBrush = value;
                SetChanged("Background");
            }
        }
        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeDescription("Description_BorderColor")]
        [Browsable(false)]
        public GPropBrush BorderBrush
        {
            // Returns the backing field as is, with no disposed check, unlike _Brushes.
            get { return borderBrush; }
            set
            {
                // The changing key and the changed key are passed as separate literals, so
                // renaming the property means editing both strings.
                SetChanging("BBorderBrush");
                borderBrush = value;
                SetChanged("BorderBrush");
            }
        }
        /// <summary>
        /// Also hidden from the grid and edited through _Brushes; the setter follows the same
        /// changing, assign, changed sequence as Background.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes_MouseOver")]
        [AttributeDisplayName("DisplayName_MouseOverBrush")]
        [AttributeDescription("Description_MouseOverBrush")]
        [Browsable(false)]
        public GPropBrush MouseOverBrush
        {
            get
            {
                return mouseOverBrush;
            }
            set
            {
                SetChanging("BMouseOverBrush");
                mouseOverBrush = value;
                SetChanged("MouseOverBrush");
            }
        }
        /// <summary>
        /// Same hidden pattern for the pressed-state background, set with the same sequence.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes_BackgroundPressed")]
        [AttributeDisplayName("DisplayName_PressedBrush")]
        [AttributeDescription("Description_PressedBrush")]
        [Browsable(false)]
        public GPropBrush PressedBrush
        {
            get
            {
                return pressedBrush;
            }
            set
            {
                SetChanging("BPressedBrush");
                pressedBrush = value;
                SetChanged("PressedBrush");
            }
        }
        /// <summary>
        /// This is the only grid-visible entry for brushes, placed by OrderCategory under the
        /// Brushes category index.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal the getter returns null instead of building a new wrapper, so
                // callers reading _Brushes on a disposed button must handle null.
                if (disposed)
                    return null;
                // Created on first read and cached, so later reads return the same instance until
                // disposal; the button itself is passed to the constructor.
                if (brushes == null) brushes = new GBrushes(this);
                return brushes;
            }
        }
        #endregion

        /// <summary>
        /// format - general configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            // Unlike the brush setters, this assignment raises no SetChanging/SetChanged call.
            get { return fontFormat; }
            set { fontFormat = value; }
        }

        /// <summary>
        /// ExpandableObject together with ExpandableObjectConverter lets the grid open this object
        /// and show its own properties inline rather than as a single value.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_ButtonContentStyle")]
        [AttributeTooltip("PropertyGrid_Config_ButtonStyle")]
        [AttributeDescription("Description_ButtonContentStyle")]
        [IsChildCategorized(false)]
        [ExpandableObject]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GButtonContentStyle ButtonContentStyle
        {
            get { return buttonContentStyle; }
            set { buttonContentStyle = value; }
        }

        /// <summary>
        /// Shares OrderCategory 2 with ButtonToggleButton and ButtonMomentaryButton, so these
        /// action-related settings sort at the same category position.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_ButtonAction")]
        [AttributeDescription("Description_ButtonAction")]
        [AttributeTooltip("PropertyGrid_Config_Actions")]
        [IsChildCategorized(false)]
        [ExpandableObject]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GButtonAction ButtonAction
        {
            get { return buttonAction; }
            set { buttonAction = value; }
        }
        /// <summary>
        /// 1.8.5.0: 垂直/水平对齐
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_VerticalAlignment")]
        [AttributeDescription("Description_VerticalAlignment")]
        public GPropCombo TextVerticalAlign { get { return textVerticalAlign; } set { textVerticalAlign = value; } }
        /// <summary>
        /// Shares OrderCategory 5 with TextVerticalAlign and TextWrapping; both alignments are
        /// GPropCombo values, so they are set by picking an option rather than free input.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_HorizontalAlignment")]
        [AttributeDescription("Description_HorizontallAlignment")]
        public GPropCombo TextHorizontalAlign { get { return textHorizontalAlign; } set { textHorizontalAlign = value; } }

        /// <summary>
        /// carner radius - configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        [AttributeDisplayName("DisplayName_ButtonCornerRadius")]
        [AttributeDescription("Description_ButtonCornerRadius")]
        [AttributeTooltip("PropertyGrid_Config_CornerRadius")]
        public GCornerRadius CornerRadius { get { return cornerRadius; } set { cornerRadius = value; } }

        /// <summary>
        /// It is the only property here that also carries an Order attribute, with the value 20, on
        /// top of its OrderCategory of 7.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)7)]
        [AttributeDisplayName("DisplayName_BorderThickness")]
        [AttributeDescription("Description_BorderThickness")]
        [AttributeTooltip("PropertyGrid_BorderThickness")]
        [Order(20)]
        [ExpandableObject, IsChildCategorized(false)]
        public GButtonThickness BorderThickness { get { return borderThickness; } set { borderThickness = value; } }

        /// <summary>
        /// Uses the same GButtonThickness type as BorderThickness but a separate field, so the
        /// pressed and normal borders can differ; it sorts right after it, with category order 8.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)8)]
        [AttributeDisplayName("DisplayName_PressedBorderThickness")]
        [AttributeDescription("Description_PressedBorderThickness")]
        [AttributeTooltip("PropertyGrid_PressedBorderThickness")]
        [ExpandableObject, IsChildCategorized(false)]
        public GButtonThickness PressedBorderThickness { get { return pressedBorderThickness; } set { pressedBorderThickness = value; } }

        /// <summary>
        /// Expandable like ButtonAction; its setter replaces the whole object without notification,
        /// so edits made through the grid normally change the existing instance's properties
        /// instead.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_ButtonToggleButton")]
        [AttributeDescription("Description_ButtonToggleButton")]
        [AttributeTooltip("PropertyGrid_Config_ToggleButton")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [IsChildCategorized(false)]
        [ExpandableObject]
        public GButtonToggleButton ButtonToggleButton
        {
            get { return toggleButton; }
            set { toggleButton = value; }
        }
        /// <summary>
        /// Expandable and in category order 2, alongside the toggle settings; its setter also
        /// replaces the field directly.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_ButtonMomentaryButton")]
        [AttributeDescription("Description_ButtonMomentaryButton")]
        [AttributeTooltip("PropertyGrid_Config_ButtonMomentary")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [IsChildCategorized(false)]
        public GButtonMomentaryButton ButtonMomentaryButton
        {
            get { return momentaryButton; }
            set { momentaryButton = value; }
        }

        /// <summary>
        /// expression - general configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_Expression")]
        [AttributeDescription("Description_Expression")]
        [AttributeTooltip("PropertyGrid_Config_Text")]
        public GExpr Expression
        {
            // Category order 1, shared with ButtonType, puts the expression first among the
            // configuration entries.
            get { return expression; }
            set { expression = value; }
        }

        /// <summary>
        /// modified 20200912:  text wrapping - configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        [AttributeDisplayName("DisplayName_TextWrapping")]
        [AttributeDescription("Description_TextWrapping")]
        [AttributeTooltip("PropertyGrid_Config_TextWrapping")]
        public GPropCombo TextWrapping { get { return textWrapping; } set { textWrapping = value; } }

        /// <summary>
        /// modified 20200912: button type
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_ButtonType1")]
        [AttributeDescription("Description_ButtonType1")]
        [AttributeTooltip("PropertyGrid_Config_ButtonType")]
        public GPropCombo ButtonType { get { return buttonType; } set { buttonType = value; } }

        /// <summary>
        /// modified 20200912:  esign
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        public GEsignConfig Esign { get { return esignConfig; } set { esignConfig = value; } }

        /// <summary>
        /// Category order 9 places decimal-count settings after the border thickness entries.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)9)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals { get { return numberOfDecimals; } set { numberOfDecimals = value; } }

        /// <summary>
        /// OrderCategory 99 is the highest value in this class, so the tag-setting configuration
        /// sorts last among these categories.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)99)]
        [AttributeDisplayName("DisplayName_SetTags")]
        [AttributeDescription("Description_SetTags")]
        [AttributeTooltip("PropertyGrid_SetTags")]
        public GSetTags SetTags { get { return setTags; } set { setTags = value; } }
    }
}
