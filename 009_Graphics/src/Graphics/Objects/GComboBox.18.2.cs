/*
 * Keeps the combo box's selection and text in line with the Expression of selectedTextExpr. While
 * the viewer tag manager runs, that Expression is first refreshed from a tag property looked up
 * from its Expr. The first ComboBoxItem whose content matches is then selected and its text shown;
 * with no match, the selection is cleared unless the viewer is stopped and some text is set.
 */
using System;
using System.Windows.Controls;
using Kernel.Tag;
namespace Graphics.Objects {
	public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals {

		/// <summary>
		/// Imposto gli oggetti visualizzati come selezionati
		/// </summary>
		public void SetSelectedText() {
			if (ViewerTagManager.IsRunning && this.selectedTextExpr.Expr != "") {
				string luExpression = ViewerTagManager.GetPropertyFromName(this.selectedTextExpr.Expr);

				ITagProperty luAuxProperty = null;
				// The property string is split on ';' into a name and an integer index; int.Parse
				// throws if that second part is absent or not a number.
				if (!string.IsNullOrEmpty(luExpression))
					luAuxProperty = ViewerTagManager.GetTagProperty(luExpression.Split(';', StringSplitOptions.None)[0], int.Parse(luExpression.Split(';', StringSplitOptions.None)[1]), true);

				if (luAuxProperty != null && this.selectedTextExpr.Expression != luAuxProperty.ValueString)
					this.selectedTextExpr.Expression = luAuxProperty.ValueString;
			}

			if (this.comboBox.Items.Count <= 0)
				return;

			// ComboBoxItem derives from ListBoxItem, so this catches the combo's own items; if the
			// current one already matches, nothing changes.
			if (this.comboBox.SelectedIndex >= 0) {
				ListBoxItem luCurrentItem = this.comboBox.Items[this.comboBox.SelectedIndex] as ListBoxItem;
				if (luCurrentItem != null && luCurrentItem.Content.ToString() == this.selectedTextExpr.Expression)
					return;
			}

			ComboBoxItem luSelectedComboItem = null;
			foreach (object o in this.comboBox.Items) {
				ComboBoxItem luItem = o as ComboBoxItem;
				if (luItem == null)
					continue;
				// String content is compared directly, any other content through its ToString.
				if (luItem.Content is string) {
					if ((string)luItem.Content == this.selectedTextExpr.Expression) {
						luSelectedComboItem = luItem;
						break;
					}
				} else if (luItem.Content.ToString() == this.selectedTextExpr.Expression) {
					luSelectedComboItem = luItem;
					break;
				}
			}
			// esignInProgress is held false while the selection and text are being set, and set back to
			// true on every path that gets past the empty-list check.
			esignInProgress = false;

			if (luSelectedComboItem != null) {
				if (this.comboBox.SelectedItem == null || !this.comboBox.SelectedItem.Equals(luSelectedComboItem))
					this.comboBox.SelectedItem = luSelectedComboItem;

				GExpr luSelectedText = SelectedText;
				string luValue = SelectedText.Expression;
				// The matched value is also stored as OnOpenValue.
				luSelectedText.OnOpenValue = luValue;
				if (this.comboBox.Text != luValue)
					this.comboBox.Text = luValue;
				esignInProgress = true;
				return;
			}

			if (!string.IsNullOrEmpty(this.selectedTextExpr.Expression) && !ViewerTagManager.IsRunning) {
				esignInProgress = true;
				return;
			}

			// Reached with no match while running, or with empty text: the selection is cleared,
			// and "-1" is written only if selectedIndex has an Expr.
			this.comboBox.SelectedIndex = -1;
			if (this.selectedIndex.Expr != string.Empty)
				this.selectedIndex.Expression = "-1";
			if (this.selectedTextExpr.Expression != this.comboBox.Text)
				this.comboBox.Text = this.selectedTextExpr.Expression;
			esignInProgress = true;
		}
	}
}
