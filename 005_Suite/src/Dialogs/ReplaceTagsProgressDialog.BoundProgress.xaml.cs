using Editors;
using AvalonDock;
using Kernel.Helpers;
using OutputTabs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Suite.Dialogs
{
	public partial class ReplaceTagsProgressDialog : Window, INotifyPropertyChanged
	{
		#region Properties

		private List<IDocument> _documents;

		/// <summary>
		/// Count of documents Property.
		/// </summary>
		public int DocumentsCount
		{
			get
			{
				// Stays 0 when the parameterless constructor is used.
				return _documents.Count;
			}
		}

		string _description;

		/// <summary>
		/// Description Property.
		/// </summary>
		public string Description
		{
			get
			{
				if (_description != null)
					return _description;
				return string.Empty;
			}
			set
			{
				_description = value;
				SetChanged("Description");
			}
		}

		int _progBarIncr;

		/// <summary>
		/// ProgressBarIncr Property.
		/// </summary>
		public int ProgressBarIncr
		{
			get
			{
				return _progBarIncr;
			}
			set
			{
				_progBarIncr = value;
				// Only ProgressBarValue is notified, because that is what the XAML binds.
				// DocumentIndex raises no change of its own.
				SetChanged("ProgressBarValue");
			}
		}

		IDocument _actualDocument;

		/// <summary>
		/// ActualDocument Property.
		/// </summary>
		public IDocument ActualDocument
		{
			get
			{
				return _actualDocument;
			}
			set
			{
				_actualDocument = value;
			}
		}

		/// <summary>
		/// Gets actual document index.
		/// </summary>
		public int DocumentIndex
		{
			get
			{
				return _progBarIncr + 1;
			}
		}

		/// <summary>
		/// Gets actual progress bar value.
		/// </summary>
		public double ProgressBarValue
		{
			get
			{
				// Progress as a percentage: with 4 documents and ProgressBarIncr 2 the value is 2
				// * 25 = 50. An empty list counts as one, so the step stays 100 instead of
				// infinity.
				return (_progBarIncr * (100.0 / (this.DocumentsCount == 0 ? 1 : this.DocumentsCount)));
			}
			// Writes are ignored, because the value is always derived from ProgressBarIncr.
			set
			{
				// Do nothing.
			}
		}

		#endregion

		public ReplaceTagsProgressDialog()
		{
			_documents = new List<IDocument>();
			// Starting at -1 makes DocumentIndex 0 and the progress value negative before the
			// first increment. The bar's Minimum of 0 shows that as empty.
			_progBarIncr = -1;
			InitializeComponent();
			this.PropertyChanged += new PropertyChangedEventHandler(this.OnProperty_changed);
		}

		public ReplaceTagsProgressDialog(DockingManager dockManager, Dictionary<string, IEditor> editorsList, Dictionary<string, string> tagsList)
		{
			_documents = new List<IDocument>();
			_progBarIncr = -1;
			InitializeComponent();
			foreach (IEditor object_value in editorsList.Values)
			{
				// Documents of the tag editor and of both function library editors are never
				// collected, so they are not counted.
				if (!(object_value is TagsEditor.TEditor) && !(object_value is ZentaDex.PHIFunctionLibraryEditor) && !(object_value is FunctionLibrary.FunctionLibraryEditor))
					_documents.AddRange(object_value.LoadAllDocuments());
			}
			this.PropertyChanged += new PropertyChangedEventHandler(this.OnProperty_changed);
			Loaded += (sender, e) => ReplaceInNextDocument(tagsList);
		}

		/// <summary>
		/// Replaces each renamed tag (old name, new name) in the next document, which saves itself when it changed
		/// (its GetTagReferences with replace), then lets the progress show before the next one; closes after the last.
		/// </summary>
		private void ReplaceInNextDocument(Dictionary<string, string> tagsList)
		{
			ProgressBarIncr = _progBarIncr + 1;
			if (_progBarIncr >= _documents.Count)
			{
				Close();
				return;
			}
			ActualDocument = _documents[_progBarIncr];
			Description = ActualDocument.Name;
			foreach (KeyValuePair<string, string> pair in tagsList)
				ActualDocument.GetTagReferences(pair.Key, false, true, true, pair.Value);
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => ReplaceInNextDocument(tagsList)));
		}

		void OnProperty_changed(object sender, PropertyChangedEventArgs e)
		{

		}

		#region Methods

		private CancelEventHandler oldFormHandler;

		/// <summary>
		/// Registers a handler for the dialog closing event.
		/// </summary>
		/// <param name="oHandler">Closing handler.</param>
		public void RegisterOnDialogClosing(CancelEventHandler oHandler)
		{
			// Registering a handler whose method is already registered replaces it, so Closing
			// never runs the same method twice.
			if (this.oldFormHandler == null)
			{
				this.Closing += oHandler;
				this.oldFormHandler += oHandler;
			}
			else
			{
				this.UnregisterOnDialogClosing(oHandler);
				this.Closing += oHandler;
				this.oldFormHandler += oHandler;
			}
		}

		/// <summary>
		/// Unregisters a handler from the dialog closing event.
		/// </summary>
		/// <param name="oHandler">Closing handler.</param>
		public void UnregisterOnDialogClosing(CancelEventHandler oHandler)
		{
			// Call only after at least one registration, since oldFormHandler is null until then.
			// Entries are matched by method alone, not by target.
			foreach (Delegate delegate_object in this.oldFormHandler.GetInvocationList())
			{
				if (delegate_object.Method == oHandler.Method)
				{
					this.Closing -= oHandler;
					this.oldFormHandler -= oHandler;
				}
			}
		}

		#endregion Methods

		#region INotifyPropertyChanged implementation

		private PropertyChangedEventHandler PropertyChangedEventHandler;

		/// <summary>
		/// Property changed event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this.PropertyChangedEventHandler += value;
			}
			remove
			{
				this.PropertyChangedEventHandler -= value;
			}
		}

		/// <summary>
		/// Set property changed
		/// </summary>
		/// <param name="property">Property name</param>
		private void SetChanged(string property)
		{
			if (this.PropertyChangedEventHandler != null)
				this.PropertyChangedEventHandler(this, new PropertyChangedEventArgs(property));
		}

		#endregion INotifyPropertyChanged implementation
	}
}
