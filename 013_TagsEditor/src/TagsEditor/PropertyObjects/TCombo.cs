/*
 * Holds the state behind a combo box: an option list, a selected index and an enabled flag. Each
 * setter stores its value and reports the property name through SetChanged. The flag starts true,
 * the index starts at 0 and the list starts null. Disposing clears and drops the list.
 */
using System;
using Editors;
using System.Collections.Generic;

namespace TagsEditor.PropertyObjects
{
    public class TCombo : AbstractPropertyContainer
    {
        private List<string> _options;
        private int _selectedIndex;
        private bool _isEnabled;
        [HidePropertyAttribute]
        public virtual List<string> Options
        {
            get { return _options; }
            set
            {
                // Unlike the other setters, this one has no equality check, so assigning the same
                // list again still raises a change.
                _options = value;
                SetChanged("Options");
            }
        }

        [HidePropertyAttribute]
        public virtual int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Repeated assignment of the current index raises no change. The value is not
                // checked against the size of Options.
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                SetChanged("SelectedIndex");
            }
        }

        [HidePropertyAttribute]
        public virtual bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                SetChanged("IsEnabled");
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            // The base class's _disposed flag makes a second Dispose call return here.
            if (_disposed)
                return;
            if (disposing) {
                if (_options != null)
                {
                    // Clear empties the list itself, so any other code still holding this list
                    // sees it empty.
                    _options.Clear();
                    _options = null;
                }
            }
            base.Dispose(disposing);
        }

        public TCombo()
        {
            _isEnabled = true;
        }
    }
}
