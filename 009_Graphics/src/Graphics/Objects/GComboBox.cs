using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
#if false // repeat of GComboBox.27.cs (one DataContract a class)
    [AttributeDisplayName("DisplayName_GComboBox")]
    [DataContract(Name = "GComboBox", Namespace = "Graphics.Objects")]
#endif
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {

        #region Members

#if false // repeat of GComboBox.27.cs
        /// <summary>
        /// ItemsList
        /// </summary>
        [DataMember(Name = "ItemsList")]
        private GItemList itemsList;

        /// <summary>
        /// CBItems
        /// </summary>
        [DataMember(Name = "CBItems")]
        private List<GText> comboItems;

        /// <summary>
        /// OnSelectionChanged
        /// </summary>
        [DataMember(Name = "SelectionChanged")]
        private GLogic selectionChanged;

        /// <summary>
        /// InputEnabled
        /// </summary>
        [DataMember(Name = "InputEnabled")]
        private GBool inputEnabled;

        /// <summary>
        /// SelectedIndex
        /// </summary>
        [DataMember(Name = "SelectedIndex")]
        private GExpr selectedIndex;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// SelectedText
        /// </summary>
        [DataMember(Name = "SelectedText")]
        private GExpr selectedText;
#endif

#if false // repeat of GComboBox.27.cs
        /// <summary>
        /// CornerRadius
        /// </summary>
        [DataMember(Name = "CornerRadius")]
        private GCornerRadius cornerRadius;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// Foreground
        /// </summary>
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush foreground;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// Background
        /// </summary>
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush background;
#endif

#if false // repeat of GComboBox.27.cs
        /// <summary>
        /// HighlightItem
        /// </summary>
        [DataMember(Name = "HighlightItem", IsRequired = false)]
        private GPropBrush highlightItem;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// NumberOfDecimals
        /// </summary>
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// Esign
        /// </summary>
        [DataMember(Name = "Esign")]
        private GEsignConfig esign;
#endif

        #endregion Members

        #region Variables

#if false // repeat of GComboBox.27.cs
        private ComboBox comboBox;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Grid grid;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Label headerLabel;
#endif

#if false // repeat of GComboBox.27.cs
        public bool OnOpenUpdated;

        private List<GComboBoxTagItem> tagItems;

        private List<GComboBoxTag> tags;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Dictionary<GComboBoxRuntimeItem, ITagProperty> tagProperties;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Dictionary<GComboBoxRuntimeItem, IEvent> tagEvents;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Dictionary<GComboBoxRuntimeItem, bool> enabledByItem;
#endif

#if false // repeat of GComboBox.27.cs
        private List<GComboBoxRuntimeItem> runtimeItems;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private List<object> pendingItems;
#endif

#if false // repeat of GComboBox.27.cs
        private Dictionary<string, System.Action> actionsByName;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private int cachedItemCount;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private bool isInitialized;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private bool clearPending;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private bool initializing;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private Dictionary<ComboBoxItem, string> itemTexts;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        /// <summary>
        /// _Brushes
        /// </summary>
        private GBrushes brushes;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private bool dynamicReload;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private List<string> optionIds;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private bool esignInProgress;
#endif

#if false // repeat of GComboBox.27.cs (the same field under another name)
        private static GComboBox defaultInstance;
#endif

        #endregion Variables

#if false // repeat of GComboBox.27.cs
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.GComboBox_NamePrefix; }
        }

        [AttributeDescription("Description_ForegroundColor")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        public GPropBrush Foreground
        {
            get { return foreground; }
            set
            {
                SetChanging("ComboForeground");
                foreground = value;
                SetChanged("Foreground");
            }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [Browsable(false)]
        [AttributeDescription("Description_BackgroundColor")]
        public GPropBrush Background
        {
            get { return background; }
            set
            {
                SetChanging("ComboBackground");
                background = value;
                SetChanged("Background");
            }
        }

        [AttributeDisplayName("DisplayName_HighlightItem")]
        [AttributeDescription("Description_HighlightComboBoxItem")]
        [AttributeTooltip("PropertyGrid_Brushes_Highlight")]
        [Browsable(false)]
        public GPropBrush HighlightItem
        {
            get { return highlightItem; }
            set
            {
                // An equal brush returns before SetChanging, so no change notifications are
                // raised. When no brush is set yet, the value is always assigned.
                if (highlightItem?.CompareTo(value) == 0)
                    return;

                SetChanging("ComboHighlightItem");
                highlightItem = value;
                SetChanged("HighlightItem");
            }
        }

        [AttributeDescription("Description_GBrushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        [OrderCategory(CategoryIndex.Fourth)]
        [AttributeCategory("Category_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // Once the element is disposed, this returns null instead of creating a new
                // GBrushes.
                if (disposed)
                    return null;

                // GBrushes is created on first access, bound to this element, and then reused.
                if (brushes == null)
                    brushes = new GBrushes(this);

                return brushes;
            }
        }

        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [OrderCategory(4)]
        [AttributeCategory("Category_Configuration")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return numberOfDecimals;
            }
            set
            {
                // Unlike the brush properties, this setter raises no SetChanging or SetChanged
                // notifications.
                if (numberOfDecimals == value)
                    return;

                numberOfDecimals = value;
            }
        }

        [AttributeDescription("Description_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [OrderCategory(5)]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        public GEsignConfig Esign
        {
            get
            {
                return esign;
            }
            set
            {
                // Like NumberOfDecimals, this setter only replaces the reference and raises no
                // change notifications.
                if (esign == value)
                    return;

                esign = value;
            }
        }

        [Browsable(false)]
        public List<GText> CBItems
        {
            get
            {
                return comboItems;
            }
        }

        public override string GetStyle
        {
            get
            {
                string tml, alitems, txt, txta;
                // Vertical index 0 and any unknown value map to Center, 1 to Flex-end and 2 to
                // Start.
                switch (ItemsList.SelectedIndexVertical)
                {
                    case 0:
                        alitems = "Center";
                        break;
                    case 1:
                        alitems = "Flex-end";
                        break;
                    case 2:
                        alitems = "Start";
                        break;
                    default:
                        alitems = "Center";
                        break;
                }
                // Horizontal index 0, 1 and 2 map to Left, Center and Right. Any other value
                // leaves both text-align declarations without a value.
                switch (ItemsList.SelectedIndexHorizontal)
                {
                    case 0:
                        txt = "Left";
                        break;
                    case 1:
                        txt = "Center";
                        break;
                    case 2:
                        txt = "Right";
                        break;
                    default:
                        txt = "";
                        break;
                }
                tml = "align-items:" + alitems + "; Text-align:" + txt + "; Text-align-last:" + txt + ";";
                // GetLegendStyle always has the form style="...", so this strips the seven wrapper
                // characters and keeps only the declarations. For style="x" the length is 8 and
                // the first quote is at index 5, so le = 8 - 5 - 2 = 1 and Substring(6, 1) returns
                // x.
                int le = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;
                // The order is base style, background, corner radius, foreground colour, outline,
                // alignment and then the legend declarations. The legend part comes last and
                // repeats the foreground colour, so in the inline style its font and colour rules
                // override anything declared earlier.
                txta = base.GetStyle
                    + Background?.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath)
                    + ";"
                    + "border-radius:" + CornerRadius?.CornerRadius + "px; border-color:black; color:" + Foreground.GetSelectedColorHexaWithOpacity(null, null, null)
                    + "; outline:none;"
                    + tml
                    + GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, le);
                return txta;
            }
        }

        [Browsable(false)]
        public string LegendStyle
        {
            get
            {
                string a, b, c;
                if (ItemsList.Font.Bold == true)
                    a = "font-weight: bold;";
                else a = "";
                if (ItemsList.Font.Italic == true)
                    b = "font-style: italic;";
                else b = "";
                c = $"color: {Foreground.GetSelectedColorHexaWithOpacity(null, null, null)};";
                // The font size is always written in px, and sans is given as the fallback family.
                return $"{c};font-family: {ItemsList.Font.Family}, sans;font-size: {ItemsList.Font.Size}px;{a};{b}";
            }
        }

        [Browsable(false)]
        public string GetLegendStyle
        {
            get
            {
                string text;
                text = "style=\"" + LegendStyle + "\"";
                return (text);
            }
        }

        public override string HTMLHeadCode
        {
            get
            {
                string txt1;
                txt1 = "\t\t<style>\n";
                // The search cancel button is hidden only when input is disabled. The selector
                // targets the element whose id is the element name followed by "Edit".
                if (InputEnabled.ExpressionBool == false)
                {
                    txt1 += "\t\t\t#" + Name.Text + "Edit::-webkit-search-cancel-button {\n" +
                        "\t\t\t\t-webkit-appearance: none;\n" +
                        "\t\t\t}\n";
                }
                // The checked option uses the highlight colour without opacity, whereas the
                // foreground colour elsewhere keeps its opacity.
                txt1 += "\t\t\tselect option:checked {\n"
                    + "\t\t\t\tbackground-color:" + HighlightItem?.GetSelectedColorHexaWithoutOpacity() + ";\n"
                    + "\t\t\t}\n";
                // The base head code goes in front of this element's opening style tag. The
                // closing tag is appended last, so the rules added above stay inside one style
                // block.
                txt1 = base.HTMLHeadCode + txt1;
                txt1 += "\t\t</style>\n";
                return (txt1);
            }
        }
#endif
    }
}
