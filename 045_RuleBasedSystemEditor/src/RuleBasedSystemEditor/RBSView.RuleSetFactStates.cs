using Editors;
using FactInsertion;
using FactRemoval;
using Memento;
using RuleBasedSystemEditor.Controls;
using RuleBasedSystemEditor.DiagramDesigner;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace RuleBasedSystemEditor
{
	/// <summary>
	/// Représente la vue d'un document RBS
	/// </summary>
	public partial class RBSView : Grid, IView, INotifyPropertyChanged
	{
		#region UpdateModels
		/// <summary>
		/// Only the document being edited reacts; with no document loaded every notification is
		/// dropped.
		/// </summary>
		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Vérification du document
			if (document == null)
				return;
			
			// Modification du document
			switch (e.PropertyName)
			{
				// Modification de la vue
				case "ModeView":
					// View, location, name and tab changes do not alter the saved content, so they
					// leave the dirty flag untouched.
					break;
				
				// Modification du dossier ou du chemin
				case "Folder":
				case "Path":
					break;
				
				// Modification du nom du document
				case "FullName":
				case "Name":
					break;
				
				// Modification de la description
				case "Description":
					
					// Mise à jour de la description de la règle
					if (RulesView != null)
						RulesView.UpdateRuleDescription();
					
					// A description edit changes document content, so the dirty flag is raised
					// here rather than left to the default branch.
					document.IsDirty = true;
					break;
				
				// Modification de l'onglet actif
				case "RelativeFolder":
					break;
				
				// Modification dans les règles
				case "IsDirty":
					// Raising IsDirty must not set IsDirty again, or the change notification would
					// recurse.
					break;
				
				// Modification des faits
				case "Size":
					
					// Vérification de la mise à jour en cours du canevas
					if (IsUpdatingCanvasSize)
						break;
					
					// Mise à jour du canevas
					if (RulesView != null)
						if (RulesView.blockView != null)
							if (RulesView.blockView.diagram != null)
								if (RulesView.blockView.diagram.designerCanvas != null)
								{
									// Mise à jour du document et du canevas
									if (document.Size.HasValue
									    && RulesView.blockView.diagram.designerCanvas.UpdateCanvasSize(document.Size.Value))
										document.IsDirty = true;
									else
									{
										// When no size is set or the canvas rejects it, the
										// document is pushed back to the canvas minimum size
										// instead of being marked dirty.
										Size minSize = RulesView.blockView.diagram.designerCanvas.GetCanvasMinSize();
										
										// Mise à jour de la taille minimale
										UpdateCanvasSize(minSize);
									}
								}							
					
					// While IsUpdatingCanvasSize is set, Size changes come from the canvas resize
					// itself and are ignored, so the size does not ping-pong between document and
					// canvas.
					break;
				default:
					// Any property not listed above counts as a content change and marks the
					// document modified.
					document.IsDirty = true;
					break;
			}
		}
		#endregion
		
		#region Update status
		/// <summary>
		/// A final document is read-only, so rule status is not refreshed for it.
		/// </summary>
		public void UpdateRuleStatus()
		{
			// Vérification de l'état du document
			if (isDocumentFinal)
				return;
			
			// Vérification de la vue
			if (RulesView == null)
				return;
			
			// Mise à jour de l'état de la règle
			RulesView.UpdateRuleStatus();
		}
		#endregion
		#region Undo / Redo
		#region Rules set
		
		#region SaveRuleSetsEnabled
		/// <summary>
		/// Sauvegarde le changement d'état d'un lot de règles
		/// </summary>
		private void SaveRuleSetsEnabled()
		{
			// Vérification du document
			if (document == null 
			    || document.RuleSetsConfig == null)
				return;
			
			// Création de l'insertion
			RbsEnabledMemento element = new RbsEnabledMemento(documentList.IndexOf(RuleSetsView), document.RuleSetsConfig.Enable);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#region SaveRuleSetsFrequency
		/// <summary>
		/// Sauvegarde la fréquence d'un lot de règles
		/// </summary>
		private void SaveRuleSetsFrequency()
		{
			// Vérification du document
			if (document == null 
			    || document.RuleSetsConfig == null)
				return;
			
			// Création de l'insertion
			RbsFrequencyMemento element = new RbsFrequencyMemento(documentList.IndexOf(RuleSetsView), document.RuleSetsConfig.Frequency.ToString());
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#region SaveRuleSetsDescription
		/// <summary>
		/// Sauvegarde la description d'un lot de règles
		/// </summary>
		private void SaveRuleSetsDescription()
		{
			// Vérification du document
			if (document == null 
			    || document.RuleSetsConfig == null)
				return;
			
			// Création de l'insertion
			RbsRulesSetDescriptionMemento element = new RbsRulesSetDescriptionMemento(documentList.IndexOf(RuleSetsView), document.RuleSetsConfig.Description);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#region SaveRuleSetsTrigger
		/// <summary>
		/// Sauvegarde le déclenchement d'un lot de règles
		/// </summary>
		private void SaveRuleSetsTrigger()
		{
			// Vérification du document
			if (document == null 
			    || document.RuleSetsConfig == null)
				return;
			
			// Création de l'insertion
			RbsTriggerMemento element = new RbsTriggerMemento(documentList.IndexOf(RuleSetsView), document.RuleSetsConfig.Trigger);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#endregion
		
		#region Facts
		
		#region SaveFactValue
		/// <summary>
		/// Sauvegarde la valeur d'un fait
		/// </summary>
		private void SaveFactValue()
		{
			// Vérification du document
			if (document == null 
			    || document.FactsConfig == null)
				return;
			
			// Vérification qu'un fait est sélectionné
			Fact rbsFact = FactsView.gridFacts.SelectedItem as Fact;
			
			// Without a selected fact there is nothing to snapshot, so no undo entry is added.
			if (rbsFact == null)
				return;
			
			// Index de l'élément dans la table
			int index = FactsView.gridFacts.Items.IndexOf(rbsFact);
			
			// Création de l'insertion
			RbsFactMemento element = new RbsFactMemento(documentList.IndexOf(document), index, rbsFact.Clone());
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#region SaveSelectedFact
		/// <summary>
		/// Sauvegarde le fait sélectionné
		/// </summary>
		private void SaveSelectedFact()
		{
			// Vérification du document
			if (document == null 
			    || document.FactsConfig == null)
				return;
			
			// Vérification qu'un fait est sélectionné
			Fact rbsFact = FactsView.gridFacts.SelectedItem as Fact;
			
			// Without a selected fact there is nothing to reinsert on undo, so no entry is
			// recorded.
			if (rbsFact == null)
				return;
			
			// Index de l'élément dans la table
			int index = FactsView.gridFacts.Items.IndexOf(rbsFact);
			
			// Création de l'insertion
			FactInsertMemento element = new FactInsertMemento(documentList.IndexOf(document), index, rbsFact);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		
		#region SaveFactCount
		/// <summary>
		/// Sauvegarde le nombre de faits
		/// </summary>
		private void SaveFactCount()
		{
			// Vérification du document
			if (document == null 
			    || document.FactsConfig == null)
				return;
			
			// Nombre de lignes
			int rows = FactsView.gridFacts.Items.Count;
			
			// Création de l'insertion
			FactRemoveMemento element = new FactRemoveMemento(documentList.IndexOf(document), rows);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		#endregion
		
		#region Canvas
		#region SaveDocumentSize
		/// <summary>
		/// Sauvegarde la taille du document
		/// </summary>
		private void SaveDocumentSize()
		{
			// Vérification du document
			if (document == null
			    || !document.Size.HasValue)
				return;
			
			// The size is captured before the change so undo can restore the previous width and
			// height.
			Size docSize = document.Size.Value;
			
			// Création de l'insertion
			RbsSizeMemento element = new RbsSizeMemento(documentList.IndexOf(this), docSize.Width, docSize.Height);
			
			// Sauvegarde
			AddUndoEntry(element);
		}
		#endregion
		#endregion
		#endregion
	}
}
