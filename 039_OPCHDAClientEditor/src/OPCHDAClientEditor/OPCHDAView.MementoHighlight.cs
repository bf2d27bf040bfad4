/*
 * Records undo steps and moves focus or selection for the OPCHDA editor view.
 * PushOPCHDAListMemento reads the value of one named property from an item wrapper and locates the
 * item's row and index in the list. It then packs these, with the start and end time indexes kept
 * in STIndex and ETIndex, into a ListBoxMemento and passes it to PushOPCHDAMemento. Highlight
 * resolves an editor reference either to a control to focus or to a list entry to select.
 * LateHighlight only stores a reference in the editorReference field.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Messages;
using OPCHDAClientEditor.Controls;
using WPFHelpers.Controls;
using Memento;
using WPFHelpers.DataVirtualization;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// Editor View for the OPCHDA client editor.
    /// </summary>
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region ...Methods...
        /// <summary>
        /// Pushes an undo memento that holds the current value of the given
        /// property of an item wrapper in the list.
        /// </summary>
        /// <param name="itemWrapper">item wrapper whose property changed</param>
        /// <param name="propertyName">name of the changed property</param>
		public void PushOPCHDAListMemento(OPCHDAItemWrapper itemWrapper, string propertyName)
		{
			// Position of OPCHDAList among ItemSources; it is stored in the memento as its row.
			int row = ItemSources.IndexOf(OPCHDAList);
			int col2 = 0;

			// Stays the empty string if propertyName is null or matches none of the names below,
			// and is recorded that way.
			object transitionValue = "";

			// On a StartTime change, STIndex and ETIndex keep the values stored by an earlier call
			// instead of being refreshed from this wrapper.
			if (propertyName != "StartTime")
			{
				STIndex = itemWrapper.StartTimeIndex;
				ETIndex = itemWrapper.EndTimeIndex;
			}

			if (propertyName != null)
			{
				// Branches on length first, then on the first character where two names share a
				// length, then compares the full name. For example, "Sync" has length 4 and starts
				// with 'S', so its value is read from the Sync property.
				switch(propertyName.Length)
				{
					case 3:
						if (propertyName == "Tag")
						{
							transitionValue = itemWrapper.Tag;
						}
						break;

					case 4:
						switch (propertyName[0])
						{
							case 'I':
								if (propertyName == "Item")
								{
									transitionValue = itemWrapper.Item;
								}
								break;

							case 'S':
								if (propertyName == "Sync")
								{
									transitionValue = itemWrapper.Sync;
								}
								break;
						}
						break;

					case 6:
						if (propertyName == "Bounds")
						{
							transitionValue = itemWrapper.Bounds;
						}
						break;

					case 7:
						if (propertyName == "EndTime")
						{
							transitionValue = itemWrapper.EndTime;
						}
						break;

					case 8:
						if (propertyName == "ItemType")
						{
							transitionValue = itemWrapper.ItemType;
						}
						break;

					case 9:
						switch (propertyName[0])
						{
							case 'N':
								if (propertyName == "NumValues")
								{
									transitionValue = itemWrapper.NumValues;
								}
								break;

							case 'S':
								if (propertyName == "StartTime")
								{
									transitionValue = itemWrapper.StartTime;
								}
								break;
						}
						break;

					case 11:
						if (propertyName == "EndTimeDate")
						{
							transitionValue = itemWrapper.EndTimeDate;
						}
						break;

					case 12:
						if (propertyName == "EndTimeIndex")
						{
							transitionValue = itemWrapper.EndTimeIndex;
						}
						break;

					case 13:
						if (propertyName == "StartTimeDate")
						{
							transitionValue = itemWrapper.StartTimeDate;
						}
						break;

					case 14:
						if (propertyName == "StartTimeIndex")
						{
							transitionValue = itemWrapper.StartTimeIndex;
						}
						break;

					case 16:
						if (propertyName == "ResampleInterval")
						{
							transitionValue = itemWrapper.ResampleInterval;
						}
						break;
				}
			}

			// col2 becomes the wrapper Index of the selected entry that holds this item; it stays
			// 0 if the item is not among the selected items.
			foreach (DataWrapper<OPCHDAItemWrapper> data in OPCHDAList.SelectedItems)
			{
				if (data.Data == itemWrapper)
				{
					col2 = data.Index;
					break;
				}
			}

			ListBoxMemento memento = new ListBoxMemento(row, col2, propertyName, transitionValue, STIndex, ETIndex, this);
            PushOPCHDAMemento(memento);
        }

        /// <summary>
        /// Moves the focus or the list selection to what the given reference points to.
        /// </summary>
        /// <param name="reference">reference to highlight</param>
        public void Highlight(EditorReference reference)
        {
            int index = -1;
            // Any other kind of reference leaves index at -1, so nothing is selected.
            if (reference is OPCHDAEditorReference)
            {
                // "Enable" moves keyboard focus into the content of BControl and then to its tag
                // expression.
                if (reference.GetReferenceInfo() == "Enable")
                {
                    FocusManager.SetFocusedElement(this, BControl.expContent());
                    BControl.FocusTagExpression();
                }
                else if (reference.GetReferenceInfo() == "Trigger")
                {
                    // "Trigger" focuses the trigger tag picker's text box and selects all of its
                    // text so typing replaces it.
                    m_oTagPickerTrigger.GetTextObj().Focus();
                    m_oTagPickerTrigger.GetTextObj().SelectAll();
                }
                else
                {
                    // The first match is on the Id of the item each allocator currently has
                    // selected, compared with the reference's OPCHDAId.
                    foreach (DataWrapper<OPCHDAItemWrapper> item in Items)
                    {
                        Guid id = ((IOPCHDAItem)item.Data.ItemAllocator.Selected).Id;
                        if (id.Equals(((OPCHDAEditorReference)reference).OPCHDAId))
                        {
                            index = Items.IndexOf(item);
                            break;
                        }
                    }

                    if (index <= -1)
                    {
                        int found = -1;
                        int position = 0;
                        // If no Id matches, entries are matched on Tag instead. There is no break,
                        // so the last match wins: if positions 1 and 3 both match, found ends as
                        // 3.
                        foreach (DataWrapper<OPCHDAItemWrapper> option in Items)
                        {
                            if (option.Data.Tag == ((OPCHDAEditorReference)reference).Tag)
                            {
                                found = position;
                            }

                            position++;
                        }

                        index = found;
                    }
                }
            }

            // With no match, the current list selection is left as it was.
            if (index > -1)
            {
                OPCHDAList.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Gets or sets the reference held in editorReference; the accessors do nothing else.
        /// </summary>
        public EditorReference LateHighlight
        {
            get { return editorReference; }
            set { editorReference = value; }
        }
        #endregion
    }
}
