/*
 * Event data with two flags: whether a view changed, fixed at construction, and whether a tab was
 * clicked, which receivers may overwrite.
 */
using System;

namespace Editors
{
    public class BoolEventArgs : EventArgs
    {
        private bool _viewChanged;
        private bool _tabClicked;



        public bool ViewChanged
        {
            get { return _viewChanged; }
        }

        public bool TabClicked
        {
            get
            {
                return _tabClicked;
            }

            set
            {
                _tabClicked = value;
            }
        }

        /// <summary>
        /// Omitting tabClicked yields a non-tab event.
        /// </summary>
        public BoolEventArgs(bool viewChanged, bool tabClicked = false)
        {
            _viewChanged = viewChanged;
            _tabClicked = tabClicked;
        }
    }
}
