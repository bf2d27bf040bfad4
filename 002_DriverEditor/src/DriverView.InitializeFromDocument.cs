/*
 * Builds the view's grid from the name of the document held in m_oDocument.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Editors;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, INotifyPropertyChanged
    {
        private void InitializeFromDocument()
        {
                        // m_oDocument must be set before this runs, or reading Name throws.
                        InitializeGrid(m_oDocument.Name);
        }
    }
}
