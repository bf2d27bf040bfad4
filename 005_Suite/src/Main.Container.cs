using System.Collections.Generic;
using System.ComponentModel;
using Editors;

namespace Suite
{
    /// <summary>
    /// The members of IViewContainer and INotifyPropertyChanged that Main's pieces and the editors call and no piece
    /// held: the open views are the docking manager's, and the window's bound properties are announced by name
    /// (UpdateBindingInfo, Main.InitializeProject.cs, and the same under the names other pieces call).
    /// </summary>
    public partial class Main
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IView IsViewOpened(string path)
        {
            return dockManager.isOpened(path);
        }

        public List<IView> GetChannelDriversOpened(string channel)
        {
            return dockManager.GetChannelDriversOpened(channel);
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged -= handler;
        }

        private void UpdateBindingInfo(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // The same announcement under the other names the pieces call it by.
        private void NotifyPropertyChange(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        private void QueryPropertyChanged(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }

        private void DependantTabsVisibility(string propertyName)
        {
            UpdateBindingInfo(propertyName);
        }
    }
}
