using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Property item whose value is a tag expression. Only the DataMember fields and the base state
    /// are persisted. Other settings are restored to defaults after loading.
    /// </summary>
    [DataContract(Name = "GPropEditTag", Namespace = "Graphics.Objects.Properties")]
    public class GPropEditTag : GExpr
    {
#if false // repeat of GPropEditTag.2.cs
        /// <summary>
        /// Alias for Expression. It raises "Tag" only when the text actually differs.
        /// </summary>
        public string Tag
        {
            get { return Expression; }
            set
            {
                if (Expression != value)
                {
                    Expression = value;
                    SetChanged("Tag");
                }
            }
        }

        // Delegate functions
        public delegate DictionaryOfScreenTags ScreenTags();
#endif

        /// <summary>
        /// Multicast delegate behind the getScreenTag event. It is null when nothing is registered.
        /// </summary>
        ScreenTags screenTagsHandler;

        DictionaryOfScreenTags screenTag = new DictionaryOfScreenTags();

#if false // repeat of GPropEditTag.2.cs
        private bool isEnabled = true;
        private bool acceptsDataType = true;
#endif
        private bool insertBracketInVectors = true;
#if false // repeat of GPropEditTag.2.cs
        private Visibility groupBoxVisibility = Visibility.Collapsed;
        private bool isDisposed;

        /// <summary>
        /// Retries the combine or remove until no other thread has replaced the handler in between,
        /// so concurrent subscriptions are not lost.
        /// </summary>
        public event ScreenTags getScreenTag
        {
            add
            {
                ScreenTags initialHandler;
                ScreenTags newHandler;
                do
                {
                    initialHandler = this.screenTagsHandler;
                    newHandler = (ScreenTags)System.Delegate.Combine(initialHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.screenTagsHandler, newHandler, initialHandler) != initialHandler);
            }
            remove
            {
                ScreenTags initialHandler;
                ScreenTags newHandler;
                do
                {
                    initialHandler = this.screenTagsHandler;
                    newHandler = (ScreenTags)System.Delegate.Remove(initialHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.screenTagsHandler, newHandler, initialHandler) != initialHandler);
            }
        }
        /// <summary>
        /// Each read calls the handlers. With several registered, only the last one's result is
        /// kept. With none, the cached dictionary is returned. A value set here is overwritten on
        /// the next read once a handler exists.
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                if(this.screenTagsHandler != null)
                {
                    screenTag = screenTagsHandler();
                }
                return screenTag;
            }
            set
            {
                screenTag = value;
            }
        }
        /// <summary>
        /// Removing first means registering the same method twice leaves a single copy.
        /// </summary>
        public void RegisterScreenTag(ScreenTags e)
        {
            //Unregister to make sure not to  have duplicates
            if (this.screenTagsHandler != null)
            {
                this.UnregisterScreenTag(e);
            }
            getScreenTag += e;
        }

        /// <summary>
        /// Matches on the method alone, so entries for that method on any target instance are all
        /// removed.
        /// </summary>
        public void UnregisterScreenTag(ScreenTags e)
        {
            if(this.screenTagsHandler != null)
            {
                var del = this.screenTagsHandler.GetInvocationList();
                for (int i = 0; i < del.Length; i++)
                    if (del[i].Method.Equals(e.Method))
                        getScreenTag -= (ScreenTags)del[i];

            }
        }

        /// <summary>
        /// Compares method names only, so a same-named method of another type also counts as
        /// registered.
        /// </summary>
        public bool IsScreenTagEventRegistered(ScreenTags handler)
        {
            bool result = false; 
            if(this.screenTagsHandler != null)
            {
                var del = this.screenTagsHandler.GetInvocationList();
                for (int i = 0; i < del.Length; i++)
                {
                    if (((ScreenTags)del[i]).Method.Name == handler.Method.Name)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hidden from property browsers; the behaviour is the base one.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool IsCommonPropertyEqual { get { return base.IsCommonPropertyEqual; } set { base.IsCommonPropertyEqual = value; } }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                SetChanged("IsEnabled");
            }
        }

        public bool AcceptsDataType
        {
            get
            {
                return acceptsDataType;
            }
            set
            {
                if (acceptsDataType == value) return;
                acceptsDataType = value;
                SetChanged("AcceptsDataType");
            }
        }

        public bool InsertBracketInVectors
        {
            get
            {
                return insertBracketInVectors;
            }
            set
            {
                if (insertBracketInVectors == value) return;
                insertBracketInVectors = value;
                SetChanged("InsertBracketInVectors");
            }
        }

        public Visibility GroupBoxVisibility
        {
            get
            {
                return groupBoxVisibility;
            }
            set
            {
                if (groupBoxVisibility == value) return;
                groupBoxVisibility = value;
                SetChanged("GroupBoxVisibility");
            }
        }

        /// <summary>
        /// Serialized under this fixed name.
        /// </summary>
        [DataMember(Name = "IsEnabledText")]
        private string isEnabledText = "";
        public string IsEnabledText
        {
            get
            {
                return isEnabledText;
            }
            set
            {
                if (isEnabledText != value)
                {
                    isEnabledText = value;
                    SetChanged("IsEnabledText");
                }
            }
        }

        [DataMember(Name = "IsEnabledChecked")]
        private bool isEnabledChecked = false;
        public bool IsEnabledChecked
        {
            get
            {
                return isEnabledChecked;
            }
            set
            {
                if (isEnabledChecked == value) return;
                // The pre-change notification is suppressed during undo or redo. SetChanged still
                // fires.
                if (!InUndoRedo)
                    SetChanging("IsEnabledChecked");
                isEnabledChecked = value;
                SetChanged("IsEnabledChecked");
            }
        }
#endif

        private Thickness margin = new Thickness(0);
#if false // repeat of GPropEditTag.2.cs
        public Thickness Margin
        {
            get
            {
                return margin;
            }
            set
            {
                if (margin != value)
                {
                    if (!InUndoRedo)
                        SetChanging("Margin");

                    margin = value;
                    SetChanged("Margin");
                }
            }
        }
        /// <summary>
        /// Values are copied through the setters, so the clone raises change notifications for each
        /// one that differs from its defaults.
        /// </summary>
        public override object Clone()
        {
            var baseClone = (base.Clone() as GPropEditTag);
            baseClone.AcceptsDataType = acceptsDataType;
            baseClone.GroupBoxVisibility = groupBoxVisibility;
            baseClone.IsEnabledChecked = isEnabledChecked;
            baseClone.IsEnabledText = isEnabledText;
            baseClone.IsEnabled = isEnabled;
            baseClone.Margin = margin;
            return baseClone;
        }

        /// <summary>
        /// Serves as an equality test on Expression only. It returns 0 when equal and 1 otherwise,
        /// never a negative value.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var otherTag = obj as GPropEditTag;
            if (otherTag == null)
                return 1;
            if (Expression == otherTag.Expression)
                return 0;
            return 1;
        }

        /// <summary>
        /// Values that are not a GPropEditTag are ignored. Only Tag is taken from the source.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            var newTag = newValue as GPropEditTag;
            if (newTag == null)
                return;

            Tag = newTag.Tag;
        }

        [OnDeserialized]
        public new void Deserialized(StreamingContext context)
        {
            base.Deserialized(context);
            // Deserialization does not run field initializers. Without this, the flags would load
            // as false and the visibility as Visible.
            acceptsDataType = true;
            groupBoxVisibility = Visibility.Collapsed;
            insertBracketInVectors = true;
            isEnabled = true;
            margin = new Thickness(0);
        }

        /// <summary>
        /// Same name-based test as IsScreenTagEventRegistered, but it stops at the first match.
        /// </summary>
        public bool IsGetScreenTagEventHandlerRegistered(ScreenTags prospectiveHandler)
        {
            if (this.screenTagsHandler != null)
            {
                var del = this.screenTagsHandler.GetInvocationList();
                for (int i = 0; i < del.Length; i++)
                {
                    if (((ScreenTags)del[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Ensures the base Dispose runs at most once.
            if (!isDisposed)
            {
                base.Dispose(disposing);
                isDisposed = true;
            }
        }
#endif
    }
}
