using System.Windows;
using System.Windows.Controls;
using TreeView = System.Windows.Controls.TreeView;

namespace Graphics.Objects;

#if false // repeat of GMenu.12.cs
[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GMenu")]
[System.Runtime.Serialization.DataContract(Name = "GMenu", Namespace = "Graphics.Objects")]
#endif
public partial class GMenu : AbstractObjectWithItems, System.ICloneable
{
}
