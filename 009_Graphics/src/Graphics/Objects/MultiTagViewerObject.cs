#region Using directives
using System;
using Graphics.Objects.Properties;
#endregion

namespace Graphics.Objects;

public partial class MultiTagViewer :
    AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
{
}
