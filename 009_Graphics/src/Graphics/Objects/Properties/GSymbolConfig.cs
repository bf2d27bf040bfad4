/*
 * Holds which symbol a graphic object shows: a title, a file path and a category, which are
 * serialized and raise change events when set. SelectedSymbolXamlName builds a path from the
 * category and the file name and caches it until the path or category changes. Handlers are
 * registered through Register/Unregister methods that match existing handlers by method. During
 * undo/redo the setters skip PropertyChanging but still raise PropertyChanged. SetValue copies
 * values from another instance straight into the fields, bypassing the setters' checks.
 */
#region Imports

using System;
using Kernel.Helpers;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;
using Kernel.Logic;
using Kernel.Messages;

#endregion

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the three fields marked DataMember are written out under this DataContract; the parent,
    /// the undo flag, the cache fields and the flags below are not.
    /// </summary>
    [DataContract(Name = "GSymbolConfig", Namespace = "Graphics.Objects.Properties")]
    public class GSymbolConfig : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region Variables & Attributes

        // Variables
        [DataMember(Name = "SelectedSymbolTitle")]
        private string selectedSymbolTitle;
        [DataMember(Name = "SelectedSymbolPath")]
        private string selectedSymbolPath;
        [DataMember(Name = "SelectedSymbolCategory")]
        private string selectedSymbolCategory;

        private IGraphicObject oParent;
        
        /// <summary>
        /// Path that sSelectedSymbolXamlName was built from; together with sSelectedSymbolCategory
        /// it decides whether the cached name can still be returned.
        /// </summary>
        private string sSelectedSymbolPath;

        /// <summary>
        /// This holds the category that sSelectedSymbolXamlName was built from.
        /// </summary>
        private string sSelectedSymbolCategory;

        // Property
        public string SelectedSymbolTitle
        {
            get => selectedSymbolTitle;
            // A value equal to the current one returns early with no events; otherwise
            // PropertyChanging fires before the write (unless InUndoRedo) and PropertyChanged
            // always fires after it.
            set
            {
                if (selectedSymbolTitle == value) 
                    return;

                if (!InUndoRedo)
                {
                    SetChanging("SelectedSymbolTitle");
                }

                selectedSymbolTitle = value;
                SetChanged("SelectedSymbolTitle");
            }
        }

        private string sSelectedSymbolXamlName;
        public string SelectedSymbolXamlName
        {
            // Rebuilds only when the cache is empty or the path or category has changed since the
            // last build, e.g. after SelectedSymbolCategory is set to a new value the next read
            // recomputes.
            get
            {
                // The cached name is reused only while the path and the category still match the
                // ones it was built from.
                if (!string.IsNullOrEmpty(sSelectedSymbolXamlName) && sSelectedSymbolPath == selectedSymbolPath && sSelectedSymbolCategory == selectedSymbolCategory)
                {
                    return sSelectedSymbolXamlName;
                }

                // An empty path returns "" without touching the cache fields, so the next read
                // with a path set rebuilds.
                if (string.IsNullOrEmpty(selectedSymbolPath))
                {
                    return "";
                }

                sSelectedSymbolPath = selectedSymbolPath;
                sSelectedSymbolCategory = selectedSymbolCategory;
                // Only the file name part of the path is kept, e.g. a path ending in
                // "\Pumps\Valve.xaml" with category "Pumps" gives
                // FormPath(FormPath(SymbolLibraryPath, "Pumps"), "Valve.xaml").
                sSelectedSymbolXamlName = Paths.FormPath(Paths.FormPath(Paths.SymbolLibraryPath, selectedSymbolCategory), Path.GetFileName(selectedSymbolPath));
                return sSelectedSymbolXamlName;
            }
        }

        // Property
        public string SelectedSymbolPath
        {
            get => selectedSymbolPath;
            set
            {
                if (selectedSymbolPath == value) 
                    return;

                if (!InUndoRedo)
                {
                    SetChanging("SelectedSymbolPath");
                }

                selectedSymbolPath = value;
                SetChanged("SelectedSymbolPath");
            }
        }

        // Property
        public string SelectedSymbolCategory
        {
            get => selectedSymbolCategory;
            set
            {
                if (selectedSymbolCategory == value) 
                    return;

                if (!InUndoRedo)
                {
                    SetChanging("SelectedSymbolCategory");
                }

                selectedSymbolCategory = value;
                SetChanged("SelectedSymbolCategory");
            }
        }

        // Property
        public IGraphicObject Parent
        {
            // Only stored and returned here; Clone does not copy it and nothing else in this class
            // reads it.
            get
            {
                return oParent;
            }
            set
            {
                oParent = value;
            }
        }

        // Variables
        private bool bInUndoRedo;

        // Property
        public bool InUndoRedo
        {
            get
            {
                return bInUndoRedo;
            }
            // While true, the three symbol setters skip PropertyChanging but still raise
            // PropertyChanged.
            set
            {
                if (bInUndoRedo == value)
                    return;
                bInUndoRedo = value;
            }
        }


        /// <summary>
        /// Strips the same characters from the part of the path after the library folder, from the
        /// category and from the title, writing each through its setter so every change raises the
        /// usual events. For example "Pumps &amp; Valves (Old)" becomes "Pumps and Valves Old", and
        /// "A - B" becomes "A  B" and then "A B".
        /// </summary>
        public void UpdateInvalidCharacterName()
        {
            string sPath = SelectedSymbolPath;
            if (string.IsNullOrEmpty(sPath))
            {
                return;
            }

            // The last occurrence is used, so only the text after the innermost library folder is
            // rewritten.
            int iIndex = sPath.LastIndexOf(@"\Symbol Library\");
            if (iIndex >= 0)
            {
                // Adding 15 skips all of the marker but its trailing backslash, so sHint starts
                // with that backslash.
                string sHint = sPath.Substring(iIndex + 15);
                // The double-space replacement runs once, so three spaces in a row end up as two.
                string sNewHint = sHint.Replace("&", "and").Replace("'", "").Replace(",", "").Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
                // String.Replace rewrites every occurrence of sHint in the path, not only the one
                // at iIndex.
                SelectedSymbolPath = sPath.Replace(sHint, sNewHint);
            }

            if (!string.IsNullOrEmpty(SelectedSymbolCategory))
            {
                SelectedSymbolCategory = SelectedSymbolCategory.Replace("&", "and").Replace("'", "").Replace(",", "").Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
            }

            if (!string.IsNullOrEmpty(SelectedSymbolTitle))
            {
                SelectedSymbolTitle = SelectedSymbolTitle.Replace("&", "and").Replace("'", "").Replace(",", "").Replace("-", "").Replace("(", "").Replace(")", "").Replace("  ", " ");
            }
        }

        #endregion

        #region Propertychange/Propertychanging handling/firing

        /// <summary>
        /// Raises PropertyChanged only if a handler is attached; the setters, SetValue and
        /// IsCommonPropertyEqual all report through it.
        /// </summary>
        protected void SetChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Register an event handler, replacing any handler with the same method
        /// </summary>
        /// <param name="handler">The event handler</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, nothing is registered.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
                return;
            }

            // GetInvocationList returns an array, so removing handlers inside the loop does not
            // disturb the iteration.
            foreach (Delegate existing in PropertyChanged.GetInvocationList())
            {
                // Matching is by method only, so a handler of the same method bound to a different
                // target object is removed as well.
                if (existing.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)existing;
                }
            }

            PropertyChanged += handler;
        }

        /// <summary>
        /// Unregister every event handler with the same method
        /// </summary>
        /// <param name="handler">The event handler</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // With no handlers attached there is nothing to remove; the same method-only matching
            // applies as in registration.
            if (PropertyChanged == null)
                return;

            foreach (Delegate existing in PropertyChanged.GetInvocationList())
            {
                if (existing.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)existing;
                }
            }
        }

        protected void SetChanging(string name)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Register an event handler, replacing any handler with the same method
        /// </summary>
        /// <param name="handler">The event handler</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanging == null)
            {
                PropertyChanging += handler;
                return;
            }

            foreach (Delegate existing in PropertyChanging.GetInvocationList())
            {
                if (existing.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)existing;
                }
            }

            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregister every event handler with the same method
        /// </summary>
        /// <param name="handler">The event handler</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            foreach (Delegate existing in PropertyChanging.GetInvocationList())
            {
                if (existing.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)existing;
                }
            }
        }

        #endregion

        #region Comparison

        /// <summary>
        /// The copy goes through the setters, so it starts with no handlers, InUndoRedo false and
        /// no parent, and the copy's cache is rebuilt on first read.
        /// </summary>
        public object Clone()
        {
            GSymbolConfig oGSC = new GSymbolConfig();
            oGSC.SelectedSymbolTitle = this.SelectedSymbolTitle;
            oGSC.SelectedSymbolPath = this.SelectedSymbolPath;
            oGSC.SelectedSymbolCategory = this.SelectedSymbolCategory;
            return oGSC;
        }

        public int CompareTo(object obj)
        {
            return 1;
        }

        #endregion

        #region Validation

        public virtual void CloneValidationEvents(object oTargetObject)
        {
            
        }

        /// <summary>
        /// Validate method
        /// </summary>
        public bool Validate(string text, ref System.Collections.Generic.List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        #endregion

        // Variables
        private bool lInAnimation = true;

        // Property
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return lInAnimation;
            }
            // Starts true; only a change of value raises PropertyChanged.
            set
            {
                if (lInAnimation == value)
                    return;
                lInAnimation = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #region ICommonProperty Members
        /// <summary>
        /// Does nothing if newValue is not a GSymbolConfig or the name matches none of the
        /// branches. Fields are written directly, so there is no equality check, no
        /// PropertyChanging and no cache reset, and PropertyChanged is raised even when the value
        /// did not change.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var other = newValue as GSymbolConfig;
            if (other == null)
                return;

            if (propertyName == "SelectedSymbolTitle")
            {
                selectedSymbolTitle = other.SelectedSymbolTitle;
                SetChanged("SelectedSymbolTitle");
            }
            else if (propertyName == "SelectedSymbolCategory")
            {
                selectedSymbolCategory = other.SelectedSymbolCategory;
                SetChanged("SelectedSymbolCategory");
            }
            else if (propertyName == "SelectedSymbolPath")
            {
                selectedSymbolPath = other.SelectedSymbolPath;
                SetChanged("SelectedSymbolPath");
            }
            else if (string.IsNullOrEmpty(propertyName))
            {
                // A null or empty property name copies all three values and then raises
                // PropertyChanged for each.
                selectedSymbolPath = other.SelectedSymbolPath;
                selectedSymbolTitle = other.SelectedSymbolTitle;
                selectedSymbolCategory = other.SelectedSymbolCategory;
                SetChanged("SelectedSymbolPath");
                SetChanged("SelectedSymbolTitle");
                SetChanged("SelectedSymbolCategory");
            }
        }
        #endregion

        #region Error members
        /// <summary>
        /// Return true if the property has error
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Set only around the title reset in Dispose, so InGarbageCollect reads true only during
        /// that step.
        /// </summary>
        private bool disposing_;
        public bool InGarbageCollect => disposing_;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed_ = false;
        /// <summary>
        /// The disposed_ flag makes a second call a no-op; with disposing false only the flag is
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed_)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    sSelectedSymbolXamlName = null;
                    // The title field is cleared directly, so no change events are raised for it.
                    disposing_ = true;
                    selectedSymbolTitle = null;
                    disposing_ = false;
                }

                // Note disposing has been done.
                disposed_ = true;
            }
        }
        #endregion
    }
}
