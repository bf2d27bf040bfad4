/*
 * Copies one or all of four side thickness values (left, right, top, bottom) and their tag objects
 * from another instance of the same type, then raises the matching change notifications. It also
 * exposes a flag marking whether a property shared across objects is equal, and reports an error
 * state drawn from the tags and size values. The same tags and size values are checked again in
 * Validate, which gathers every failure into a shared message list.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Graphics.Objects.Properties
{
    public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Anything that is not this type, null included, is ignored. The name picks a single side
        /// to copy. A null or empty name copies all four sides.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            var oCB = newValue as Properties.GButtonThickness;
            if (oCB == null)
                return;

            switch (propertyName)
            {
                case STR_LEFT_NAME:
                    this._Left = oCB._Left;
                    this._LeftTag = oCB._LeftTag;
                    // The tag expression is rewritten as the copied value with no decimal places,
                    // so a copied side and its displayed expression match.
                    _LeftTag.Expression = oCB._Left.ToString("F0");
                    base.SetChanged("BTLeft");
                    // The extra change notice is raised only when the tag is attached to a
                    // container.
                    if (_LeftTag.Container != null)
                        SetNotificationChange();
                    base.SetChanged("DisplayBTLeftTag");
                    break;
                case STR_RIGHT_NAME:
                    this._Right = oCB._Right;
                    this._RightTag = oCB._RightTag;
                    _RightTag.Expression = oCB._Right.ToString("F0");
                    base.SetChanged("BTRight");
                    if (_RightTag.Container != null)
                        SetNotificationChange();
                    base.SetChanged("DisplayBTRightTag");
                    break;
                case STR_TOP_NAME:
                    this._Top = oCB._Top;
                    this._TopTag = oCB._TopTag;
                    _TopTag.Expression = oCB._Top.ToString("F0");
                    base.SetChanged("BTTop");
                    if (_TopTag.Container != null)
                        SetNotificationChange();
                    base.SetChanged("DisplayBTTopTag");
                    break;
                case STR_BOTTOM_NAME:
                    this._Bottom = oCB._Bottom;
                    this._BottomTag = oCB._BottomTag;
                    _BottomTag.Expression = oCB._Bottom.ToString("F0");
                    base.SetChanged("BTBottom");
                    if (_BottomTag.Container != null)
                        SetNotificationChange();
                    base.SetChanged("DisplayBTBottomTag");
                    break;
                // A non-empty name that matches no side returns without changing anything.
                default:
                    if (!string.IsNullOrEmpty(propertyName))
                        return;

                    // The whole-object copy takes values and tags as they stand, without rewriting
                    // any tag expression.
                    this._Left = oCB._Left;
                    this._LeftTag = oCB._LeftTag;
                    base.SetChanged("BTLeft");
                    this._Right = oCB._Right;
                    this._RightTag = oCB._RightTag;
                    base.SetChanged("BTRight");
                    this._Top = oCB._Top;
                    this._TopTag = oCB._TopTag;
                    base.SetChanged("BTTop");
                    this._Bottom = oCB._Bottom;
                    this._BottomTag = oCB._BottomTag;
                    base.SetChanged("BTBottom");

                    // In the full copy the extra change notice needs all four tags to have a
                    // container. If even one is detached, it is skipped.
                    if (_LeftTag.Container != null &&
                        _RightTag.Container != null &&
                        _TopTag.Container != null &&
                        _BottomTag.Container != null)
                        SetNotificationChange();

                    // The display notices come after every field is assigned, so listeners never
                    // see a partly copied object.
                    base.SetChanged("DisplayBTLeftTag");
                    base.SetChanged("DisplayBTRightTag");
                    base.SetChanged("DisplayBTTopTag");
                    base.SetChanged("DisplayBTBottomTag");
                    break;
            }
        }

        #region ICommonProperty Members
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                // A notice is raised only on a real change, so setting the same value twice stays
                // silent.
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    base.SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Nothing is done here by default. Overriding types can use this to copy validation
        /// handlers onto the target.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // Short-circuit OR: the first side or size that reports an error decides the
                // result, and the rest are not checked.
                return
                this._LeftTag.HasError ||
                this._RightTag.HasError ||
                this._TopTag.HasError ||
                this._BottomTag.HasError ||
                this.leftSize.HasError ||
                this.rightSize.HasError ||
                this.topSize.HasError ||
                this.bottomSize.HasError;
            }
        }

        #endregion

        /// <summary>
        /// The text parameter is not read. Each tag validates its own expression instead.
        /// </summary>
        public virtual bool Validate(
            string text,
            ref List<MessageData> errors,
            string propertyName = "",
            string objectName = "",
            string fileName = "",
            string filePath = "")
        {
            // Using &= instead of && makes every check run even after one fails, so all errors are
            // added to the list. For example, if only the left tag fails, the result is false but
            // the right, top and bottom messages are still collected.
            bool bRet = true;

            bRet &= this._LeftTag.Validate(this._LeftTag.Expression, ref errors, STR_LEFT_NAME, objectName, fileName);
            bRet &= this._RightTag.Validate(this._RightTag.Expression, ref errors, STR_RIGHT_NAME, objectName, fileName);
            bRet &= this._TopTag.Validate(this._TopTag.Expression, ref errors, STR_TOP_NAME, objectName, fileName);
            bRet &= this._BottomTag.Validate(this._BottomTag.Expression, ref errors, STR_BOTTOM_NAME, objectName, fileName);

            // During whole-application validation only the tag expressions are checked, and the
            // size values are skipped.
            if (LogicalCompiler.ValidatingApplication)
                return bRet;

            // Each size value is converted to text and checked under the same property name as its
            // tag, so any messages appear under that side.
            bRet &= this.leftSize.Validate(this.leftSize.Value.Value.ToString(), ref errors, STR_LEFT_NAME, objectName, fileName);
            bRet &= this.rightSize.Validate(this.rightSize.Value.Value.ToString(), ref errors, STR_RIGHT_NAME, objectName, fileName);
            bRet &= this.topSize.Validate(this.topSize.Value.Value.ToString(), ref errors, STR_TOP_NAME, objectName, fileName);
            bRet &= this.bottomSize.Validate(this.bottomSize.Value.Value.ToString(), ref errors, STR_BOTTOM_NAME, objectName, fileName);

            return bRet;
        }
    }
}
