using System.ComponentModel;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;

// Members of the objects' classes (the objects slice's) that the core calls - the undo steps, the resize
// thumbs, the brushes' sheet, AbstractGObjectWithAction's mouse handling and web export - and no piece
// declares, written from those callers. Each saved setting is a data member under its property's
// name; the serializer runs no constructor, so a setting missing from a saved screen is made when it is read.

namespace Graphics.Objects
{
    public partial class GLabel
    {
        [DataMember(Name = "Url")]
        private GExpr url;

        /// <summary>
        /// The link the label opens when clicked (a web address, or a tag or screen tag holding one);
        /// empty for a plain label.
        /// </summary>
        public GExpr Url
        {
            get { return url ??= new GExpr { PropertyName = "Url" }; }
            set { url = value; }
        }
    }

    public partial class GTextBox
    {
        [DataMember(Name = "SelectAllText")]
        private GPropBool selectAllText;

        /// <summary>
        /// True: a click in the box selects its whole text.
        /// </summary>
        public GPropBool SelectAllText
        {
            get { return selectAllText ??= new GPropBool(); }
            set { selectAllText = value; }
        }
    }

    public partial class GSlider
    {
        [DataMember(Name = "Value")]
        private GExpr sliderValue;

        /// <summary>
        /// The expression (a tag, usually) the slider shows and writes.
        /// </summary>
        public GExpr Value
        {
            get { return sliderValue ??= new GExpr { PropertyName = "Value" }; }
            set { sliderValue = value; }
        }
    }

    public partial class GGroupbox
    {
        [DataMember(Name = "Thickness")]
        private GThickness thickness;

        /// <summary>
        /// The thickness of the group box's border.
        /// </summary>
        public GThickness Thickness
        {
            get { return thickness ??= new GThickness(); }
            set { thickness = value; }
        }
    }

    public partial class GGroupScreen
    {
        [DataMember(Name = "SelectedScreen")]
        private GExpr selectedScreen;

        [DataMember(Name = "Cache")]
        private GPropCache cache;

        /// <summary>
        /// The expression naming the screen shown in the frame.
        /// </summary>
        public GExpr SelectedScreen
        {
            get { return selectedScreen ??= new GExpr { PropertyName = "SelectedScreen" }; }
            set { selectedScreen = value; }
        }

        /// <summary>
        /// Whether (and how many of) the screens shown are kept loaded.
        /// </summary>
        public GPropCache Cache
        {
            get { return cache ??= new GPropCache(); }
            set { cache = value; }
        }
    }

    public partial class GSymbol
    {
        [DataMember(Name = "ColorMode")]
        private GPropCombo colorMode;

        [DataMember(Name = "Stretch")]
        private GPropCombo stretchSymbolCombo;

        /// <summary>
        /// How the symbol is coloured: index 0 keeps its own colours, the others recolour it.
        /// </summary>
        public GPropCombo ColorMode
        {
            get { return colorMode ??= new GPropCombo(); }
            set { colorMode = value; }
        }

        /// <summary>
        /// How the symbol fills its box (index 1 keeps its proportions).
        /// </summary>
        public GPropCombo Stretch
        {
            get { return stretchSymbolCombo ??= new GPropCombo(); }
            set { stretchSymbolCombo = value; }
        }

        /// <summary>
        /// Raised while a thumb resizes the symbol with the mouse.
        /// </summary>
        [Browsable(false)]
        public bool IsResizingByMouse { get; set; }
    }
}
