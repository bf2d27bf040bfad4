/*
 * Holds the rows of a multi-tag viewer as an observable collection and describes them to data
 * binding through ITypedList, with one column per entry in a shared item list. Each Add overload
 * builds a row over that same list, numbered from the current count plus a caller-given offset.
 * UnhookAndClear detaches the rows' item wrappers from property-change handlers and then empties
 * the collection; Dispose disposes items and rows before calling it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Graphics.Objects;
using MultiTagViewerBindings;

using Kernel.Tag;

namespace Containers
{
    class TagViewerRowList : ObservableCollectionEx<MultiTagViewerRow>, ITypedList
    {
        /// <summary>
        /// Passed to every row created here; its order sets the column order reported to binding.
        /// </summary>
        private IList<MultiTagViewerItem> items;

        private bool disposed;

        public TagViewerRowList(IList<MultiTagViewerItem> items)
        {
            this.items = items;
        }

        #region ITypedList Members
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors != null && listAccessors.Length > 0 && this.items == null)
            {
                throw new NotImplementedException("Relations not implemented");
            }

            // One descriptor per item, in list order; items with paths a and b give columns named
            // "[a]" and "[b]".
            PropertyDescriptor[] length = new PropertyDescriptor[this.items.Count];

            for (int i = 0; i < length.Length; i++)
            {
                length[i] = new MultiTagRowItemDescriptor(string.Format("[{0}]", items[i].InternalPath));
            }

            return new PropertyDescriptorCollection(length, true);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return "Tale";
        }
        #endregion

        /// <summary>
        /// With three rows present and startRow 10, the new row is numbered 13.
        /// </summary>
        public void Add(ITypeString oTag, int startRow)
        {
            base.Add(new MultiTagViewerRow(this.items, oTag, this.Count + startRow, null));
        }

        public void Add(ITypeString oTag, int[] index, int startRow)
        {
            base.Add(new MultiTagViewerRow(this.items, oTag, this.Count + startRow, index));
        }

        public void Add(ITagProperty[] properties, int startRow)
        {
            base.Add(new MultiTagViewerRow(this.items, properties, this.Count + startRow));
        }

        public void UnhookAndClear()
        {
            foreach (MultiTagViewerRow row in this)
            {
                if (row == null)
                {
                    continue;
                }

                row.Reset();
                // Each row enumerates its Guid-keyed item wrappers; Reset first so every wrapper
                // is visited from the start.
                while (row.MoveNext())
                {
                    KeyValuePair<Guid, MultiTagViewerRowItemWrapper> entry = row.Current;
                    entry.Value.unhookOnPropertyChanged();
                }
            }
            this.Clear();
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeat calls do nothing. Items are disposed and removed from the
        /// list given to the constructor, so that caller's list is emptied too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.items != null)
                    {
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            this.items[i].Dispose();
                            this.items[i] = null;
                        }

                        this.items.Clear();

                        this.items = null;
                    }

                    for (int i = 0; i < this.Count; i++)
                    {
                        this[i].Dispose();
                        // Disposed rows are replaced with null, which UnhookAndClear then skips.
                        this[i] = null;
                    }

                    this.UnhookAndClear();
                }
                disposed = true;
            }
        }
        #endregion
    }
}
