using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using ConfigSuite.Security;
using System.ComponentModel.DataAnnotations;
using Kernel.Tag;

using ConfigSuite.ToolConfig;
using Editors.Classes;
using Editors.Incapsulation;
using Editors.Plugin;

using Internationalization = ConfigSuite.Internationalization;
using ConfigSuite.SignalR;
using WPFHelpers;
using Editors.Incapsulation.ScreenModels;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagPicker.xaml
    /// </summary>
    public partial class TagPicker : IDataErrorInfo, INotifyPropertyChanged
    {
    }
}
