/*
 * Creates the tree view's routed command in a static constructor and declares a private holder for
 * a file's path, existence flag and bytes.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Controls
{
    /// <summary>
    /// Interaktionslogik für StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        private sealed class RenameFileSnapshot
        {
            public string Path { get; init; } = null;
            public bool Existed { get; init; }
            public byte[] Bytes { get; init; } = null;
        }

        /// <summary>
        /// Runs once per type before first use, so all instances share one command.
        /// </summary>
        static StudioTreeView()
        {
            MyCommand = new RoutedCommand();
        }
    }
}
