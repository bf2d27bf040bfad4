/*
 * Window base that raises PropertyChanged through SetChanged for bindings and offers a dialog call
 * returning a plain bool.
 */
namespace WPFHelpers
{
    using System.ComponentModel;
    using System.Windows;

    public class WindowBase : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unwraps ShowDialog's nullable result into a plain bool.
        /// </summary>
        public bool ShowDialogBool() => 
            base.ShowDialog().Value;

        protected void SetChanged(string prop)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
