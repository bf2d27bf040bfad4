/*
 * Shows the image files of a document's folder in two list boxes, lbxWindows and lbxThumbnail,
 * which are filled with the same item objects and keep their selections at the same index. It
 * previews the selected image in imgWindows at its pixel size and animates GIFs. Items are loaded
 * from the folder when ImagesBrowser sends an update notification, and once more through the
 * dispatcher after construction. Inserting copies a chosen or pasted file into the folder and asks
 * before replacing a file with the same name. Deleting first asks each PreviewRemoveImage handler
 * whether the file is in use, then removes it from disk and from both lists.
 */
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using WPFHelpers.Controls.Images;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Specialized;
using ImagesEditor.Dialogs;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using System;
using System.Windows.Media.Imaging;
using WPFHelpers;
using XamlAnimatedGif;
using System.Windows.Media.Animation;
using WPFHelpers.MockHelper;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using ImagesEditor.DockableWindows;
using Editors;
using ImagesEditor.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using System.Windows.Media.Effects;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace ImagesEditor
{
   public partial class ImagesView : ScrollViewer, INotifyPropertyChanged
   {
		/// <summary>
		/// A handler returns true when the image at the given path is still in use; deleteimage
		/// asks the handlers in turn and keeps the file if any of them says so.
		/// </summary>
		public delegate bool PreviewRemoveImageHandler(string imagepath);
		/// <summary>
		/// Static, so it is shared by every ImagesView: one registration vetoes deletes in all
		/// views.
		/// </summary>
		public static event PreviewRemoveImageHandler PreviewRemoveImage;

		private ImagesDocument doc;
		/// <summary>
		/// IsValidExtension upper-cases both sides before comparing, so ".PNG" and ".png" both
		/// match; files with any other ending are never listed.
		/// </summary>
		private string[] extensions = { ".png", ".jpg", ".jpeg", ".bmp", ".ico", ".tif", ".gif", ".jpe", ".jfif" , ".tiff"};
		/// <summary>
		/// Folder of the last inserted file, shared by all views; the open dialog starts there as
		/// long as the folder still exists.
		/// </summary>
		private static string strLastDir;
		/// <summary>
		/// Built on first use by getPropertyForDoc and reused after that.
		/// </summary>
		private ImagesDocProperty imageProperty;
		/// <summary>
		/// Set at the end of Dispose; it makes a second Dispose do nothing and makes a running
		/// folder load skip the remaining files.
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Any handler with the same method is removed first, so registering one method twice
		/// leaves a single entry.
		/// </summary>
		public static void RegisterPreviewRemoveImage(PreviewRemoveImageHandler handler)
		{
			if (PreviewRemoveImage != null)
			{					 
				// so if we already had it registered, unregister it
				UnregisterPreviewRemoveImage(handler);
			}		

			PreviewRemoveImage += handler;
		}

		public static void UnregisterPreviewRemoveImage(PreviewRemoveImageHandler handler)
		{
			if (PreviewRemoveImage == null)
			{
				return;
			}

			// GetInvocationList returns a snapshot, so removing entries inside the loop is fine;
			// matching is by Method alone, so copies bound to other instances are removed too.
			Delegate[] dels = PreviewRemoveImage.GetInvocationList();
			for (int i = 0; i < dels.Length; i++)
			{
				if (((PreviewRemoveImageHandler)dels[i]).Method == handler.Method)
				{
					PreviewRemoveImage -= (PreviewRemoveImageHandler)dels[i];
				}
			}
		}
		

		/// <summary>
		/// Matches on method name only, so a different method with the same name also counts as
		/// registered.
		/// </summary>
		public static bool IsPreviewRemoveImageRegistered(PreviewRemoveImageHandler prospectiveHandler)
		{
			if (PreviewRemoveImage != null)
			{			
				Delegate[] dels = PreviewRemoveImage.GetInvocationList();

				for (int i = 0; i < dels.Length; i++)
				{
					if (((PreviewRemoveImageHandler)dels[i]).Method.Name == prospectiveHandler.Method.Name)
					{
						return true;
					}
				}          
			}

			return false;
		}

		/// <summary>
		/// The first folder load is queued with BeginInvoke, so it runs after the constructor and
		/// InitializeComponent have finished.
		/// </summary>
		public ImagesView(ImagesDocument doc)
      {
         this.doc = doc;
         InitializeComponent();
         lbxWindows.SelectionChanged += new SelectionChangedEventHandler(lbxWindows_SelectionChanged);
         lbxThumbnail.SelectionChanged += new SelectionChangedEventHandler(lbxThumbnail_SelectionChanged);
         WPFHelpers.Controls.ImagesBrowser.RegisterUpdateItemsEvent(new WPFHelpers.Controls.ImagesBrowser.UpdateImagesHandler(ImagesBrowser_UpdateItemsEvent));
         Dispatcher.BeginInvoke(() => ImagesBrowser_UpdateItemsEvent());

         this.doc.IsWindows = true;
         PreviewMouseDown += ImagesView_PreviewMouseDown;
         PreviewKeyDown += ImagesView_PreviewKeyDown;        
      }
		#region Ereignisse

		/// <summary>
		/// The dock is either the direct parent or the parent of a wrapping Grid; with neither, the
		/// click does nothing more. Because this is a preview event, it fires before child controls
		/// handle the click.
		/// </summary>
		private void ImagesView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
         ImagesDock dock = Parent as ImagesDock;
         if (dock == null && Parent is Grid)
            dock = ((Grid) Parent).Parent as ImagesDock;

         if (dock != null)
         {
            dock.Activate();
            dock.Manager.SelectDocument(dock);
            if (SelectDocPropertiesEvent != null)
               SelectDocPropertiesEvent();
         }
		}

		private void ImagesView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V inserts each file from the clipboard drop list that exists on disk, then
			// sorts once. The same key press then also falls through to the letter jump below,
			// since V lies in A–Z.
			if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
			{
				StringCollection file = Clipboard.GetFileDropList();

				if (file != null && file.Count > 0)
				{
					var enumerator = file.GetEnumerator();
					while (enumerator.MoveNext())
					{
						string f = enumerator.Current;

						if (!File.Exists(f))
							continue;

						this.InsertImage(f);
					}

					Sort();
				}
			}
			else if (e.Key == Key.Delete)
			{
				deleteimage();
			}

			// Letter and digit keys jump to the first item whose title starts with that character;
			// every other key stops here.
			bool modvalid = false;
			string sorttext = "";

			// For A–Z, Key.ToString() is the single capital letter, e.g. Key.K gives "K".
			if (e.Key >= Key.A && e.Key <= Key.Z)
			{
				modvalid = true; //For Sorting
				sorttext = e.Key.ToString();
			}

			if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
			{
				modvalid = true;
				// Digit keys are named "D7" or "NumPad7", so KeyToString reduces them to "7".
				sorttext = KeyToString(e.Key.ToString());
			}

			if (!modvalid)
				return;

			// Titles are upper-cased, so "kite.png" matches "K". Setting SelectedItem raises
			// lbxWindows_SelectionChanged, which updates the preview and the thumbnail selection.
			foreach (WPFHelpers.Controls.Images.ImagesItem f in lbxWindows.Items)
			{
				string caseinsensitivesorting = f.Title.ToUpper();
				if (caseinsensitivesorting.StartsWith(sorttext))
				{
					lbxWindows.SelectedItem = f;
					lbxWindows.ScrollIntoView(f);
					break;
				}
			}
		}

		/// <summary>
		/// Maps the key names "D0"–"D9" and "NumPad0"–"NumPad9" to their digit and returns "" for
		/// everything else, null included. The length picks the family and the full-name compare
		/// rejects look-alikes: "F5" has length 2 and ends in '5', but is not "D5", so it gives "".
		/// </summary>
		public string KeyToString(string key)
		{
			if (key == null) return "";
			if (key.Length == 2)
			{
				var c = key[1];
				switch (c)
				{
					case '0' : return key != "D0" ? "" : "0";
					case '1' : return key != "D1" ? "" : "1";
					case '2' : return key != "D2" ? "" : "2";
					case '3' : return key != "D3" ? "" : "3";
					case '4' : return key != "D4" ? "" : "4";
					case '5' : return key != "D5" ? "" : "5";
					case '6' : return key != "D6" ? "" : "6";
					case '7' : return key != "D7" ? "" : "7";
					case '8' : return key != "D8" ? "" : "8";
					case '9' : return key != "D9" ? "" : "9";
				}
			}
			else if (key.Length == 7)
			{
				// Index 6 is the last character of a seven-letter "NumPadN" name.
				var c = key[6];
				switch (c)
				{
					case '0':
						return key != "NumPad0" ? "" : "0";
					case '1':
						return key != "NumPad1" ? "" : "1";
					case '2':
						return key != "NumPad2" ? "" : "2";
					case '3':
						return key != "NumPad3" ? "" : "3";
					case '4':
						return key != "NumPad4" ? "" : "4";
					case '5':
						return key != "NumPad5" ? "" : "5";
					case '6':
						return key != "NumPad6" ? "" : "6";
					case '7':
						return key != "NumPad7" ? "" : "7";
					case '8':
						return key != "NumPad8" ? "" : "8";
					case '9':
						return key != "NumPad9" ? "" : "9";
				}
			}
			return "";
		}
	   #endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Compares path endings, so "photo.JPG" is accepted; a null path throws.
		/// </summary>
		public bool IsValidExtension(string file)
		{
			string compfile = file.ToUpper().Clone() as string;
			for (int i = 0; i < extensions.Length; i++)
			{
				if (compfile.EndsWith(extensions[i].ToUpper()))
					return true;
			}
			return false;
		}

		public FrameworkElement Container
		{
			get { return this; }
		}

		public IDocument Document
		{
			get { return doc; }
			// A value that is not an ImagesDocument becomes null.
			set
			{
				doc = value as ImagesDocument;
			}
		}

		public ImagesDocument Settings
		{
			get { return doc; }
		}

		/// <summary>
		/// Falls back to Paths.ImagesPath without a document. Callers add the file name by plain
		/// concatenation, so the folder must end in a separator for the result to lie inside it.
		/// </summary>
		public string FolderPath
		{
			get
			{
				if (Document != null)
					return Document.Folder;
				return Kernel.Helpers.Paths.ImagesPath;
			}
		}

		/// <summary>
		/// Only gives the view keyboard focus, so the preview key handler gets Ctrl+V, Delete and
		/// the jump keys.
		/// </summary>
		public void UpdateData()
		{
			Keyboard.Focus(this);
		}

		/// <summary>
		/// Any command other than these two names is ignored.
		/// </summary>
		public void MenuCommand(string cmd)
		{
			if (cmd == "InsertImage")
			{
				this.InsertImage();
			}
			else if (cmd == "DeleteImage")
			{
				this.deleteimage();
			}
		}
		
		/// <summary>
		/// Undo and redo are not kept: both counts are always 0, and Undo and Redo do nothing.
		/// </summary>
		public int UndoCount { get { return 0; } }
		
		public int RedoCount { get { return 0; } }
		
		public void Undo()
		{ }

		public void Redo()
		{ }

		public void Highlight(EditorReference reference)
		{
		}

		public EditorReference LateHighlight
		{
			get { return null; }
			set { }
		}

		public delegate void SelectDocPropertiesHandler();

		public event SelectDocPropertiesHandler SelectDocPropertiesEvent;
		
		public event MouseButtonEventHandler Selected;

		/// <summary>
		/// The sender is the document's property container and the event args are null.
		/// </summary>
		public void OnSelected()
		{
			if (Selected != null)
			{
				Selected(getPropertyForDoc(), null);
			}
		}
		
		/// <summary>
		/// Ignores e and behaves like the parameterless overload.
		/// </summary>
		public void OnSelected(BoolEventArgs e)
		{
			if (Selected != null)
			{
				Selected(getPropertyForDoc(), null);
			}
		}

		/// <summary>
		/// Once built, the same container is returned even if Document is later replaced.
		/// </summary>
		public IPropertyContainer getPropertyForDoc()
		{
			if (imageProperty == null)
			{
				imageProperty = new ImagesDocProperty(doc);
			}

			return imageProperty;
		}

		#endregion

		#region Datenbindungsmembers, Ereignisse

		public event PropertyChangedEventHandler PropertyChanged;
		protected void SetChanged(string p)
		{
			if (PropertyChanged == null)
				return;
			PropertyChanged(this, new PropertyChangedEventArgs(p));
		}

		#endregion

		#region Private Methoden
		/// <summary>
		/// Assigns IsWindows to itself, so any effect comes from the ImagesDocument setter.
		/// </summary>
		private void chkWindows_Checked(object sender, RoutedEventArgs e)
		{
			((ImagesDocument)Document).IsWindows = ((ImagesDocument)Document).IsWindows;
		}

		private void chkThumbnail_Checked(object sender, RoutedEventArgs e)
		{
			((ImagesDocument)Document).IsThumbnail = ((ImagesDocument)Document).IsThumbnail;
		}

		/// <summary>
		/// Returns false if the dialog is cancelled or an exception is swallowed, and true after
		/// all chosen files were handled and the lists were sorted.
		/// </summary>
		private bool InsertImage()
		{
			var base_return_value = false;
			Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
			op.Multiselect = true;
			if (Directory.Exists(strLastDir))
				op.InitialDirectory = strLastDir;
			else
				op.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			op.Filter = StringTable.ImageFilter;
			op.FilterIndex = 7;
			bool? result = op.ShowDialog();
			if (!result.HasValue || !result.Value)
				return base_return_value;
			try
			{
				var fileNames = op.FileNames;
				if (fileNames.Length == 0) return false;
				for (int i = 0; i < fileNames.Length; i++)
				{
					var fileName = fileNames[i];
					// A file name longer than 120 characters, e.g. 121, triggers the prompt. Yes
					// reopens the dialog recursively and then goes on with the remaining files. No
					// returns false at once; files inserted before it stay in the folder.
					if (Paths.GetNameFromPath(fileName).Length > 120)
					{
						if (CustomMessageBox.Show(Application.Current.MainWindow, StringTable.ImageFilenameError + "\n" + StringTable.ImageFilenameChooseAnother, StringTable.ImageFilenameErrorTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
						{
							InsertImage();
						}
						else
						{
							return false;
						}
					}
					else
					{
						InsertImage(fileName);
					}
				}
				// Sorting happens once, after all files have been inserted.
				Sort();
				base_return_value = true;
			}
			catch (Exception)
			{
			}
			return base_return_value;
		}

		/// <summary>
		/// The first item only supplies Title, which is used as the file name inside FolderPath.
		/// The item that is listed is rebuilt from the copy, so its Path points into the folder
		/// rather than at the source.
		/// </summary>
		private void InsertImage(string fileName)
		{
			strLastDir = Paths.GetFolderFromPath(fileName);
			WPFHelpers.Controls.Images.ImagesItem newItem = new WPFHelpers.Controls.Images.ImagesItem(fileName);
			newItem.RegisterGetItemIndex(new WPFHelpers.Controls.Images.ImagesItem.GetItemIndexHandler(GetItemIndex));

			if (!File.Exists(FolderPath + newItem.Title))
			{
				// not found, so add it to the datasources
				File.Copy(fileName, FolderPath + newItem.Title);

				newItem = new WPFHelpers.Controls.Images.ImagesItem(FolderPath + newItem.Title);
				newItem.SourceImage = newItem.updateImage(newItem.Path);

				// The same object goes into both lists, which keeps their indices aligned.
				lbxWindows.Items.Add(newItem);
				/** Bilder zu Thumbnails hinzufügen */
				lbxThumbnail.Items.Add(newItem);
				return;
			}

			// Any answer other than Yes leaves the folder and the lists unchanged.
			string caption = string.Format(StringTable.InsertImage_ConfirmReplace, newItem.Title);
			if (Mock.notification.Show(Mock.MainWindow, caption, StringTable.Warning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return;
			}

			// Stays -1 when the file exists on disk but no listed item has that title.
			int i = -1;

			WPFHelpers.Controls.Images.ImagesItem removeItem = new WPFHelpers.Controls.Images.ImagesItem();
			removeItem.UnregisterGetItemIndex(new WPFHelpers.Controls.Images.ImagesItem.GetItemIndexHandler(GetItemIndex));
			foreach (WPFHelpers.Controls.Images.ImagesItem mediaitem in lbxWindows.Items)
			{
				if (mediaitem.Title == newItem.Title)
				{
					removeItem = mediaitem;
					i = lbxWindows.Items.IndexOf(mediaitem);
					break;
				}
			}

			// The selection and whether the selected item is a GIF are read before the removal
			// changes them.
			int h = lbxWindows.SelectedIndex;
			bool updateimage = h != -1 && lbxWindows.SelectedItem is WPFHelpers.Controls.Images.ImagesItem bitmapimagetoremove ? bitmapimagetoremove.IsGif : false;

			lbxWindows.Items.Remove(removeItem);
			lbxThumbnail.Items.Remove(removeItem);

			// Clears the read-only flag, because File.Delete refuses read-only files.
			var ats = File.GetAttributes(FolderPath + removeItem.Title); //Entfernt die ReadOnly-Sperre auf dem von den neuen Bildern im Ordner überschriebenen Old-Bild 
			if ((ats.ToString()).Contains(FileAttributes.ReadOnly.ToString())) File.SetAttributes(FolderPath + removeItem.Title, FileAttributes.Normal);
			File.Delete(FolderPath + removeItem.Title);
			File.Copy(fileName, FolderPath + newItem.Title);

			newItem = new WPFHelpers.Controls.Images.ImagesItem(FolderPath + newItem.Title);
			newItem.SourceImage = newItem.updateImage(newItem.Path);

			lbxWindows.Items.Add(newItem);
			lbxThumbnail.Items.Add(newItem);
			// The preview is refreshed only when the replaced item was the selected one. When
			// nothing is selected and no item matched, both values are -1 and the preview is still
			// refreshed.
			if (h != i)
				return;

			// GIFs play through XamlAnimatedGif and loop forever; other images use the static
			// source.
			if (updateimage)
			{
				XamlAnimatedGif.AnimationBehavior.SetSourceUri(imgWindows, new Uri(newItem.Path));
				XamlAnimatedGif.AnimationBehavior.SetAutoStart(imgWindows, true);
				XamlAnimatedGif.AnimationBehavior.SetRepeatBehavior(imgWindows, RepeatBehavior.Forever);
			}
			else
			{
				imgWindows.Source = newItem.SourceImage;
			}

         imgWindows.Height = newItem.Height;
         imgWindows.Width = newItem.Width;

			// Selects the last index in both lists.
			lbxWindows.SelectedIndex = lbxWindows.Items.Count - 1;
			lbxThumbnail.SelectedIndex = lbxThumbnail.Items.Count - 1;
		}

		/// <summary>
		/// Any exception on the way, such as a locked file, shows the same "in use" message instead
		/// of propagating.
		/// </summary>
		private void deleteimage()
		{
			try
			{
				// The check is on the thumbnail list, but the item deleted is
				// lbxWindows.SelectedItem; the selection handlers keep the two at the same index.
				if (lbxThumbnail.SelectedIndex < 0)
				{
					CustomMessageBox.Show(Mock.MainWindow, StringTable.Images_NoImage, StringTable.Warning);
					return;
				}

				WPFHelpers.Controls.Images.ImagesItem item = lbxWindows.SelectedItem as WPFHelpers.Controls.Images.ImagesItem;
				if (item == null)
					return;

				// Only an explicit No cancels.
				if (CustomMessageBox.Show(string.Format(StringTable.Images_Delete_Confirm_Text, item.Title), StringTable.Images_Delete_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
				{
					return;
				}

				// ask the event handlers whether the image is in use; if any one of them
				// returns true, the image is being used, so let's break
				bool fileInUse = false;
				if (ImagesView.PreviewRemoveImage != null)
				{
					Delegate[] dels = ImagesView.PreviewRemoveImage.GetInvocationList();

					for (int i = 0; i < dels.Length; i++)
					{
						// Each handler receives the full path of the file inside the folder.
						if (((ImagesView.PreviewRemoveImageHandler)dels[i])(item.Path))
						{
							fileInUse = true;
							break;
						}
					}
				}


				if (fileInUse)
				{
					Mock.notification.Show(Mock.MainWindow, StringTable.ImagesView_ImageInUse);
					return;
				}

				// Clears the read-only flag for the same reason as in InsertImage, so File.Delete
				// does not fail.
				var ats = File.GetAttributes(item.Path);
				if ((ats.ToString()).Contains(FileAttributes.ReadOnly.ToString())) File.SetAttributes(item.Path, FileAttributes.Normal);
				File.Delete(item.Path);

				// The preview is cleared before the item leaves the lists.
				imgWindows.Source = null;

				lbxWindows.Items.Remove(item);
				lbxThumbnail.Items.Remove(item);
			}
			catch (Exception)
			{
				Mock.notification.Show(Mock.MainWindow, StringTable.ImagesView_ImageInUse);
			}
		}			

		/// <summary>
		/// Replaces any sort order with ascending Title on both lists, so equal indices keep naming
		/// the same item and the index-based selection sync stays correct.
		/// </summary>
		private void Sort()
		{
			lbxWindows.Items.SortDescriptions.Clear();
			lbxThumbnail.Items.SortDescriptions.Clear();

			lbxWindows.Items.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
			lbxThumbnail.Items.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
		}

		/// <summary>
		/// A missing file is logged and leaves the preview as it was. A Bitmap is opened only to
		/// read the pixel height and width for imgWindows and is disposed after use.
		/// </summary>
		private void lbxWindows_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lbxWindows.SelectedIndex < 0)
				return;

			WPFHelpers.Controls.Images.ImagesItem item = lbxWindows.SelectedItem as WPFHelpers.Controls.Images.ImagesItem;
			Bitmap bitmap = null;

         if (!File.Exists(((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path))
			{
				Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(StringTable.ImageError, ((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path));
				return;
			}
			try
			{
				bitmap = new Bitmap(((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path);

				if (((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).IsGif)
				{
					XamlAnimatedGif.AnimationBehavior.SetSourceUri(imgWindows, new Uri(((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path));
					XamlAnimatedGif.AnimationBehavior.SetAutoStart(imgWindows, true);
					XamlAnimatedGif.AnimationBehavior.SetRepeatBehavior(imgWindows, RepeatBehavior.Forever);
				}
				else
				{
					imgWindows.Source = item.updateImage(((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path);
				}

				imgWindows.Height = bitmap.Height;
				imgWindows.Width = bitmap.Width;

				bitmap.Dispose();

				// The thumbnail handler then writes the same index back, which changes nothing and
				// ends the round trip.
				lbxThumbnail.SelectedIndex = lbxWindows.SelectedIndex;
			}
			catch
			{
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(StringTable.ImageError, ((WPFHelpers.Controls.Images.ImagesItem)lbxWindows.SelectedItem).Path));
			}
		}

		/// <summary>
		/// Mirrors the thumbnail selection into lbxWindows, which loads the preview.
		/// </summary>
		private void lbxThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lbxThumbnail.SelectedIndex < 0)
				return;
			lbxWindows.SelectedIndex = lbxThumbnail.SelectedIndex;
		}

		/// <summary>
		/// Only reacts while the document's IsThumbnail is set; it shows the item's path and size
		/// in a modal dialog centred on the main window and disposes the dialog afterwards.
		/// </summary>
		private void chkThumbnail_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!((ImagesDocument)Document).IsThumbnail)
				return;
			WPFHelpers.Controls.Images.ImagesItem item = lbxThumbnail.SelectedItem as WPFHelpers.Controls.Images.ImagesItem;
			if (item == null)
				return;
			using (ThumbnailDlg thumbnail = new ThumbnailDlg(item.Path, item.Height, item.Width))
			{
				thumbnail.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				Mock.notification.genericWOwner = Mock.MainWindow;
				Mock.notification.genericWindow = thumbnail;
				Mock.notification.GenericShowDialog();
			}
		}

		/// <summary>
		/// Aktualisiert die Anzeige der Bilder.
		/// </summary>
		public void RefreshImages()
		{
			// Rebuilds both lists in one pass without yielding to the UI. Directory.GetFiles
			// throws if the folder does not exist.
			lbxThumbnail.Items.Clear();
			lbxWindows.Items.Clear();

			string[] imgPaths = Directory.GetFiles(FolderPath);

			for (int i = 0; i < imgPaths.Length; i++)
			{
				string strPath = imgPaths[i];

				if (!IsValidExtension(strPath))
					continue;

				WPFHelpers.Controls.Images.ImagesItem value = new WPFHelpers.Controls.Images.ImagesItem(strPath);
				value.RegisterGetItemIndex(new WPFHelpers.Controls.Images.ImagesItem.GetItemIndexHandler(GetItemIndex));

				lbxWindows.Items.Add(value);
				lbxThumbnail.Items.Add(value);
			}
		}

		private void ImagesBrowser_UpdateItemsEvent()
		{
			// A missing folder leaves the current lists untouched.
			if (!Directory.Exists(FolderPath))
				return;

			string[] imgPaths = Directory.GetFiles(FolderPath);

			lbxWindows.Items.Clear();
			lbxThumbnail.Items.Clear();

			int i = 0;
			// i advances together with j, including for skipped files, so DoEvents runs at file
			// positions 0, 50, 100 and so on, but only when that file is an image. A non-image at
			// position 50 skips the yield there.
			for (int j = 0; j < imgPaths.Length; j++, i++)
			{
				if (isDisposed)					
					continue;

				string strPath = imgPaths[j];

				if (!IsValidExtension(strPath))
					continue;

				WPFHelpers.Controls.Images.ImagesItem value = new WPFHelpers.Controls.Images.ImagesItem(strPath);
				value.RegisterGetItemIndex(new WPFHelpers.Controls.Images.ImagesItem.GetItemIndexHandler(GetItemIndex));

				lbxWindows.Items.Add(value);
				lbxThumbnail.Items.Add(value);

				if (i % 50 != 0)
					continue;

				// Lets pending UI messages run during a long load; if Dispose runs meanwhile,
				// isDisposed makes the remaining files skip.
				WPFHelpers.WPFHelper.DoEvents();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Does nothing after the first call; handlers are unhooked only while a document is still
		/// attached.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
				return;

			if (disposing)
			{
				if (doc != null)
				{
					// Removing with new delegate instances works because delegate removal compares
					// target and method.
					lbxWindows.SelectionChanged -= new SelectionChangedEventHandler(lbxWindows_SelectionChanged);
					lbxThumbnail.SelectionChanged -= new SelectionChangedEventHandler(lbxThumbnail_SelectionChanged);
					WPFHelpers.Controls.ImagesBrowser.UnregisterUpdateItemsEvent(new WPFHelpers.Controls.ImagesBrowser.UpdateImagesHandler(ImagesBrowser_UpdateItemsEvent));
					PreviewKeyDown -= new KeyEventHandler(ImagesView_PreviewKeyDown);
					PreviewMouseDown -= new MouseButtonEventHandler(ImagesView_PreviewMouseDown);
					// The view owns the document and disposes it; FolderPath then falls back to
					// Paths.ImagesPath.
					doc.Dispose();
					doc = null;
				}

				// IsValidExtension would throw from here on, but the folder load checks isDisposed
				// before calling it.
				extensions = null;

				// A stream backing the preview BitmapImage is disposed before the source is
				// cleared.
				if (imgWindows != null && imgWindows.Source is BitmapImage)
				{
					if (((BitmapImage)imgWindows.Source).StreamSource != null)
					{
						((BitmapImage)imgWindows.Source).StreamSource.Dispose();
					}
					imgWindows.Source = null;
				}
			}

			isDisposed = true;
		}

		/// <summary>
		/// Passed to every loaded item; it gives the index in lbxWindows, otherwise the index in
		/// lbxThumbnail, or -1 when the item is in neither.
		/// </summary>
		public int GetItemIndex(WPFHelpers.Controls.Images.ImagesItem item)
		{
			int r = 0;
			if (this.lbxWindows.Items.Contains(item))
			{
				r = this.lbxWindows.Items.IndexOf(item);
			}
			else
			{
				r = this.lbxThumbnail.Items.IndexOf(item);
			}

			return r;
		}
      #endregion
   }
}
