/*
 * Holds a legend's width and height as two validated double editors for a property grid,
 * serialized by data contract under the names Weight and Height. The Width and Height setters and
 * SetValue replace an editor and raise a change notification through SetChanged. After
 * deserialization, missing editors are recreated and each editor's current value becomes its
 * initial value. Cloning, comparison, validation and error checks all work on the pair of editors.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GSizeLegend", Namespace = "Graphics.Objects.Properties")]
    public partial class GSizeLegend : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Data members

        /// <summary>
        /// Backs the Width property despite its name; the data member name stays Weight, so
        /// renaming the field does not change the stored name.
        /// </summary>
        [DataMember(Name = "Weight")]
        private GValidatedPropEditDouble weight;

        [DataMember(Name = "Height")]
        private GValidatedPropEditDouble height;

        private bool isCommonPropertyEqual;

        private bool isDisposed;

        #endregion

        #region Public Properties

        [OrderAttribute(0)]
        [AttributeCategory("Misc")]
        [AttributeDescription("Description_Width")]
        [AttributeTooltip("PropertyGrid_Config_LegendSize_Width")]
        [AttributeDisplayName("DisplayName_Width")]
        public virtual GValidatedPropEditDouble Width
        {
            get { return weight; }
            set
            {
                weight = value;
                SetChanged("Width");
            }
        }

        [OrderAttribute(1)]
        [AttributeCategory("Misc")]
        [AttributeDescription("Description_Height")]
        [AttributeTooltip("PropertyGrid_Config_LegendSize_Height")]
        [AttributeDisplayName("DisplayName_Height")]
        public virtual GValidatedPropEditDouble Height
        {
            get { return height; }
            set
            {
                height = value;
                SetChanged("Height");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Both editors exist from construction, so every member here can read them until Dispose
        /// sets them to null.
        /// </summary>
        public GSizeLegend()
        {
            isCommonPropertyEqual = true;
            weight = new GValidatedPropEditDouble();
            height = new GValidatedPropEditDouble();
        }

        #endregion

        #region Operations

        public override string ToString()
        {
            // Reads the wrapped value through .Value, so a value without content fails here; F0
            // rounds to whole numbers, so width 120.6 and height 40 print as (121, 40).
            return String.Format("({0:F0}, {1:F0})", weight.Value.Value, height.Value.Value);
        }

        /// <summary>
        /// Data contract deserialization does not run the constructor, so a member absent from the
        /// stored data would otherwise stay null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (weight == null)
            {
                weight = new GValidatedPropEditDouble();
            }
            if (height == null)
            {
                height = new GValidatedPropEditDouble();
            }
            // Sets the loaded value as the baseline each editor keeps as its initial value.
            weight.InitialValue = weight.Value;
            height.InitialValue = height.Value;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The initializer runs after the constructor and replaces the editors the constructor
            // made; IsCommonPropertyEqual is not copied and starts as true in the clone.
            return new GSizeLegend
            {
                height = height.Clone() as GValidatedPropEditDouble,
                weight = weight.Clone() as GValidatedPropEditDouble
            };
        }

        public object Clone(object obj)
        {
            // Any argument that is not a GSizeLegend, including null, yields null instead of an
            // exception.
            if (!(obj is GSizeLegend))
                return (null);
            return new GSizeLegend
            {
                height = (obj as GSizeLegend).height.Clone() as GValidatedPropEditDouble,
                weight = (obj as GSizeLegend).weight.Clone() as GValidatedPropEditDouble
            };
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Returns 0 only when both editors pass the != test and 1 in every other case, never a
        /// negative value, so it tests equality and gives no ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GSizeLegend comp = obj as GSizeLegend;
            if (comp == null)
            {
                return (1);
            }
            if (comp.weight != weight)
            {
                return (1);
            }
            if (comp.height != height)
            {
                return (1);
            }
            return (0);
        }

        #endregion

        #region IGraphicProperty Members

        /// <summary>
        /// Takes only the member named by propertyName from the other legend; other names, or a
        /// newValue that is not a GSizeLegend, change nothing and raise no notification.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GSizeLegend sizeLegendNew = newValue as GSizeLegend;
            if (sizeLegendNew != null)
            {
                if (propertyName == "Width")
                {
                    weight = sizeLegendNew.weight;
                    SetChanged("Width");
                }
                else if (propertyName == "Height")
                {
                    height = sizeLegendNew.height;
                    SetChanged("Height");
                }
            }
        }
        #endregion

        #region ICommonProperty Members

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return isCommonPropertyEqual;
            }
            set
            {
                // Raises a change notification only when the value actually changes, so setting
                // the same value twice notifies once.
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

        #endregion

        #region Validation

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // Height is checked first, and either editor's error makes the whole legend report
                // an error.
                if (height.HasError)
                {
                    return true;
                }
                return this.Width.HasError;
            }
        }

        /// <summary>
        /// Each editor validates the text of its own current value under its own name; text,
        /// propertyName and filePath are not used.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The non-short-circuit & runs both validations, so errors for Height and Width are
            // both added to the list.
            return height.Validate(height.Value.Value.ToString(), ref errors, "Height", objectName, fileName, "") &
                weight.Validate(weight.Value.Value.ToString(), ref errors, "Width", objectName, fileName, "");
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Sets each editor to null after disposing it, so members that read them, such as ToString
        /// or HasError, must not be called after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (height != null)
                {
                    height.Dispose();
                    height = null;
                }
                if (weight != null)
                {
                    weight.Dispose();
                    weight = null;
                }
            }
        }

        #endregion
    }
}
