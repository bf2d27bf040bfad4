using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    // The font of the objects whose text a user object scales with its size (GUserObject's web export
    // of its children, UpdateChildrenFontSizeInHTML), saved as GButton saves its own ("Format"): the
    // composite slice calls it and these objects' pieces declare no font (issue 26).

    public partial class GLabel
    {
        [DataMember(Name = "Format", IsRequired = false)]
        private GFont textFormat;

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return textFormat ??= new GFont(); }
            set { textFormat = value; }
        }
    }

    public partial class GTextBox
    {
        [DataMember(Name = "Format", IsRequired = false)]
        private GFont textFormat;

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return textFormat ??= new GFont(); }
            set { textFormat = value; }
        }
    }

    public partial class GRadioButton
    {
        [DataMember(Name = "Format", IsRequired = false)]
        private GFont textFormat;

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return textFormat ??= new GFont(); }
            set { textFormat = value; }
        }
    }

    public partial class GGroupbox
    {
        [DataMember(Name = "Format", IsRequired = false)]
        private GFont textFormat;

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Format
        {
            get { return textFormat ??= new GFont(); }
            set { textFormat = value; }
        }
    }
}
