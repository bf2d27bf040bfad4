using Graphics.Objects;
using System.Collections.Generic;

namespace TagViewerBinding
{
    internal class TagViewerRowList:ObservableCollectionEx<MultiTagViewerRow>, System.ComponentModel.ITypedList
    {

        #region TypedList
        #region fields+ctors
        System.Collections.Generic.IList<MultiTagViewerItem> _TagMapping;
        public TagViewerRowList(IList<MultiTagViewerItem>tagmap) {
            _TagMapping = tagmap;
        }
                #region implements ITypedList

            /// <summary>
            /// returns "itemProperties" for a wildly sized set of properties composed as PropertyDescriptor[] 
            /// </summary>
            public System.ComponentModel.PropertyDescriptorCollection GetItemProperties(System.ComponentModel.PropertyDescriptor[] listProp)
            {
                System.ComponentModel.PropertyDescriptor[] propDescs;
                // The exception is thrown only when a property path is requested and no mapping
                // exists.
                if (listProp != null && listProp.Length != 0)
                {
                if (_TagMapping == null)
                    throw new System.NotImplementedException("Relations not implemented");
                }
                propDescs = new System.ComponentModel.PropertyDescriptor[_TagMapping.Count];
                for (var g = 0; g < _TagMapping.Count; g++)
                {
                   // Each column is named after the tag's InternalPath in brackets, so a path a.b
                   // becomes the column "[a.b]". There is one column per mapped tag, in mapping
                   // order.
                   propDescs[g] = new RowProperties.RowValueDescriptor(string.Format("[{0}]", _TagMapping[g].InternalPath));
                }
                // The true flag makes the returned collection read-only, so callers cannot add or
                // remove columns through it.
                return new System.ComponentModel.PropertyDescriptorCollection(propDescs, true);
            }

            public string GetListName(System.ComponentModel.PropertyDescriptor[] listAccessors) { return "Tale"; }
                #endregion implements ITypedList
        #endregion fields+ctors
        #endregion TypedList
        public void Add(Kernel.Tag.ITypeString oTag, int startRow)
        {
            // Each new row's index is offset by the rows already present, so with 3 rows and
            // startRow 10 the new row gets index 13.
            base.Add(new MultiTagViewerRow(_TagMapping,oTag,this.Count+startRow));
        }
        public void Add(Kernel.Tag.ITypeString oTag, int[]index,int startRow)
        {

            base.Add(new MultiTagViewerRow(_TagMapping,oTag,this.Count+startRow,index));

        }
        public void Add(Kernel.Tag.ITagProperty[]properties,int startRow)
        {
            base.Add(new MultiTagViewerRow(_TagMapping,properties,this.Count+startRow));
        }
        public void ClearRows()
        {
            // The enumerator is disposed by the using block even if unhooking a listener throws.
            System.Collections.Generic.IEnumerator<MultiTagViewerRow> oRowEnum=null;
            MultiTagViewerRow oEnu=null;
            System.Collections.Generic.KeyValuePair<System.Guid, MultiTagViewerRowItemWrapper> oEnum=default;
            oRowEnum=this.GetEnumerator();
            using (oRowEnum)
            {
                while(oRowEnum.MoveNext())
                {
                    oEnu=oRowEnum.Current;
                    // Null entries are skipped, which covers rows already nulled by Dispose.
                    if (oEnu == null)
                        continue;
                    oEnu.Reset();
                    // A row enumerates Guid-keyed wrappers. Each wrapper's change listener is
                    // detached before the rows are cleared, so no cell keeps firing into a
                    // discarded row.
                    while(oEnu.MoveNext())
                    {
                        oEnum=oEnu.Current;
                            oEnum.Value.unhookOnPropertyChanged();
                    }
                }
            }
            this.Clear();
        }
            #region dispose
            #region fields
        bool disposed = false;
            #endregion fields

            /// <summary>
            /// Dispose pattern here is built in such a way that 
            /// a MultiTagViewer will not release its resources
            /// until the MTCC has initiated a Dispose command
            /// this is done to prevent the MTCC Dispose method exposed 
            /// to the MTCV parentcontrol ContentPresenter from killing the items within the MTVY
            /// 
            /// Other Dispose patterns would prevent the MTVY from showing any type of item previously loaded unless
            /// the MTCV is cleared
            /// </summary>
            public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
            protected virtual void Dispose(bool disposing)
            {
                // Repeated Dispose calls do nothing after the first.
                if (disposed) return;
                if (disposing)
                {
                    // The shared tag mapping is disposed and emptied before the rows. After this,
                    // GetItemProperties no longer has a mapping to build columns from.
                    if (_TagMapping != null)
                    {//dispose on MultiTagViewerItem disposes the cell item
                        for (var r = 0; r < _TagMapping.Count; r++)
                        {
                                _TagMapping[r].Dispose();
                                _TagMapping[r]=null;
                        }
                        _TagMapping.Clear();
                        _TagMapping=null;
                    }
                    //Dispose on MultitagViewerRows disposes each cell in the table
                    for (var t= 0; t < this.Count; t++)
                    {
                            this[t].Dispose();
                            // Slots are nulled rather than removed so the index loop keeps its
                            // bounds. ClearRows then empties the collection.
                            this[t]=null;
                    }
                    this.ClearRows();
                }
                disposed = true;
            }
            #endregion dispose
       }
}
