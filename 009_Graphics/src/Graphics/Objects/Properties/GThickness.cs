/*
 * Holds one double thickness, default 1, and reports changes through the base container's
 * SetChanging and SetChanged notifications. Writes go through the Thickness setter, which SetValue
 * also uses to copy another instance's value. Clone and CompareTo let callers copy instances and
 * test them for equal thickness. The validation members accept everything and report no error.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public class GThickness : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        private double _thickness = 1;

        public double Thickness
        {
            get { return _thickness; }
            set
            {
                // Assigning the current value returns early, so no notification is raised.
                if (_thickness != value)
                {
                    // During undo or redo the changing notice is skipped, but the changed notice
                    // still fires.
                    if (!InUndoRedo)
                    {
                        SetChanging("Thickness");
                    }
                    _thickness = value;
                    SetChanged("Thickness");
                }

            }
        }

        public object Clone()
        {
            var res = new GThickness();
            res.Thickness = this.Thickness;
            return res;
        }

        /// <summary>
        /// Only tests equality: 0 for equal Thickness, otherwise 1, never -1; comparing 2 with 3
        /// gives 1 both ways.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj == null)
                return 1;

            var ct = obj as GThickness;
            if(ct == null)
                return 1;

            if(ct.Thickness != this.Thickness)
                return 1;

            return 0;
        }

        /// <summary>
        /// propertyName is ignored, and a value that is not a GThickness leaves this unchanged.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var newThickness = newValue as GThickness;
            if(newThickness != null)
            {
                this.Thickness = newThickness.Thickness;
                // Raised even when the setter saw an equal value and sent nothing.
                SetChanged("Thickness");
            }
        }

        private bool isCommonPropertyEqual = true;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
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
        /// Always returns true and adds nothing to errors, whatever the text.
        /// </summary>
        public bool Validate(string text,
                             ref List<MessageData> errors,
                             string propertyName = "",
                             string objectName = "",
                             string fileName = "",
                             string filePath = "")
        {
            return true;
        }
    }
}
