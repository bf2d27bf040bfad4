using System.Threading.Tasks;
using System.Windows.Controls;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// The fields of the viewer that its two versions name differently: each name stands over the one
    /// field MultiTagViewer.50.cs declares (and the saved screen holds under one data member name).
    /// </summary>
    public partial class MultiTagViewer
    {
        private ref GPropBrush headerBackground => ref headerBackgroundBrush;
        private ref GPropBrush headerForeground => ref headerForegroundBrush;
        private ref GPropBrush borderColor => ref borderColorBrush;
        private ref GEsignConfig esign => ref esignConfig;
        private ref GPropBrush backgroundBrush => ref background;

        /// <summary>
        /// Reloads the rows from the data source off the calling thread (after the header's brushes
        /// change): ReloadRows subscribes the rows and rebinds the grid on its dispatcher.
        /// </summary>
        private Task LoadItemsAsync()
        {
            string dataSource = config?.DataSource;
            return Task.Run(() => ReloadRows(dataSource));
        }
    }
}
