/*
 * Locates tag wrappers in the view's index lists, exposes the tag list's selected index, tears the
 * view down on dispose, and routes a button click either to the tag list or to the alarm view.
 * GetItemIndex chooses its lookup list by whether the wrapper is cloned. Dispose(bool) detaches
 * this view's handlers from outside sources, from its property objects and from each loaded
 * wrapper, then disposes and nulls owned fields and sets isDisposed. SyncAlarmViewSelection
 * derives a tag name from the selected property, then either focuses the matching tag or selects
 * that name in the alarm view.
 */
using Editors;
using Editors.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using WPFHelpers.DataVirtualization;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{
		#region Ricerca su tutti gli oggetti del tag array

		/// <summary>
		/// Restituisce l'indice di un tag wrapper all'interno del documento virtualizingcollection.
		/// </summary>
		public int GetItemIndex(TagWrapper item)
		{
			// Cloned wrappers are matched in indexTagWrappers through a fresh IndexTagWrapper, so
			// the match rests on IndexTagWrapper equality, not reference; other wrappers are
			// matched in selectedItems by their raw tag object.
			int i = 0;
			if (item.IsCloned)
			{
				i = indexTagWrappers.IndexOf(new IndexTagWrapper(item));
			}
			else
			{
				i = selectedItems.IndexOf(item.GetTagObjectRaw());
			}
			return i;
		}


		#endregion


		#region Virtualizzazione e Undo/Redo

		/// <summary>
		/// Reads and writes go straight to TagList.SelectedIndex, so setting it triggers whatever
		/// selection handling the tag list runs.
		/// </summary>
		public int GetSelectedIndex()
		{
			return TagList.SelectedIndex;
		}

		public void SetSelectedIndex(int newIndex)
		{
			TagList.SelectedIndex = newIndex;
		}

		#endregion

		#region Dispose

		protected virtual void Dispose(bool disposing)
		{
			// Makes repeated calls harmless: only the first call does any teardown.
			if (isDisposed)
				return;

			// Managed teardown happens only when disposing is true; with false, only the flag is
			// set.
			if (disposing)
			{
				// Handlers are detached before owned objects are disposed and nulled, so no
				// callback reaches this view once its fields are gone.
				Kernel.Tag.TagManager.UnregisterOnTagManagerReloaded(OnTagManagerReloaded);
				TagsGrid.UnregisterUpdateView(TagsGridUpdateView);
				AbstractEditor.UnregisterUpdatedTagsDocument(OnUpdateMetaClient);
				TagsGrid.UnregisterInsertNewTag(TagsGrid_InsertNewTag);
				Editors.Controls.TagViewer.UnregisterUpdateView(TagViewerUpdateView);
				ViewUpdater.UnregisterUpdateView(TagsGridUpdateView);
				NewTag.UnregisterCanSaveNewTag(ConfirmDiscardChanges);
				NewTag.UnregisterUpdateNewTag(NavigateToPath);

				TagWrapper.SelectTagType -= OnTagSelected;

				this.PreviewKeyDown -= TagList_PreviewKeyDown;
				this.PreviewMouseDown -= OnTagListPreviewMouseDown;
				this.PreviewMouseRightButtonDown -= OnTagListPreviewRightButtonDown;

				// Each property object is unsubscribed, disposed and nulled in that order;
				// docProperty has only its PropertyChanged handler to remove.
				if (currentProperty != null)
				{
					currentProperty.UnregisterOnPropertyChanged(TPropertyChanged);
					currentProperty.UnregisterOnPropertyChanging(OnTagPropertyChanging);
					currentProperty.UnregisterOnUpdateProperty(OnPropertyUpdated);
					currentProperty.Dispose();
					currentProperty = null;
				}

				if (alarmProperty != null)
				{
					alarmProperty.UnregisterOnPropertyChanged(TPropertyChanged);
					alarmProperty.UnregisterOnPropertyChanging(OnTagPropertyChanging);
					alarmProperty.UnregisterOnUpdateProperty(OnPropertyUpdated);
					alarmProperty.Dispose();
					alarmProperty = null;
				}

				if (docProperty != null)
				{
                    docProperty.UnregisterOnPropertyChanged(TPropertyChanged);
                    docProperty.Dispose();
					docProperty = null;
				}

				if (undoRedoHistory != null)
				{
					undoRedoHistory.Clear();
					undoRedoHistory = null;
				}

				if (document != null)
				{
					document.Dispose();
					document = null;
				}

				if (tagNames != null)
				{
					tagNames.Clear();
					tagNames = null;
				}

				// AlarmView is disposed but stays referenced, unlike TagList, which is nulled at
				// the end.
				if (AlarmView != null)
				{
					AlarmView.UnregisterUndoRedoPaste(ToggleCompoundUndo);
					AlarmView.Dispose();
				}

				if (TagList != null)
				{
					// Every index up to Count is visited, and null slots are skipped, so only
					// wrappers actually present lose their three handlers, including GetItemIndex.
					VirtualizingCollection<TagWrapper> collection = TagList.GetVirtualizingCollection();
					if (collection != null)
					{
						for (int index = 0; index < collection.Count; index++)
						{
							DataWrapper<TagWrapper> wrapper = collection.ElementAtOrDefault(index);
							if (wrapper != null)
							{
								wrapper.Data.UnregisterOnCloneTag(UpdateTagIndex);
								wrapper.Data.UnregisterGetItemIndex(GetItemIndex);
								wrapper.Data.UnregisterOnPropertyChanged(TagPropertyChanged);
							}
						}
					}

					TagList.UnregisterPasteNewTag(PasteTags);
					TagList.UnregisterInsertTag(InsertTag);
					TagList.UnregisterDataGridSelectionChanged(RefreshSelection);
					TagList.UnregisterUndoRedoPaste(ToggleCompoundUndo);
					TagList.Dispose();
				}

				// Both lookup lists used by GetItemIndex are cleared and nulled only after the
				// wrappers stop calling it.
				if (indexTagWrappers != null)
				{
					indexTagWrappers.Clear();
					indexTagWrappers = null;
				}

				if (selectedItems != null)
				{
					selectedItems.Clear();
					selectedItems = null;
				}

				TagList = null;
			}

			isDisposed = true;
		}
		#endregion

		#region Gestione tasto "tag" (sotto alla selezione della tag list)

		void SyncAlarmViewSelection(object sender, RoutedEventArgs e)
		{
			string tag = null;

			// The sender must be a FrameworkElement; a Name of "btTag" selects the tag-list
			// branch, and any other name selects the alarm-view branch.
			bool event_from_tag_button = ((FrameworkElement)sender).Name == "btTag";
			// A name is only derived for these property kinds; TPropertyTag uses its TagName text,
			// and a members-based property uses its SelectedMember only when that member is a
			// TPropertyTag.
			if (SelectedTProperty is TPropertyTag || SelectedTProperty is ITPropertyWithMembers || SelectedTProperty is TPropertySampleTag)
			{
				if (SelectedTProperty is TPropertyTag)
				{
					//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
					tag = ((TPropertyTag)SelectedTProperty).TagName.Text;
				}
				else if (SelectedTProperty is ITPropertyWithMembers)
				{
					//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
					TPropertyTag tt = ((ITPropertyWithMembers)SelectedTProperty).SelectedMember as TPropertyTag;
					tag = tt == null ? null : tt.TagName.Text;
				}

				// Example: a members-based property whose SelectedMember is not a TPropertyTag
				// leaves tag null, so it reaches this chain and may take an alarm settings name
				// from the array, manager or sample type it matches.
				if (tag == null)
				{
					if (SelectedTProperty is TPropertyTagArray1Dim)
					{
						//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
						TPropertyTagArray1Dim ta = (TPropertyTagArray1Dim)SelectedTProperty;
						tag = ta.GetAlarmsSettingsName();
					}
					else if (SelectedTProperty is TPropertyTagArray2Dim)
					{
						//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
						TPropertyTagArray2Dim ta = (TPropertyTagArray2Dim)SelectedTProperty;
						tag = ta.GetAlarmsSettingsName();
					}
					else if (SelectedTProperty is TPropertyTagArray3Dim)
					{
						//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
						TPropertyTagArray3Dim ta = (TPropertyTagArray3Dim)SelectedTProperty;
						tag = ta.GetAlarmsSettingsName();
					}
					else if (SelectedTProperty is TPropertyTagManager)
					{
						//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
						TPropertyTagManager tt = (TPropertyTagManager)SelectedTProperty;
						tag = tt.GetAlarmsSettingsName();
					}
					else if (SelectedTProperty is TPropertySampleTag)
					{
						//recupero il tag selezionato che puo' essere un TPropertyTag, TPropertyTagArray1dim, TPropertyTagManager
						TPropertySampleTag tt = (TPropertySampleTag)SelectedTProperty;
						tag = tt.GetAlarmsSettingsName();
					}
					else
					{
						tag = null;
					}
				}
			}
			// SelectView always runs first with the flag; the alarm-view branch then passes tag
			// even when it is still null.
			SelectView(event_from_tag_button);
			if (event_from_tag_button)
			{
				FocusMatchingTag();
			}
			else
			{
				AlarmView.SelectItem(tag);
			}
		}

		#endregion


	}
}
