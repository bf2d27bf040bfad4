using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;
using static Graphics.ScriptObject;
using SInt = System.Int32;
using SSInt = System.UInt32;
using SPoint = System.Drawing.Point;
using SSPoint = System.Drawing.Point;
using UInt = System.UInt32;
using System.Windows.Threading;
using System.Windows.Data;
using SYROZA.SymbolFactory.API;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using Editors.Controls.Validation;
namespace Graphics
{
	/// <summary>
	/// Повседневная логика для ScriptObject.xaml
	/// </summary>
	public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged
	{
#if false // repeat of ScriptObject.8.xaml.cs
		public void MouseWhile_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Error-state changes are skipped here; any other property change copies the code into
			// the editor and selects this tab.
			if (e.PropertyName == "HasError") return;
			GLogic logic = sender as GLogic;


			// Assigning only when the text differs avoids rewriting the editor and resetting its
			// caret for a change that left the code as is.
			if (textBoxtabItemOBJ_MouseWhile.Text != logic.Code)
			{
				textBoxtabItemOBJ_MouseWhile.Text = logic.Code;
			}

			// The marker tracks HasError only for scripts that can compile.
			if (logic.CanCompile)
				UpdateErrorMarker(tabItemOBJ_MouseWhile, logic.HasError);

			tabControl1.SelectedItem = tabItemOBJ_MouseWhile;
		}
#endif


		private void UpdateErrorMarker(TabItem tabItem, bool? hasErrors)
		{
			if (tabItem == null) return;

			// && binds tighter than ||, so an explicit error state always updates the marker,
			// while a null state only does so when the context menu exists and is closed.
			if (ContextMenu != null && !ContextMenu.IsOpen || hasErrors != null)
			{
				var image = WPFHelper.FindVisualChild<Image>(tabItem);
				if (image == null) return;
				border = GetEventBorder(tabItem.Name);
				var ted = WPFHelper.FindVisualChild<ICSharpCode.AvalonEdit.TextEditor>(tabItem.Content as Visual);
				if (ted != null)
				{
					if (image != null)
					{
						// An empty editor hides the icon and marks the border valid whatever
						// hasErrors says, so an empty script never shows an error.
						if (ted.Text == "")
						{
							image.Source = new BitmapImage(new Uri("", UriKind.Relative));
							image.Visibility = System.Windows.Visibility.Collapsed;
							TagsValidationRules.ValidateBorderScript(border, true);
							return;
						}

						else if (hasErrors == true)
						{
							image.Source = new BitmapImage(new Uri("Icons/ScriptErrorMarker.png", UriKind.Relative));
							TagsValidationRules.ValidateBorderScript(border, false);
						}
						else
						{
							image.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));
							if (border != null)
							{
								TagsValidationRules.ValidateBorderScript(border, true);
							}
						}
						image.Visibility = System.Windows.Visibility.Visible;
					}
				}
				else
				{
					if (image != null)
					{
						image.Source = new BitmapImage(new Uri("", UriKind.Relative));
						image.Visibility = System.Windows.Visibility.Collapsed;
					}
				}
			}
		}

		void ApplyTabMarker(TabItem tab)
		{
			if (tab == null) return;

			GLogic logic = tab.Tag as GLogic;
			ContentPresenter cp = WPFHelper.FindVisualChild<ContentPresenter>(tab);
			if (cp == null) return;

			Image image = WPFHelper.FindVisualChild<Image>(cp);
			if (image == null) return;

			// FindBorder runs before the null-logic check, so the border field is updated even for
			// a tab with no script attached.
			border = GetEventBorder(tab.Name);
			if (logic == null) return;

			// This pass never clears an icon or flags an error; it only sets the plain marker and
			// resets the border to valid.
			if (logic.HasCode)
				image.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));

			if (border != null)
				TagsValidationRules.ValidateBorderScript(border, true);
		}
		/// <summary>
		/// Passing null means no known error state, so the marker is refreshed only while the
		/// context menu is closed.
		/// </summary>
		void RefreshTabErrorMarker(TabItem tab)
		{
			UpdateErrorMarker(tab, null);
		}

		/// <summary>
		/// Clearing first ensures the target holds a single binding to the new source; LostFocus
		/// writes edits back only when the control loses focus.
		/// </summary>
		private void RebindProperty(DependencyObject d, DependencyProperty dp, string PropertName, object PropertElement)
		{
			Binding bind;
			System.Windows.Data.BindingOperations.ClearBinding(d, dp);
			bind = new Binding(PropertName);
			bind.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
			bind.Mode = BindingMode.TwoWay;
			bind.Source = PropertElement;
			System.Windows.Data.BindingOperations.SetBinding(d, dp, bind);
		}


		private void RefreshTabMarkers()
		{
			foreach (TabItem ch in tabControl1.Items)
			{
				// View objects show only the OnOpen, OnWhile and OnClose tabs; every other object
				// skips exactly those three, so each tab belongs to one side only.
				if (this.selectedObject is GView && !(ch.Name.Contains("OnOpen") || ch.Name.Contains("OnWhile") || ch.Name.Contains("OnClose"))) continue;

				if (!(this.selectedObject is GView) && (ch.Name.Contains("OnOpen") || ch.Name.Contains("OnWhile") || ch.Name.Contains("OnClose"))) continue;

				ApplyTabMarker(ch);
			}
		}



