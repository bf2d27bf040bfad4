using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;

using Editors;
using Kernel.Messages;

namespace VXLEditor.DockableWindows
{
	/// <summary>
	/// Interaction logic for VXLDock.xaml
	/// </summary>
	public partial class VXLDock : DockableContent, IView, ISelectable, IDisposable, ITagsGridDock
	{
		/// <summary>
		/// Dockable pane that wraps one VXLView and forwards commands, undo and redo, focus and
		/// highlighting to it. Most members dereference the view, so CreateView must run before
		/// them.
		/// </summary>
		public VXLDock()
		{
			this.InitializeComponent();
		}

		VXLView m_oVXLView;

		#region IView Members
		public IView CreateView(VXLDocument oDocument)
		{
			// Calling CreateView again adds a second view to the grid and leaves the first one
			// subscribed and not disposed.
			m_oVXLView = new VXLView(oDocument);
			m_oVXLView.Loaded += new RoutedEventHandler(m_oVXLView_Loaded);
			m_oVXLView.SelectDocPropertiesEvent += new VXLView.SelectDocPropertiesHandler(m_oVXLView_SelectDocPropertiesEvent);
			gridVXL.Children.Add(m_oVXLView);

			return this;
		}

		private void m_oVXLView_Loaded(object sender, RoutedEventArgs e)
		{
			// The sender passed on is this pane, not the inner view, so workspace handlers see the
			// pane.
			this.OnLoaded(this, e);
		}

		/// <summary>
		/// The graphical control. This should be arranged into a form
		/// element the user can interact with. This is the actual
		/// edtior view a user will see.
		/// </summary>
		public FrameworkElement Container
		{
			get
			{
				return m_oVXLView.Container;
			}
		}

		/// <summary>
		/// Update our status after doc update.
		/// </summary>
		public void UpdateData()
		{
			Keyboard.Focus(m_oVXLView);
		}


		/// <summary>
		/// The menu command cmd invoked.
		/// This is the command given to us from the menuservice, when a menu item was clicked
		/// that was registered to us.
		/// </summary>
		public void MenuCommand(string cmd)
		{
			if (cmd == "Save" || cmd == "SaveAs")
			{
				// Focus moves to the view before saving. Saved is raised after the view's command
				// returns, so listeners see the state after the save.
				UpdateData();
				m_oVXLView.MenuCommand(cmd);
				this.OnSaved();
				return;
			}

			m_oVXLView.MenuCommand(cmd);
		}

		/// <summary>
		/// The number of changes that can be undone.
		/// </summary>
		public int UndoCount
		{
			get
			{
				return m_oVXLView.UndoCount;
			}
		}

		/// <summary>
		/// The number of changes that can be redone.
		/// </summary>
		public int RedoCount
		{
			get
			{
				return m_oVXLView.RedoCount;
			}
		}

		/// <summary>
		/// Document property
		/// </summary>
		public IDocument Document 
		{
			get 
			{
				// Only the getter checks for a missing view. The setter throws once Dispose has
				// cleared it.
				var doc = m_oVXLView;
				if (doc == null)
					return null;

				return doc.Document;
			}
			set 
			{
                m_oVXLView.Document = value;
			}
		}


		public event MouseButtonEventHandler Selected;

		/// <summary>
		/// Change the tagGrid header name
		/// </summary>
		public void RenameOpenedTagsGrid()
		{
			m_oVXLView.RenameOpenedTagsGrid();
		}

		public void Undo()
		{
			m_oVXLView.Undo();
		}

		public void Redo()
		{
			m_oVXLView.Redo();
		}

		private EditorReference _oLateHighlight;

		public EditorReference LateHighlight
		{
			get { return _oLateHighlight; }
			set { _oLateHighlight = value; }
		}

		public void Highlight(EditorReference reference)
		{
			// Focus the control to bring it to the foreground
			FocusManager.SetFocusedElement(this, m_oVXLView);
			m_oVXLView.Highlight(reference);
		}


		public event EventHandler Loaded;

		public void OnLoaded(object sender, EventArgs e)
		{
			if (Loaded != null)
				Loaded(sender, e);
		}

		public event EventHandler Saved;

		public void OnSelected()
		{
			// The sender is the document's property container rather than this pane, and the event
			// args are null.
			if (Selected != null)
				Selected(this.getPropertyForDoc(), null);
		}

		public void OnSelected(BoolEventArgs e)
		{
			// The flag in e is ignored, so every call raises Selected.
			OnSelected();
		}

		public void OnSaved()
		{
			if (Saved != null)
				Saved(this, new EventArgs());


		}

		public IPropertyContainer getPropertyForDoc()
		{
			return m_oVXLView.getPropertyForDoc();
        }

		public void m_oVXLView_SelectDocPropertiesEvent()
		{
			this.OnSelected();
		}


		#endregion


		#region IDisposable Members
		private bool _disposed;

		/// <summary>
		/// Dispose() unhooks the view and calls base.Dispose(true) itself. The _disposed flag stops
		/// this override from being run again through that call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					Dispose();
				}

				base.Dispose(disposing);
				_disposed = true;
			}
		}

		public override void Dispose()
		{
			if (m_oVXLView != null)
			{
				m_oVXLView.Loaded -= new RoutedEventHandler(m_oVXLView_Loaded);
				m_oVXLView.SelectDocPropertiesEvent -= new VXLView.SelectDocPropertiesHandler(m_oVXLView_SelectDocPropertiesEvent);
				m_oVXLView.Dispose();
				// Clearing the reference makes a repeated Dispose skip the view teardown.
				m_oVXLView = null;
			}

			base.Dispose(true);
		}
		#endregion
	}
}
