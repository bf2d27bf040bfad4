/*
 * A WPF dialog that collects a new tag's name, type, owning document, dimension, sizes and dynamic
 * flag, then asks TagManager to save it. Property setters raise PropertyChanged through
 * SetChanged. Dimension and IsDynamic also re-announce the computed visibility properties, so the
 * size and dynamic fields appear or hide as the choice changes. OK, by button or Enter, checks the
 * document, the type and an existing upper-cased name. It then raises CanSaveNewTagEvent, saves,
 * raises UpdateNewTagEvent, refreshes the main window's tag count and closes with DialogResult
 * true.
 */
namespace Editors.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using ConfigSuite.Internationalization;
	using Kernel.Tag;
	using WPFHelpers;
	using WPFHelpers.Dialogs;

	public partial class NewTag : global::System.Windows.Window, global::System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Static, so it is shared by every dialog instance; it is raised with the document name
		/// just before the save.
		/// </summary>
		public static event NewTag.CanSaveNewTagHandler CanSaveNewTagEvent;

		/// <summary>
		/// Raised with the document name only after TagManager.SaveNewTag succeeds.
		/// </summary>
		public static event NewTag.UpdateNewTagHandler UpdateNewTagEvent;

		private string tagName;

		private string tagType;

		private string tagDocument;

		/// <summary>
		/// Starts at 0, for which every size field and the dynamic option are collapsed.
		/// </summary>
		private int dimension;

		private int size1;

		private int size2;

		private int size3;

		private bool isDynamic;

		public NewTag()
		{
			// Each size starts at 1, so a dimension picked later already has a usable extent.
			this.size1 = 1;
			this.size2 = 1;
			this.size3 = 1;
			this.InitializeComponent();
			this.PreviewKeyDown += this.OnPreviewKeyDown;
			WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
			// Prefers "TAGS". Otherwise it takes the first listed document, or null when there is
			// none, and the TagDocument getter then reads as "".
			if (global::System.Linq.Enumerable.Contains(this.AvailableDocs, "TAGS"))
			{
				this.TagDocument = "TAGS";
			}
			else
			{
				this.TagDocument = global::System.Linq.Enumerable.FirstOrDefault(this.AvailableDocs);
			}
		}

		public NewTag(string tName)
			: this()
		{
			this.TagName = tName;
		}

		/// <summary>
		/// The checks run in order, and the first failure shows a message and leaves the dialog
		/// open.
		/// </summary>
		private void OkClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			if (TagDocument == null || TagDocument.Length == 0)
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(this, global::ConfigSuite.Internationalization.StringTable.NewTag_SelectDocument, global::ConfigSuite.Internationalization.StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}
			if (TagType == null || TagType.Length == 0)
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(this, global::ConfigSuite.Internationalization.StringTable.NewTag_SelectType, global::ConfigSuite.Internationalization.StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}
			// The name is upper-cased before lookup, so "pump" clashes with an existing key
			// "PUMP".
			if (TagManager.TagsMap.ContainsKey(this.TagName.ToUpper()))
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(this, global::System.String.Format(global::ConfigSuite.Internationalization.StringTable.NewTag_NameAlreadyExist, this.TagName));
				return;
			}
			try
			{
				lock (this)
				{
					if (NewTag.CanSaveNewTagEvent != null)
					{
						// A handler can throw NewTagException to stop the save; the catch below
						// swallows it and the dialog stays open.
						NewTag.CanSaveNewTagEvent(this.TagDocument);
					}
					// SaveNewTag fills this with an error text when it fails.
					string s = "";
					if (!TagManager.SaveNewTag(this.TagName, this.TagType, this.TagDocument, this.Dimension, this.Size1, this.Size2, this.Size3, this.IsDynamic, ref s))
					{
						// If the failure comes with an empty text, the dialog returns without any
						// message.
						if (!string.IsNullOrEmpty(s))
						{
							global::WPFHelpers.Dialogs.CustomMessageBox.Show(global::System.Windows.Window.GetWindow(this), s, global::ConfigSuite.Internationalization.StringTable.Error, global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Hand);
						}
						return;
					}
					if (NewTag.UpdateNewTagEvent != null)
					{
						NewTag.UpdateNewTagEvent(this.TagDocument);
					}
					// When there is no application or main window, or it is not an IViewContainer,
					// the count refresh is skipped.
					Window window = Application.Current?.MainWindow;
					IViewContainer viewContainer = window as IViewContainer;
					if (viewContainer != null)
					{
						viewContainer.UpdateNumberOfTags();
					}
					Thread.Sleep(100);
					base.DialogResult = true;
					base.Close();
				}
			}
			catch (NewTagException)
			{
			}
		}

		/// <summary>
		/// Enter acts as OK only when the button is enabled, focus is not in a size box, and it
		/// does not come from a combo-box item. This lets those controls use Enter themselves;
		/// Escape always cancels.
		/// </summary>
		private void OnPreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e)
		{
			global::System.Windows.Input.Key key = e.Key;
			if (key == global::System.Windows.Input.Key.Return)
			{
				if (!this.btnOk.IsEnabled)
				{
					return;
				}
				if (this.S1.IsFocused || this.S2.IsFocused || this.S3.IsFocused)
				{
					return;
				}
				if (e.OriginalSource is global::System.Windows.Controls.ComboBoxItem)
				{
					return;
				}
				// Marking the key as handled stops it from routing further once it has been
				// treated as OK.
				e.Handled = true;
				this.OkClick(sender, e);
			}
			else if (key == global::System.Windows.Input.Key.Escape)
			{
				this.CancelClick(sender, e);
			}
		}

		private void CancelClick(object sender, global::System.Windows.RoutedEventArgs e)
		{
			base.DialogResult = false;
			base.Close();
		}

		/// <summary>
		/// A new list is built on each read from TagManager.Managers, and the "SystemTags" key is
		/// left out in any letter case.
		/// </summary>
		public global::System.Collections.Generic.IList<string> AvailableDocs
		{
			get
			{
				global::System.Collections.Generic.IList<string> list = new global::System.Collections.Generic.List<string>();
				foreach (global::System.Collections.Generic.KeyValuePair<string, TagManager> keyValuePair in TagManager.Managers)
				{
					string key = keyValuePair.Key;
					if (key.ToUpper() != "SystemTags".ToUpper())
					{
						list.Add(key);
					}
				}
				return list;
			}
		}

		public string TagName
		{
			get
			{
				// Null reads as "", so OkClick can call Length and ToUpper safely.
				if (this.tagName != null)
				{
					return this.tagName;
				}
				return "";
			}
			set
			{
				this.tagName = value;
				this.SetChanged("TagName");
			}
		}

		public string TagType
		{
			get
			{
				if (this.tagType != null)
				{
					return this.tagType;
				}
				return "";
			}
			set
			{
				this.tagType = value;
				this.SetChanged("TagType");
			}
		}

		public string TagDocument
		{
			get
			{
				if (this.tagDocument != null)
				{
					return this.tagDocument;
				}
				return "";
			}
			set
			{
				this.tagDocument = value;
				this.SetChanged("TagDocument");
			}
		}

		public int Dimension
		{
			get
			{
				return this.dimension;
			}
			set
			{
				// Setting the same value returns early, so IsDynamic is not cleared by accident.
				if (this.dimension == value)
				{
					return;
				}
				// Any real change of dimension switches dynamic off. IsDynamic is assigned before
				// the new dimension is stored.
				this.IsDynamic = false;
				this.dimension = value;
				this.SetChanged("Dimension");
				this.SetChanged("S1Visibility");
				this.SetChanged("S2Visibility");
				this.SetChanged("S3Visibility");
				this.SetChanged("DynamicVisibility");
			}
		}

		public int Size1
		{
			get
			{
				return this.size1;
			}
			set
			{
				this.size1 = value;
				this.SetChanged("Size1");
			}
		}

		public int Size2
		{
			get
			{
				return this.size2;
			}
			set
			{
				this.size2 = value;
				this.SetChanged("Size2");
			}
		}

		public int Size3
		{
			get
			{
				return this.size3;
			}
			set
			{
				this.size3 = value;
				this.SetChanged("Size3");
			}
		}

		public bool IsDynamic
		{
			get
			{
				return this.isDynamic;
			}
			set
			{
				this.isDynamic = value;
				this.SetChanged("IsDynamic");
				// Only the first size field depends on the dynamic flag.
				this.SetChanged("S1Visibility");
			}
		}

		public global::System.Windows.Visibility S1Visibility
		{
			get
			{
				// Worked case: Dimension 1 with IsDynamic true hides S1. Dimension 2 shows S1 and
				// S2 and hides S3 and the dynamic option.
				if (this.Dimension >= 1)
				{
					return this.IsDynamic ? Visibility.Collapsed : Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		public global::System.Windows.Visibility S2Visibility
		{
			get
			{
				if (this.Dimension >= 2)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		public global::System.Windows.Visibility S3Visibility
		{
			get
			{
				return this.Dimension == 3 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public global::System.Windows.Visibility DynamicVisibility
		{
			get
			{
				// The dynamic option is offered only for one-dimensional tags.
				return this.Dimension == 1 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public global::System.Collections.Generic.IList<string> TagTypes
		{
			get
			{
				return global::Kernel.Tag.TagFactory.TagTypes;
			}
		}

		public static void RegisterCanSaveNewTag(global::Editors.Controls.NewTag.CanSaveNewTagHandler handler)
		{
			// Any matching handler is removed first, so registering the same handler twice leaves
			// one subscription.
			if (NewTag.CanSaveNewTagEvent != null)
			{
				NewTag.UnregisterCanSaveNewTag(handler);
			}
			NewTag.CanSaveNewTagEvent += handler;
		}

		public static void UnregisterCanSaveNewTag(global::Editors.Controls.NewTag.CanSaveNewTagHandler handler)
		{
			if (NewTag.CanSaveNewTagEvent != null)
			{
				Delegate[] invocationList = NewTag.CanSaveNewTagEvent.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate @delegate = invocationList[i];
					// Matching is by method and target, so a new delegate built from the same
					// method on the same object counts as the same handler.
					if (@delegate.Method == handler.Method && @delegate.Target == handler.Target)
					{
						NewTag.CanSaveNewTagEvent -= handler;
					}
				}
			}
		}

		public static void RegisterUpdateNewTag(global::Editors.Controls.NewTag.UpdateNewTagHandler handler)
		{
			if (NewTag.UpdateNewTagEvent != null)
			{
				NewTag.UnregisterUpdateNewTag(handler);
			}
			NewTag.UpdateNewTagEvent += handler;
		}

		public static void UnregisterUpdateNewTag(global::Editors.Controls.NewTag.UpdateNewTagHandler handler)
		{
			if (NewTag.UpdateNewTagEvent != null)
			{
				Delegate[] invocationList = NewTag.UpdateNewTagEvent.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					Delegate @delegate = invocationList[i];
					if (@delegate.Method == handler.Method && @delegate.Target == handler.Target)
					{
						NewTag.UpdateNewTagEvent -= (NewTag.UpdateNewTagHandler)@delegate;
					}
				}
			}
		}

		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void SetChanged(string PropertyName)
		{
			// Does nothing when no binding or listener is attached.
			if (this.PropertyChanged == null)
			{
				return;
			}
			this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(PropertyName));
		}
	}
}
