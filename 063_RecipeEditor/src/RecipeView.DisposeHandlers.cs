/*
 * Handles keyboard shortcuts in the smart editor, tears the view down, and keeps the path box
 * consistent with the save mode and with tags. Dispose detaches the grid, editor and view handlers
 * and the global registrations keyed by the document's full name. It then empties and releases the
 * history, the referenced elements and the settings. The path box text is treated as a tag name
 * when it starts with "@" and as a file path otherwise.
 */
#pragma warning disable CA1822,CA1051
namespace RecipeEditor
{
	using System;
	using System.Linq;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using Editors;
	using Editors.Controls;
	using ConfigSuite;
	using ConfigSuite.Internationalization;
	using ConfigSuite.ProjectSettings;
	using Kernel;
	using global::RecipeEditor.Mementos;
	using global::RecipeEditor.Objects.Properties;
	using WPFHelpers;
	using WPFHelpers.Dialogs;
	using WPFHelpers.Controls;
	using WPFHelpers.Utils;
	using Mock = WPFHelpers.MockHelper.Mock;
	
	public partial class RecipeView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged
	{
		#region Event Handling
		/// <summary>
		/// Only an exact Shift modifier counts, so Ctrl+Shift+F does nothing. Shift+F, S or T sends
		/// the key name, such as "F", to the menu-item click handler, and Shift+V acts as a
		/// double-click on the editor.
		/// </summary>
		void SmartEditor_KeyDown(object a, KeyEventArgs e)
		{
			Key key;
			if (Keyboard.Modifiers == ModifierKeys.Shift) {
				if (e.Key == Key.F || e.Key == Key.S || e.Key == Key.T) {
					key = e.Key;
					SmartEditor_MouseMenuItemClick(key.ToString(),null);
				} else if (e.Key == Key.V) {
					rtbSmartEditor_MouseDoubleClick(null,null);
				}
			}
		}
		#endregion
		public int GetItemIndex(RcpItem item)
		{
			return RecipeItems.IndexOf(item);
		}
		#region Dispose pattern
		/// <summary>
		/// Runs the managed cleanup once and stops the finalizer, since nothing is left for it to
		/// do.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			
		  // The disposed flag makes later calls do nothing; it is set even when disposing is
		  // false, when only this flag changes.
		  if(!this.disposed) {
		     if(disposing) {
				dgTags.SizeChanged -= dgTags_SizeChanged;
				dgTags.BeginningEdit -= dgTags_BeginningEdit;
				dgTags.CellEditEnding -= dgTags_CellEditEnding;
				dgTags.SelectedCellsChanged-=dgTags_SelectedCellsChanged;
				dgTags.PreviewKeyDown -= dgTags_PreviewKeyDown;
				this.PreviewMouseDown -= MOUSDOWN;
				rtbSmartEditor.GotFocus -= rtbLoad;
				rtbSmartEditor.ContextMenuOpening -= UpdateAnchors;
				rtbSmartEditor.MouseDown -= rtbSmartEditor_MouseButton;
				rtbSmartEditor.MouseUp -= rtbSmartEditor_MouseButton;
				rtbSmartEditor.PreviewMouseDown -= rtbSmartEditor_MouseButton;
				rtbSmartEditor.PreviewMouseUp -= rtbSmartEditor_MouseButton;
				// These global registrations are keyed by Document.FullName, so Document must
				// still be set when this runs.
				WPFHelpers.Utils.Events.UnregisterSetAnchorValueEvent(GetRecipeSmartClicked, Document.FullName, true);
				WPFHelpers.Utils.Events.UnregisterAnchorItemEvent(SmartConfigManagement, Document.FullName, true);
				WPFHelpers.Utils.Events.UnregisterGViewBeginCompoundDoHandlerEvent(BeginUndo, Document.FullName, true);
				WPFHelpers.Utils.Events.UnregisterGViewEndCompoundDoHandlerEvent(EndUndo, Document.FullName, true);
				rtbSmartEditor.Loaded -=rtbLoad;
				if (history != null) {
					history.Clear();
					history=null;
				}
				if (referencedElements != null) {
					referencedElements.Clear();
					referencedElements=null;
				}
				if (settings != null) {
					IEnumerator<SmartItem>mEnum;
					if (settings.SmartConfig!=null) {
				     // The enumerator is walked by hand so it is disposed in the finally block
				     // even if unregistering throws.
				     mEnum = settings.SmartConfig.SmartItems.GetEnumerator();
						try{
							while(mEnum.MoveNext()){
								mEnum.Current.UnregisterBrushEditorEvent(AnchorBrushChanged);
							}
						}finally{
							if(mEnum!=null){
								mEnum.Dispose();
							}
						}
						// The collection handler is removed only after every current item's brush
						// handler, then settings is disposed and nulled.
						settings.SmartConfig.SmartItems.UnregisterOnCollectionChanged(SmartItemsChanged);
					}
					settings.UnregisterOnPropertyChanging(ProcessPropertyChanging);
					settings.UnregisterOnPropertyChanged(ProcessPropertyChanged);
					settings.Dispose();
					settings=null;
				}
				zc05vi3OjiR=null;
				N755vx9jF11=null;
			 }

		     this.disposed=true;
			}
		}
		#endregion		
		/// <summary>
		/// Any mouse press in the view, caught in the preview phase, calls setExit first.
		/// </summary>
		void MOUSDOWN(object a, MouseButtonEventArgs e)
		{
			setExit();
		}
		/// <summary>
		/// Applies only when TypeIndex is 0 and the path is not a tag. For example, "C:\r\a.xml"
		/// with index 0 becomes "C:\r\a.rpf", and Valor gets the same extension swap.
		/// </summary>
		void cBoxSaveMode_SelectionChanged(object a, SelectionChangedEventArgs e)
		{
			if(settings.TypeIndex != 0)
				return;
			string val = this.ptbPath.Text;
			if(val.StartsWith(@"@"))
				return;
			string txt = this.cBoxSaveMode.SelectedIndex == 0 ? ".rpf":".xml";
			if(!string.IsNullOrEmpty(val) && val.Contains(".")) {
				this.ptbPath.Text = val.Substring(0,val.LastIndexOf(".")) + txt;
				this.ptbPath.Valor = this.ptbPath.Valor.Substring(0,this.ptbPath.Valor.LastIndexOf(".")) + txt;
			}
		}
		/// <summary>
		/// Acts only on an "@" name that TagManager does not know, and only after the user answers
		/// Yes.
		/// </summary>
		void AddRemoveNewTag(object obj)
		{
			string tag = this.ptbPath.Text;
			if(!tag.StartsWith(@"@") || Kernel.Tag.TagManager.GetITag(tag) != null) {
				return;
			}
			if(CustomMessageBox.Show(Mock.MainWindow, string.Format(StringTable.NewTag_Question, tag), StringTable.NewTag, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) {
				return;
			}
			this.ptbPath.Focus();
			if(tag.StartsWith(@"@")) {
				// For example, "@Speed" becomes "Speed", the name given to the NewTag dialog.
				tag = tag.Substring(1);
			}
			NewTag tgs = new NewTag(tag);
			// Under unit tests the dialog gets no owner or centering.
			if(!ProjectSettingsHandler.IsUnitTest) {
				tgs.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				tgs.Owner = Mock.MainWindow;
			}
			Mock.notification.genericWindow = tgs;
			bool? res = Mock.notification.GenericShowDialog();
			// The text turns black only when the dialog returns true and the validity check
			// returns an empty string.
			if(res.GetValueOrDefault() &&
			   Kernel.Tag.ViewerTagManager.IsValidTag(tag,"string",false,false,false,false) == "") {
				this.ptbPath.TextBox.Foreground = System.Windows.Media.Brushes.Black;
			}
		}
	}
}
