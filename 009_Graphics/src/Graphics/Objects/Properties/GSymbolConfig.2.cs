/*
 * Holds the title, path and category of the symbol picked for a graphic object, serialized under
 * the DataMember names, and raises changing and changed notifications when they are edited. The
 * public setters compare first, raise PropertyChanging unless InUndoRedo is set, store the value
 * and then raise PropertyChanged, while SetValue writes fields directly and raises only
 * PropertyChanged. SelectedSymbolXamlName builds a location under the symbol library from the
 * path's file name and the category, and caches it until either of those changes.
 * UpdateInvalidCharacterName rewrites all three values through the setters, so each edit notifies
 * subscribers.
 */
using Kernel.Messages;
using System;
using Kernel.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Logic;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GSymbolConfig", Namespace = "Graphics.Objects.Properties")]
    public class GSymbolConfig: INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Only these three fields carry DataMember, so parent, the cached location and the undo
        /// flag are not serialized and start at their defaults after deserialization.
        /// </summary>
        [DataMember(Name = "SelectedSymbolTitle")]
        private string selectedsymboltitle;
        [DataMember(Name = "SelectedSymbolPath")]
        private string path;

        [DataMember(Name = "SelectedSymbolCategory")]
        private string category;

        /// <summary>
        /// Stored as given by the Parent setter; no code here reads it, and Clone does not copy it.
        /// </summary>
        private IGraphicObject parent;
        /// <summary>
        /// Cache for SelectedSymbolXamlName, valid only while oldPath and oldCategory still equal
        /// path and category.
        /// </summary>
        private string m_filePath;
        private string oldPath;
        private string oldCategory;
        private bool m_InUndoRedo = false;

        #endregion Member Variables

        #region Public	Properties

        public string SelectedSymbolTitle
        {
            get { return selectedsymboltitle; }

            set
            {
                if (this.selectedsymboltitle != value)
                {
                    if (!InUndoRedo)
                    {
                        // While an undo or redo is being applied, PropertyChanging is suppressed,
                        // so undo tracking does not record a new step, but PropertyChanged below
                        // still fires and the UI refreshes.
                        SetChanging("SelectedSymbolTitle");
                    }

                    selectedsymboltitle = value;
                    SetChanged("SelectedSymbolTitle");
                }
            }
        }

        public string SelectedSymbolXamlName
        {
            get
            {
                string name;
                // The cached location is reused only while the path and the category it was built
                // from are unchanged, so any change to SelectedSymbolPath or SelectedSymbolCategory
                // forces a rebuild on the next read.
                if (!string.IsNullOrEmpty(m_filePath) && oldPath == path && oldCategory == category)
                {
                    return m_filePath;
                }
                // An empty or null path returns "" without touching the cache, so the old location
                // comes back once the same path and category are set again.
                if (!string.IsNullOrEmpty(path))
                {
                    oldPath = path;
                    oldCategory = category;
                    // Only the file name of the stored path is kept; its folders are dropped. With
                    // path "X\Y\sym.xaml" and category "Arrows", FormPath is given
                    // SymbolLibraryPath and "Arrows", and that result is then combined with
                    // "sym.xaml".
                    name = System.IO.Path.GetFileName(path);

                    m_filePath = Kernel.Helpers.Paths.FormPath(Kernel.Helpers.Paths.FormPath(Paths.SymbolLibraryPath, category), name);
                    return m_filePath;
                }
                return "";
            }
        }

        public string SelectedSymbolPath
        {
            get { return path; }

            set
            {
                if (path != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("SelectedSymbolPath");
                    }

                    path = value;

                    SetChanged("SelectedSymbolPath");
                }
            }
        }

        public string SelectedSymbolCategory
        {
            get { return category; }
            set
            {
                if (this.category != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("SelectedSymbolCategory");
                    }

                    category = value;
    
                    SetChanged("SelectedSymbolCategory");
                }
            }
        }

        public IGraphicObject Parent
        {
            get { return parent; }
            set
            {
                parent = value;
            }
        }

        public bool InUndoRedo
        {
            get { return this.m_InUndoRedo; }
            set
            {
                this.m_InUndoRedo = value;
            }
        }

        public void UpdateInvalidCharacterName()
        {
            string symbolPath = SelectedSymbolPath;
            if (string.IsNullOrEmpty(symbolPath))
                return;

            // The substring starts 15 characters after the match, which is at the segment's
            // closing backslash. For "C:\Symbol Library\A&B (1).xaml", fileName is "\A&B
            // (1).xaml". The Replace chain turns it into "\AandB 1.xaml". "  " is collapsed once
            // per call, so longer runs of spaces are only shortened.
            string fileName = symbolPath.Substring(symbolPath.LastIndexOf(@"\Symbol Library\") + 15);
            string validFileName = fileName.Replace("&", "and").Replace("'", "").Replace(",", "")
                .Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
            // Replace swaps every occurrence of fileName in the path. The setter raises its events
            // only when the result differs.
            SelectedSymbolPath = symbolPath.Replace(fileName, validFileName);

            // Category and title are cleaned with the same Replace chain, and each setter raises
            // its own notifications.
            if (!string.IsNullOrEmpty(SelectedSymbolCategory))
            {
                SelectedSymbolCategory = SelectedSymbolCategory.Replace("&", "and").Replace("'", "").Replace(",", "")
                    .Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
            }
            if (!string.IsNullOrEmpty(SelectedSymbolTitle))
            {
                SelectedSymbolTitle = SelectedSymbolTitle.Replace("&", "and").Replace("'", "").Replace(",", "")
                    .Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
            }
        }

        #endregion Public	Properties

        #region INotifyPropertyChanged|

        protected void SetChanged(string name)
        {

            // The field is read twice, once for the null check and once for the call, so a handler
            // removed between the two reads can still be invoked.
            if (this.propertyChangedHandler != null)
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(name));
        }


        private PropertyChangedEventHandler propertyChangedHandler;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {


                // Lock-free add: the new delegate is built from a snapshot and swapped in only if
                // the field still holds that snapshot. Otherwise the loop retries, so concurrent
                // adds and removes are not lost.
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler value2;
                do
                {
                    handler = this.propertyChangedHandler;
                    value2 = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, value2, handler));
            }
            remove
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler value2;
                do
                {
                    handler = this.propertyChangedHandler;
                    value2 = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, value2, handler));
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {

            // While the application is being validated, no subscription is made at all.
            if (LogicalCompiler.ValidatingApplication)
                return;
            // Every delegate whose Method matches the new handler is removed first, whatever its
            // target, so afterwards at most one subscription per method exists on this object.
            if (propertyChangedHandler != null)
            {
                Delegate[] invocationList = propertyChangedHandler.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate delegateInstance = invocationList[i];
                    if (delegateInstance.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)delegateInstance;
                }
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// All subscriptions whose Method matches are removed, including ones bound to other
        /// instances of the same method. An absent handler is a no-op.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChangedHandler == null)
                return;
            Delegate[] invocationList = propertyChangedHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate delegateInstance = invocationList[i];
                if (delegateInstance.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)delegateInstance;
            }
        }

        #endregion INotifyPropertyChanged|

        #region INotifyPropertyChanging|

        protected void SetChanging(string name)
        {
            if (this.propertyChangingHandler != null)
                this.propertyChangingHandler(this, new PropertyChangingEventArgs(name));
        }


        private PropertyChangingEventHandler propertyChangingHandler;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {


                PropertyChangingEventHandler handler;
                PropertyChangingEventHandler value2;
                do
                {
                    handler = this.propertyChangingHandler;
                    value2 = (PropertyChangingEventHandler)Delegate.Combine(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, value2, handler));
            }
            remove
            {
                PropertyChangingEventHandler handler;
                PropertyChangingEventHandler value2;
                do
                {
                    handler = this.propertyChangingHandler;
                    value2 = (PropertyChangingEventHandler)Delegate.Remove(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref this.propertyChangingHandler, value2, handler));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {

            // Mirrors RegisterOnPropertyChanged for the changing event, with the same validation
            // guard and one subscription per method.
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (propertyChangingHandler != null)
            {
                Delegate[] invocationList = propertyChangingHandler.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate delegateInstance = invocationList[i];
                    if (delegateInstance.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)delegateInstance;
                }
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes every changing subscription whose Method matches the handler's method.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChangingHandler == null)
                return;
            Delegate[] invocationList = propertyChangingHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate delegateInstance = invocationList[i];
                if (delegateInstance.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)delegateInstance;
            }
        }
        #endregion INotifyPropertyChanging|

        #region ICloneable Members
        /// <summary>
        /// The values go through the setters of a fresh instance with no subscribers, so no events
        /// escape. Parent, InUndoRedo, IsCommonPropertyEqual and the location cache are not carried
        /// over.
        /// </summary>
        public object Clone()
        {
            GSymbolConfig local = new GSymbolConfig();
            local.SelectedSymbolTitle = this.selectedsymboltitle;
            local.SelectedSymbolPath = this.path;
            local.SelectedSymbolCategory = this.category;
            return local;
        }

        #endregion ICloneable Members

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Reports this instance as greater than any obj, including null and itself.
            return 1;
        }
        #endregion IComparable Members
        /// <summary>
        /// Does nothing here; being virtual, a subclass can add its own behaviour.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }
        /// <summary>
        /// The values are written straight to the fields, with no equality check and no
        /// PropertyChanging. PropertyChanged is raised even when the value is unchanged. A null or
        /// empty propertyName copies all three values and raises three changed events. A newValue
        /// that is not a GSymbolConfig, or an unknown name, changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var localSymbolProperty = newValue as GSymbolConfig;
            if (localSymbolProperty != null)
            {
                // Writing path or category does not clear the cache; SelectedSymbolXamlName
                // detects the mismatch on its next read.
                if (propertyName == "SelectedSymbolPath")
                {
                    path = localSymbolProperty.SelectedSymbolPath;
                    SetChanged("SelectedSymbolPath");
                }
                else if (propertyName == "SelectedSymbolTitle")
                {
                    selectedsymboltitle = localSymbolProperty.SelectedSymbolTitle;
                    SetChanged("SelectedSymbolTitle");
                }
                else if (propertyName == "SelectedSymbolCategory")
                {
                    category = localSymbolProperty.SelectedSymbolCategory;
                    SetChanged("SelectedSymbolCategory");
                }
                else if (propertyName == null || propertyName.Length == 0)
                {
                    path = localSymbolProperty.SelectedSymbolPath;
                    selectedsymboltitle = localSymbolProperty.SelectedSymbolTitle;
                    category = localSymbolProperty.SelectedSymbolCategory;
                    SetChanged("SelectedSymbolPath");
                    SetChanged("SelectedSymbolTitle");
                    SetChanged("SelectedSymbolCategory");
                }
            }

        }
        #region ICommonProperty
        private bool isCommonPropertyEqual = true;

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {

                // Raises only PropertyChanged, and only on a real change. No PropertyChanging is
                // raised for this flag.
                if (isCommonPropertyEqual == value) return;
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
        [Browsable(false)]

        public bool HasError
        {
            // Always false, matching Validate below, which accepts any text and leaves errors
            // untouched.
            get { return false; }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        #endregion ICommonProperty

        #region IDisposable Members
        private bool m_inGarbageCollect = false;
        private bool disposed;
        public bool InGarbageCollect
        {
            get { return this.m_inGarbageCollect; }
        }
        /// <summary>
        /// Explicit dispose method to free up resources manually.
        /// </summary>
        public void Dispose()
        {
            // Invoke the custom dispose method below
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal pattern implementation for the dispose method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so the clearing runs at most once.
            if (disposed)
                return;
            if (disposing == true)
            {
                // Path and category survive disposal. Because the cache is null, a later read of
                // SelectedSymbolXamlName rebuilds it from them.
                m_filePath = null;
                // InGarbageCollect is true only while the title is cleared. No notification is
                // raised, because the field is written directly.
                this.m_inGarbageCollect = true;
                selectedsymboltitle = null;
                this.m_inGarbageCollect = false;
            }
            disposed = true;
        }

        /// <summary>
        /// Sets the same value as the field initializer.
        /// </summary>
        public GSymbolConfig() { isCommonPropertyEqual = true; }
        #endregion IDisposable Members
    }
}
