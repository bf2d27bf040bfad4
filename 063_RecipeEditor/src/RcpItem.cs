namespace RecipeEditor
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using Editors.Controls.Validation;
    using Kernel.Logic;
    using Kernel.Messages;
    using Kernel.Tag;

    /// <summary>
    /// Primitive Recipe item that holds tagnames
    /// </summary>
    public class RcpItem : INotifyPropertyChanged, ICloneable, IReferencedObject, IDisposable
    {
        private bool hasError_;
        private string tagName_;
        private bool canEditTagName_ = true;
        private PropertyChangedEventHandler PropertyChanged_;
        private static GetItemIndexHandler GetItemIndex_;
        private bool disposed_ = false;

        /// <summary>
        /// Initializes a new instance of the RcpItem class
        /// </summary>
        public RcpItem()
        {
            this.tagName_ = "";
        }

        /// <summary>
        /// Gets the error status indicator
        /// </summary>
        public bool hasError
        {
            get
            {
                if (!string.IsNullOrEmpty(this.TagName))
                {
                    // The stored name has its leading "@" stripped, so it is put back before
                    // validation. An empty or null name skips validation and returns whatever was
                    // last stored or set, so a cleared name can keep a stale error flag.
                    this.hasError_ = !TagsValidationRules.ValidateTag("@" + this.TagName, false);
                }
                return this.hasError_;
            }
            set
            {
                this.hasError_ = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the RcpItem class
        /// </summary>
        /// <param name="name">The name of the item</param>
        public RcpItem(string name)
        {
            this.tagName_ = name;
        }

        /// <summary>
        /// Gets or sets the tagname
        /// </summary>
        public string TagName
        {
            get
            {
                return this.tagName_;
            }

            set
            {
                // Strips one leading "@" only, so "@@x" is stored as "@x". A null value throws
                // here, because StartsWith is called on it.
                if (value.StartsWith("@")) value = value.Substring(1);
                this.tagName_ = value;
                this.RaisePropertyChanged("TagName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the item can be cause STOP
        /// </summary>
        public bool CanPop
        {
            get
            {
                // CanPop reads and writes the canEditTagName_ field, which starts true.
                return this.canEditTagName_;
            }
            set
            {
                this.canEditTagName_ = value;
            }
        }

        /// <summary>
        /// Occurs when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChanged_ = this.PropertyChanged_;
                // Lock-free subscribe: retry until no other thread replaced the delegate between
                // the read and the compare-exchange.
                do
                {
                    handler2 = propertyChanged_;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    propertyChanged_ = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChanged_, handler3, handler2);
                }
                while (propertyChanged_ != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChanged_ = this.PropertyChanged_;
                do
                {
                    handler2 = propertyChanged_;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    propertyChanged_ = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChanged_, handler3, handler2);
                }
                while (propertyChanged_ != handler2);
            }
        }

        private void RaisePropertyChanged(string what)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(what);
            // The field is read twice, so a concurrent unsubscribe between the check and the call
            // could leave it null.
            if (this.PropertyChanged_ != null)
                this.PropertyChanged_(this, e);
        }

        /// <summary>
        /// Clones the RcpItem
        /// </summary>
        /// <returns>RcpItem clone</returns>
        public object Clone()
        {
            RcpItem clone;

            clone = new RcpItem();
            // Copies the name field, bypassing the setter, so no "@" stripping and no
            // PropertyChanged is raised. CanPop and the error flag are copied as stored.
            clone.tagName_ = this.tagName_;
            clone.canEditTagName_ = this.canEditTagName_;
            clone.hasError_ = this.hasError_;

            return (clone);
        }

        /// <summary>
        /// Evaluates whether or not two RcpItem's are equal
        /// </summary>
        /// <param name="obj">The RcpItem to compare</param>
        /// <returns>equality status</returns>
        public override bool Equals(object obj)
        {
            RcpItem compare;

            if (!(obj is RcpItem))
            {
                return base.Equals(obj);
            }

            compare = (RcpItem)obj;

            // Reads the hasError property rather than the field, so the comparison revalidates
            // both names and can differ from the stored flags.
            bool hasError = this.hasError;
            bool canPop = this.CanPop;

            if (!hasError.Equals(compare.hasError)) return false;
            if (!canPop.Equals(compare.CanPop)) return false;
            // Two null names count as equal so that disposed items, whose name is cleared, can
            // still compare.
            if (this.TagName == null && compare.TagName == null)
            {
                //++ Is let slide.
            }
            else if (this.TagName == null || compare.TagName == null)
            {
                return false;
            }
            else
            {
                if (this.TagName.Equals(compare.TagName) == false)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// Hashcode accessor to make compiler happy
        /// </summary>
        /// <returns>hashcode</returns>
        public override int GetHashCode()
        {
            // Uses reference identity, so two items that Equals reports equal can still hash
            // differently. Keep this in mind before using items as dictionary or set keys.
            return base.GetHashCode();
        }

        /// <summary>
        /// User code that fetches the current index of the rcp item
        /// </summary>
        /// <param name="item">The item in question</param>
        /// <returns>index or -1 for not found</returns>
        public delegate int GetItemIndexHandler(RcpItem item);
        /// <summary>
        /// User code that fetches the current index of the rcp item
        /// </summary>
        public static event GetItemIndexHandler GetItemIndex
        {
            // The handler is static and shared by all items, so one registration serves every row.
            add
            {
                GetItemIndexHandler handler2;
                GetItemIndexHandler getItemIndex_ = GetItemIndex_;
                do
                {
                    handler2 = getItemIndex_;
                    GetItemIndexHandler handler3 = (GetItemIndexHandler)Delegate.Combine(handler2, value);
                    getItemIndex_ = Interlocked.CompareExchange<GetItemIndexHandler>(ref GetItemIndex_, handler3, handler2);
                }
                while (getItemIndex_ != handler2);
            }
            remove
            {
                GetItemIndexHandler handler2;
                GetItemIndexHandler getItemIndex_ = GetItemIndex_;
                do
                {
                    handler2 = getItemIndex_;
                    GetItemIndexHandler handler3 = (GetItemIndexHandler)Delegate.Remove(handler2, value);
                    getItemIndex_ = Interlocked.CompareExchange<GetItemIndexHandler>(ref GetItemIndex_, handler3, handler2);
                }
                while (getItemIndex_ != handler2);
            }
        }

        /// <summary>
        /// Gets the automation tag name for the TagPicker control
        /// </summary>
        public string RecipeTagPickerAutomationID
        {
            get
            {
                if (GetItemIndex_ != null)
                {
                    // With several handlers registered, a delegate invocation returns only the
                    // last handler's result. An index of -1 (not found) yields "-1TpRecipe".
                    int index = GetItemIndex_(this);
                    return index.ToString() + "TpRecipe";
                }

                return "TpRecipe";
            }
        }

        /// <summary>
        /// Gets the automation tag name for the Delete button
        /// </summary>
        public string DeleteButtonAutomationID
        {
            get
            {
                if (GetItemIndex_ != null)
                {
                    int index = GetItemIndex_(this);
                    return index.ToString() + "BtnDelete";
                }

                return "BtnDelete";
            }
        }

        /// <summary>
        /// Registers the method call for fetching the item index
        /// </summary>
        /// <param name="handler">the calling method</param>
        public static void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            // During application validation, any delegates with the same method as the incoming
            // handler are removed first, so repeated registration does not stack duplicate index
            // callbacks.
            if (LogicalCompiler.ValidatingApplication)
            {
                if (GetItemIndex_ != null)
                {
                    UnregisterGetItemIndex(handler);
                }
            }
            GetItemIndex += handler;
        }

        /// <summary>
        /// Unregisters a method call for fetching the item index
        /// </summary>
        /// <param name="handler">the calling method</param>
        public static void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            Delegate[] dels;

            if (GetItemIndex_ != null)
            {
                dels = GetItemIndex_.GetInvocationList();

                for (int dele = 0; dele < dels.Length; dele++)
                {
                    // Matches on the target method only, not the target object, so every
                    // registered delegate that wraps the same method is removed, even when it
                    // belongs to another view instance.
                    if (dels[dele].Method == handler.Method)
                    {
                        GetItemIndex -= (GetItemIndexHandler)dels[dele];
                    }
                }
            }
        }

        /// <summary>
        /// GetEditorReference creates a reference object that identifies an
        /// object in our cluster.
        /// </summary>
        /// <returns>A reference object to an object in the cluster.</returns>
        public EditorReference GetEditorReference()
        {
            // The reference is keyed by the current name, so renaming an item changes which
            // reference it produces.
            return (new RecipeEditorReference(this.TagName, "RcpItem"));
        }

        /// <summary>
        /// Dispose routine
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose routine
        /// </summary>
        /// <param name="disposing">Are we disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed_)
            {
                if (disposing)
                {
                    // Clearing the name makes TagName null afterwards. The setter must not be used
                    // on a disposed item if null is passed in, since the setter throws on null.
                    this.tagName_ = null;
                }
                this.disposed_ = true;
            }
        }
    }
}
