using System;
using System.ComponentModel;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Helpers;
using Kernel;
using Kernel.Helpers;
using Kernel.Alarm;

namespace Graphics.Objects
{
    public partial class GGrouping : AbstractGObjectWithActionRotatable, ICloneable, IGraphicObject, ISelectable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, Kernel.Tag.IReferencedObject, ConfigSuite.Security.IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp
    {
    }
}
