/*
 * Holds an editable text value for a graphic object's properties and tracks whether a common
 * property is equal, raising a change notification when that flag flips; its validation members
 * accept every input.
 */
using Editors;
using Editors.PropertyObjects;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel;
using Kernel.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Text.Encodings.Web;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    public class GPropEdit : PropEdit, IGraphicProperty, ICommonProperty
    {
        private bool _bIsCommonPropertyEqual = true;

        /// <summary>
        /// Copies only Text, and only when newValue is a GPropEdit; null or any other type leaves
        /// this instance unchanged, and propertyName is ignored.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            GPropEdit GP = null;

            GP = newValue as GPropEdit;
            if (GP != null)
            {
                Text = GP.Text;

            }
        }

        [Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get
            {
                return _bIsCommonPropertyEqual;
            }
            set
            {
                // Returning early means SetChanged fires only on a real change.
                if (_bIsCommonPropertyEqual == value)
                    return;

                _bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError => false;

        /// <summary>
        /// Always succeeds and adds nothing to errors.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
    }
}
