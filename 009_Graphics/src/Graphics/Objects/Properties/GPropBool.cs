using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Editors.PropertyObjects;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The on/off property of graphic objects: Editors' PropBool (its value, change notices, copy and
    /// compare) as a graphic property, saved with the screen. A fixed value has nothing to validate.
    /// </summary>
    [DataContract(Name = "GPropBool", Namespace = "Graphics.Objects.Properties")]
    public partial class GPropBool : PropBool, IGraphicProperty
    {
        public override object Clone()
        {
            GPropBool copy = new GPropBool();
            copy.Value = this.Value;
            return copy;
        }

        /// <summary>
        /// The visibility of the property's row (PropBool.Visibility, as callers name it).
        /// </summary>
        [Browsable(false)]
        public Visibility IsVisible
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
    }
}
