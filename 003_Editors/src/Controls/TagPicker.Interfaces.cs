using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using ConfigSuite.Security;
using System.ComponentModel.DataAnnotations;
using Kernel.Tag;


using Internationalization = ConfigSuite.Internationalization;
using WPFHelpers;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagPicker.xaml
    /// </summary>
    public partial class TagPicker : IDataErrorInfo, INotifyPropertyChanged
    {
    }
}
