using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Kernel.Helpers.Drivers;


namespace DriverEditor
{
    /// <summary>
    /// Логика взаимодействия для DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, ICommunicationView
    {
        /// <summary>
        /// При создании объекта имени пространства имен и класса для избежания появления ошибки, при открытии драйвера.
        /// </summary>
        /// <param name="value">Текущее значение в таблице</param>
        /// <param name="row">Строка таблицы</param>
        /// <param name="item">Объект тег драйвера</param>
        /// <param name="index">Индекс строки</param>
        /// <returns></returns>
        private async Task ErrorNamespaceAnClassForCreateDriver(string value, DataGridRow row, TagsGridDriverItem item,
            int index, bool isInitializing)
        {
            // Waits for the freshly created row's controls to exist before writing to them.
            await Task.Delay(300);
            // The delay resumes off the UI thread, so control access is marshalled back.
            Dispatcher.Invoke(() =>
            {
                if (value != null)
                {
                    // Drops trailing null characters from the location; the text box still gets
                    // the untrimmed value.
                    item.LocationDriver = value.TrimEnd('\0');
                    this.TableData.TableDict[item.Name].tBoxData.tBoxSetText(value);
                }
                if (isInitializing)
                {
                    // On initialization this runs even for a null value, using the location
                    // already on the item.
                    this.TableData.TableDict[item.Name].tBoxData.compBoxSetText(item.LocationDriver);
                    this.TableData.TableDict[item.Name].compBoxData.Style = (Style)System.Windows.Application.Current.MainWindow.FindResource("ComboBoxDriverValue");
                    
                }
            });
        }
    }
}
