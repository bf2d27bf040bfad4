/*
 * Adds recursive expand and collapse helpers, plus the command handlers that create, open and
 * rename rule-based-system items from the selected tree node. Each CanExecute handler enables its
 * command from flags on SelectedNode. Rule-set creation also requires the node's path plus a
 * backslash to equal Paths.RuleBasedSystemPath. The Execute handlers call CreateRule or
 * CreateRuleSet, which take the RBSEditor attached to the selected node, propose a free name,
 * confirm it through NewRbsFileDlg, and then write .rbs documents through that editor. New rules
 * are opened in _container, while new rule sets first get a folder from CreateNewFolder.
 */
using ConfigSuite.Pub.DriverConfigurator;
using Editors;
using ElectronicUI.Configurations;
using Helper;
using Kernel;
using Kernel.Helpers;
using Kernel.Rectifier;
using Kernel.Scripts;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Helpers;
using ServiceController.Base.CommandConsole;
using ServiceController.Base.ServiceStatusMonitorHandler;
using ServiceController.Base.SiemensSSP;
using ServiceController.Base.SiemensSSP.CoreParamHandler;
using SimulationEngine;
using Suite.Controls.CustomControls;
using Suite.Dialogs;
using Suite.OutputTabs;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tag.Engine.Sources.IEC61131;
using Tags.Editor;
using Tags.Engine.Variables;
using TagsGroup.Engine;
using TagsGroup.Engine.PLC.ABLogix;
using TagsGroup.Engine.PLC.Modbus;
using TagsGroup.Engine.PLC.OMRON;
using TagsGroup.Engine.PLC.SiemensS7;
using TagsGroupEditor.Model;
using Suite.Dialogs.Select_Driver;
using Driver.Engine;
using RecipeEditor;
using Migrator.Core;
using Migrator.Ver1_5_0;
using Microsoft.Win32;
using DriverEditor.Model;
using System.Security.Cryptography;
using LicenseRegister;
using OPCDAClientEditor;
using TagsGroup.Engine.PLC.BACNet;
using DatabaseEditor.CustomDialog;
using Xceed.Wpf.Toolkit.Core.Utilities;


namespace Suite.Controls
{
    public partial class StudioTreeView : TreeView
    {
        #region [ Methods ]

        /// <summary>
        /// Sets IsExpanded on _Node and its whole subtree; the foreach casts every item to
        /// TreeViewItem, so Items must hold TreeViewItem objects rather than bound data items.
        /// </summary>
        public void ExpandAll(TreeViewItem _Node)
        {
            _Node.IsExpanded = true;
            foreach (TreeViewItem Child in _Node.Items)
            {
                Child.IsExpanded = true;
                if (Child.HasItems)
                    ExpandAll(Child);
            }
        }

        /// <summary>
        /// Works like ExpandAll but sets IsExpanded to false throughout the subtree.
        /// </summary>
        public void CollapseAll(TreeViewItem _Node)
        {
            _Node.IsExpanded = false;
            foreach (TreeViewItem Child in _Node.Items)
            {
                Child.IsExpanded = false;
                if (Child.HasItems)
                    CollapseAll(Child);
            }
        }

        #endregion

        #region [ Event Handler ]

