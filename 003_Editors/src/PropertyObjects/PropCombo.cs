/*
 * Holds a combo box value for the property editor: a list of option strings and a selected
 * position, plus enabled, common-value and sample flags. Setters report edits through SetChanging
 * and SetChanged from the base container, and skip SetChanging while an undo or redo is being
 * applied. Clone(object) merges two objects into one, using -1 to show that their selections
 * differ. Dispose empties and drops the option list, after which Options returns null.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Editors.PropertyObjects
{
    public class PropCombo : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty
    {
        private List<string> optionsList;
        private int itemID = 0;

        private bool isEnabled = true;
        private bool isCommonPropertyEqual = true;
        private bool isSampleProperty = false;

        [HideProperty]
        public virtual List<string> Options
        {
            get { return optionsList; }
            // The change is reported even when the same list is assigned again, and no SetChanging
            // call comes first.
            set { optionsList = value; SetChanged("Options"); }
        }

        [HideProperty]
        public virtual int SelectedIndex
        {
            get
            {
                return itemID;
            } 
            set 
            {
                // Only negative values are rejected; there is no upper bound check against
                // Options.Count, so an index past the last option is stored.
                if (value < 0)
                    return;

                if (itemID == value)
                    return;

                // While an undo or redo is being applied, the change is still reported afterwards,
                // but no SetChanging call is made first.
                if (!InUndoRedo)
                    SetChanging("SelectedIndex");
                
                itemID = value;

                SetChanged("SelectedIndex");
            } 
        }

        [HideProperty]
        public virtual bool IsEnabled
        {
            get { return isEnabled; }
            set {

                if (isEnabled == value)
                    return;
                
                isEnabled = value;
                
                SetChanged("IsEnabled");
            }
        }

        public PropCombo()
        {
            // Both flags already start as true, so these setters return early and raise no change
            // events.
            IsEnabled = true;
            IsCommonPropertyEqual = true;

            optionsList = new List<string>();  
        }

        #region ICloneable Members

        /// <summary>
        /// The copy gets its own Options list holding the same strings, so adding or removing
        /// options on one is not seen by the other.
        /// </summary>
        public Object Clone()
        {
            PropCombo prop = new PropCombo();
            // The selection is copied before the options, so for a moment the copy's index refers
            // to an empty list.
            prop.SelectedIndex = this.SelectedIndex;
            prop.Options = new List<string>(this.Options);
            return prop;
        }

        public virtual object Clone(Object obj)
        {
            if (!(obj is PropCombo))
                return null;

            PropCombo prop = new PropCombo();
            prop.Options = new List<string>();
            foreach (string str in Options)
            {
                prop.Options.Add(str);
            }

            // Writing the field directly gets -1 past the setter, which rejects negatives; it
            // marks a mixed selection, as when this object selects 1 and obj selects 3.
            if (SelectedIndex != ((PropCombo)obj).SelectedIndex)
                prop.itemID = -1;
            else
                prop.SelectedIndex = SelectedIndex;

            return prop;
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            PropCombo p = obj as PropCombo;
            if (p == null)
                return 1;

            int prevSelectedIndex = p.SelectedIndex;

            // The other object's index is compared with this one's, so when this selects 2 and p
            // selects 5 the result is 5.CompareTo(2), which is 1.
            return prevSelectedIndex.CompareTo(this.SelectedIndex);
        }

        #endregion

        public virtual void SetValue(Object newValue, string propertyName)
        {
            PropCombo p = newValue as PropCombo;
            if (p == null)
                return;

            // Both branches copy only SelectedIndex, so any property name gives the same result.
            switch (propertyName)
            {
                case "SelectedIndex":
                    SelectedIndex = p.SelectedIndex;
                    break;
                default:
                    SelectedIndex = p.SelectedIndex;
                    break;
            }

        }

        #region ICommonTagProperty Members
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual == value)
                    return;

                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
        #endregion

        #region ISampleTagProperty Members

        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return isSampleProperty;
            }
            set
            {
                isSampleProperty = value;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The flag is set only after base.Dispose runs, so a second call returns here at once.
            if (_disposed)
                return;

            if (disposing)
            {
                if (optionsList != null)
                {
                    for (int i = 0; i < optionsList.Count; ++i)
                    {
                        optionsList[i] = null;
                    }
                    optionsList.Clear();
                    optionsList = null;
                }
            }

            base.Dispose(disposing);
            _disposed = true;
        }
    }
}
