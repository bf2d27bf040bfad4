using System.Windows;
using System.Windows.Controls;
using TreeView = System.Windows.Controls.TreeView;

namespace Graphics.Objects;

[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GMenu")]
[System.Runtime.Serialization.DataContract(Name = "GMenu", Namespace = "Graphics.Objects")]
public partial class GMenu : AbstractObjectWithItems, System.ICloneable
{
}
