/*
 * Part of the ScriptObject control that clears its completion state when the completion popup
 * closes, and declares a key-press delegate that carries an editor name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;

using ICSharpCode.AvalonEdit;
using System.Windows.Threading;
using DynamicExpresso;
using System.ComponentModel.DataAnnotations;
using GraphicisApp;
using System.Data.SqlTypes;
using System.Security.Policy;
using Microsoft.CodeAnalysis.Text;

using Microsoft.SqlServer.Server;

using Path = System.IO.Path;
using File = System.IO.File;

using VMControls;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged
    {
        /// <summary>
        /// Uses the standard event-handler signature but ignores both arguments.
        /// </summary>
        private void OnCompletionWindowClosed(object sender, EventArgs e)
        {
            // Zeroes the pending counter alongside dropping the window reference, leaving both
            // completion fields idle.
            pendingCount = 0;

            // Reset the completion window instance.
            completionWindow = null;
        }

        /// <summary>
        /// Handlers get the editor's name with the WPF key arguments, so one handler can tell
        /// several editors apart.
        /// </summary>
        public delegate void KeyPressedHandler(string textEditorName, KeyEventArgs e);
    }
}