#if false // repeat of ScriptObject.8.xaml.cs
		/// <summary>
		/// Sets the tab icon and border from the tab's GLogic; with no logic or no code, the icon
		/// is hidden and the border is valid.
		/// </summary>
		void UpdateTabIcon(TabItem tabItemOBJ)
		{
			GLogic Logic;
			ContentPresenter _cp;
			bool hasErrors = false;

			if (tabItemOBJ != null)
			{
				Logic = tabItemOBJ.Tag as GLogic;

				_cp = WPFHelper.FindVisualChild<ContentPresenter>(tabItemOBJ);

				// Errors count only when the script has code, so a stale error flag on an empty
				// script is ignored.
				if (Logic != null && Logic.HasCode)
					hasErrors = Logic.HasError;

				if (_cp == null) return;

				Image tabIcon = WPFHelper.FindVisualChild<Image>(_cp);
				if (tabIcon != null)
				{
					border = FindBorder(tabItemOBJ.Name);

					if (Logic != null)
					{
						if (Logic.HasCode)
						{
							if (hasErrors)
								tabIcon.Source = new BitmapImage(new Uri("Icons/ScriptErrorMarker.png", UriKind.Relative));
							else
								tabIcon.Source = new BitmapImage(new Uri("Icons/ScriptMarker.png", UriKind.Relative));
							if (border != null)
							{
								TagsValidationRules.ValidateBorderScript(border, !hasErrors);
							}
							tabIcon.Visibility = System.Windows.Visibility.Visible;
						}
						else
						{
							tabIcon.Source = new BitmapImage(new Uri("", UriKind.Relative));
							tabIcon.Visibility = System.Windows.Visibility.Collapsed;
							if (border != null)
							{
								TagsValidationRules.ValidateBorderScript(border, true);
							}
						}
					}
					else
					{
						tabIcon.Source = new BitmapImage(new Uri("", UriKind.Relative));
						tabIcon.Visibility = System.Windows.Visibility.Collapsed;
						if (border != null)
						{
							TagsValidationRules.ValidateBorderScript(border, true);
						}
					}
				}
			}
		}
#endif

        private void RefreshTabIcons()
        {
			foreach (TabItem ch in tabControl1.Items)
			{
				if (this.selectedObject is GView && !(ch.Name.Contains("OnOpen") || ch.Name.Contains("OnWhile") || ch.Name.Contains("OnClose"))) continue;

				if (!(this.selectedObject is GView) && (ch.Name.Contains("OnOpen") || ch.Name.Contains("OnWhile") || ch.Name.Contains("OnClose"))) continue;

				UpdateTabIcon(ch);
			}
		}
    }
}