        private void CreateSingleRule_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsRbsRuleSets == true)
                e.CanExecute = true;
            else e.CanExecute = false;
        }

        private void CreateSingleRule_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Create Single Rule
            CreateRule(false);
        }

        //Create Rule
        private void CreateRule(bool isFlowchart)
        {
            // Shared by the single-rule and flowchart commands. It returns silently when there is
            // no selection, when the node's editor is not an RBSEditor, or when the node is not a
            // folder.
            RBSEditor curRbs = null;
            string path = null;

            if (SelectedNode == null)
                return;

            curRbs = SelectedNode.Editor as RBSEditor;
            if (curRbs == null)
                return;

            path = SelectedNode.Path;
            // The trailing backslash gives GetNextDocumentName and the dialog a folder path; for
            // example "C:\R\Set1" becomes "C:\R\Set1\".
            if (path.EndsWith("\\") == false)
                path += "\\";

            if (SelectedNode.IsFolder == false)
                return;

            var docName = curRbs.GetNextDocumentName(path, isFlowchart);

            var dialog = new NewRbsFileDlg(RbsTypes.SingleRule, docName, path, isFlowchart);
            dialog.ShowDialog();
            bool? result = dialog.DialogResult;
            // Cancelling or closing the dialog leaves DialogResult false or null, and nothing is
            // created.
            if (result.HasValue == false || result.Value == false)
                return;

            docName = dialog.DocName;
            // Builds the file path from the folder, the chosen name and the editor's Extention;
            // for example "Rule1" in "C:\R\Set1\" gives "C:\R\Set1\Rule1." followed by that
            // extension.
            path = System.IO.Path.Combine(path, docName) + "." + curRbs.Extention;

            // Flowcharts and single rules pass different numeric values here; the data type is
            // taken from the selected rule-set node.
            curRbs.CreateRbsDocument(path, eRuleType.Rule, isFlowchart ? 8 : 2, dialog.ModeView, isFlowchart, SelectedNode.RbsRulesetDataType);
            _container.OpenView(path, curRbs);

            // Only non-flowchart rules are passed to RbsHelper.AddFlowchartRule, after their view
            // has been opened.
            if (isFlowchart == false)
                RbsHelper.AddFlowchartRule(_container, curRbs, path);
        }

        private void CreateFlowchart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && SelectedNode.IsRbsAdvancedRuleSet == true)
                e.CanExecute = true;
            else e.CanExecute = false;

        }

        private void CreateFlowchart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Create Flowchart
            CreateRule(true);
        }

        private void CreateAdvancedRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rule sets can only be created directly under the rule-based-system root, because the
            // node path plus a backslash must match Paths.RuleBasedSystemPath exactly.
            if (SelectedNode != null &&
                SelectedNode.IsRbsRuleSets == true &&
                SelectedNode.Path + "\\" == Paths.RuleBasedSystemPath)
                e.CanExecute = true;
            else e.CanExecute = false;
        }

        private void CreateAdvancedRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Create Advanced Rule Set
            CreateRuleSet(true);
        }

        private void CreateRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SelectedNode != null && 
                SelectedNode.IsRbsRuleSets == true && 
                SelectedNode.Path + "\\" == Paths.RuleBasedSystemPath)
                e.CanExecute = true;
            else e.CanExecute = false;
        }

        private void CreateRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Create Simple Rule Set
            CreateRuleSet(false);
        }

        private void CreateRuleSet(bool isAdvancedRuleSet)
        {
            string path;
            // The null-conditional operator makes a missing selection end here along with a
            // non-RBSEditor editor.
            var curRbs = (SelectedNode?.Editor as RBSEditor);
            if (curRbs == null)
                return;

            string addPath = isAdvancedRuleSet ? "AdvancedRuleSet" : "BasicRuleSet";

            string docName = addPath;
            int i = 1;
            // Proposes "BasicRuleSet", then "BasicRuleSet1", "BasicRuleSet2" and so on, stopping
            // at the first name FindChildByName does not find. If the counter reaches 100000
            // first, the last candidate is offered even if that name is taken.
            while (SelectedNode.FindChildByName(docName, true, false) != null && i < 100000)
            {
                docName = addPath + i;
                i++;
            }

            path = SelectedNode.Path;

            // Unlike CreateRule, the backslash is appended without checking for an existing one.
            path += "\\";

            var dialog = new NewRbsFileDlg(RbsTypes.RuleSet, docName, path, isAdvancedRuleSet);
            dialog.ShowDialog();
            var result = dialog.DialogResult;

            if (result.HasValue == false || result.Value == false)
                return;

            // From here path names the new rule-set folder, which CreateNewFolder creates under
            // the chosen name before any documents are written into it.
            path = System.IO.Path.Combine(path, dialog.DocName);
            CreateNewFolder(dialog.DocName, false, isAdvancedRuleSet ? FolderTypeEnum.AdvancedRuleset : FolderTypeEnum.Ruleset, isAdvancedRuleSet, dialog.DataType);

            // The main document carries the rule set's own name, for example
            // "BasicRuleSet1\BasicRuleSet1.rbs".
            curRbs.CreateRbsDocument(System.IO.Path.Combine(path, dialog.DocName + ".rbs"), eRuleType.None, 0, RbsEditorMode.SingleRule, isAdvancedRuleSet, dialog.DataType);

            // Data type 0 adds Fact.rbs. Any other data type adds Assertions.rbs only for advanced
            // rule sets, so a basic set with a non-zero data type gets just its main document.
            if (dialog.DataType == 0)
                curRbs.CreateRbsDocument(System.IO.Path.Combine(path, "Fact.rbs"), eRuleType.Fact, 1, RbsEditorMode.SingleRule, isAdvancedRuleSet, 0);
            else if (isAdvancedRuleSet)
                curRbs.CreateRbsDocument(System.IO.Path.Combine(path, "Assertions.rbs"), eRuleType.Event, 7, RbsEditorMode.SingleRule, isAdvancedRuleSet, 1);
        }

        private void OpenRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Opening is offered for basic rule-set nodes only, never for advanced ones.
            if (SelectedNode != null && SelectedNode.IsRbsRuleSets == true && SelectedNode.IsRbsAdvancedRuleSet == false)
                e.CanExecute = true;
            else e.CanExecute = false;
        }

        private void OpenRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reads the selection from the sending tree rather than from this instance, and exits
            // if the sender or its node has an unexpected type.
            if (!((sender as StudioTreeView) is StudioTreeView treeview))
                return;

            if (!(treeview.SelectedNode is StudioTreeNode node))
                return;

            // Passes the node's full location, built by combining its parent path with its name.
            OpenRuleSets_Click( System.IO.Path.Combine(node.Path, node.NodeName));
        }

        private void RenameRuleSets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Renaming is blocked while Main.IsRunning is true, and also for the rule-based-system
            // root folder itself.
            if (Main.IsRunning == false && SelectedNode != null && SelectedNode.IsRbsRuleSets == true && SelectedNode.Path + "\\" != Paths.RuleBasedSystemPath)
                e.CanExecute = true;
            else e.CanExecute = false;
        }

        private void RenameRuleSets_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hands off to the general Rename_Click handler with the same sender and arguments.
            Rename_Click(sender, e);
        }
        #endregion
        }
    }
