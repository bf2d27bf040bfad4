/*
 * Moves the user to a recipe element named by an editor reference: Highlight reads the reference's
 * Info string and then focuses a trigger tag picker, selects a matching tag row, passes smart
 * items on to a static highlight delegate, or selects a grid line by index. When a picker's text
 * does not yet match its tag, focusing waits for the picker's next NameTag change, and
 * TagPicker_PropertyChanged handles it once. The static delegates HighlightSmartItemToColor and
 * SelectSmartItemEvent are shared by all instances, and their register helpers keep a handler from
 * being added twice. PushStackEvent uses the same delegates to reselect the item that an undo/redo
 * step changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using Kernel;
using Editors;
using Editors.Controls;
using Memento;
using RecipeEditor.Mementos;
using WPFHelpers.Utils;
using System.ComponentModel;
using Kernel.Messages;
using System.Threading;
using System.Windows.Threading;
using System.Timers;

namespace RecipeEditor
{
	/// <summary>
	/// Interaction logic for RecipeView.xaml
	/// </summary>
	public partial class RecipeView : ScrollViewer, IView, ISelectable
	{
		public event EventHandler Saved
		{
			add
			{
				// Compare-and-swap loop: if another thread replaced savedHandler between the read
				// and the swap, CompareExchange returns that newer value and the combine is
				// retried on it, so concurrent subscriptions are not lost.
				EventHandler eventHandler, eventHandler2 = savedHandler;
				do
				{
					eventHandler = eventHandler2;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
					eventHandler2 = Interlocked.CompareExchange<EventHandler>(ref savedHandler, value2, eventHandler);
				}
				while ((object)eventHandler2 != eventHandler);
			}
			remove
			{
				EventHandler eventHandler, eventHandler2 = savedHandler;
				do
				{
					eventHandler = eventHandler2;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
					eventHandler2 = Interlocked.CompareExchange<EventHandler>(ref savedHandler, value2, eventHandler);
				}
				while ((object)eventHandler2 != eventHandler);
			}
		}

		public event EventHandler Loaded
		{
			add
			{
			}
			remove
			{
			}
		}

		public EditorReference LateHighlight
		{
			get
			{
				return editorRefIC;
			}
			set
			{
				editorRefIC = value;
			}
		}

		private void PushStackEvent(RecipeMemento a)
		{
			// TypeIndex 0 selects the tag grid row recorded in a tag memento, and 1 sends one
			// smart-item index to the highlight, select and grid-update calls; other type indexes
			// and memento types do nothing.
			if (settings.TypeIndex == 0)
			{
				if (a is RecipeEditingTagMemento)
				{
					dgTags.SelectedIndex = ((RecipeEditingTagMemento)a).ItemIndex;
				}
			}
			else if (settings.TypeIndex == 1)
			{
				if (a is RecipeSmartItemMemento)
				{
					int itemIndex = ((RecipeSmartItemMemento)a).ItemIndex;
					OnHighlightSmartItem(new RecipeEditorReference("UndoRedo", itemIndex));
					OnSelectSmartItem(itemIndex);
					OnUpdateRecipeDatagrid(itemIndex);
				}
			}
		}

		public void Highlight(EditorReference reference)
		{
			RecipeEditorReference recipeReference = reference as RecipeEditorReference;
			if (recipeReference == null)
			{
				return;
			}
			// Clears the grid selection first, so an earlier row does not stay selected when the
			// target is a picker or a smart item.
			dgTags.SelectedIndex = -1;
			if (recipeReference.Info == "TriggerSave")
			{
				// The picker text and the tag name differ, so focusing waits until the handler
				// sees a NameTag change.
				if (tpTriggerSave.TPNameTag != tpTriggerSave.GetTextObj().Valor)
				{
					tpTriggerSave.RegisterOnPropertyChanged(TagPicker_PropertyChanged);
				}
				else
				{
					// If focusing fails, a layout pass is forced and focus is requested again; the
					// result of the second attempt is not checked.
					if (!tpTriggerSave.GetFocus())
					{
						tpTriggerSave.UpdateLayout();
						tpTriggerSave.GetFocus();
					}
					tpTriggerSave.SelectAllText();
				}
			}
			else if (recipeReference.Info == "TriggerLoad")
			{
				if (tpTriggerLoad.TPNameTag != tpTriggerLoad.GetTextObj().Valor)
				{
					tpTriggerLoad.RegisterOnPropertyChanged(TagPicker_PropertyChanged);
				}
				else
				{
					if (!tpTriggerLoad.GetFocus())
					{
						tpTriggerLoad.UpdateLayout();
						tpTriggerLoad.GetFocus();
					}
					tpTriggerLoad.SelectAllText();
				}
			}
			else if (recipeReference.Info == "RcpItem")
			{
				// The first row whose TagName equals the reference info is selected; SelectedIndex
				// then gives that row's position for scrolling.
				foreach (RcpItem rcpItem in dgTags.Items)
				{
					if (rcpItem.TagName == recipeReference.GetReferenceInfo())
					{
						dgTags.SelectedItem = rcpItem;
						dgTags.ScrollIntoView(dgTags.Items[dgTags.SelectedIndex]);
						dgTags.Focus();
						break;
					}
				}
			}
			else if (recipeReference.Info == "SmartItem")
			{
				// When a highlighter is registered and isDocProps is false, it handles the
				// reference alone; otherwise the smart properties are opened first and the
				// reference is kept in Events.LateHighlight.
				if (HighlightSmartItemToColor != null && !isDocProps)
				{
					HighlightSmartItemToColor(recipeReference);
					return;
				}
				if (SelectSmartPropertiesEvent != null)
				{
					SelectSmartPropertiesEvent(Settings.SmartConfig);
					isDocProps = false;
				}
				Events.LateHighlight = recipeReference;
			}
			else
			{
				// Line is used as the row index; for example, Line -1 clears the selection and
				// skips the scroll, and the second check also covers an index the grid did not
				// accept.
				dgTags.SelectedIndex = recipeReference.Line;
				if (recipeReference.Line > -1 && dgTags.SelectedIndex > -1)
				{
					dgTags.ScrollIntoView(dgTags.Items[dgTags.SelectedIndex]);
				}
			}
		}

		private void TagPicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TagPicker tagPicker = sender as TagPicker;
			// Other property changes are ignored, so the handler stays attached until NameTag
			// changes.
			if (tagPicker == null || e.PropertyName != "NameTag")
			{
				return;
			}
			if (!tagPicker.GetFocus())
			{
				tagPicker.UpdateLayout();
				tagPicker.GetFocus();
			}
			tagPicker.SelectAllText();
			// Detaching here means each deferred Highlight request focuses the picker only once.
			tagPicker.UnregisterOnPropertyChanged(TagPicker_PropertyChanged);
		}

		public static void OnHighlightSmartItem(EditorReference reference)
		{
			if (HighlightSmartItemToColor != null)
			{
				HighlightSmartItemToColor(reference);
			}
		}

		public static void RegisterHighlightSmartItemEvent(HighlightSmartItem handler)
		{
			// Any existing registration of the same method is removed first, so repeated
			// registration leaves one copy.
			if (HighlightSmartItemToColor != null)
			{
				UnregisterHighlightSmartItemEvent(handler);
			}
			HighlightSmartItemToColor += handler;
		}

		public static void UnregisterHighlightSmartItemEvent(HighlightSmartItem handler)
		{
			if (HighlightSmartItemToColor == null)
			{
				return;
			}
			Delegate[] array = HighlightSmartItemToColor.GetInvocationList();
			for (int i = 0; i < array.Length; i++)
			{
				// Matching compares the method only; the removal passes the given delegate, which
				// Delegate.Remove matches by both target and method.
				if (array[i].Method == handler.Method)
				{
					HighlightSmartItemToColor -= handler;
				}
			}
		}

		public static void OnSelectSmartItem(int index)
		{
			if (SelectSmartItemEvent != null)
			{
				SelectSmartItemEvent(index);
			}
		}

		public static void RegisterSelectSmartItemEvent(SelectSmartItem handler)
		{
			if (SelectSmartItemEvent != null)
			{
				UnregisterSelectSmartItemEvent(handler);
			}
			SelectSmartItemEvent += handler;
		}

		public static void UnregisterSelectSmartItemEvent(SelectSmartItem handler)
		{
			if (SelectSmartItemEvent == null)
			{
				return;
			}
			Delegate[] array = SelectSmartItemEvent.GetInvocationList();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Method == handler.Method)
				{
					SelectSmartItemEvent -= handler;
				}
			}
		}

		public void OnSelected()
		{
			if (selectedHandler != null)
			{
				// The document property object from getPropertyForDoc is passed as the sender,
				// with null event args.
				selectedHandler(getPropertyForDoc(), null);
			}
		}
	}
}
