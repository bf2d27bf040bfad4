using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Editors.Controls
{
    /// <summary>
    /// Item for the TagsListControl. Stores a tag, its corresponding item
    /// and an action.</summary>
    public class TagsListItem : INotifyPropertyChanged, ICloneable, IDisposable
    {
        #region Class Contents
        protected string _tag;
        protected string _item;
        protected TGAction _action;
        protected string _error;
        #endregion

        #region Properties
        /// <summary>
        /// Determinse whether or not this item has an error "warning"
        /// </summary>
        public bool HasError { get { return (!string.IsNullOrEmpty(_error)); } }

        /// <summary>
        /// Determines the visibility of the warning indicator.
        /// </summary>
        public Visibility WarningVisible { get { return (HasError) ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// Determines the background colour of the warning indicator.
        /// </summary>
        public Brush WarningBackground
        {
            get
            {
                if (!HasError)
                    return Brushes.Transparent;
                // A new brush is built on each read while an error is present; the colour is ARGB
                // with alpha first.
                return (Brush)new BrushConverter().ConvertFrom("#C0FFB2B2"); // This is a pastel red.
            }
        }

        /// <summary>
        /// Determines the border colour of the warning indicator.
        /// </summary>
        public Brush WarningBorder
        {
            get
            {
                if (!HasError)
                    return Brushes.Transparent;
                return (Brush)new BrushConverter().ConvertFrom("#aaff0000"); // This is just pure red with transparency.
            }
        }

        /// <summary>
        /// Gets or sets the error string.
        /// If not empty, the warning indicator is shown.
        /// Setting to an empty string or left null will clear it.
        /// </summary>
        public string Error
        {
            get
            {
                return (_error);
            }
            set
            {
                // Only whether the error is null before and after matters here, so the warning
                // properties are re-raised only when the indicator actually switches on or off.
                bool lastHasError = (_error == null);
                // An empty string is stored as null, so HasError and the null checks agree;
                // whitespace-only text still counts as an error.
                _error = (value != string.Empty) ? value : null;
                bool newHasError = (_error == null);

                // Error is raised on every set, even when the value is unchanged, so bound text
                // always refreshes.
                RaisePropertyChanged("Error");

                if (lastHasError != newHasError)
                {
                    // Avoid pointless RaisePropertyChanged() 
                    RaisePropertyChanged("WarningBorder");
                    RaisePropertyChanged("WarningBackground");
                    RaisePropertyChanged("WarningVisible");
                }
            }
        }
        /// <summary>
        /// Gets or sets the tag string. A leading @ is removed when set.
        /// </summary>
        public string Tag
        {
            // Reads never return null, so Equals, IsEmpty and the comparer can call string methods
            // on Tag without checks.
            get { return (_tag != null) ? _tag : ""; }
            set {
                // A null value is ignored and the previous tag is kept; only an empty string
                // clears it.
                if (value == null)
                    return;
                // The @ is stripped before trimming, so "@abc " becomes "abc", but " @abc" becomes
                // "@abc" because the leading space hides the @.
                if (value.StartsWith("@"))
                    value = value.Substring(1);
                value = value.Trim();
                _tag = value;
                RaisePropertyChanged("Tag");
            }
        }

        /// <summary>
        /// Gets or sets the corresponding value string.
        /// </summary>
        public string Item
        {
            get { return (_item != null) ? _item : ""; }
            set
            {
                // As with Tag, null leaves the current value untouched.
                if (value == null)
                    return;
                value = value.Trim();
                _item = value;
                RaisePropertyChanged("Item");
            }
        }

        /// <summary>
        /// Gets or sets the action to perform when searching.
        /// </summary>
        public TGAction Action
        {
            get { return _action; }
            set
            {
                _action = value;
                RaisePropertyChanged("Action");
            }
        }

        /// <summary>
        /// Gets whether or not this item has no tag or item.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Tag and Item never return null, so this is true only when both are empty
                // strings.
                return (string.IsNullOrEmpty(Tag) && string.IsNullOrEmpty(Item));
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Functions
        /// <summary>
        /// Whether this instance has already been disposed.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Releases resources associated with this class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of all elements within the input class.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing further; the flag is set either way.
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose managed class resources
                    _tag = null;
                    _item = null;
                }
            }
            this._disposed = true;
        }
        /// <summary>
        /// Clones the tagslistitem and returns it.
        /// </summary>
        /// <returns>Object containing the same data.</returns>
        public object Clone()
        {
            // Going through the setters re-applies trimming and the empty-to-null error rule, and
            // raises no events because the new item has no subscribers yet.
            return new TagsListItem() { Tag = Tag, Item = Item, Action = Action, Error = Error };
        }

        /// <summary>
        /// Checks equality between two objects
        /// </summary>
        /// <param name="obj">Object to check against</param>
        /// <returns>T/F</returns>
        public override bool Equals(object obj)
        {
            // Error is not part of equality, so two items that differ only in their warning
            // compare equal.
            TagsListItem t = obj as TagsListItem;

            if (t == null)
                return (false);

            // Ordinal, case-sensitive string comparison on the normalised tag.
            if (!Tag.Equals(t.Tag)) return (false);

            if (!Action.Equals(t.Action)) return (false);

            return (Item.Equals(t.Item));
        }

        /// <summary>
        /// Hash code
        /// </summary>
        /// <returns>Hash code for the given object</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }

    public class TagsListItemComparer : System.Collections.IComparer
    {
        private readonly bool isAscending;
        private readonly bool isTag;
        public TagsListItemComparer(bool isTagColumn, bool ascending)
        {
            isTag = isTagColumn;
            isAscending = ascending;
        }

        /// <summary>
        /// Sorts by tag or by value depending on the column, and entries whose tag is blank or
        /// whitespace always go last.
        /// </summary>
        public int Compare(object x, object y)
        {
            TagsListItem l = x as TagsListItem;
            TagsListItem r = y as TagsListItem;

            // Non-TagsListItem or null arguments are treated as equal to anything.
            if(l == null || r == null) { return (0); }

            bool leftEmpty = string.IsNullOrWhiteSpace(l.Tag);
            bool rightEmpty = string.IsNullOrWhiteSpace(r.Tag);

            // Items without a tag always go to the end.
            if (leftEmpty && !rightEmpty)
                return (1);
            // These early returns are not negated below, so untagged entries stay at the end in
            // both ascending and descending order.
            if (!leftEmpty && rightEmpty)
                return (-1);

            // Two untagged entries fall through to here and are ordered among themselves by the
            // chosen column.
            int comProd;
            if (isTag)
                comProd = l.Tag.CompareTo(r.Tag);
            else
                comProd = l.Item.CompareTo(r.Item);

            // Descending order is produced by flipping the sign of the comparison result.
            if (!isAscending)
                return (-comProd);
            return (comProd);
        }
    }
}
