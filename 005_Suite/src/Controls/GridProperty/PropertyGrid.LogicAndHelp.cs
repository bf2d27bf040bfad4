/*
 * Event handlers behind the property grid's templates for expression, button-type and
 * pre-cached-list properties. Each handler first checks the sender's type, its data context as a
 * PropertyItem and that item's value type, and returns quietly if any check fails. Expression
 * values open a modal logic editor or a help dialog, and set whether a text box shows its popup. A
 * button-type combo shows exactly one of three related rows by its selection. A list button moves
 * selected names from AllGraphics into PreCachedSelecteds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Editors.Dialogs;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Xceed.Wpf.Toolkit.PropertyGrid;
using ComboBox = System.Windows.Controls.ComboBox;
using Button = System.Windows.Controls.Button;
using XceedPropertyGrid = Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid;
using Graphics;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;

namespace Suite.Controls.GridProperty
{
	
	public partial class PropertyGrid : UserControl, INotifyPropertyChanged, IComponentConnector, IStyleConnector
	{
		private void OnEditLogicClicked(object sender, RoutedEventArgs e)
		{
			if (!(sender is Button button))
				return;
			if (!(button.DataContext is PropertyItem pi))
				return;
			if (!(pi.Value is GExpr val))
				return;

			// Stored before the modal dialog opens, so the field already holds this expression
			// when OnLogicDlgClosed runs on close.
			cachedExpression = val;
			// An expression owned by an object named "Door" gets the title "Door_" plus the
			// Expression text; otherwise the title is just the Expression text.
			var title = val.Container is AbstractGObject c ? c.Name.Text + "_" + StringTable.Expression : StringTable.Expression;

			var logicDlg = new LogicDlg(title, "", false, true) { PropertyName = val.PropertyName, SourceCode = val.Expr, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
			logicDlg.Closed += OnLogicDlgClosed;
			if (!val.ShowAutoComplete)
				logicDlg.HideAutoComplete();
			logicDlg.ShowDialog();
			e.Handled = true;
		}

		private void OnShowHelpClicked(object sender, RoutedEventArgs e)
		{
			var expressionHelpDialog = new ExpressionHelpDialog();
			// The owner is the window holding this grid, or else the main window; the dialog
			// centres on the screen only when neither exists.
			Window topLevelParent = Window.GetWindow(this) ?? Application.Current.MainWindow;
			if (topLevelParent != null)
			{
				expressionHelpDialog.Owner = topLevelParent;
				expressionHelpDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
				expressionHelpDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			expressionHelpDialog.ShowDialog();
			e.Handled = true;
		}

		private void OnTextBoxLoaded(object sender, RoutedEventArgs e)
		{
			if (!(sender is PhiTextBox phiTextBox))
				return;
			if (!(phiTextBox.DataContext is PropertyItem item))
				return;
			if (!(item.Value is GExpr gExpr))
				return;
			phiTextBox.ShowPopup = gExpr.ShowAutoComplete;
			// Detaches only after the popup flag was applied, so a text box that failed a check
			// tries again on its next Loaded event.
			phiTextBox.Loaded -= OnTextBoxLoaded;
		}

		private void OnButtonTypeChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!(sender is ComboBox comboBox))
				return;
			if (!(comboBox.DataContext is PropertyItem item))
				return;
			if (!(item.Value is GPropCombo combo))
				return;
			// Combos for other properties unsubscribe here, so later selection changes on them
			// skip this lookup.
			if (item.DisplayName != StringTable.DisplayName_ButtonType1)
			{
				comboBox.SelectionChanged -= OnButtonTypeChanged;
				return;
			}
			if (!(item.ParentElement is XceedPropertyGrid parentElement))
				return;
			PropertyItemCollection properties = parentElement.Properties as PropertyItemCollection;
			if (properties == null)
				return;
			PropertyItemBase propertyItemBase1 = properties.AsEnumerable().FirstOrDefault(x => x.DisplayName == StringTable.DisplayName_ButtonView);
			PropertyItemBase propertyItemBase2 = properties.AsEnumerable().FirstOrDefault(x => x.DisplayName == StringTable.DisplayName_ButtonType);
			PropertyItemBase propertyItemBase3 = properties.AsEnumerable().FirstOrDefault(x => x.DisplayName == StringTable.DisplayName_ButtonType1);
			if (propertyItemBase1 == null || propertyItemBase2 == null || propertyItemBase3 == null)
				return;
			// Exactly one row stays visible: "Momentary" shows ButtonView, "Toggle" shows
			// ButtonType, and any other value shows ButtonType1.
			if (combo.SelectedValue == "Momentary")
			{
				propertyItemBase1.Visibility = Visibility.Visible;
				propertyItemBase2.Visibility = Visibility.Collapsed;
				propertyItemBase3.Visibility = Visibility.Collapsed;
			}
			else if (combo.SelectedValue == "Toggle")
			{
				propertyItemBase1.Visibility = Visibility.Collapsed;
				propertyItemBase2.Visibility = Visibility.Visible;
				propertyItemBase3.Visibility = Visibility.Collapsed;
			}
			else
			{
				propertyItemBase1.Visibility = Visibility.Collapsed;
				propertyItemBase2.Visibility = Visibility.Collapsed;
				propertyItemBase3.Visibility = Visibility.Visible;
			}
		}

		private void OnRemovePreCachedClicked(object sender, RoutedEventArgs e)
		{
			if (!(sender is Button button))
				return;
			if (!(button.DataContext is PropertyItem pi))
				return;
			if (!(pi.Value is GPropCachePreCachedList val))
				return;
			// The list box is found by position in the template: button, inside a Grid, inside a
			// StackPanel, inside a Grid whose first child must be a ListBox.
			if (!(button.Parent is Grid parent1))
				return;
			if (!(parent1.Parent is StackPanel parent2))
				return;
			if (!(parent2.Parent is Grid grid1))
				return;
			if (grid1.Children.Count <= 3)
				return;
			if (!(grid1.Children[0] is ListBox listBox))
				return;

			// A fixed copy of the selection, so the loop does not walk the list box's live
			// SelectedItems while AllGraphics changes.
			List<string> list = new List<string>(listBox.SelectedItems.OfType<string>());
			foreach (string str in list)
			{
				// Only the first match is moved. Names missing from AllGraphics are skipped, so if
				// "A" is selected twice and listed once, it moves once.
				int index = val.AllGraphics.IndexOf(str);
				if (index >= 0)
				{
					val.PreCachedSelecteds.Add(str);
					val.AllGraphics.RemoveAt(index);
				}
			}
		}
	}
}
