/*
 * Hosts one report view inside a dockable pane and forwards the editor interface (undo/redo,
 * highlighting, menu commands, document access) to it. CreateView must run first: it builds the
 * view, subscribes to its events and places it in the grid, and most members dereference that
 * view. The view's load, selection and mouse events are turned into this pane's Loaded and
 * Selected events and the static GotFocusEvent. Dispose detaches those handlers and releases the
 * view.
 */
using AvalonDock;
using Editors;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Input;

namespace ReportEditor.DockableWindows
{
	public partial class ReportDock : DockableContent, IView, ISelectable, IDisposable
	{
		/// <summary>
		/// Receives the view of whichever report pane was selected, through the static
		/// GotFocusEvent shared by all instances.
		/// </summary>
		public delegate void GotFocusHandler(ReportView oRV);

		public static event GotFocusHandler GotFocusEvent;

		private ReportView m_oReportView;

		private bool m_bDisposed;

		public ReportDock()
		{
			InitializeComponent();
		}

		public IView CreateView(ReportDocument oDocument)
		{
			m_oReportView = new ReportView(oDocument);
			m_oReportView.Loaded += OnReportViewLoaded;
			m_oReportView.Selected += OnReportViewSelected;
			m_oReportView.MouseDown += OnReportViewMouseDown;
			m_oReportView.SelectDocPropertiesEvent += m_oReportView_SelectDocPropertiesEvent;
			gridReport.Children.Add(m_oReportView);
			return this;
		}

		private void OnReportViewLoaded(object sender, EventArgs e)
		{
			OnLoaded(this, e);
		}

		private void OnReportViewSelected(object sender, MouseButtonEventArgs e)
		{
			if (this.Selected != null)
			{
				this.Selected(sender, e);
			}
		}

		private void OnReportViewMouseDown(object sender, MouseButtonEventArgs e)
		{
			Focus();
			// Clears the logically focused element inside this pane's focus scope after the pane
			// itself takes focus.
			FocusManager.SetFocusedElement(this, null);
		}

		public FrameworkElement Container
		{
			get
			{
				if (m_oReportView != null)
				{
					return m_oReportView.Container;
				}
				return null;
			}
		}

		public void UpdateData()
		{
			Keyboard.Focus(m_oReportView);
		}

		/// <summary>
		/// A command with a space is a name plus an argument: "ChangeFontFamily Times New Roman"
		/// passes "Times New Roman", spaces kept, because only the prefix is removed. Other
		/// multi-word names are ignored.
		/// </summary>
		public void MenuCommand(string cmd)
		{
			char[] separator = new char[1]
			{
				' '
			};
			string[] array = cmd.Split(separator);
			if (array.Length > 1)
			{
				if (array[0] == "ChangeFontFamily")
				{
					m_oReportView.ChangeFontFamily(cmd.Remove(0, "ChangeFontFamily ".Length));
				}
				else if (array[0] == "ChangeFontSize")
				{
					m_oReportView.ChangeFontSize(cmd.Remove(0, "ChangeFontSize ".Length));
				}
			}
			else
			{
				m_oReportView.MenuCommand(cmd);
				// The view gets the command first; save commands then also persist the document
				// and raise Saved.
				if (cmd == "Save" || cmd == "SaveAll")
				{
					Document.Save();
					OnSaved();
				}
				else if (cmd == "SaveAs")
				{
					Document.SaveAs();
					OnSaved();
				}
			}
		}

		public int UndoCount => m_oReportView.UndoCount;

		public int RedoCount => m_oReportView.RedoCount;

		public IDocument Document
		{
			get
			{
				ReportView oReportView = m_oReportView;
				if (oReportView == null)
				{
					return null;
				}
				return oReportView.Document;
			}
			set
			{
				// A document that is not a ReportDocument is stored as null.
				m_oReportView.Document = (value as ReportDocument);
			}
		}

		public event MouseButtonEventHandler Selected;

		public void Undo()
		{
			m_oReportView.Undo();
		}

		public void Redo()
		{
			m_oReportView.Redo();
		}

		public event EventHandler Loaded;

		public void OnLoaded(object sender, EventArgs e)
		{
			if (this.Loaded != null)
			{
				this.Loaded(sender, e);
				// Only runs when Loaded has subscribers; a pending focus target is applied once
				// and then cleared.
				if ((Container as ReportView).ObjToFocus != null)
				{
					(Container as ReportView).setFocus();
					(Container as ReportView).ObjToFocus = null;
				}
			}
		}

		public EditorReference LateHighlight
		{
			get
			{
				return m_oReportView.LateHighlight;
			}
			set
			{
				m_oReportView.LateHighlight = value;
			}
		}

		public void Highlight(EditorReference reference)
		{
			m_oReportView.Highlight(reference);
		}

		public event EventHandler Saved;

		public void OnSelected()
		{
			if (this.Selected != null && m_oReportView != null)
			{
				// The sender is the document's property container and the arguments are null, not
				// the source control.
				this.Selected(getPropertyForDoc(), null);
				if (ReportDock.GotFocusEvent != null)
				{
					ReportDock.GotFocusEvent(m_oReportView);
				}
			}
		}

		public void OnSelected(BoolEventArgs e)
		{
			OnSelected();
		}

		public void OnSaved()
		{
			if (this.Saved != null)
			{
				this.Saved(this, new EventArgs());
			}
		}

		public IPropertyContainer getPropertyForDoc()
		{
			return m_oReportView.getPropertyForDoc();
		}

		public void m_oReportView_SelectDocPropertiesEvent()
		{
			OnSelected();
		}

		protected override void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
				{
					Dispose();
				}
				base.Dispose(disposing);
				m_bDisposed = true;
			}
		}

		public override void Dispose()
		{
			// Handlers are removed before the view is disposed so it no longer calls back into
			// this pane; nulling the field makes a repeat call skip this block.
			if (m_oReportView != null)
			{
				m_oReportView.Loaded -= OnReportViewLoaded;
				m_oReportView.Selected -= OnReportViewSelected;
				m_oReportView.MouseDown -= OnReportViewMouseDown;
				m_oReportView.SelectDocPropertiesEvent -= m_oReportView_SelectDocPropertiesEvent;
				m_oReportView.Dispose();
				m_oReportView = null;
			}
			base.Dispose(disposing: true);
		}
	}
}
