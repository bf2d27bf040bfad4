/*
 * Navigates the editor to an object named in a message, and keeps the trees, open views and cached
 * project data in step with changes to the project folder on disk. HighLightObject maps the
 * message's reference kind to an editor type, resolves the document file on disk, then hands it to
 * HighlightObject. HighlightObject either highlights inside an already opened view or opens the
 * view and defers the highlight to ViewOnLoaded through the view's LateHighlight. The file watcher
 * handlers filter paths through IsDocumentPathReferencedInManager and IsPaused, and serialize
 * created and deleted events with a named mutex. They forward each event to the tree and view
 * dispatchers and track deleted tag files in PendingTagFiles until they are created again.
 */
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Threading;
using AvalonDock;
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using Editors;
using FunctionLibrary;
using HistoryEditor;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using OPCUAClientEditor;
using OutputTabs;
using ReportEditor;
using ScriptEditor;
using ZentaDex.Libs;
using Suite.DockableWindows;
using System.Windows.Controls.Ribbon;
using TagsEditor;
using TagsGroupEditor;

namespace Suite
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Selects objReference in the view for sPath. A view that is not yet open cannot highlight
        /// yet, so the reference is parked in LateHighlight and applied by ViewOnLoaded once the
        /// view raises Loaded. An open view is brought forward and highlighted at once.
        /// </summary>
        public void HighlightObject(String sPath, EditorReference objReference)
        {
            // Get the Opened View
            IView view = IsViewOpened(sPath);
            // If not opened
            if (view == null)
            {
                // Open The View, it returns null if the  view is already opened
                view = OpenView(sPath);
                // A null result means no view could be produced for the path, so there is nothing
                // to highlight and the parked reference is not set.
                if (view == null)
                    return;

                // Stored rather than applied because the view's content is not loaded yet;
                // ViewOnLoaded reads it and clears it.
                view.LateHighlight = objReference;
                // Only views that are ContentControls raise Loaded. Any other view keeps its
                // LateHighlight without a handler to apply it.
                if ((view as ContentControl) != null) 
                    (view as ContentControl).Loaded += ViewOnLoaded;
            }
            // If already opened
            else
            {
                // For tag references in a tag dock whose alarm grid is visible, SelectView(true)
                // is called on the grid before the highlight.
                if (objReference is TagEditorReference)
                {
                    var tDock = view as TagsEditor.DockableWindow.TDock;
                    // The null-conditional keeps this safe when the open view is not a TDock or
                    // has no grid yet.
                    if (tDock?.TViewGrid!=null)
                    {
                        if (tDock.TViewGrid.AlarmViewGridVisibility == Visibility.Visible)
                            tDock.TViewGrid.SelectView(true);
                    }
                }

                // Focus the view
                OpenView(sPath);
                // Then Select the required Object
                view.Highlight(objReference);

                // Tag references also move the properties section to the named tag member, after
                // the view has selected the tag.
                if (objReference is TagEditorReference tagReference)
                {
                    PropertiesSection.FocusTagMember(tagReference.m_sName);
                }
            }
        }

        /// <summary>
        /// Resolves the document file for a message reference and highlights it. The reference
        /// class picks the editor type. That editor's DocDirectory and Extention, together with the
        /// message's m_sFile and m_sFilePath, build a path. If the direct path does not exist, most
        /// kinds fall back to Paths.FindFileInSubFolder. Nothing happens when the reference is
        /// null, its kind is not listed, or no file or open view is found.
        /// </summary>
        private void HighLightObject(MessageData d)
        {
            if (d.m_Reference == null)
                return;

            // Get the filename
            String filename = "";
            // Stays null for reference kinds not matched below, which ends the method at the check
            // after the chain.
            Type type = null;
            // If the reference is a Script Editor
            if (d.m_Reference is ScriptEditorReference)
                type = typeof(ScriptEditor.SEditor);
            // If the reference is a Tag Editor
            else if (d.m_Reference is TagEditorReference)
                type = typeof(TagsEditor.TEditor);
            // If the reference is a Graphics Editor
            else if (d.m_Reference is GraphicEditorReference)
                type = typeof(Graphics.GEditor);
            // If the reference is a Function Library Editor
            else if (d.m_Reference is FunctionLibraryEditorReference)
                type = typeof(FunctionLibrary.FunctionLibraryEditor);
            // If the reference is a Events Editor
            else if (d.m_Reference is EventsEditorReference)
                type = typeof(EventsEditor.Events_Editor);
            // If the reference is a Alarm Editor
            else if (d.m_Reference is AlarmEditorReference)
                type = typeof(AlarmsEditor.AEditor);
            // If the reference is a History Editor
            else if (d.m_Reference is HistoryEditorReference)
                type = typeof(HistoryEditor.HistEditor);
            // If the reference is a Tunneling Editor
            else if (d.m_Reference is TunnelingEditorReference)
                type = typeof(TunnelingEditor.TunEditor);
            // If the reference is a Recipe Editor
            else if (d.m_Reference is RecipeEditorReference)
                type = typeof(RecipeEditor.RecipeEditor);
            // If the reference is a Database Editor
            else if (d.m_Reference is DataBaseEditorReference)
                type = typeof(DatabaseEditor.DBEditor);
            // If the reference is a Recipe Editor
            else if (d.m_Reference is RecipeEditorReference)
                type = typeof(RecipeEditor.RecipeEditor);
            // If the reference is a Report Editor
            else if (d.m_Reference is ReportEditorReference)
                type = typeof(ReportEditor.RepEditor);
            // If the reference is a Driver Editor
            else if (d.m_Reference is DriverEditorReference)
                type = typeof(DriverEditor.DriverEditor);
            // If the reference is a OPCDA Client Driver Editor
            else if (d.m_Reference is OPCDAEditorReference)
                type = typeof(OPCDAClientEditor.OPCDAEditor);
            else if (d.m_Reference is OPCUAEditorReference)
                type = typeof(OPCUAClientEditor.OPCUAEditor);
            // If the reference is a Driver Editor
            else if (d.m_Reference is DriverEditorReference)
                type = typeof(DriverEditor.DriverEditor);
            // If the reference is a Rule Based System Editor
            else if (d.m_Reference is RuleBasedSystemEditorReference)
                type = typeof(RuleBasedSystemEditor.RBSEditor);

            // Unknown reference kinds cannot be mapped to an editor, so the message is ignored.
            if (type == null)
                return;


            // Holds intermediate paths; filename is the result that the checks at the end use.
            String directorypath = "";

            // Project root used to build fallback locations from each editor's DocDirectory.
            string projectPath = Paths.ProjectPath;
            // If the reference is a Tag Editor
            if (d.m_Reference is TagEditorReference)
            {
                // User-defined type references take the extension from the last registered TEditor
                // instance, the others from the first one. Either way the path is the project root
                // joined with m_sFile plus that extension.
                if (((TagEditorReference)d.m_Reference).m_isUDT)
                {
                    directorypath = projectPath;
                    directorypath = Path.Combine(directorypath, d.m_sFile);
                    // Example: projectPath "C:\P" and m_sFile "Tags\Main" give "C:\P\Tags\Main"
                    // followed by "." and the editor extension.
                    filename = directorypath + "." + GetLastEditorFromType(type).Extention;
                }
                else
                {
                    directorypath = projectPath;
                    directorypath = Path.Combine(directorypath, d.m_sFile);
                    // Same path shape as the UDT case; only the editor instance that supplies the
                    // extension differs.
                    filename = directorypath + "." + GetEditorFromType(type).Extention;
                }
            }
            // If the reference is a Script Editor or Graphics Editor
            else if (d.m_Reference is ScriptEditorReference || d.m_Reference is GraphicEditorReference)
            {
                // Script and graphic references need an explicit path in the message; without one
                // the method stops.
                if (d.m_sFilePath == null)
                    return;
                directorypath = d.m_sFilePath;
                // A trailing backslash marks m_sFilePath as a folder, so the document name m_sFile
                // plus the editor extension is appended to it.
                if (directorypath.EndsWith("\\"))
                {
                    string name = d.m_sFile + "." + GetEditorFromType(type).Extention;
                    directorypath = Path.Combine(directorypath, name);
                }

                // The direct path is used as is when it exists. Otherwise two fallbacks are tried
                // in order.
                if (File.Exists(directorypath))
                    filename = directorypath;
                else
                {
                    // First fallback: the graphics document directory under m_sFilePath, with the
                    // graphics extension, whatever the reference kind.
                    directorypath = Path.Combine(d.m_sFilePath, GetEditorFromType(typeof(Graphics.GEditor)).DocDirectory);
                    string name = d.m_sFile + "." + GetEditorFromType(typeof(Graphics.GEditor)).Extention;
                    directorypath = Path.Combine(directorypath, name);
                    if (File.Exists(directorypath))
                        filename = directorypath;
                    else
                    {
                        // Second fallback: search the project's document directory for this
                        // editor, including subfolders, for m_sFile with the editor extension.
                        string fileOrDirectoryPath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                        string fileName = d.m_sFile + "." + GetEditorFromType(type).Extention;
                        filename = Paths.FindFileInSubFolder(fileOrDirectoryPath, fileName);
                    }
                }
            }
            // If the reference is a Function Library Editor
            else if (d.m_Reference is FunctionLibraryEditorReference)
            {
                // Function library documents are always under the project's library directory,
                // named by m_sRealFile rather than m_sFile.
                directorypath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                directorypath = Path.Combine(directorypath, ((FunctionLibraryEditorReference)d.m_Reference).m_sRealFile);
                filename = directorypath + "." + GetEditorFromType(type).Extention;
            }
            // If the reference is a Events Editor
            else if (d.m_Reference is EventsEditorReference)
            {
                // Event references need the message path; without one the method returns before
                // any lookup.
                if (d.m_sFilePath == null)
                    return;
                directorypath = d.m_sFilePath;
                string FilePath;
                // For "Triggers", the document name is the fourth colon-separated field of the
                // message, trimmed and split on underscores. The first part is the file name
                // beside m_sFilePath. Example: field "A_B_C" gives m_sFilePath\A plus "." plus the
                // extension.
                if (d.m_sFile == "Triggers")
                {
                    // IntQ here is computed but not read; the fallback below computes its own.
                    int IntQ = d.m_sMessage.Split(':')[3].Trim().Split('_').Length;
                    directorypath = Path.Combine(directorypath, d.m_sMessage.Split(':')[3].Trim().Split('_')[0]);
                    FilePath = directorypath + @"." + GetEditorFromType(type).Extention;
                }
                else
                    FilePath = directorypath;

                // The direct candidate is used only if it exists; otherwise the events document
                // directory is searched.
                if (File.Exists(FilePath))
                    filename = FilePath;
                else
                {
                    string fileName = "";
                    // IntQ is the index of the last underscore part. Example: "A_B_C" gives 3
                    // parts, so IntQ is 2.
                    int IntQ = d.m_sMessage.Split(':')[3].Trim().Split('_').Length - 1;
                    FilePath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                    if (d.m_sFile == "Triggers")
                    {
                        // For "Triggers", all parts before IntQ - 1 become folders. With "A_B_C"
                        // the loop runs once and the search root becomes DocDirectory\A.
                        for (int i = 0; i < IntQ - 1; i++)
                        {
                            FilePath = Path.Combine(FilePath, d.m_sMessage.Split(':')[3].Trim().Split('_')[i]);
                        }
                    }
                    else if (!string.IsNullOrEmpty(d.m_sFile))
                        fileName = d.m_sFile;
                    // With no name from m_sFile, the part at IntQ - 1 is used, or part 0 when
                    // there is a single part. With "A_B_C" this is "B"; with "A" it is "A".
                    if (string.IsNullOrEmpty(fileName))
                        fileName = IntQ > 0
                            ? d.m_sMessage.Split(':')[3].Trim().Split('_')[IntQ - 1]
                            : d.m_sMessage.Split(':')[3].Trim().Split('_')[IntQ];
                    fileName = fileName + "." + GetEditorFromType(type).Extention;
                    // Searches the computed folder and its subfolders for the file; the result is
                    // checked for existence at the end of the method.
                    filename = Paths.FindFileInSubFolder(FilePath, fileName);
                }
            }
            else if (d.m_Reference is TunnelingEditorReference)
            {
                // Tunneling references need the message path; it is used directly when the file
                // exists.
                if (d.m_sFilePath == null)
                    return;
                directorypath = d.m_sFilePath;
                if (File.Exists(directorypath))
                    filename = directorypath;
                else
                {
                    string FilePath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                    // m_sFile is treated as a backslash-separated relative path. Example: "F\S\N"
                    // gives intQ 2, a search root of DocDirectory\F\S, and file name "N" plus the
                    // extension.
                    int intQ = d.m_sFile.Split('\\').Length - 1;
                    for (int i = 0; i < intQ; i++)
                    {
                        FilePath = Path.Combine(FilePath, d.m_sFile.Split('\\')[i]);
                    }

                    string fileName = d.m_sFile.Split('\\')[intQ] + "." + GetEditorFromType(type).Extention;
                    filename = Paths.FindFileInSubFolder(FilePath, fileName);
                }
            }
            else if (d.m_Reference is ReportEditorReference)
            {
                // Report references have no fallback. If m_sFilePath does not exist, filename
                // stays empty and nothing is highlighted.
                if (d.m_sFilePath == null)
                    return;
                directorypath = d.m_sFilePath;
                if (File.Exists(directorypath))
                    filename = directorypath;
            }
            else if (d.m_Reference is RecipeEditorReference)
            {
                // Recipe references try the message path first, then search the recipe document
                // directory for m_sFile plus the extension.
                if (d.m_sFilePath == null)
                    return;
                directorypath = d.m_sFilePath;
                if (File.Exists(directorypath))
                {
                    filename = directorypath;
                }
                else
                {
                    string fileOrDirectoryPath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                    string fileName = d.m_sFile + "." + GetEditorFromType(type).Extention;
                    filename = Paths.FindFileInSubFolder(fileOrDirectoryPath, fileName);
                }
            }
            else
            {
                // Remaining kinds use m_sFilePath as a folder when present, else the editor's
                // document directory under the project root, then append m_sFile plus the
                // extension.
                if (d.m_sFilePath != null)
                    directorypath = d.m_sFilePath;
                else
                    directorypath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                string name = d.m_sFile + "." + GetEditorFromType(type).Extention;
                directorypath = Path.Combine(directorypath, name);
                if (File.Exists(directorypath))
                    filename = directorypath;
                else
                {
                    // Fallback search of the editor's document directory tree when the direct path
                    // is missing.
                    string fileOrDirectoryPath = Path.Combine(projectPath, GetEditorFromType(type).DocDirectory);
                    string fileName = d.m_sFile + "." + GetEditorFromType(type).Extention;
                    filename = Paths.FindFileInSubFolder(fileOrDirectoryPath, fileName);
                }
            }

            // An already opened view for the path also allows the highlight, even when the file is
            // not found on disk.
            bool fileOrDirectoryExists = File.Exists(filename);
            IView v = IsViewOpened(filename);
            if (fileOrDirectoryExists || v != null)
            {
                HighlightObject(filename, d.m_Reference);
                return;
            }
        }

        /// <summary>
        /// Highlights using m_sFile directly as the view path. It then moves the properties section
        /// to the referenced element, without the path resolution that HighLightObject performs.
        /// </summary>
        private void HighlightAndFocusObject(MessageData d)
        {
            // Highlight The required element
            HighlightObject(d.m_sFile, d.m_Reference);

            // Focus graphic property of element in the properties
            if (d.m_Reference is GraphicEditorReference)
            {
                // Graphic references carry the object name, property, tag, item ID and function
                // name that the properties section needs to focus one property.
                PropertiesSection.FocusProperty(((GraphicEditorReference)d.m_Reference).GraphicObjectName, ((GraphicEditorReference)d.m_Reference).Property, ((GraphicEditorReference)d.m_Reference).TagName, ((GraphicEditorReference)d.m_Reference).ItemID, ((GraphicEditorReference)d.m_Reference).FunctionName);
            }

            // Focus Member of tag in the properties
            if (d.m_Reference is TagEditorReference && ((TagEditorReference)d.m_Reference).m_sTagManager.Contains('/'))
                PropertiesSection.FocusTagMember(((TagEditorReference)d.m_Reference).m_sName);
        }

        /// <summary>
        /// Returns the first registered editor whose runtime type equals t exactly; subclasses do
        /// not match. Returns null when none does.
        /// </summary>
        private IEditor GetEditorFromType(Type t)
        {
            foreach (IEditor editor in Editors.Values)
            {
                if (editor.GetType() == t)
                    return editor;
            }

            return null;
        }


        /// <summary>
        /// Same exact-type match as GetEditorFromType, but the loop does not stop, so the last
        /// matching editor in Editors.Values wins. Returns null when none matches.
        /// </summary>
        private IEditor GetLastEditorFromType(Type toSearch)
        {
            IEditor editor = null;

            foreach (IEditor _editor in Editors.Values)
            {
                if (_editor.GetType() == toSearch)
                    editor = _editor;
            }

            if (editor != null)
                return editor;
            return null;
        }

        /// <summary>
        /// Loaded handler attached by HighlightObject to views opened for a highlight. It applies
        /// the parked LateHighlight once and clears it, so later Loaded events on the same view do
        /// nothing.
        /// </summary>
        private void ViewOnLoaded(object sender, RoutedEventArgs e)
        {
            // The sender is the loaded control; controls that are not IView are ignored.
            IView view = sender as IView;

            if (view != null && view.LateHighlight != null)
            {
                // Focus The required Element
                view.Highlight(view.LateHighlight);
                // If the element is a Graphic
                if (view.LateHighlight is GraphicEditorReference)
                {
                    // Same property focus as HighlightAndFocusObject, driven by the parked
                    // reference instead of the message.
                    PropertiesSection.FocusProperty(((GraphicEditorReference)view.LateHighlight).GraphicObjectName, ((GraphicEditorReference)view.LateHighlight).Property, ((GraphicEditorReference)view.LateHighlight).TagName, ((GraphicEditorReference)view.LateHighlight).ItemID, ((GraphicEditorReference)view.LateHighlight).FunctionName);
                }
                // If the element is a tag
                else if (view.LateHighlight is TagEditorReference)
                {
                    // Tag references focus the member by name, as in the already-open path of
                    // HighlightObject.
                    PropertiesSection.FocusTagMember(((TagEditorReference)view.LateHighlight).m_sName);
                }
                // Clean up reference
                view.LateHighlight = null;
                //Clean up event subscription
                if (view.Container != null)
                    view.Container.Loaded -= ViewOnLoaded;
            }
        }

        /// <summary>
        /// Asks the logical tree to abort its pending document deleted, created and changed work,
        /// in that order.
        /// </summary>
        private void AbortDocChangedDeleteCreatedExectuion()
        {
            logicalTreeViewDock.Tree.AbortDocDeletedExectuion();

            logicalTreeViewDock.Tree.AbortDocCreatedExectuion();

            logicalTreeViewDock.Tree.AbortDocChangedExectuion();
        }

        /// <summary>
        /// True when a path is a folder or a document of the matching kind under one of the known
        /// project subfolders. Each folder is paired with its own extension. A path that exists is
        /// classed as a folder from its attributes. A missing path, such as one just deleted, is a
        /// folder when its last segment has no dot and it does not end in a dot. Any exception
        /// yields false.
        /// </summary>
        private bool IsDocumentPathReferencedInManager(string documentPath)
        {
            if (string.IsNullOrEmpty(documentPath))
                return false;
            try
            {
                // Example: a missing "C:\P\Tags\Area1" counts as a folder; a missing
                // "C:\P\Tags\a.tg" counts as a file.
                var isDirectory = Directory.Exists(documentPath) || File.Exists(documentPath)
                    ? (File.GetAttributes(documentPath) & FileAttributes.Directory) == FileAttributes.Directory
                    : !documentPath.Split("\\").Last().Contains('.') && !documentPath.Trim().EndsWith('.');

                // The backslash suffix keeps a sibling folder such as "Tags2" from matching the
                // "Tags" prefix.
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Tags") + "\\") && (isDirectory || documentPath.EndsWith(".tg")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Data Types") + "\\") && (isDirectory || documentPath.EndsWith(".dt")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Graphics") + "\\") && (isDirectory || documentPath.EndsWith(".gra")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Templates") + "\\") && (isDirectory || documentPath.EndsWith(".tplt")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Service") + "\\") && (isDirectory || documentPath.EndsWith(".script")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Events") + "\\") && (isDirectory || documentPath.EndsWith(".events")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Alarms") + "\\") && (isDirectory || documentPath.EndsWith(".alm")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"History") + "\\") && (isDirectory || documentPath.EndsWith(".hist")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Recipe") + "\\") && (isDirectory || documentPath.EndsWith(".rcp")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Reports") + "\\") && (isDirectory || documentPath.EndsWith(".rep")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Driver\Database") + "\\") && (isDirectory || documentPath.EndsWith(".db")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Driver\OPC DA Client") + "\\") && (isDirectory || documentPath.EndsWith(".opcdacl")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Driver\OPC UA Client") + "\\") && (isDirectory || documentPath.EndsWith(".opcuacl")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Tunneling") + "\\") && (isDirectory || documentPath.EndsWith(".tun")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Driver") + "\\") && (isDirectory || documentPath.EndsWith(".drv")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Images") + "\\") && (isDirectory || documentPath.EndsWith(".img")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Language") + "\\") && (isDirectory || documentPath.EndsWith(".lang")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"FunctionLibrary") + "\\") && (isDirectory || documentPath.EndsWith(".flb")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Rule Based System") + "\\") && (isDirectory || documentPath.EndsWith(".rbs")))
                    return true;
                // Tags\Tags Group is also under Tags, but ".tgr" does not end with ".tg", so group
                // files are accepted only by this check.
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Tags\Tags Group") + "\\") && (isDirectory || documentPath.EndsWith(".tgr")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"Alarm Notification") + "\\") && (isDirectory || documentPath.EndsWith(".anot")))
                    return true;
                if (documentPath.StartsWith(Paths.AppendProjectPath(@"PHIFunctionLibrary") + "\\") && (isDirectory || documentPath.EndsWith(".plb")))
                    return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Watcher Changed handler. It skips when watching is paused or the path is not a managed
        /// document. It notifies the logical tree synchronously and the views asynchronously, and
        /// reloads the user function caches when a function library file changes.
        /// </summary>
        private void ProjectWatcherChanged(object source, FileSystemEventArgs e)
        {
            if (e.ChangeType != WatcherChangeTypes.Changed) //prevents raising twice the changed event
                return;

            // Watcher paths are normalized to backslashes before comparing with project paths.
            if (IsPaused || !IsDocumentPathReferencedInManager(e.FullPath.Replace("/", "\\")))
                return;

            // Changes to DLLs, backup files, and paths already gone by the time the event is
            // handled are not forwarded.
            if (e.FullPath.EndsWith(".dll") ||
                e.FullPath.EndsWith(".bak") ||
                !File.Exists(e.FullPath))
                return;

            // Invoke waits for the logical tree to process the change before the view handler is
            // queued on the main dispatcher.
            logicalTreeViewDock.Tree.Dispatcher.Invoke(logicalTreeViewDock.Tree.DocChangedHandler, e.FullPath);

            Dispatcher.BeginInvoke(ViewDocChangedHandler, e.FullPath);

            // Function library edits refresh the global list of user function names and the
            // autocomplete data.
            if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"FunctionLibrary") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".flb"))
            {
                // A new editor instance is created here only to enumerate and load library
                // documents.
                var functionLibraryEditor = new FunctionLibraryEditor();
                ConfigHelper.UserFunctionsNames = functionLibraryEditor.GetAllDocuments();

                // Polls every 500 ms while a user function save is in progress, so functions are
                // loaded only after the flag clears.
                while (FunctionLibrary.FunctionLibraryView.IsSavingUserFunction)
                    Thread.Sleep(500);

                ConfigHelper.AutoCompleteUserFunctions = functionLibraryEditor.LoadAllFunctions();
            }
        }

        /// <summary>
        /// Watcher Created handler. Under a named mutex it reloads newly created tag files that are
        /// not open. It notifies both trees and refreshes function library caches. It then
        /// refreshes any loading window on the dispatcher at background priority.
        /// </summary>
        private void ProjectWatcherCreated(Object source, FileSystemEventArgs e)
        {
            if (IsPaused || !IsDocumentPathReferencedInManager(e.FullPath.Replace("/", "\\")))
                return;

            bool createdNew;
            Mutex mutex = null;
            try
            {
                // The mutex name is the watched folder with backslashes turned into forward
                // slashes, because a backslash in a named mutex is reserved for the Global\ or
                // Local\ prefix. Created and deleted events for the same folder share it. Passing
                // true requests initial ownership; if the mutex already existed, WaitOne blocks
                // until it is free.
                mutex = new Mutex(true, ((FileSystemWatcher)source).Path.Replace(@"\", "/"), out createdNew);
                if (!createdNew)
                    mutex.WaitOne();
                if (File.Exists(e.FullPath))
                {
                    // A created tag file is no longer pending, so it is removed from the set that
                    // ProjectWatcherDeleted fills.
                    if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"Tags") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".tg"))
                    {
                        lock (PendingTagFiles)
                        {
                            PendingTagFiles.Remove(e.FullPath);
                        }

                        IView view = null;

                        // IsViewOpened is called on the UI thread, because this handler runs on a
                        // watcher thread.
                        Dispatcher.Invoke(delegate
                        {
                            view = IsViewOpened(e.FullPath);
                        });

                        // Tag definitions are reloaded from disk only when no editor view holds
                        // the file open.
                        if (view == null)
                            TagManager.ReloadPersistent(e.FullPath, false, null);
                    }

                    // The tree view is notified asynchronously and the logical tree synchronously.
                    treeViewDock.Tree.Dispatcher.BeginInvoke(treeViewDock.Tree.DocCreatedHandler, e.FullPath);
                    logicalTreeViewDock.Tree.Dispatcher.Invoke(logicalTreeViewDock.Tree.DocCreatedHandler, e.FullPath);

                    if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"FunctionLibrary") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".flb"))
                    {
                        var functionLibraryEditor = new FunctionLibraryEditor();
                        ConfigHelper.UserFunctionsNames = functionLibraryEditor.GetAllDocuments();
                        ConfigHelper.AutoCompleteUserFunctions = functionLibraryEditor.LoadAllFunctions();
                    }
                }
            }
            catch
            {
                // On any exception, the tree notifications and the library refresh still run, so
                // the trees learn about the new document even if the tag handling above failed.
                treeViewDock.Tree.Dispatcher.BeginInvoke(treeViewDock.Tree.DocCreatedHandler, e.FullPath);
                logicalTreeViewDock.Tree.Dispatcher.Invoke(logicalTreeViewDock.Tree.DocCreatedHandler, e.FullPath);

                if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"FunctionLibrary") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".flb"))
                {
                    var functionLibraryEditor = new FunctionLibraryEditor();
                    ConfigHelper.UserFunctionsNames = functionLibraryEditor.GetAllDocuments();
                    ConfigHelper.AutoCompleteUserFunctions = functionLibraryEditor.LoadAllFunctions();
                }
            }
            finally
            {
                // Releases the mutex on every path so the next created or deleted event for the
                // folder can proceed.
                mutex.ReleaseMutex();
                mutex = null;
            }

            // Queued at background priority, after higher-priority work such as the tree updates.
            // It looks for a loading window from OutputHandler or among owned windows, shows and
            // refreshes it, then closes it or activates Main's own LoadingView.
            Dispatcher.BeginInvoke((Action)delegate
            {
                LoadingView loadingView = null;

                if (OutputHandler.LoadingView != null)
                    loadingView = OutputHandler.LoadingView;
                else
                {
                    foreach (Window window in OwnedWindows)
                    {
                        loadingView = window as LoadingView;
                        if (loadingView != null)
                            break;
                    }
                }

                if (loadingView != null)
                {
                    loadingView.Show();
                    loadingView.Refresh();

                    // With no LoadingView on Main, the window found is closed after its refresh;
                    // otherwise Main's LoadingView is brought to the front.
                    if (LoadingView == null)
                        loadingView.Close();
                    else
                        LoadingView.Activate();
                }
            }, DispatcherPriority.Background);

        }

        /// <summary>
        /// Watcher Deleted handler. Removing the template licenses file refreshes style templates,
        /// even though that path is not a managed document. Other managed deletions notify both
        /// trees and the views, then update state by document kind: tag files, function libraries,
        /// data types or graphics.
        /// </summary>
        private void ProjectWatcherDeleted(Object source, FileSystemEventArgs e)
        {
            bool isTemplateLicense = e.FullPath == Paths.TemplateLicensesPath;
            // The license path passes this filter even when IsDocumentPathReferencedInManager
            // would reject it.
            if (IsPaused || !isTemplateLicense && !IsDocumentPathReferencedInManager(e.FullPath.Replace("/", "\\")))
                return;

            bool createdNew;
            Mutex mutex = null;
            try
            {
                // Same folder-named mutex as ProjectWatcherCreated, so a deletion and a creation
                // for one folder are handled one after the other.
                mutex = new Mutex(true, ((FileSystemWatcher)source).Path.Replace(@"\", "/"), out createdNew);
                if (!createdNew)
                    mutex.WaitOne();

                if (isTemplateLicense)
                {
                    Dispatcher.BeginInvoke((Action)delegate
                    {
                        RefreshStyleTemplates();
                    });
                }
                else
                {
                    // A deleted path usually no longer exists, so the name heuristic decides: a
                    // last segment without a dot is treated as a folder.
                    bool isDirectory = Directory.Exists(e.FullPath) || File.Exists(e.FullPath)
                    ?
                    (File.GetAttributes(e.FullPath) & FileAttributes.Directory) == FileAttributes.Directory
                    :
                    !e.FullPath.Split("\\").Last().Contains('.') && !e.FullPath.Trim().EndsWith('.');

                    // Deletions are dispatched at Send priority, the highest dispatcher priority,
                    // ahead of other queued work. The tree view also receives the folder flag.
                    treeViewDock.Tree.Dispatcher.BeginInvoke(treeViewDock.Tree.DocDeletedHandler, DispatcherPriority.Send, e.FullPath, isDirectory);

                    logicalTreeViewDock.Tree.Dispatcher.Invoke(logicalTreeViewDock.Tree.DocDeletedHandler, DispatcherPriority.Send, e.FullPath);

                    Dispatcher.BeginInvoke(ViewDocDeletedHandler, DispatcherPriority.Send, e.FullPath);

                    // Deleted tag files are remembered as pending until a matching Created event
                    // removes them.
                    if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"Tags") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".tg"))
                    {
                        lock (PendingTagFiles)
                        {
                            PendingTagFiles.Add(e.FullPath);
                        }
                    }
                    else if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"FunctionLibrary") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".flb"))
                    {
                        var functionLibraryEditor = new FunctionLibraryEditor();
                        ConfigHelper.UserFunctionsNames = functionLibraryEditor.GetAllDocuments();
                        ConfigHelper.AutoCompleteUserFunctions = functionLibraryEditor.LoadAllFunctions();
                    }
                    else if (e.FullPath.EndsWith(".dt"))
                    {
                        string dataType = Path.GetFileNameWithoutExtension(e.FullPath);

                        // Entries in the driver structure config whose data type is the deleted
                        // data type are removed. Deleting "Motor" does not drop entries for
                        // "MotorX". The setting is written back only when something was actually
                        // removed.
                        List<string> structConfig = ProjectSettingsHandler.DriverStructureConfig;
                        List<string> newConfig = structConfig
                            .Where(str => Kernel.Helpers.Drivers.DriverStructure.Deserialize(str).DataType != dataType)
                            .ToList();

                        if (newConfig.Count != structConfig.Count)
                            ProjectSettingsHandler.DriverStructureConfig = newConfig;
                    }
                    else if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath(@"Graphics") + "\\") && e.FullPath.Replace("/", "\\").EndsWith(".gra"))
                    {
                        // Removes the graphic from the wallpaper list on the wallpaper's own
                        // dispatcher, directly if this thread already has access.
                        Dispatcher.BeginInvoke((Action)delegate
                        {
                            if (Wallpaper.CheckAccess())
                                Wallpaper.GraphicsList.Remove(e.FullPath);
                            else
                                Wallpaper.Dispatcher.Invoke(new Action(() =>
                                {
                                    Wallpaper.GraphicsList.Remove(e.FullPath);
                                }));
                        });
                    }

                    // Same loading window refresh as ProjectWatcherCreated, queued at default
                    // priority and only for managed deletions, not the license file.
                    Dispatcher.BeginInvoke((Action)delegate
                    {
                        LoadingView loadingView = null;

                        if (OutputHandler.LoadingView != null)
                            loadingView = OutputHandler.LoadingView;
                        else
                        {
                            foreach (Window window in OwnedWindows)
                            {
                                loadingView = window as LoadingView;
                                if (loadingView != null)
                                    break;
                            }
                        }

                        if (loadingView != null)
                        {
                            loadingView.Show();
                            loadingView.Refresh();

                            if (LoadingView == null)
                                loadingView.Close();
                            else
                                LoadingView.Activate();
                        }
                    });
                }
            }
            catch { }
            finally
            {
                // Released in finally; exceptions in the body are swallowed by the empty catch
                // above.
                mutex.ReleaseMutex();
                mutex = null;
            }
        }
    }
}
