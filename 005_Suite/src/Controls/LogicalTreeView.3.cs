/*
 * Handles document-deleted and document-changed notifications by running the work on the control's
 * dispatcher thread, so the logical tree's item collections are touched only there. On delete, a
 * pending delete task is cancelled first, then the editor node owning the path is located and its
 * children are pruned according to the editor's type. After that, any TagVectorNode children that
 * still point at the deleted path are removed. A change is passed straight to ExecuteDocChanged.
 */
using AlarmsEditor;
using AutomatedBuilderEditor;
using DatabaseEditor;
using DocumentEditor;
using DocumentManager;
using DriverEditor;
using EventsEditor;
using FunctionLibrary;
using HistoryEditor;
using ImageEditor;
using ImagesEditor;
using LanguageEditor;
using LicenseRegister;
using LogicalTree;
using MachineLearningEditor;
using Model;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using OPCUAClientEditor;
using OutputTabs;
using RuleBasedSystemEditor;
using ScriptEditor;
using TagsEditor;
using TagsEditor.Selector;
using TagsGroupEditor;
using TunnelingEditor;
using UdtEditor;
using WPFHelpers;
using Xceed.Wpf.Toolkit.Core.Converters;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VXLEditor;
using VXLEditor.Configuration;

namespace Suite.Controls
{
	/// <summary>
	/// Interaction logic for LogicalTreeVIew.xaml
	/// </summary>
	public partial class LogicalTreeView : Grid
	{
		private void documents_docDeleted(string sPath)
		{
			// Invoke is synchronous, so the thread raising the event waits until the tree has been
			// updated.
			Dispatcher.Invoke(() =>
			{
				try
				{
					_cancelTask(tokenDocDeleted);
				}
				catch (System.OperationCanceledException)
				{
					// A cancelled delete ends here, as in ExecuteDocDeleted, and does not reach the
					// raising thread.
					return;
				}
				// A path with no matching editor node leaves the tree untouched.
				LogicalTreeNodeEditor editorNode = getEditorNode(sPath);
				if (editorNode == null) return;

				// Document editors are rebuilt from scratch with Populate instead of having single
				// nodes removed.
				if (editorNode.Editor is DocumentEditor.DocumentEditor)
				{
					editorNode.Items.Clear();
					editorNode.Populate();
				}
				else if (editorNode.Editor is DriverEditor.DriverEditor || editorNode.Editor is VXL_Editor)
				{
					// Only the first item is checked, and it decides whether document nodes are
					// pruned.
					foreach (object o in editorNode.Items)
					{
						if (o is LogicalTreeNodeLogicalObject)
						{
							// The loop ends only when getDocNode finds no node left for sPath,
							// whichever document the first item belongs to.
							while (true)
							{
								LogicalTreeNodeBase node = getDocNode(editorNode, sPath);
								if (node == null) break;
								editorNode.Items.Remove(node);
							}
						}
						// The foreach never goes on over Items after a removal.
						break;
					}
				}
				else if (editorNode.Editor is DatabaseEditor.DBEditor || editorNode.Editor is TunnelingEditor.TunnelingEditor || editorNode.Editor is EventsEditor.EventsEditor || editorNode.Editor is OPCUAClientEditor.OPCUAEditor || editorNode.Editor is OPCDAClientEditor.OPCDAEditor || editorNode.Editor is OPCHDAClientEditor.OPCHDAEditor || editorNode.Editor is AlarmsEditor.AlarmEditor || editorNode.Editor is ReportV2Editor.ReportEditor || editorNode.Editor is RecipeEditor.RecipeEditor || editorNode.Editor is FunctionLibrary.FunctionLibraryEditor || editorNode.Editor is LicenseEditor || editorNode.Editor is RuleBasedSystemEditor.RuleBasedSystemEditor || editorNode.Editor is BuilderEditor || editorNode.Editor is HistoryEditor.HistoryEditor || editorNode.Editor is MachineLearningEditor.MachineLearningEditors || editorNode.Editor is SimulationEngine.SimulationEngineEditor || editorNode.Editor is TagsEditor.TagsEditor || editorNode.Editor is UdtEditor.UdtEditor)
				{
					// These editor types lose all their children, whatever the deleted path.
					editorNode.Items.Clear();
				}

				if (editorNode.Editor.IncludeDocsInLogicalTree)
				{
					LogicalTreeNodeBase node = editorNode;
					// After RemoveAt, i is stepped back so the item that moved into slot i is not
					// skipped. For example, with [A(sPath), B(sPath), C], A is removed, i goes
					// back to 0, B is then checked and removed, and C stays.
					for (int i = 0; i < node.Items.Count; i++)
					{
						if (node.Items[i] is TagVectorNode)
						{
							if (((TagVectorNode)node.Items[i]).DocumentPath == sPath)
							{
								node.Items.RemoveAt(i);
								i--;
							}
						}
					}
				}
				else
				{
					LogicalTreeNodeBase node = editorNode;
					for (int i = 0; i < node.Items.Count; i++)
					{
						if (node.Items[i] is TagVectorNode)
						{
							if (((TagVectorNode)node.Items[i]).DocumentPath == sPath)
							{
								node.Items.RemoveAt(i);
								i--;
							}
						}
					}
				}

			});

		}


		private void documents_docChanged(string sPath)
		{
			// This blocks the raising thread in the same way the delete handler does.
			Dispatcher.Invoke(() =>
			{
				ExecuteDocChanged(sPath);
			});
		}
	}
}
