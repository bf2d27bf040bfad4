using Xceed.Wpf.Toolkit;
using Ookii.Dialogs.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel;
using System.IO;
using Kernel.Helpers;
using System.Timers;
using WPFHelpers;
using WPFHelpers.Dialogs;
using DatabaseEditor;
using LanguageEditor;
using DriverEditor;
using AlarmsEditor;
using HistoryEditor;
using FunctionLibrary;
using ZentaDex.Libs;
using Editors;
using TagsEditor;
using ReportEditor;
using TagsGroupEditor;
using OPCDAClientEditor;
using TunnelingEditor;
using RuleBasedSystemEditor;
using MessageBox = WPFHelpers.Dialogs.CustomMessageBox;
using ImagesEditor;
using OPCUAClientEditor;
using RecipeEditor;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ScriptEditor;

namespace Suite.Controls
{
   /// <summary>
   /// Interaction logic for StudioTreeView.xaml
   /// </summary>
   public partial class StudioTreeView : TreeView
   {
      #region MenuFunctions

      #region device
#if false // repeat of StudioTreeView.MenuCommands.cs
      private void NewDevice()
      {
         // Devices can only be created under driver, database, OPC DA or OPC UA client nodes;
         // other nodes are ignored.
         if (SelectedNode?.Editor is DriverEditor.DriverEditor || SelectedNode?.Editor is DatabaseEditor.DBEditor
             || SelectedNode?.Editor is OPCDAEditor || SelectedNode?.Editor is OPCUAEditor)
         {
            var folderName = GetFolderName(StringTable.StudioTreeView_Device);
            var folderPath = SelectedNode.Path;
            if (!folderPath.EndsWith("\\"))
               folderPath += "\\";

            var dlg = new NewFileDlg(folderName, folderPath);

            dlg.ShowDialog();
            bool? result = dlg.DialogResult;

            // A null result, from closing the dialog without a choice, counts as cancel.
            if (!result.HasValue || !result.Value)
               return;

            CreateNewFolder(dlg.NewDocName, false, FolderTypeEnum.Device, false);

            // Uses the same folder\name.chnl form that OpenDevice looks for, so the device can be
            // reopened later.
            var docPath = Path.Combine(SelectedNode.Path, SelectedNode.NodeName + ".chnl");
            var device = SelectedNode.GetDriverEditor(_container);
            device.CreateDeviceDocument(docPath, null);
            var view = _container?.OpenView(docPath, device);
            if (view == null)
               return;

            var document = view.Document as DriverDocument;
            if (document != null)
            {
               // OpenDevice does nothing when the .chnl file is missing. The save only happens
               // when the view holds a DriverDocument.
               document.SaveForced();
            }
         }
      }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
      private void OpenDevice_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         OpenDevice();
      }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
      private void OpenDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = SelectedNode != null && SelectedNode.IsDriverDevice;
      }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
      private void OpenDevice()
      {
         if (SelectedNode == null)
            return;

         Main main;
         var filePath = Path.Combine(SelectedNode.Path, SelectedNode.NodeName + ".chnl");
         // A device folder without its channel file is skipped silently.
         if (!File.Exists(filePath))
            return; //file does not exist, will not open chnl file

         main = _container as Main;
         if (main == null)
            return;

         else
         {
            // Activates an already open view of the same file instead of opening a second one.
            var doc = main.dockManager?.isOpened(filePath);
            if (doc != null)
               main.Activate(doc);
            else
               _container.OpenView(filePath, SelectedNode.GetDriverEditor(_container));
         }
      }
#endif

