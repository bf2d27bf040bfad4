/*
 * Declares a shared set of WPF routed commands for importing and exporting, saving HTML, expanding
 * and collapsing, creating and managing rule sets and flowcharts, setting or removing passwords,
 * and creating or opening devices. Each command is a static readonly instance, so menus, buttons
 * and CommandBindings elsewhere all refer to the same object. The class holds no handlers, so a
 * command does nothing until an element on its routing path binds it.
 */
using System.Windows.Input;

namespace Suite.Controls
{
    /// <summary>
    /// Provides a set of RoutedUICommand objects used by the tree view.
    /// </summary>
    public static class TreeViewCommands
    {
        /// <summary>
        /// Each constructor takes the display text, the command name and the owner type. Several
        /// commands share the text "Export" or "Import", so code that tells them apart must compare
        /// instances or names, not text.
        /// </summary>
        public static readonly RoutedUICommand ImportLibDocuments = new RoutedUICommand("Import", "ImportLibDocuments", typeof(TreeViewCommands));
        public static readonly RoutedUICommand ExportLibDocuments = new RoutedUICommand("Export", "ExportLibDocuments", typeof(TreeViewCommands));
        public static readonly RoutedUICommand ExportLibDocument = new RoutedUICommand("Export", "ExportLibDocument", typeof(TreeViewCommands));

        /// <summary>
        /// This command's name is "ImportGraphicDocuments", not its field name, and the two Export
        /// fields below follow the same pattern, so any lookup by Name must use these strings.
        /// </summary>
        public static readonly RoutedUICommand ImportUserObjects = new RoutedUICommand("Import", "ImportGraphicDocuments", typeof(TreeViewCommands));
        public static readonly RoutedUICommand ExportUserObjects = new RoutedUICommand("Export", "ExportGraphicDocuments", typeof(TreeViewCommands));
        public static readonly RoutedUICommand ExportUserObject = new RoutedUICommand("Export", "ExportGraphicDocument", typeof(TreeViewCommands));

        /// <summary>
        /// These four commands share the text "SaveHTML" and differ only by name and instance.
        /// </summary>
        public static readonly RoutedUICommand SaveHTMLDocument = new RoutedUICommand("SaveHTML", "SaveHTMLDocument", typeof(TreeViewCommands));
        public static readonly RoutedUICommand SaveHTMLFolder = new RoutedUICommand("SaveHTML", "SaveHTMLFolder", typeof(TreeViewCommands));
        public static readonly RoutedUICommand SaveHTMLAllDocs = new RoutedUICommand("SaveHTML", "SaveHTMLAllDocs", typeof(TreeViewCommands));
        public static readonly RoutedUICommand SaveHTMLAllOpenDocs = new RoutedUICommand("SaveHTML", "SaveHTMLAllOpenDocs", typeof(TreeViewCommands));
        
        public static readonly RoutedUICommand ExpanderAll = new RoutedUICommand("Expander", "ExpanderAll", typeof(TreeViewCommands));
        public static readonly RoutedUICommand CollapseAll = new RoutedUICommand("Collapse", "CollapseAll", typeof(TreeViewCommands));

        public static readonly RoutedUICommand CreateSingleRule = new RoutedUICommand("CreateSingleRule", "CreateSingleRule", typeof(TreeViewCommands));

        public static readonly RoutedUICommand CreateFlowchart = new RoutedUICommand("CreateFlowchart", "CreateFlowchart", typeof(TreeViewCommands));

        public static readonly RoutedUICommand CreateRuleSets = new RoutedUICommand("CreateRuleSets", "CreateRuleSets", typeof(TreeViewCommands));

        public static readonly RoutedUICommand CreateAdvancedRuleSets = new RoutedUICommand("CreateAdvancedRuleSets", "CreateAdvancedRuleSets", typeof(TreeViewCommands));

        public static readonly RoutedUICommand OpenRuleSets = new RoutedUICommand("OpenRuleSets", "OpenRuleSets", typeof(TreeViewCommands));

        public static readonly RoutedUICommand RenameRuleSets = new RoutedUICommand("RenameRuleSets", "RenameRuleSets", typeof(TreeViewCommands));

        public static readonly RoutedUICommand ProtectWithPassword = new RoutedUICommand("ProtectWithPassword", "ProtectWithPassword", typeof(TreeViewCommands));

        public static readonly RoutedUICommand RemovePassword = new RoutedUICommand("RemovePassword", "RemovePassword", typeof(TreeViewCommands));


        #region Device Library

        /// <summary>
        /// Ctrl+N is attached as a default key gesture, but WPF fires it from the keyboard only
        /// when an element in the focused route has a CommandBinding for this command.
        /// </summary>
        public static readonly RoutedUICommand NewDevice = new RoutedUICommand("NewDevice", "NewDevice", typeof(TreeViewCommands),
            new InputGestureCollection() { new KeyGesture(Key.N, ModifierKeys.Control) });

        /// <summary>
        /// Ctrl+O works the same way and needs its own binding.
        /// </summary>
        public static readonly RoutedUICommand OpenDevice = new RoutedUICommand("OpenDevice", "OpenDevice", typeof(TreeViewCommands),
            new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control) });

        #endregion
    }
}
