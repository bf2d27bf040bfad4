/*
 * Shows a multi-selection of graphic objects to a property editor. It finds the parent document of
 * the selection, builds the property wrapper list the first time it is asked for, shows a
 * pre-cached screen list for group screens, and raises change notifications. GetObjectsParentName
 * fills the cached parentName field from the first selected item, and GetObjectsParentDocument
 * only returns a document once that field is filled, so the name must be requested first. Many
 * interface members here are empty or return fixed values, so the selection has no part in engine
 * subscription, logic units or help lookup. Notifications use two handler fields that are updated
 * without locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Graphics.Objects.Properties;

using Editors;

using Memento;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, Editors.IHelpIndex, IDisposable, Kernel.Helpers.ICommonObject
    {
        
        /// <summary>
        /// Returns the current item, not the selection, to callers that work through the common
        /// object interface.
        /// </summary>
        public object CommonObject
        {
            get
            {
                return CurrentItem;
            }
        }
        
        
        
        /// <summary>
        /// Once parentName is non-empty, later calls return it without looking at the selection
        /// again. Only the first selected item is used, and the name stays empty when nothing is
        /// selected or when that item's ParentSecurity is not a GDocument.
        /// </summary>
        public string GetObjectsParentName()
        {
            if (string.IsNullOrEmpty(parentName))
            {
                if (selectedItems.Count > 0)
                {
                    GDocument parent = ((IGraphicObject)selectedItems[0]).ParentSecurity as GDocument;
                    
                    if (parent != null)
                    {
                        parentName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(parent.Path, parent.Editor.Path, parent.Editor.Extention);
                    }
                }
            }
            
            return parentName;
        }
        
        public GDocument GetObjectsParentDocument()
        {
            // An empty parentName gives null even when items are selected, so a caller gets a
            // document only after GetObjectsParentName has succeeded.
            if (string.IsNullOrEmpty(parentName))
            {
                return null;
            }
            else
            {
                if (selectedItems.Count > 0)
                {
                    // Uses the same first item, and the same ParentSecurity cast, as the one used
                    // to build the cached name.
                    return ((IGraphicObject)selectedItems[0]).ParentSecurity as GDocument;
                }
                
                return null;
            }
        }
        
        public bool ForceUpdate
        {
            get
            {
                return forceUpdate;
            }
            set
            {
                forceUpdate = value;
            }
        }
        
        /// <summary>
        /// Built on first access from PropertyWrapper.CreateItemsList(this) and kept in itemsList,
        /// so every later call returns that same list instance.
        /// </summary>
        public IList<object> Items
        {
            get
            {
                if (itemsList == null)
                {
                    itemsList = new List<object>();
                    itemsList.AddRange(PropertyWrapper.CreateItemsList(this));
                }
                
                return itemsList;
            }
        }
        
        private void RefreshCachedProperties()
        {
            // Does nothing unless the current item is a group screen.
            if (!(CurrentItem is GGroupScreen))
            {
                return;
            }
            
            Dictionary<object, PropertyDescriptor> cache;
            if (objectPropertyDescriptors.TryGetValue("Cache", out cache))
            {
                // Scans the "Cache" descriptor map. IsFinded becomes true if any cache property is
                // enabled, and IsChecked becomes true if any has its option at index 1. The two
                // flags can come from different entries.
                bool IsFinded = false;
                bool IsChecked = false;
                foreach (KeyValuePair<object, PropertyDescriptor> oItem in cache)
                {
                    GPropCache prop = oItem.Value.GetValue(oItem.Key) as GPropCache;
                    if (prop != null)
                    {
                        if (prop.IsEnable.Value)
                        {
                            IsFinded = true;
                        }
                        
                        if (prop.Options.SelectedIndex == 1)
                        {
                            IsChecked = true;
                        }
                    }
                }
                
                if (IsFinded && IsChecked)
                {
                    object oitem;
                    // With both flags set, the pending entry is looked up by its combined key. The
                    // group screen's screen list is requested first, and then the entry is made
                    // visible.
                    if (PendingProperties.TryGetValue("GPropCache&PreCachedList", out oitem))
                    {
                        GPropCachePreCachedList precache = oitem as GPropCachePreCachedList;
                        if (precache != null)
                        {
                            GGroupScreen grScreen = CurrentItem as GGroupScreen;
                            if (grScreen != null)
                            {
                                grScreen.groupScreen_getScreensList();
                            }
                            
                            precache.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            } 
        }
        
        /// <summary>
        /// From here to getIndex the members do nothing or return fixed values. Subscribe and the
        /// logic-unit methods ignore their arguments, IsSubscribed and Changed always read false,
        /// setting Changed has no effect, and getIndex returns an empty string.
        /// </summary>
        public void Config(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        
        public void Subscribe(Kernel.Engine.IEngine e, bool activate)
        {
        }
        
        public bool IsSubscribed
        {
            get
            {
                return false;
            }
        }
        
        public void AddUnit(Kernel.Logic.ILogicalUnit unit)
        {
        }
        
        public void RemoveUnit(Kernel.Logic.ILogicalUnit unit)
        {
        }
        
        public void AddExpr(Kernel.Logic.ILogicalExpr expr)
        {
        }
        
        public void RemoveExpr(Kernel.Logic.ILogicalExpr expr)
        {
        }
        
        public void GetLogics(IList<Kernel.Logic.ILogicalUnit> units)
        {
        }
        
        public void Handler(int id)
        {
        }
        
        public bool Changed
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        
        public string getIndex()
        {
            return "";
        }
        
        //---------------------------------------------------
        // Interface INotifyPropertyChanged
        //---------------------------------------------------
        protected void SetChanged(string name)
        {
            // Raises PropertyChanged with the given name when at least one handler is attached.
            if (propertyChangedHandler != null) 
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribes without a lock. The handler field is read, combined with the new
            // delegate, and swapped in only if it still holds the value that was read. If another
            // thread changed it in the meantime, CompareExchange returns the newer value and the
            // loop retries with it, so no concurrent add or remove is lost.
            add
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                // Uses the same retry loop as add but calls Delegate.Remove, which gives null once
                // the last handler is removed and leaves the event with no subscribers.
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
                                        
        //---------------------------------------------------
        // Interface INotifyPropertyChanging
        //---------------------------------------------------
        protected void SetChanging(string name)
        {
            if (propertyChangingHandler != null) 
            {
                // Raises PropertyChanging with the given name when at least one handler is
                // attached.
                propertyChangingHandler(this, new PropertyChangingEventArgs(name));
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Uses the same compare-and-swap retry loop as PropertyChanged, applied to
                // propertyChangingHandler.
                PropertyChangingEventHandler current = propertyChangingHandler;
                PropertyChangingEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangingEventHandler combined = (PropertyChangingEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangingHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                PropertyChangingEventHandler current = propertyChangingHandler;
                PropertyChangingEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangingEventHandler reduced = (PropertyChangingEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangingHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
                
        
        public delegate void BeginPropertiesChangedHandler();
        
        public delegate void EndPropertiesChangedHandler();
        
        public delegate void CanCleanTempMementoHandler(bool canClean);
        
        /// <summary>
        /// Asks GGroupScreen.CanSetScreen whether a screen name may be given to the selection,
        /// passing the first item's parent document and its full name. Returns true for an empty
        /// selection or when the first item is not an AbstractGObject. The message filled in by
        /// CanSetScreen is not passed back.
        /// </summary>
        private bool CanSetScreenForSelection(string name)
        {
            if (selectedItems.Count > 0)
            {
                if (selectedItems[0] is AbstractGObject)
                {
                    GDocument doc = (selectedItems[0] as AbstractGObject).ParentDocument;
                    string parentname = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(doc.Path, doc.Editor.Path, doc.Editor.Extention);
                    string message = string.Empty;
                    return GGroupScreen.CanSetScreen(name, parentname, doc, ref message);
                }
            }
            
            return true;
        }
                                                
        #region IDisposable Members

        /// <summary>
        /// Releases nothing.
        /// </summary>
        public void Dispose() { }

        #endregion

        #region IObjectSecurity Members

        /// <summary>
        /// Hidden from property browsing and always null.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public System.Windows.Threading.Dispatcher DispatcherObject
        {
            get { return null; }
        }

        #endregion

    }

}