#if false // repeat of StudioTreeView.MenuCommands.cs
      private void DriverDocument_CreateChannellEvent(string newDocPath, string parentPath)
      {
         // Nothing is added when either the document path or the parent path is null or empty.
         if (!string.IsNullOrEmpty(newDocPath))
         {
            if (string.IsNullOrEmpty(parentPath))
               return;

            string name = Path.GetFileNameWithoutExtension(newDocPath);
            var driverEditor = new DriverEditor.DriverEditor();
            var newChnl = new StudioTreeNode(name, driverEditor, false);
            newChnl.Icon = Res.LoadBmpPackedImage("/images/server.png", "Suite");
            newChnl.IsDriverDevice = true;
            newChnl.SortItems();

            StudioTreeNode parentNode = null;
            // Only direct children of the node at driveNodePosition are searched. If no child's
            // Path equals parentPath, the new channel node is dropped and no error is shown.
            if (_root.Items[driveNodePosition] is StudioTreeNode treeNode)
            {
               foreach (var item in treeNode.Items)
               {
                  if (item is StudioTreeNode dirNode && dirNode.Path == parentPath)
                  {
                     parentNode = dirNode;
                     break;
                  }
               }
            }

            if (parentNode != null)
            {
               parentNode.Items.Add(newChnl);
               parentNode.SortItems();
               newChnl.Init();
               parentNode.IsExpanded = true;
               newChnl.IsSelected = true;
            }
         }
         else
         {
            return;
         }
      }
#endif
      #endregion
      #region machinelearning
#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
      private void NewMachineLearningDocument()
      {
         var mlEditor = SelectedNode?.Editor as MachineLearningEditor.MLEditor;
         if (mlEditor == null)
            return;

         string defaultName = null;

         // CHECK IF NAME ALREADY EXISTS
         int nazwa_index = 1;
         // Picks the first free default name. For example, with MachineLearning1 and
         // MachineLearning2 present, defaultName becomes MachineLearning3. Only numbers below
         // 100000 are tried.
         while (nazwa_index < 100000)
         {
            defaultName = "MachineLearning" + nazwa_index.ToString();
            if (SelectedNode.FindChildByName(defaultName, false, false) == null)
               break;
            nazwa_index++;
         }

         var Dlg_neuralNetworkDocType = new NewMachineLearningDialog(defaultName, SelectedNode?.Path);

         Dlg_neuralNetworkDocType.ShowDialog();
         bool? result = Dlg_neuralNetworkDocType.DialogResult;

         if (!result.HasValue || !result.Value)
            return;
         else
         {
            // The document is placed in the selected node's folder with the ".ml" extension added
            // to the chosen name.
            var machineLearningDocPath = Path.Combine(SelectedNode?.Path, Dlg_neuralNetworkDocType.DocumentName + ".ml");
            mlEditor.CreateDocument(machineLearningDocPath, Dlg_neuralNetworkDocType.DocumentType);
            _container?.OpenView(machineLearningDocPath, mlEditor);
         }
      }


#endif
      #endregion

      #endregion

#if false // repeat of StudioTreeView.MenuCommands.cs
      private void DataType_Import_Click(object sender, RoutedEventArgs e)
      {
         var main = Application.Current.MainWindow as Main;
         if (main == null)
            return;

         var tDocks = main.GetOpenedTDocks();
         if (tDocks.Any(item => item.isDirty))
         {
            var result = MessageBox.Show(Window.GetWindow(this), StringTable.TView_ImportDataTypeXml_Confirm_Text,
               StringTable.TView_Import_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
               return;

            // Once the user agrees, unsaved edits in open documents are given up: their dirty
            // flags are cleared before the import runs.
            tDocks.ForEach(item => item.isDirty = false);
         }

         var dialog = new System.Windows.Forms.OpenFileDialog
         {
            Filter = "PLCopen XML|*.xml", InitialDirectory = Paths.ProjectPath
         };

         // Only Cancel stops the import; every other dialog result goes on with the chosen file.
         if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            return;

         var modifiedDocuments = XmlPlcOpenImporter.ImportDataTypes(dialog.FileName);

         // Every opened document is given the importer's list of modified documents.
         tDocks.ForEach(item => FillModifiedDocumentView(item, modifiedDocuments));
      }
#endif
   }
}
