/*
 * Declares the property-grid surface of a button graphic object, where each public property wraps
 * a backing field and its attributes supply localized tooltip, description and display-name keys
 * plus a category and an ordering slot. The two brush properties raise SetChanging before the
 * field is assigned and SetChanged after it. Every other setter only stores the incoming value,
 * null included, with no notification. _Brushes is read-only: it builds its GBrushes lazily,
 * passing the button itself, and returns null once the object is disposed. Several nested
 * configuration objects are marked expandable so the grid shows their members beneath the parent
 * entry.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System.ComponentModel;

namespace Graphics.Objects
{
    /// <summary>
    /// GButton
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, IEventHandler, IExpandProperty, Properties.INumberOfDecimals, IScriptSetText
    {
        #region Properties

        /// <summary>
        /// Browsable(false) keeps this brush out of the property grid listing, even though it still
        /// carries tooltip, description and display-name keys; code sets it directly rather than
        /// through the grid.
        /// </summary>
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_MouseOver")]
        [AttributeHelper.AttributeDescription("Description_MouseOverBrush")]
        [AttributeHelper.AttributeDisplayName("DisplayName_MouseOverBrush")]
        [Browsable(false)]
        public GPropBrush MouseOverBrush
        {
            // Returns the stored field as is, so this reads null until something assigns a brush.
            get
            {
                return mouseOverBrush;
            }
            set
            {
                // The field is assigned between the two notifications. The changing notice is
                // therefore raised while the old brush is still stored, and the changed notice
                // only after the new brush is in place; moving the assignment outside this pair
                // would break that ordering.
                SetChanging("BMouseOverBrush");
                mouseOverBrush = value;
                SetChanged("MouseOverBrush");
            }
        }

        /// <summary>
        /// Follows the same pattern as MouseOverBrush: hidden from the grid by Browsable(false),
        /// with the assignment wrapped in SetChanging and SetChanged.
        /// </summary>
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes_BackgroundPressed")]
        [AttributeHelper.AttributeDescription("Description_PressedBrush")]
        [AttributeHelper.AttributeDisplayName("DisplayName_PressedBrush")]
        [Browsable(false)]
        public GPropBrush PressedBrush
        {
            get
            {
                return pressedBrush;
            }
            set
            {
                // As with MouseOverBrush, the changing notice comes before the field is replaced,
                // so anything reacting to it can still read the previous pressed brush.
                SetChanging("BPressedBrush");
                pressedBrush = value;
                SetChanged("PressedBrush");
            }
        }

        /// <summary>
        /// This read-only property has no setter and no Browsable(false), so unlike the two brush
        /// properties above it shows in the grid under the Brushes category. Its leading underscore
        /// is part of the public name that reflection and bindings see.
        /// </summary>
        [AttributeHelper.AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeHelper.AttributeDescription("Description_GBrushes")]
        [AttributeHelper.AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeHelper.AttributeCategory("Category_Brushes")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                // Once disposed, the getter returns null instead of building or returning a
                // GBrushes, so callers reading _Brushes must handle a null result.
                if (disposed)
                    return null;
                // Lazy creation: the first read after construction builds a GBrushes tied to this
                // button, and each later read returns that same instance until disposal.
                if (brushes == null)
                    brushes = new GBrushes(this);
                return brushes;
            }
        }

        /// <summary>
        /// Format of the text inside the rectangle
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_Font")]
        [AttributeHelper.AttributeDescription("Description_Font")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration3)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            // Neither accessor of Format raises change notifications, so assigning a new GFont
            // here does not go through SetChanging or SetChanged the way the brush properties do.
            get
            {
                return fontFormat;
            }
            set
            {
                fontFormat = value;
            }
        }

        /// <summary>
        /// Button Content Style
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonContentStyle")]
        [AttributeHelper.AttributeDescription("Description_ButtonContentStyle")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration3)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ButtonStyle")]
        public GButtonContentStyle ButtonContentStyle
        {
            // ExpandableObjectConverter together with the grid's ExpandableObject attribute lets
            // the grid open this object and edit its members inline. IsChildCategorized is given
            // false, and the same attribute set is used on ButtonAction and the toggle and
            // momentary entries.
            get
            {
                return buttonContentStyle;
            }
            set
            {
                buttonContentStyle = value;
            }
        }

        /// <summary>
        /// Button function on button press
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonAction")]
        [AttributeHelper.AttributeDescription("Description_ButtonAction")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration2)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Actions")]
        public GButtonAction ButtonAction
        {
            // Shares the Configuration2 ordering slot with ButtonToggleButton and
            // ButtonMomentaryButton, so these three entries are grouped together in the grid.
            get
            {
                return buttonAction;
            }
            set
            {
                buttonAction = value;
            }
        }

        /// <summary>
        /// Text alignment inside button
        /// </summary>
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration5)]
        [AttributeHelper.AttributeDisplayName("DisplayName_VerticalAlignment")]
        [AttributeHelper.AttributeDescription("Description_VerticalAlignment")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public GPropCombo TextVerticalAlign
        {
            // The vertical and horizontal alignment combos and TextWrapping share the
            // Configuration5 slot. This one has no tooltip attribute, while TextWrapping has one.
            get
            {
                return textVerticalAlign;
            }
            set
            {
                textVerticalAlign = value;
            }
        }

        /// <summary>
        /// Text alignment inside button
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_HorizontalAlignment")]
        [AttributeHelper.AttributeDescription("Description_HorizontallAlignment")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration5)]
        public GPropCombo TextHorizontalAlign
        {
            // The description key is spelled as it stands here; it must match the resource key
            // exactly for the grid to find the text.
            get
            {
                return textHorizontalAlign;
            }
            set
            {
                textHorizontalAlign = value;
            }
        }

        /// <summary>
        /// Corner radius of the border
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonCornerRadius")]
        [AttributeHelper.AttributeDescription("Description_ButtonCornerRadius")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration6)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_CornerRadius")]
        public GCornerRadius CornerRadius
        {
            // Uses the Configuration6 slot, which it shares with Esign.
            get
            {
                return cornerRadius;
            }
            set
            {
                cornerRadius = value;
            }
        }

        /// <summary>
        /// Thickness of border
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_BorderThickness")]
        [AttributeHelper.AttributeDescription("Description_BorderThickness")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration7)]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.OrderAttribute(20)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_BorderThickness")]
        public GButtonThickness BorderThickness
        {
            // Unlike the content style and action entries, it is marked ExpandableObject without a
            // TypeConverter attribute. OrderAttribute(20) additionally positions it within its
            // category.
            get
            {
                return borderThickness;
            }
            set
            {
                borderThickness = value;
            }
        }

        /// <summary>
        /// Pressed border thickness
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_PressedBorderThickness")]
        [AttributeHelper.AttributeDescription("Description_PressedBorderThickness")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration8)]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_PressedBorderThickness")]
        public GButtonThickness PressedBorderThickness
        {
            // Gets its own Configuration8 slot, so it is listed after the normal border thickness
            // in Configuration7.
            get
            {
                return pressedBorderThickness;
            }
            set
            {
                pressedBorderThickness = value;
            }
        }

        /// <summary>
        /// Different button configurations
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonType1")]
        [AttributeHelper.AttributeDescription("Description_ButtonType1")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration1)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ButtonType")]
        public GPropCombo ButtonType
        {
            // Shares the Configuration1 slot with Expression, placing the button type choice among
            // the first configuration entries.
            get
            {
                return buttonType;
            }
            set
            {
                buttonType = value;
            }
        }

        /// <summary>
        /// Toggle button properties
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonToggleButton")]
        [AttributeHelper.AttributeDescription("Description_ButtonToggleButton")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration2)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ToggleButton")]
        public GButtonToggleButton ButtonToggleButton
        {
            // Expandable like ButtonAction, so the toggle settings are edited inline beneath this
            // entry.
            get
            {
                return toggleButton;
            }
            set
            {
                toggleButton = value;
            }
        }

        /// <summary>
        /// Momentary button properties
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_ButtonMomentaryButton")]
        [AttributeHelper.AttributeDescription("Description_ButtonMomentaryButton")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration2)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_ButtonMomentary")]
        public GButtonMomentaryButton ButtonMomentaryButton
        {
            // Carries the same attribute set as ButtonToggleButton, differing only in its resource
            // keys and the object type it holds.
            get
            {
                return momentaryButton;
            }
            set
            {
                momentaryButton = value;
            }
        }

        /// <summary>
        /// It carries no summary comment. Its tooltip key refers to text, and it is placed in the
        /// Configuration1 slot alongside ButtonType.
        /// </summary>
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration1)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Expression")]
        [AttributeHelper.AttributeDescription("Description_Expression")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Text")]
        public GExpr Expression
        {
            // Returns the stored GExpr without evaluating it; the getter performs no evaluation or
            // caching.
            get
            {
                return expression;
            }
            set
            {
                expression = value;
            }
        }

        /// <summary>
        /// Configuration how this lable breaks within boundaries
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_TextWrapping")]
        [AttributeHelper.AttributeDescription("Description_TextWrapping")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration5)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_TextWrapping")]
        public GPropCombo TextWrapping
        {
            // The combo value is stored as given, and the setter performs no check against the
            // allowed wrapping options.
            get
            {
                return textWrapping;
            }
            set
            {
                textWrapping = value;
            }
        }

        /// <summary>
        /// Number of decimals for the displayed value
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeHelper.AttributeDescription("Description_NumberOfDecimals")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration9)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            // Uses the Configuration9 slot, which places it after the border and corner entries in
            // the grid ordering.
            get
            {
                return numberOfDecimals;
            }
            set
            {
                numberOfDecimals = value;
            }
        }

        /// <summary>
        /// Defintion which tags should be set to what value
        /// </summary>
        [AttributeHelper.AttributeDescription("Description_SetTags")]
        [AttributeHelper.AttributeDisplayName("DisplayName_SetTags")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration99)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_SetTags")]
        public GSetTags SetTags
        {
            // Configuration99 is the highest ordering slot used in this file, so the tag
            // assignments are listed after all other configuration entries.
            get
            {
                return setTags;
            }
            set
            {
                setTags = value;
            }
        }

        /// <summary>
        /// It has no summary comment and shares the Configuration6 slot with CornerRadius. The
        /// setter stores the incoming GEsignConfig without notification.
        /// </summary>
        [AttributeHelper.AttributeDescription("Description_Esign")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Esign")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.OrderCategory(AttributeHelper.CategoryIndex.Configuration6)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Esign")]
        public GEsignConfig Esign
        {
            // Returns the field directly; no default GEsignConfig is created here if it is null.
            get
            {
                return esignConfig;
            }
            set
            {
                esignConfig = value;
            }
        }
        #endregion Properties
    }
}
