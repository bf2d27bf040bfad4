using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Messages;
using RecipeEditor.Mementos;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor
{
    public partial class RecipeView
    {
        // The fields no piece declares: the handlers of Selected and Saved, the disposed flag, two
        // references Dispose lets go.
        private MouseButtonEventHandler selectedHandler;
        private EventHandler savedHandler;
        private bool disposed;
        private object zc05vi3OjiR;
        private object N755vx9jF11;

        /// <summary>
        /// The scrolling of the smart editor's text stays in the editor: the view around it is a
        /// ScrollViewer too.
        /// </summary>
        private void rtbSmartEditor_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
