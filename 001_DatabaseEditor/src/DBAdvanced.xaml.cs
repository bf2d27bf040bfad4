/*
 * A dialog window that keeps the DBDocument handed to its constructor and returns it through
 * Settings. Pressing Enter anywhere in the window closes it. Dispose does nothing beyond marking
 * the instance as disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DatabaseEditor
{
    /// <summary>
    /// Interaktionslogik für DBAdvanced.xaml
    /// </summary>
    public partial class DBAdvanced : Window, IDisposable
    {
        DBDocument document;

        public DBAdvanced(DBDocument doc)
        {
            this.document = doc;

            InitializeComponent();

            // PreviewKeyDown fires before focused child controls see the key, so Enter closes the
            // window even from inside a text box. Setting Handled keeps the key from reaching that
            // child.
            this.PreviewKeyDown += (ss, ee) =>
            {
                if (ee.Key == Key.Enter)
                {
                    close(ss, ee); ee.Handled = true;
                }
            };

            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        public DBDocument Settings
        {
            get { return document; }
        }
        private void close(object ss, RoutedEventArgs ee)
        {
            this.Close();
        }

        #region IDisposable Members

        bool disposed = false;

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }


        /// <summary>
        /// Only sets the flag; later calls return early and release nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        #endregion

    }
}
