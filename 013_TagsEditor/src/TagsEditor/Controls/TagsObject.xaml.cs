using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TagsEditor.Commands;
using WPFHelpers.Controls;
using MessageBox = WPFHelpers.MessageBox;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for TagsObject.xaml
    /// </summary>
    public partial class TagsObject : UserControl, IDisposable
    {
        private Dictionary<string, string> tagValues;
        private HashSet<MenuItem> menuItems;
        private DataGridRow currentRow;
        private bool dynamicTagsEnabled;
        private ListCollectionView tagsView;
        private bool isDisposed;

        public event UndoRedoPasteHandler UndoRedoPasteEvent;
        public delegate void UndoRedoPasteHandler(ObservableCollection<ExtendedTag> data, int startIndex, 
            int endIndex, ObservableCollection<ExtendedTag> lastPastedData, int selectedIndex);

        public void RegisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            // With no subscribers there is nothing to replace, so the handler is added directly. A
            // null handler is ignored by += in this case.
            if (UndoRedoPasteEvent == null)
            {
                UndoRedoPasteEvent += handler;
                return;
            }

            // Removing every entry with the same method first leaves at most one subscription per
            // method. The handler must not be null here, because its Method is read during the
            // comparison.
            UnregisterUndoRedoPaste(handler);

            UndoRedoPasteEvent += handler;
        }

        public void UnregisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            if (UndoRedoPasteEvent != null)
            {
                // The invocation list is a separate array, so removing entries with -= inside the
                // loop does not change what is being iterated.
                var handlers = UndoRedoPasteEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var currHandler = handlers[i];
                    // Only Method is compared, not Target, so a handler of the same method on
                    // another object instance is removed as well.
                    if (currHandler.Method == handler.Method)
                        UndoRedoPasteEvent -= (UndoRedoPasteHandler) currHandler;
                }
            }
        }


        //холд сселекшан промяна
        public event DataGridSelectionChangedHandler DataGridSelectionChangedEvent;
        public delegate void DataGridSelectionChangedHandler();

        /// <summary>
        /// Same replace-by-method rule as RegisterUndoRedoPaste: re-registering from the same
        /// method swaps the old subscription out.
        /// </summary>
        public void RegisterDataGridSelectionChanged(DataGridSelectionChangedHandler handler)
        {
            if (DataGridSelectionChangedEvent == null)
            {
                DataGridSelectionChangedEvent += handler;
                return;
            }
            UnregisterDataGridSelectionChanged(handler);

            DataGridSelectionChangedEvent += handler;
        }

        public void UnregisterDataGridSelectionChanged(DataGridSelectionChangedHandler handler)
        {
            if (DataGridSelectionChangedEvent != null)
            {
                var handlers = DataGridSelectionChangedEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var currHandler = handlers[i];
                    if (currHandler.Method == handler.Method)
                        DataGridSelectionChangedEvent -= (DataGridSelectionChangedHandler) currHandler;
                }
            }
        }

        //холд сселекшан промяна

        public event PasteNewTagHandler PasteNewTagEvent;
        public delegate void PasteNewTagHandler();

        /// <summary>
        /// Same replace-by-method rule as RegisterUndoRedoPaste.
        /// </summary>
        public void RegisterPasteNewTag(PasteNewTagHandler handler)
        {
            if (PasteNewTagEvent == null)
            {
                PasteNewTagEvent += handler;
                return;
            }
            UnregisterPasteNewTag(handler);

            PasteNewTagEvent += handler;
        }

        public void UnregisterPasteNewTag(PasteNewTagHandler handler)
        {
            if (PasteNewTagEvent != null)
            {
                var handlers = PasteNewTagEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var currHandler = handlers[i];
                    if (currHandler.Method == handler.Method)
                        PasteNewTagEvent -= (PasteNewTagHandler)currHandler;
                }
            }
        }

        //холд пейст нев таг


        public event InsertTagHandler InsertTagEvent;
        public delegate void InsertTagHandler();

        /// <summary>
        /// Same replace-by-method rule as RegisterUndoRedoPaste.
        /// </summary>
        public void RegisterInsertTag(InsertTagHandler handler)
        {
            if (InsertTagEvent == null)
            {
                InsertTagEvent += handler;
                return;
            }
            UnregisterInsertTag(handler);

            InsertTagEvent += handler;
        }

        public void UnregisterInsertTag(InsertTagHandler handler)
        {
            if (InsertTagEvent != null)
            {
                var handlers = InsertTagEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++)
                {
                    var currHandler = handlers[i];
                    if (currHandler.Method == handler.Method)
                        InsertTagEvent -= (InsertTagHandler)currHandler;
                }
            }
        }

        internal static TagsObject Current;
    }
}
