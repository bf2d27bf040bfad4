using System;
using System.ComponentModel;
using Kernel.Helpers;

namespace Editors.PropertyObjects;

public partial class PropChartConfig : AbstractPropertyContainer, IComparable, System.ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty {
}
