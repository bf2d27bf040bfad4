/*
 * Holds one row of a tag tree view: a link to its parent row, the tag and its events, type and
 * state flags, and four display strings (tag name, value, time stamp, quality). Only those four
 * strings raise PropertyChanged, and only when the new text differs from the stored one. The two
 * read-only flags are computed from the zero-level, property, type-or-system-tag and row-type
 * settings rather than stored. Event handlers are added and removed with a lock-free
 * compare-and-swap loop, and SetChanged invokes them synchronously on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Tag;

namespace DataTreeViewer
{
    [Serializable]
    public class RowStruct : INotifyPropertyChanged
    {
        private RowStruct _Parent;
        private ITagProperty _tag;
        private RowStructType _type;
        private string _rowType;
        private List<ITagEvent> _event;
        private List<string> _expressionTags;
        private bool _isEnabled;
        private Type _tagtype;
        private string _isITag;
        private bool _isProp;
        public const string RowStructError = "Error";
        private bool _IsTypeOrSystemTag;
        private bool _IsZeroLevel;
        private string _isDeleted;
        private string _tagName;
        private string _Value;
        private string _TimeStamp;
        private string _Quality;
        /// <summary>
        /// Only the upward link is kept; nothing here tracks a row's children, so setting parent
        /// does not update any other row.
        /// </summary>
        public RowStruct parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }
        public ITagProperty tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public RowStructType rowType
        {
            get { return _type; }
            set { _type = value; }
        }
        public string rowStringType
        {
            get { return _rowType; }
            set { _rowType = value; }
        }
        public List<ITagEvent> tagEvent
        {
            get { return this._event; }
            set { this._event = value; }
        }

        public List<string> expressionTags
        {
            get { return _expressionTags; }
            set { _expressionTags = value; }
        }

        public bool isEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        public Type type
        {
            get { return _tagtype; }
            set { _tagtype = value; }
        }
        public string isITag
        {
            get { return _isITag; }
            set { _isITag = value; }
        }

        public bool isProp
        {
            get { return _isProp; }
            set { _isProp = value; }
        }
        public bool IsTypeOrSystemTag
        {
            get { return _IsTypeOrSystemTag; }
            set { _IsTypeOrSystemTag = value; }
        }
        public bool IsZeroLevel
        {
            get { return _IsZeroLevel; }
            set { _IsZeroLevel = value; }
        }
        public string isDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        /// <summary>
        /// The string comparison is by value, so assigning identical text raises no event, while
        /// going from null to "" does count as a change.
        /// </summary>
        public string tagName
        {
            get { return _tagName; }
            set
            {
                if (_tagName != value)
                {
                    _tagName = value;
                    SetChanged("tagName");
                }
            }
        }
        public string value
        {
            get { return _Value; }
            set 
            {
                if (_Value != value)
                {
                    _Value = value;
                    SetChanged("value");
                } 
            }
        }
        public string timeStamp
        {
            get { return _TimeStamp; }
            set 
            {
                if (_TimeStamp != value)
                {
                    _TimeStamp = value;
                    SetChanged("timeStamp");
                } 
            }
        }
        public string quality
        {
            get { return _Quality; }
            set
            {
                if (_Quality != value)
                {
                    _Quality = value;
                    SetChanged("quality");
                }
            }
        }
        /// <summary>
        /// Zero-level property rows are always read-only; any other row takes IsTypeOrSystemTag as
        /// its answer. The setter discards what it is given, so the flags must be changed instead.
        /// Example: IsZeroLevel true, isProp false and IsTypeOrSystemTag false gives false.
        /// </summary>
        public bool isReadOnly
        { 
            get 
            {
                if ( IsZeroLevel &&  isProp )
                    return true;
                return IsTypeOrSystemTag;
            }
            set { }
        }
        /// <summary>
        /// Adds two more cases on top of isReadOnly: rows of type TagTypeValue, and rows whose
        /// rowType has the underlying value -1, which need not be a named member. Assignments are
        /// ignored here too.
        /// </summary>
        public bool isReadOnlyValue
        {
            get
            {
                if (isReadOnly)
                    return true;
                if (this.rowType == RowStructType.TagTypeValue)
                    return true;
                return (int)this.rowType == -1;
            }
            set { }
        }
        /// <summary>
        /// Each attempt combines the handler with the current delegate and swaps it in only if the
        /// field still holds that delegate. If another thread changed it first, CompareExchange
        /// returns the newer delegate and the loop retries with it, so concurrent subscriptions are
        /// not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this._PropertyChanged;
                while (true)
                {
                    PropertyChangedEventHandler changedEventHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, (PropertyChangedEventHandler)Delegate.Combine(changedEventHandler, value), changedEventHandler);
                    if (handler == changedEventHandler)
                        break;
                }
            }
            // Uses the same retry loop as add, with Delegate.Remove in place of Delegate.Combine.
            remove
            {
                PropertyChangedEventHandler handler = this._PropertyChanged;
                while (true)
                {
                    PropertyChangedEventHandler changedEventHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, (PropertyChangedEventHandler)Delegate.Remove(changedEventHandler, value), changedEventHandler);
                    if (handler == changedEventHandler)
                        break;
                }
            }
        }

        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Being public, this lets callers raise a notification under any property name, including
        /// one that has no setter of its own. All handlers run before it returns.
        /// </summary>
        public void SetChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starting the four notifying strings at "" keeps them non-null, so a first assignment of
        /// "" raises no event.
        /// </summary>
        public RowStruct()
        {
            _tagName = "";
            _Value = "";
            _TimeStamp = "";
            _Quality = "";
        }
    }
}
