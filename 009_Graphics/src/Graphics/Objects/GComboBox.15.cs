/*
 * Routes property-change notifications from the combo box's sub-properties to the matching update
 * of the hosted WPF ComboBox and to SetChanged marks. Each branch matches the sender by reference
 * and returns once handled, so only the first matching branch runs. Senders that match no branch
 * reach the base ProcessPropertyChanged. Selection changes at runtime are applied at once if the
 * ComboBox is loaded, or queued to run when the object opens.
 */
using System;

using System.Windows;

using System.Windows.Media;


using Kernel.Tag;

using Graphics.Objects.Properties;
using System.Collections.Generic;
using System.Windows.Controls;
using Kernel;

namespace Graphics.Objects
{
	public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
	{
		/// <summary>
		/// Assumes the host is a Grid; any other type throws InvalidCastException here. Callers
		/// take child 0 as the ComboBox.
		/// </summary>
		static UIElementCollection ChildrenOf(object host)
		{
			return ((Grid)host).Children;
		}

		void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Until the component exists there is nothing to update, so every notification is
			// dropped.
			if (_component == null)
				return;
			// These two property names are ignored whatever the sender is.
			if (e.PropertyName == "IsCommonPropertyEqual")
				return;
			if (e.PropertyName == "Error")
				return;
			if (sender == null)
				return;

			if (sender == comboItems)
			{
				SetChanged("CBItems");
				return;
			}

			if (sender == selectionChanged)
			{
				// Notifications raised while the expression is compiling do not mark the object
				// changed.
				if (!selectionChanged.IsCompiling)
					SetChanged("SelectionChanged");
				return;
			}

			if (sender == inputEnabled)
			{
				comboBox.IsEditable = inputEnabled.ExpressionBool;
				SetChanged("InputEnabled");
				return;
			}

			if (sender == esign)
			{
				SetChanged("Esign");
				return;
			}

			if (sender == selectedIndex)
			{
				// Outside runtime the change is only recorded. At runtime an unloaded ComboBox
				// cannot take the selection yet, so the work is deferred under a named on-open
				// action.
				if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					SetChanged("SelectedIndex");
				else if (comboBox.IsLoaded)
					ProcessSelectedIndexChanged();
				else
					AddOnOpenActionToExecute("ProcessSelectedIndexChanged", new System.Action(ProcessSelectedIndexChangedOnOpen));
				return;
			}

			// For selectedText, AcceptReservedWords and IsEnabled changes skip this branch and
			// fall through to the later checks.
			if (sender == selectedText
                && e.PropertyName != "AcceptReservedWords"
				&& e.PropertyName != "IsEnabled")
			{
				if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					SetChanged("SelectedText");
				else if (comboBox.IsLoaded)
					ProcessSelectedTextChanged();
				else
					AddOnOpenActionToExecute("ProcessSelectedTextChanged", new System.Action(ProcessSelectedTextChangedOnOpen));
				return;
			}

			if (sender == cornerRadius)
			{
				if (comboBox != null)
					UpdateComboBoxStyle();
				SetChanged("CornerRadius");
				return;
			}

			if (sender == foreground)
			{
				// When a ContentControlComponent is present, its Grid hosts the ComboBox instead
				// of Component.
				if (ContentControlComponent != null)
					((ComboBox)ChildrenOf(ContentControlComponent)[0]).Foreground = foreground.SelectedBrush;
				else
					((ComboBox)ChildrenOf(Component)[0]).Foreground = foreground.SelectedBrush;
				SetChanged("Foreground");
				return;
			}

			if (sender == foreground.Expression)
			{
				// A static expression, or a dynamic one whose brush comes out null, leaves the
				// colour as it is, but the change is still marked below.
				if (foreground.IsDynamic)
				{
					Brush brush = foreground.ConvertToBrush(true);
					if (brush != null)
					{
						if (ContentControlComponent != null)
							((ComboBox)ChildrenOf(ContentControlComponent)[0]).Foreground = brush;
						else
							((ComboBox)ChildrenOf(Component)[0]).Foreground = brush;
						foreground.DynamicChanged = true;
					}
				}
				SetChanged("Foreground.Expression");
				return;
			}

			if (sender == background)
			{
				if (ContentControlComponent != null)
				{
					ApplyItemBackground(ChildrenOf(ContentControlComponent)[0] as ComboBox, background.SelectedBrush);
					// The refresh is queued on the dispatcher, so it runs after this handler
					// returns, and only if a dispatcher object exists.
					DispatcherObject?.InvokeAsync(new System.Action(RefreshContentBackground));
				}
				else
				{
					ApplyItemBackground(ChildrenOf(Component)[0] as ComboBox, background.SelectedBrush);
					DispatcherObject?.InvokeAsync(new System.Action(RefreshComponentBackground));
				}
				SetChanged("Background");
				return;
			}

			if (sender == background.Expression)
			{
				if (background.IsDynamic)
				{
					Brush brush = background.ConvertToBrush(true);
					if (brush != null)
					{
						if (ContentControlComponent != null)
						{
							ApplyItemBackground(ChildrenOf(ContentControlComponent)[0] as ComboBox, brush);
							DispatcherObject?.InvokeAsync(new System.Action(RefreshContentDynamicBackground));
						}
						else
						{
							ApplyItemBackground(ChildrenOf(Component)[0] as ComboBox, brush);
							DispatcherObject?.InvokeAsync(new System.Action(RefreshComponentDynamicBackground));
						}
						background.DynamicChanged = true;
					}
				}
				SetChanged("Background.Expression");
				return;
			}

			if (sender == highlightItem)
			{
				SetChanged("HighlightItem");
				return;
			}

			if (sender == highlightItem.Expression)
			{
				if (highlightItem.IsDynamic)
				{
					Brush brush = highlightItem.ConvertToBrush(true);
					if (brush != null)
					{
						// ResourceDictionary.Add throws on an existing key, so any earlier
						// highlight brush is removed first.
						if (comboBox.Resources.Contains(SystemColors.WindowBrushKey))
							comboBox.Resources.Remove(SystemColors.WindowBrushKey);
						comboBox.Resources.Add(SystemColors.WindowBrushKey, brush);
						highlightItem.DynamicChanged = true;
					}
				}
				SetChanged("HighlightItem.Expression");
				return;
			}

			// Changes raised by the item texts themselves are swallowed here and never reach the
			// base handler.
			GText gText = sender as GText;
			if (gText != null && comboItems.Contains(gText))
				return;

			bool itemsChanged = false;
			if (sender == itemsList)
			{
				// Only these itemsList properties count as an item change; other itemsList
				// notifications go to the base handler.
				switch (e.PropertyName)
				{
					case "Font":
					case "Items":
					case "Font.Bold":
					case "Font.Size":
					case "Font.Family":
					case "Font.Italic":
					case "SelectedIndexVertical":
					case "SelectedIndexHorizontal":
						itemsChanged = true;
						break;
				}
			}

			if (itemsChanged)
			{
				SetChanged("ItemsList");
				itemsList.UpdateTextExpression();
				return;
			}

			if (sender == numberOfDecimals)
			{
				SetChanged("NumberOfDecimals");
				return;
			}

			base.ProcessPropertyChanged(sender, e);
		}
	}

}
