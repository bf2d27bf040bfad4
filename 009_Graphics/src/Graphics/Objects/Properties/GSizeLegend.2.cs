using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Editors;
using ConfigSuite;

namespace Graphics.Objects.Properties
{
    public partial class GSizeLegend : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
    {
#if false // repeat of GSizeLegend.cs
        public GSizeLegend()
        {
            isCommonPropertyEqual=true;
            height = new GValidatedPropEditDouble();
            width = new GValidatedPropEditDouble();
        }

        /// <summary>
        /// Saved data stores the width under the member name "Weight", so renaming this name would
        /// stop existing files from restoring the width.
        /// </summary>
        [DataMember(Name="Weight")]
        private GValidatedPropEditDouble width;
        [AttributeHelper.AttributeDescription("Description_Width")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_LegendSize_Width")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.Order(0)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Width")]
        public virtual GValidatedPropEditDouble Width
        {
            get { return width; }
            set
            {
                width = value;
                SetChanged("Width");
            }
        }

        [DataMember(Name="Height")]
	    private GValidatedPropEditDouble height;
        [AttributeHelper.AttributeDisplayName("DisplayName_Height")]
        [AttributeHelper.AttributeDescription("Description_Height")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_LegendSize_Height")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.Order(1)]
        public virtual GValidatedPropEditDouble Height
        {
            get { return height; }
            set
            {
                height = value;
                SetChanged("Height");
            }
        }

        public override string ToString()
        {
            // The F0 format rounds both values to whole numbers in the current culture, so a width
            // of 120.6 and a height of 40.2 display as "(121, 40)".
            return string.Format(CultureInfo.CurrentCulture, "({0:F0}, {1:F0})", width.Value.Value, height.Value.Value);
        }

        /// <summary>
        /// Data contract deserialization skips constructors, so missing members arrive as null and
        /// must be recreated here before use.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            if (width == null)
                width = new GValidatedPropEditDouble();
            if (height == null)
                height = new GValidatedPropEditDouble();
            // The loaded values become the initial values, so change tracking measures later edits
            // against the saved state and not against the defaults.
            width.InitialValue = width.Value;
            height.InitialValue = height.Value;
        }

        public object Clone()
        {
            // Each size is cloned, so edits to the copy never reach this instance's editors.
            return new GSizeLegend
                       {
                           height = height.Clone() as GValidatedPropEditDouble,
                           width = width.Clone() as GValidatedPropEditDouble,
                       };
        }

        public object Clone(object obj)
        {
            // Any argument that is not a GSizeLegend, including null, yields null instead of
            // throwing.
            if (!(obj is GSizeLegend)) return null;
            
            return new GSizeLegend
                       {
                           height = (obj as GSizeLegend).height.Clone() as GValidatedPropEditDouble,
                           width = (obj as GSizeLegend).width.Clone() as GValidatedPropEditDouble,
                       };
        }

        public int CompareTo(object obj)
        {
            GSizeLegend p = obj as GSizeLegend;
            if (p == null) return 1;
            // The == operator compares references here, so this returns 0 only when both objects
            // hold the same size editors. Every other case, including null, returns 1.
            if ( p.Height == Height &&
                        p.Width == Width)
                return 0;
            return 1;
        }

        bool isCommonPropertyEqual;
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set { if (isCommonPropertyEqual != value) { isCommonPropertyEqual = value; SetChanged("IsCommonPropertyEqual"); } }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (height.HasError) return true;
                return Width.HasError;
            }
        }

        public virtual bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool bReturn = true;
            // Both sizes are always validated, even when the height fails, so that errors collects
            // messages for each of them. The text argument is not used.
            bReturn = height.Validate(height.Value.Value.ToString(), ref errors, "Height", objectName, fileName);
            bReturn =  width.Validate(width.Value .Value .ToString(), ref errors, "Width", objectName, fileName) && bReturn;
            return bReturn;
        }

        public void SetValue(object newValue, string propertyName)
        {
            GSizeLegend b = newValue as GSizeLegend;
            if (b == null) return;
            if (propertyName == "Height")
            {
                // The editor object is shared with the source and not copied, so later edits
                // through either owner affect both.
                height = b.height;
                SetChanged("Height");
            }
            if (propertyName == "Width")
            {
                width = b.width;
                SetChanged("Width");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if ( disposed )
                return;
            // Setting the fields to null after disposal keeps a second call from disposing them
            // again. Members read after this point throw.
            if (disposing)
            {
                if (height != null)
                {
                    height.Dispose();
                    height = null;
                }

                if (width != null)
                {
                    width.Dispose();
                    width = null;
                }
            }
        }
#endif
        bool disposed = false;
    }
}
