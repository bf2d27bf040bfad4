/*
 * Holds one row of a tags grid: a tag name paired with an item string whose columns are separated
 * by '¨', which can be read from a communication URI. Setters raise PropertyChanging and
 * PropertyChanged, but skip the changing notification while InUndoRedo is set. The tag value in
 * place before the first edit is kept as OldTag. Writing TemplateItem as "value¨column" rewrites a
 * single column of Item and may force other columns to fixed values according to the
 * DisabledValues rules. hasChangeConfig compares Item with the item parsed from a tag's
 * communication string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Kernel;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using Kernel.Tag;

namespace Kernel.Helpers.Drivers
{
    [Serializable]
    public class TagsGridDriverItem : IDriverItem, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, ICloneable, IDisposable
    {
        private string _Tag;
        private string _Item;
        /// <summary>
        /// Tag value captured before the first notified edit; it is only filled while empty, so
        /// later edits keep the earliest value.
        /// </summary>
        private string _oldTag;
        /// <summary>
        /// Set by the caller while replaying undo or redo, so those changes do not raise
        /// PropertyChanging.
        /// </summary>
        private bool _InUndoRedo = false;
        /// <summary>
        /// Receives the previous Item on each change; the TemplateItem getter does not read it.
        /// </summary>
        private string _TemplateItem = "";
        private List<string> _TemplateItems;
        private List<TagsGridColumnDisabledValues> _DisabledValues;
        private bool disposed = false;
        #region Events

        /// <summary>
        /// The backing delegate is excluded from serialization, so subscribers are not serialized
        /// with the item.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangingEventHandler
          PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this,
                  new System.ComponentModel.PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Does not subscribe at all while the application is being validated; removing first keeps
        /// one subscription per handler method.
        /// </summary>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            UnregisterOnPropertyChanging(handler);
            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            // Matching compares only each delegate's Method, so every subscribed delegate on that
            // method is removed, whatever object it targets.
            Delegate[] delegates = PropertyChanging.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate del = delegates[i];
                if (del.Method == handler.Method)
                {
                    PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)del;
                }
            }
        }

        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler
          PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this,
                  new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanging: nothing while validating, and the handler
        /// method is removed before it is added again.
        /// </summary>
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            Delegate[] delegates = PropertyChanged.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate del = delegates[i];
                if (del.Method == handler.Method)
                {
                    PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)del;
                }
            }
        }
        #endregion

        /// <summary>
        /// Tag stays null here, so IsEmpty is true until a tag is assigned.
        /// </summary>
        public TagsGridDriverItem(string defalutValue = "")
        {
            this._Item = defalutValue;
        }

        /// <summary>
        /// The tag name is stored directly, so the leading '@' stripping done by the Tag setter
        /// does not apply.
        /// </summary>
        public TagsGridDriverItem(string commURI, string tagName)
        {
            this._Tag = tagName;
            ICommURI curi = new CommURI(commURI);
            this._Item = curi.Item;
        }

        public string Tag
        {
            get 
            {
                if (_Tag != null)
                    return _Tag;
                else
                    return "";
            }
            set
            {
                // A leading '@' is dropped, so "@Pump" and "Pump" are the same value and assigning
                // one after the other raises nothing.
                if (value.StartsWith('@'.ToString()))
                    value = value.Substring(1);

                if (this._Tag != value)
                {
                    // During undo/redo PropertyChanging is not raised and OldTag is not captured,
                    // but PropertyChanged still fires.
                    if (!this._InUndoRedo)
                    {
                        this.SetChanging("Tag");
                        if (string.IsNullOrEmpty(this._oldTag))
                            this._oldTag = this._Tag;
                    }
                    this._Tag = value;
                    this.SetChanged("Tag");
                }
            }
        }

        public string Item
        {
            get { return this._Item; }
            set
            {
                if (_Item != value)
                {
                    if (!_InUndoRedo)
                        this.SetChanging("Item");

                    // The old value is kept before overwriting; TemplateItem is also announced
                    // because its getter returns Item.
                    this._TemplateItem = this._Item;
                    this._Item = value;
                    this.SetChanged("Item");
                    this.SetChanged("TemplateItem");
                }
            }
        }

        public string TemplateItem
        {
            get { return Item; }
            set
            {
                // Template edits are ignored entirely during undo/redo; the restored value arrives
                // through Item instead.
                if (_InUndoRedo)
                    return;

                // Input is "value¨column", for example "5¨2" targets column 2 with "5". Any other
                // number of parts, or a non-numeric column, leaves the item untouched.
                string[] tmpTemplateItem = value.Split('¨');
                if (tmpTemplateItem.Length == 2)
                {
                    string columnValue = tmpTemplateItem[0];
                    string columnText = tmpTemplateItem[1];
                    int column;
                    if (!int.TryParse(columnText, out column))
                        return;

                    string tmpItem;
                    if (Item != null)
                        tmpItem = Item;
                    else
                        tmpItem = "";

                    string newItem = StringLine.SetElement(tmpItem, column, columnValue, '¨');
                    // If the rewritten string equals the current Item, no disabling rule runs and
                    // no notification is raised.
                    if (newItem == Item)
                        return;

                    if (_DisabledValues != null)
                    {
                        foreach (TagsGridColumnDisabledValues disabled in _DisabledValues)
                        {
                            // Rules match on the column text exactly as written, so a column given
                            // as "02" does not match a rule for "2".
                            if (columnText != disabled.ColumnOrigin)
                                continue;

                            // ValuesEnabled is a ';'-separated list. With "1;2" and a new value of
                            // "3", no entry matches, so the rule's disabled column is forced to
                            // DisabledValue.
                            string[] valuesEnabled = disabled.ValuesEnabled.Split(';');
                            bool mustDisable = true;
                            for (int i = 0; i < valuesEnabled.Length; i++)
                            {
                                if (valuesEnabled[i] == columnValue)
                                {
                                    mustDisable = false;
                                    break;
                                }
                            }

                            if (!mustDisable)
                                continue;

                            string currentItem;
                            if (Item != null)
                                currentItem = Item;
                            else
                                currentItem = "";

                            // The check reads the column from Item before this edit. When it
                            // already holds DisabledValue, newItem is left as it is for that rule.
                            if (StringLine.GetElement(currentItem, disabled.ColumnDisabled, '¨') != disabled.DisabledValue)
                                newItem = StringLine.SetElement(newItem, disabled.ColumnDisabled, disabled.DisabledValue, '¨');
                        }
                    }

                    // Assigning through the Item setter raises the Item and TemplateItem
                    // notifications only once, after all rules have been applied.
                    Item = newItem;
                }
            }
        }

        public List<string> TemplateItems
        {
            get 
            {
                // Created on first read, so the getter never returns null even after null is
                // assigned.
                if (_TemplateItems == null)
                    _TemplateItems = new List<string>();

                return _TemplateItems; 
            }
            set
            {
                _TemplateItems = value;
                // Only PropertyChanged is raised here; PropertyChanging is not.
                this.SetChanged("TemplateItems");
            }
        }

        public List<TagsGridColumnDisabledValues> DisabledValues
        {
            // May be null; TemplateItem then applies no disabling rules.
            get { return _DisabledValues; }
            set
            {
                _DisabledValues = value;
            }
        }

        public string OldTag
        {
            get { return _oldTag; }
            set { _oldTag = value; }
        }

        public bool InUndoRedo
        {
            get { return _InUndoRedo; }
            set { _InUndoRedo = value; }
        }

        public bool IsEmpty()
        {
            // Checks only the tag; an item with an empty tag but a non-empty Item still counts as
            // empty.
            return string.IsNullOrEmpty(this._Tag);
        }

        #region ICloneable Members

        /// <summary>
        /// Copies only Tag and Item, through their setters. The clone starts with no subscribers,
        /// TemplateItems, DisabledValues or OldTag.
        /// </summary>
        public object Clone()
        {
            return new TagsGridDriverItem()
            {
                Tag = this.Tag,
                Item = this.Item,
            };
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// After disposal Tag reads as "" through its getter, while Item returns null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this._Tag = null;
                    this._Item = null;
                }
            }
            disposed = true;
        }

        #endregion

        /// <summary>
        /// Returns true when the item parsed from the tag's communication string differs from this
        /// Item, and false when they are equal.
        /// </summary>
        public bool hasChangeConfig(ITag tag)
        {
            ICommURI tagCurui = new CommURI(tag.Comm.ValueString);

            if (tagCurui.Item.Equals(this.Item))
                return false;

            return true;
        }
    }
}
