using System;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics
{
    public partial class ScriptObject : UserControl, ITextEditor, System.ComponentModel.INotifyPropertyChanged,
       IDisposable, System.Windows.Markup.IComponentConnector
    {
#if false // repeat of ScriptObject.xaml.cs
        public delegate void KeyPressedHandler(string textEditorName, KeyEventArgs e);
#endif

        private void OnCompletionWindowClosed(object sender, EventArgs e)
        {
            completionWindow = null;
            // Reset so a later popup starts its selection at the first suggestion, not the
            // previous one.
            completionIndex = 0;
        }
    }
}
