/*
 * Holds one corner radius as a graphic property that reports its edits: a real change to the value
 * raises a changing notification first, unless an undo or redo is running, and a changed
 * notification after the store. Clone, CompareTo and SetValue copy or compare only that radius.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Graphics.Objects.Properties
{
    public class GCornerRadius : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        private double _CornerRadius =0;
        public double CornerRadius
        {
            get { return _CornerRadius; }
            set
            {
                // Setting the same value raises neither notification.
                if (_CornerRadius != value)
                {
                    if (!InUndoRedo)
                        SetChanging("CornerRadius");
                    _CornerRadius = value;
                    SetChanged("CornerRadius");
                }
            }
        }

        public object Clone()
        {
            GCornerRadius gSize = new GCornerRadius();
            gSize.CornerRadius = CornerRadius;

            return gSize;
        }

        /// <summary>
        /// Tests equality, not order: it returns 0 only for a GCornerRadius with exactly the same
        /// radius, and 1 for anything else, including null or a smaller radius.
        /// </summary>
        public int CompareTo(object obj)
        {
            GCornerRadius gSize = obj as GCornerRadius;
            if (gSize != null)
                if (gSize.CornerRadius == CornerRadius)
                    return 0;
            return 1;
        }

        public void SetValue(object newValue, string propertyName)
        {
            GCornerRadius gSize = newValue as GCornerRadius;
            if (gSize != null)
            {
                CornerRadius = gSize.CornerRadius;
                // This raises changed even when the radius was already equal; propertyName is
                // ignored.
                SetChanged("CornerRadius");
            }
        }

        private bool _IsCommonPropertyEqual = true;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _IsCommonPropertyEqual; }
            set 
            {
                if (_IsCommonPropertyEqual == value)
                    return;
                _IsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
            
        }
        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }
        /// <summary>
        /// Always succeeds and never adds to errors, matching HasError being always false.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
    }
}
