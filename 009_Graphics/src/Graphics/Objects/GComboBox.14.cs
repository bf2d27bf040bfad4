/*
 * Keeps the combo box selection in step with a bound tag and raises change notifications. When
 * connected, the selected index is taken from the tag if it differs from the control, then applied
 * to the control with esignInProgress cleared around the assignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Kernel.Tag;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
	public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
	{
		private void ProcessSelectedIndexChanged()
		{
			try
			{
				if (ViewerTagManager.IsConnected && selectedIndex.Expr != "")
				{
					string tagSelIdxName = ViewerTagManager.GetPropertyFromName(selectedIndex.Expr);
					ITagProperty tagSelIdx = null;

					if (!string.IsNullOrEmpty(tagSelIdxName))
						tagSelIdx = ViewerTagManager.GetTagProperty(tagSelIdxName.Split(';')[0], int.Parse(tagSelIdxName.Split(';')[1]), true);

					if (tagSelIdx != null
						&& selectedIndex.Expression != comboBox.SelectedIndex.ToString()
						&& comboBox.Items.Count > tagSelIdx.ValueInt)
					{
						selectedIndex.Expression = tagSelIdx.ValueString;
					}
				}

				esignInProgress = false;
				// Any negative value, such as "-3", becomes -1, clearing the selection.
				comboBox.SelectedIndex = Convert.ToInt32(selectedIndex.Expression) < 0 ? -1 : Convert.ToInt32(selectedIndex.Expression);
				esignInProgress = true;
			}
			catch (FormatException)
			{ }

			// Still raised when parsing failed.
			SetChanged(nameof(this.SelectedIndex));
		}

		private void ProcessSelectedTextChanged()
		{
			try
			{
				SetSelectedText();
			}
			catch (FormatException)
			{ }

			SetChanged(nameof(this.SelectedText));
		}

		protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				// At runtime handling is queued on the dispatcher; with no dispatcher the change
				// is dropped.
				if (DispatcherObject != null)
					DispatcherObject.BeginInvoke(new Action(() => HandlePropertyChanged(obj, e)));
			}
			else
				HandlePropertyChanged(obj, e);
		}
	}
}
