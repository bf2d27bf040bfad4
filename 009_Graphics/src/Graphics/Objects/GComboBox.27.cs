/*
 * Holds the saved settings of a combobox graphic object and turns them into CSS and HTML for web
 * output. Fields marked DataMember are saved with the object; the unmarked WPF controls, lookup
 * tables and flags exist only while it runs. GetStyle builds the inline CSS from the item
 * alignment indices, corner radius, brushes and the body of GetLegendStyle, which wraps the font
 * CSS that LegendStyle builds. The brush setters call SetChanging before the assignment and
 * SetChanged after it, and HTMLHeadCode appends page-level style blocks for highlighting and the
 * editable input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// GComboBox represents a user graphical control which allows users to choose from a predefined set of
    /// options - an extension of the native  combobox <see cref="System.Windows.Controls.ComboBox"/> used in WPF.
    /// </summary>
    [DataContract(Name = "GComboBox", Namespace = "Graphics.Objects"), AttributeDisplayName("DisplayName_GComboBox")]
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region ++++++++++ variables ++++++++++

        [DataMember(Name = "ItemsList")]
        private GItemList itemsList;

        [DataMember(Name = "CBItems")]
        private List<GText> comboItems;

        /// <summary>
        /// Logic to be performed after combobox item selcted
        /// </summary>
        [DataMember(Name = "SelectionChanged")]
        GLogic selectionChanged;

        [DataMember(Name = "InputEnabled")]
        private GBool inputEnabled;

        [DataMember(Name = "SelectedIndex")]
        private GExpr selectedIndex;

        [DataMember(Name = "SelectedText")]
        private GExpr selectedTextExpr;

        [DataMember(Name = "CornerRadius")]
        private GCornerRadius cornerRadius;

        /// <summary>
        /// IsRequired = false lets deserialization succeed when this member is absent, which leaves
        /// the brush null; GetStyle and HTMLHeadCode check Background and HighlightItem for null
        /// before using them.
        /// </summary>
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foregroundBrush;

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;

        [DataMember(Name = "HighlightItem", IsRequired = false)]
        private GPropBrush highlightItem;

        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals mGNumberOfDecimals;

        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig;

        /// <summary>
        /// These WPF controls and the fields below have no DataMember attribute, so
        /// DataContractSerializer neither writes nor restores them.
        /// </summary>
        private System.Windows.Controls.ComboBox comboBox;
        private System.Windows.Controls.Grid layoutGrid;
        private System.Windows.Controls.Label templabel;

        public bool OnOpenUpdated = false;

        private List<GComboBoxTagItem> tagItems = null;

        private List<GComboBoxTag> tags = null;

        private Dictionary<GComboBoxRuntimeItem, ITagProperty> itemTagProperties = null;
        private Dictionary<GComboBoxRuntimeItem, IEvent> itemEvents = null;
        private Dictionary<GComboBoxRuntimeItem, bool> ItemSelections = null;
        private List<GComboBoxRuntimeItem> runtimeItems = null;
        private List<object> pendingObjects = null;

        private Dictionary<string, Action> actionsByName = null;
        private int ItemCount = 0;
        private bool initialized = false;
        private bool isRefreshing = false;
        private bool isInitializing = false;

        private Dictionary<System.Windows.Controls.ComboBoxItem, string> itemTextMap = null;
        private GBrushes brushCache;
        private bool hasDynamicItems = false;
        private List<string> itemStrings = null;
        private bool firstUpdate = true;

        /// <summary>
        /// Static, so this is one slot shared by every GComboBox rather than a value per object.
        /// </summary>
        private static GComboBox instance = null;   
        
        #endregion ++++++++++ variables ++++++++++

        #region ++++++++++ properties ++++++++++

        [BrowsableAttribute(false)]
        public override string NamePrefix
        {
            // The prefix comes from the localized string table, so it follows the current UI
            // language.
            get { return StringTable.GComboBox_NamePrefix; }
        }

        /// <summary>
        /// Property to get the items of the combobox. These items will be listed on the combobox
        /// </summary>
        [BrowsableAttribute(false)]
        public List<GText> CBItems
        {
            get { return this.comboItems; }
        }
        #endregion ++++++++++++++ properties ++++++++++++++

        #region ++++++++++++++ Funcs ++++++++++++++

        /// <summary>
        /// This func is used to get the style of the combobox. It will define how it will be showned
        /// </summary>
        public override string GetStyle
        {
            get
            {
                string value = "";
                string another_arg = "";

                // Maps the horizontal index to text alignment: 0 gives Left, 1 Center, 2 Right;
                // any other value leaves it empty, producing "Text-align:;".
                if(this.ItemsList.SelectedIndexHorizontal == 0)
                {
                    another_arg = "Left";
                }
                else if (this.ItemsList.SelectedIndexHorizontal == 1)
                {
                    another_arg = "Center";
                }
                else if (this.ItemsList.SelectedIndexHorizontal == 2)
                {
                    another_arg = "Right";
                }

                // Maps the vertical index to flex alignment: 0 gives Center, 1 Flex-end, 2 Start,
                // and anything else an empty value.
                if (this.ItemsList.SelectedIndexVertical == 0)
                {
                    value = "Center";
                }
                else if(this.ItemsList.SelectedIndexVertical == 1)
                {
                    value = "Flex-end";
                }
                else if(this.ItemsList.SelectedIndexVertical == 2)
                {
                    value = "Start";
                }
                else
                {
                    value = "";
                }

                // A null CornerRadius counts as 0, so the rule reads "border-radius:0px"; a radius
                // of 5 gives "border-radius:5px".
                string ogstyle = "border-radius:" +
                    (this.CornerRadius == null ? 0 : this.CornerRadius.CornerRadius) +
                    "px; border-color:black; color:" +
                    this.Foreground.GetSelectedColorHexaWithOpacity() + "; outline:none;";

                // For example, horizontal 1 with vertical 2 gives "align-items:Start;
                // Text-align:Center; Text-align-last:Center;".
                string extrastyle = "align-items:" + value + "; Text-align:" + another_arg + "; Text-align-last:" + another_arg + ";";

                // The substring removes the wrapper that GetLegendStyle adds. For style="X", where
                // X has n characters, the first quote is at index 6, so the cut starts at 7 with
                // length (n+8)-6-2 = n, which leaves exactly X. Background CSS and its ";" are
                // added only when a background brush is set, and a missing ParentDocument passes a
                // null web path.
                return base.GetStyle + (this.Background == null ? "" : this.Background.GetHTML("background", this.Size._Width, this.Size._Height, this.ParentDocument?.WebRelativePath) + ";") + ogstyle + extrastyle + this.GetLegendStyle.Substring(this.GetLegendStyle.IndexOf("\"") + 1, this.GetLegendStyle.Length - this.GetLegendStyle.IndexOf("\"") - 2);
            }
        }

        /// <summary>
        /// This func is used to convert what the user chose for the legend to a HTML code
        /// </summary>
        [BrowsableAttribute(false)]
        public string LegendStyle
        {
            get
            {
                // The parts are joined with ";". Family Arial at size 12 gives "color:
                // …;font-family: Arial, sans;font-size: 12px;" followed by the font style, which
                // carries its own trailing ";".
                string color = "color: " + this.Foreground.GetSelectedColorHexaWithOpacity();
                string legendstyle = "font-family: " + this.ItemsList.Font.Family + ", sans";
                string size = "font-size: " + this.ItemsList.Font.Size.ToString() + "px";
                string fontstyle = "";

                // A null Bold or Italic counts as false. Bold is checked first, and italic is
                // checked only in the else branch, so when both are set only "font-weight: bold;"
                // is emitted.
                System.Boolean? bold = this.ItemsList.Font.Bold;
                if (bold != null && (System.Boolean)bold)
                {
                    fontstyle = "font-weight: bold;";
                }
                else
                {
                    bold = this.ItemsList.Font.Italic;
                    if (bold != null && (System.Boolean)bold)
                    {
                        fontstyle = "font-style: italic;";
                    }
                }

                return color + ";" + legendstyle + ";" + size + ";" + fontstyle;
            }
        }

        /// <summary>
        /// This func wraps the legend style in an HTML style attribute
        /// </summary>
        [BrowsableAttribute(false)]
        public string GetLegendStyle
        {
            get
            {
                // GetStyle depends on this exact shape, with the first quote right after style=
                // and a single closing quote, when it cuts the body back out.
                return "style=\"" + this.LegendStyle + "\"";
            }
        }
        #endregion ++++++++++++++ frunc ++++++++++++++

        #region ++++++++++ Category ++++++++++

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(4)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return this.mGNumberOfDecimals;
            }
            set
            {
                this.mGNumberOfDecimals = value;
            }
        }

        [AttributeCategory("Category_Configuration")] 
        [OrderCategory(5)] 
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")] 
        [AttributeTooltip("PropertyGrid_Config_Esign")] 
        public GEsignConfig Esign
        {
            get
            {
                return this.esignConfig;
            }
            set
            {
                this.esignConfig = value;
            }
        }

        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal no brushes object is handed out; before that, it is created on
                // the first read and cached, so later reads return the same GBrushes instance.
                if (disposed)
                    return null;

                if (brushCache == null)
                    brushCache = new GBrushes(this);

                return brushCache;
            }
        }
        #endregion ++++++++++ Category ++++++++++

        #region ++++++++++ Brush ++++++++++
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [BrowsableAttribute(false)]
        public GPropBrush Foreground
        {
            get
            {
                return this.foregroundBrush;
            }
            set
            {
                // Unlike HighlightItem, there is no equality check here, so assigning the same
                // brush still raises both the changing and the changed notification.
                base.SetChanging("ComboForeground");
                this.foregroundBrush = value;
                SetChanged("Foreground");
            }
        }

        [BrowsableAttribute(false)]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        public GPropBrush Background
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                // Same pattern as Foreground: SetChanging runs before the field changes and
                // SetChanged after it, with no check for an equal value.
                base.SetChanging("ComboBackground");
                this.backgroundBrush = value;
                this.SetChanged("Background");
            }
        }

        [BrowsableAttribute(false)]
        [AttributeTooltip("PropertyGrid_Brushes_Highlight")]
        [AttributeDescription("Description_HighlightComboBoxItem")]
        [AttributeDisplayName("DisplayName_HighlightItem")]
        public GPropBrush HighlightItem
        {
            get
            {
                return this.highlightItem;
            }
            set
            {
                // The setter returns early without notifications when CompareTo reports the new
                // brush equal to the current one. When the current brush is null, the comparison
                // is skipped and the assignment always goes through.
                if (this.highlightItem != null)
                {
                    if (this.highlightItem.CompareTo(value) == 0)
                    {
                        return;
                    }
                }
                base.SetChanging("ComboHighlightItem");
                this.highlightItem = value;
                this.SetChanged("HighlightItem");
            }
        }
        #endregion Brushes

        #region ++++++++++++++ HTML code ++++++++++++++
        public override string HTMLHeadCode
        {
            get
            {
                string headcode = base.HTMLHeadCode;

                // The selector "select option:checked" has no id, so this highlight rule applies
                // to selected options in every select on the page, not only this combobox.
                if (this.HighlightItem != null)
                headcode +=
                "\t\t<style type='text/css'>\n" +
                    "\t\t\tselect option:checked {\n" +
                        "\t\t\t\tbackground-color:" + this.HighlightItem.GetSelectedColorHexaWithoutOpacity() + ";\n" +
                    "\t\t\t}\n" +
                "\t\t</style>\n";

                // When input is enabled, the search cancel button is hidden on the element whose
                // id is the name plus "Edit"; a combobox named Combo1 targets "#Combo1Edit".
                if (this.InputEnabled.ExpressionBool)
                {
                    headcode +=
                    "\t\t<style>\n" +
                        "\t\t\t#" + this.Name.Text + "Edit::-webkit-search-cancel-button {\n" +
                            "\t\t\t\t-webkit-appearance: none;\n" +                        
                        "\t\t\t}\n" +
                    "\t\t</style>\n";
                }

                return headcode;
            }
        }
        #endregion ++++++++++++++ HTML code ++++++++++++++
    }
}
