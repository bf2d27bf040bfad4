/*
 * Builds the editor view for a rule-based system document and ties its edits to an undo/redo
 * history. The constructor fills a list with the view, the document and two subviews, then wraps
 * that list in the history. SetChangeTracking sends the document's property-change events, and the
 * begin/end signals from the facts, rules and assertions subviews, into that history. A property
 * object for the document is created lazily on request and, when the document has a rules
 * configuration, joins the tracked list and its change events. Saving a fact document makes the
 * rules subview clean up the facts its rules reference.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Ink;
using WPFHelpers.Controls;
using RuleBasedSystemEditor.Controls;
using Memento;

namespace RuleBasedSystemEditor
{
	/// <summary>
	/// Interaction logic for the rule based system view
	/// </summary>
	public partial class RBSView : Grid, Editors.IView, Editors.ISelectable, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Stays null until the constructor has filled documentList, so CompoundDoEvent checks for
		/// null before using it.
		/// </summary>
		private Memento.UndoRedoHistory<System.Collections.ArrayList> undoHistory = null;
		/// <summary>
		/// The objects the history tracks: this view, the document, FactsView and RuleSetsView, in
		/// that order, plus documentProperty once getPropertyForDoc adds it.
		/// </summary>
		private System.Collections.ArrayList documentList;

		private RBSDocument document;

		private bool isDocumentFinal;
		private bool isUpdatingCanvasSize;
		private PropertyChangedEventHandler propertyChangedHandler;
		private bool isDisposed;
		private bool componentLoaded;
		private static RBSView currentView;

		/// <summary>
		/// The constructor reads these controls only after InitializeComponent, which must have set
		/// them by then.
		/// </summary>
		internal System.Windows.Controls.ScrollViewer EditorScrollViewer;
		internal RuleBasedSystemEditor.Controls.RuleSetsView RuleSetsView;
		internal RuleBasedSystemEditor.Controls.RulesView RulesView;
		internal RuleBasedSystemEditor.Controls.FactsView FactsView;
		internal RuleBasedSystemEditor.Controls.AssertionsView AssertionsView;
		internal System.Windows.Controls.Border borderZoom;
		internal WPFHelpers.Controls.ZoomControler ZoomControler;

		public bool IsUpdatingCanvasSize
		{
			get { return isUpdatingCanvasSize; }
			set { isUpdatingCanvasSize = value; }
		}

		public RBSView(RBSDocument doc)
		{
			try
			{
				// initialize the the viee
				this.document = doc;
				this.documentList = new System.Collections.ArrayList();
				this.isDocumentFinal = (document.Status == RuleBasedSystemEditor.Objects.Properties.Status.EDITABLE);
				// INITIALIZE THE EDITOR SPECIFIC DATA
				this.InitializeComponent();
				if ((document.Type == RuleBasedSystemEditor.Objects.Properties.Type.FACT))
				{
					// Only fact documents get the save callback that cleans up rule facts.
					document.RegisterSaved(new EventHandler(this.OnDocumentSaved));
				}
				this.documentList.Add(this);
				this.documentList.Add(document);
				this.documentList.Add(FactsView);
				this.documentList.Add(RuleSetsView);
				// Built only after all four entries are in the list.
				this.undoHistory = new Memento.UndoRedoHistory<System.Collections.ArrayList>(this.documentList);
				// SPECIFIC SETTING FOR THE FACT OR ROM RULE BASE
				if ((document.Type == RuleBasedSystemEditor.Objects.Properties.Type.FACT))
				{
					// Fact documents lose the fit-to-view zoom item, while every other type
					// refreshes zoom visibility instead.
					this.ZoomControler.RemoveFitToViewItem();
				}
				else
				{
					this.UpdateZoomVisibility();
				}
				// REGISTERS THE CHANGES FOR UNDO/REDO
				SetChangeTracking(true);
			}
			catch (Exception exc)
			{
				// Exceptions are only logged, so a failure part way leaves the view half built;
				// for example, if InitializeComponent throws, undoHistory stays null.
				Debug.WriteLine("RBSView.RBSView: " + exc.Message);
			}
		}

		private void OnDocumentSaved(object Sender, System.EventArgs e)
		{
			try
			{
				// force the rules to clean up the facts they reference
				// before saving.  This is used for the case of having
				// to re-resolve the facts due to 
				if ((this.RulesView != null))
				{
					// While the document is being replaced, the rules subview restores its
					// structure components before its rule facts are cleaned.
					if ((document.IsReplacing))
					{
						this.RulesView.RestoreStructureComponents();
					}
					this.RulesView.CleanRuleFacts();
				}
			}
			catch (Exception exc)
			{
				Debug.WriteLine("RBSView.OnDocumentSaved: " + exc.Message);
			}
		}
		
		/// <summary>
		/// Passing true attaches the handlers and then turns on document notifications. Passing
		/// false detaches the same handlers and then turns notifications off.
		/// </summary>
		private void SetChangeTracking(bool register)
		{
			try
			{
				if (register)
				{
					// registers the changes in property
					document.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnModelPropertyChanging));
					document.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnDocumentPropertyChanged));
					// sets the notification changing of the document
					this.document.SetNotificationChanges(true);
					// registers the compound do operators
					FactsView.RegisterCompoundDo(new FactsView.CompoundDoHandler(this.OnCompoundDo));
					RulesView.RegisterCompoundDo(new RulesView.CompoundDoHandler(this.OnCompoundDo));
					AssertionsView.RegisterCompoundDo(new AssertionsView.CompoundDoHandler(this.OnCompoundDo));
				}
				else
				{
					// un-registers the compound do operators
					FactsView.UnregisterCompoundDo(new FactsView.CompoundDoHandler(this.OnCompoundDo));
					RulesView.UnregisterCompoundDo(new RulesView.CompoundDoHandler(this.OnCompoundDo));
					AssertionsView.UnregisterCompoundDo(new AssertionsView.CompoundDoHandler(this.OnCompoundDo));
					// un-registers the changes in property
					document.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnModelPropertyChanging));
					document.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnDocumentPropertyChanged));
					// sets the notification changing of the document
					this.document.SetNotificationChanges(false);
				}
			}
			catch (Exception exc)
			{
				Debug.WriteLine("RBSView.SetChangeTracking: " + exc.Message);
			}
		}

		/// <summary>
		/// Forwards a subview's begin/end signal to CompoundDoEvent and logs any exception instead
		/// of letting it reach the subview.
		/// </summary>
		private void OnCompoundDo(bool start)
		{
			try
			{
				this.CompoundDoEvent(start);
			}
			catch (Exception exc)
			{
				Debug.WriteLine("RBSView.OnCompoundDo: " + exc.Message);
			}
		}

		/// <summary>
		/// True calls BeginCompoundDo and false calls EndCompoundDo. Nothing happens if the history
		/// has not been created yet.
		/// </summary>
		public void CompoundDoEvent(bool begin)
		{
			if ((this.undoHistory != null))
			{
				if (begin)
				{
					this.undoHistory.BeginCompoundDo();
				}
				else
				{
					this.undoHistory.EndCompoundDo();
				}
			}
		}

		public FrameworkElement Container
		{
			get { return this; } 
		}

		public Editors.IDocument Document
		{
			get { return this.document; }
			// Because of the as cast, assigning any IDocument that is not an RBSDocument sets the
			// field to null.
			set { document = value as RBSDocument; }
		}

		public RBSDocument RbsDocument
		{
			get { return this.document; }
		}

		public int UndoCount
		{
			// Read straight from the history, which the constructor creates.
			get { return this.undoHistory.UndoCount; }
		}

		public int RedoCount
		{
			get { return this.undoHistory.RedoCount; }
		}

		private Kernel.Messages.EditorReference lateHighlightReference = null;
		public Kernel.Messages.EditorReference LateHighlight
		{
			get { return lateHighlightReference; }
			// Only the first non-null value is kept. Setting A and then B leaves A, and setting
			// null while nothing is stored changes nothing.
			set
			{
				if (lateHighlightReference == null)
					lateHighlightReference = value;
			}
		}

		private EventHandler documentChanged;
		public event EventHandler Saved
		{
			// Lock-free subscribe: reads the current delegate, combines it with the new one, and
			// lets CompareExchange store the result only if the field still holds what was read.
			// Otherwise it retries, so a concurrent add is never lost.
			add
			{
				EventHandler value2;
				EventHandler value3;
				EventHandler init_value = this.documentChanged;
				do
				{
					value2 = init_value;
					value3 = (EventHandler)Delegate.Combine(value2, value);
					init_value = System.Threading.Interlocked.CompareExchange(ref this.documentChanged, value3, value2);
				} while ((init_value != value2));
			}
			// Same retry loop as add, using Delegate.Remove.
			remove
			{
				EventHandler value2;
				EventHandler value3;
				EventHandler init_value = this.documentChanged;
				do
				{
					value2 = init_value;
					value3 = (EventHandler)Delegate.Remove(value2, value);
					init_value = System.Threading.Interlocked.CompareExchange(ref this.documentChanged, value3, value2);
				} while ((init_value != value2));
			}
		}

		private MouseButtonEventHandler propertyRequested;
		public event MouseButtonEventHandler Selected
		{
			// Same compare-and-swap pattern as Saved, backed by the propertyRequested field.
			add
			{
				MouseButtonEventHandler value2;
				MouseButtonEventHandler value3;
				MouseButtonEventHandler init_value = this.propertyRequested;
				do
				{
					value2 = init_value;
					value3 = (MouseButtonEventHandler)Delegate.Combine(value2, value);
					init_value = System.Threading.Interlocked.CompareExchange(ref this.propertyRequested, value3, value2);
				} while ((init_value != value2));
			}
			remove
			{
				MouseButtonEventHandler value2;
				MouseButtonEventHandler value3;
				MouseButtonEventHandler init_value = this.propertyRequested;
				do
				{
					value2 = init_value;
					value3 = (MouseButtonEventHandler)Delegate.Remove(value2, value);
					init_value = System.Threading.Interlocked.CompareExchange(ref this.propertyRequested, value3, value2);
				} while ((init_value != value2));
			}
		}

		private RuleBasedSystemEditor.Objects.Properties.RbsDocProperty documentProperty;
		/// <summary>
		/// Created once and then reused. Handlers and the tracked-list entry are added only if
		/// RulesConfig is non-null at that first call, so a configuration set later is not tracked.
		/// </summary>
		public Editors.IPropertyContainer getPropertyForDoc()
		{
			if (this.documentProperty == null)
			{
				this.documentProperty = new RuleBasedSystemEditor.Objects.Properties.RbsDocProperty(this.document);
				if (this.document.RulesConfig != null)
				{
					this.documentProperty.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnModelPropertyChanging));
					this.documentProperty.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnDocumentPropertyChanged));
					this.documentList.Add(this.documentProperty);
				}
			}

			return this.documentProperty;
		}

		public void UpdateCanvasSize(Size size)
		{
			// Does nothing until getPropertyForDoc has created the property object.
			if (this.documentProperty != null)
			{
				this.documentProperty.Size.Width.Value = size.Width;
				this.documentProperty.Size.Height.Value = size.Height;
			}
		}

		public void Highlight(Kernel.Messages.EditorReference reference)
		{
		}
	}
}
