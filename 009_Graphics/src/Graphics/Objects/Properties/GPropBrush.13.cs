/*
 * Copies one brush's settings into another and handles its validation, error state and cleanup.
 * SetValue runs only when the incoming value is a GPropBrush that compares as different. It copies
 * dynamic fill settings, the brush and the picture URI, then either takes the source's expression
 * and dynamic colors or clears both, with undo/redo flags raised around those writes. HasError and
 * Validate combine the results of two expression objects. Dispose unregisters the collection and
 * column handlers, disposes owned objects and drops references, so nothing here may be used after
 * it.
 */
using Editors;

namespace Graphics.Objects.Properties
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    using Kernel.Messages;
    using Kernel.Helpers;
    using ItemObjects;
    using WPFHelpers.Controls;
    using System.ComponentModel;
    using Kernel.Tag;
    using System.Windows.Controls;
    using WPFHelpers.Collections;

    /// <summary>
    /// Class used to define a brush.
    /// </summary>
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IGraphicProperty, IComparable, ICommonProperty, ITooltip
    {
        #region Methods
        public void SetValue(object newValue, string propertyName)
        {
            var vals = newValue as GPropBrush;
            // A null value or a non-GPropBrush skips all copying, as does an equal brush, but
            // UpdateImageSource still runs at the end.
            if (vals != null && this.CompareTo(vals) != 0)
            {
                // Tests both this brush's own IsFillDynamic, before it is overwritten further down,
                // and the source's, so the dynamic fill settings are copied if either fill is dynamic.
                if (IsFillDynamic || vals.IsFillDynamic)
                {
                    DynamicFillBackground   = vals.DynamicFillBackground;
                    DynamicFill         = vals.DynamicFill;
                    DynamicFillTag      = vals.DynamicFillTag;
                    DynamicFillUseTagLimits = vals.DynamicFillUseTagLimits;
                    DynamicFillMinValue = vals.DynamicFillMinValue;
                    DynamicFillMaxValue = vals.DynamicFillMaxValue;
                    DynamicFillOrientation = vals.DynamicFillOrientation;
                    DynamicFillFlip     = vals.DynamicFillFlip;
                }

                // SelectedBrush is set here and may be set again below: from the first dynamic
                // color when the brush is dynamic, or again from the source otherwise.
                SelectedBrush       = vals.SelectedBrush;
                UriToPicture        = vals.UriToPicture;

                // The collection handlers are detached before IsDynamic and the dynamic colors
                // change, so replacing or clearing the collection below does not reach
                // OnDynamicColorsCollectionChanged or OnDynamicColorsChanging.
                dynamicColorColumns.UnregisterOnCollectionChanged(OnDynamicColorsCollectionChanged);
                dynamicColorColumns.UnregisterOnPropertyChanging(OnDynamicColorsChanging);

                IsDynamic           = vals.IsDynamic;
                IsFillDynamic       = vals.IsFillDynamic;

                SetNotificationChanges(false);

                if (IsDynamic)
                {
                    // Both flags are raised before the expression and colors are written and
                    // lowered in reverse order afterwards, and the non-dynamic branch does the
                    // same.
                    InUndoRedo = true;
                    Expression.InUndoRedo = true;
                    Expression.Expression = vals.Expression.Expression;
                    DynamicColors       .SetCollection(vals.DynamicColors);

                    // With a source holding three dynamic color columns, the count is 3 after
                    // SetCollection, so the brush shown becomes the color of column 0.
                    if (dynamicColorColumns.Count > 0)
                        SelectedBrush = dynamicColorColumns[0].Color;

                    Expression.InUndoRedo = false;
                    InUndoRedo = false;
                }
                else
                {
                    InUndoRedo = true;
                    Expression.InUndoRedo = true;
                    // A non-dynamic brush keeps no expression or dynamic colors, so both are
                    // emptied rather than copied.
                    Expression.Expression = "";

                    if (DynamicColors.Count != 0)
                        DynamicColors.Clear();

                    SelectedBrush = vals.SelectedBrush;
                    Expression.InUndoRedo = false;
                    InUndoRedo = false;
                }
            }

            UpdateImageSource();
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonEqual; }
            set
            {
                // Assigning the same value returns early, so SetChanged is raised only on a real
                // change.
                if (isCommonEqual == value)
                    return;

                isCommonEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // Either expression reporting an error makes the whole brush report one.
                if (this._expression.HasError)
                    return true;

                return this._exprMTVItem.HasError;
            }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // When dynamic fill is not visible, the expressions are not checked and errors is left
            // untouched.
            if (dynamicFillVisibility != Visibility.Visible)
            {
                return true;
            }

            // The non-short-circuit & runs both validations even if the first fails, so errors
            // from both expressions are collected.
            return 
                this._expression.Validate(_expression.Expression, ref errors, propertyName, objectName,fileName) &
                this._exprMTVItem.Validate(_exprMTVItem.Expression, ref errors, propertyName, objectName, fileName)
                ;
        }

        public void UpdateTooltip()
        {
              SetChanged("TooltipName");   
        }

        /// <summary>
        /// IDispose
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);
            // Cleanup is fully done by Dispose(true), so the finalizer need not run.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The isDisposed guard makes repeated calls do nothing.
            if (isDisposed)
                return;

            // The finalizer path only lets the base class clean up and marks the brush disposed,
            // without touching the managed members below.
            if (!disposing)
            {
                base.Dispose(disposing);
                isDisposed = true;
                return;
            }

            if (this.dynamicColorColumns is not null)
            {
                this.dynamicColorColumns.UnregisterOnCollectionChanged(this.OnDynamicColorsCollectionChanged);
                this.dynamicColorColumns.UnregisterOnPropertyChanging(this.OnDynamicColorsChanging);
                // Each column has its handlers removed before it is disposed, and its slot is set
                // to null before the collection is cleared and dropped.
                for (int i = 0; i < this.dynamicColorColumns.Count; i++)
                {
                    this.dynamicColorColumns[i].UnregisterOnPropertyChanged(this.OnColumnPropertyChanged);
                    this.dynamicColorColumns[i].UnregisterOnPropertyChanging(this.OnColumnPropertyChanging);
                    this.dynamicColorColumns[i].Dispose();
                    this.dynamicColorColumns[i] = null;
                }
                this.dynamicColorColumns.Clear();
                this.dynamicColorColumns = null;
            }

            // The two expression objects are owned by this brush, so they are disposed here and
            // their fields set to null.
            if (this._expression != null)
            {
                this._expression.Dispose();
                this._expression = null;
            }

            if (this._exprMTVItem != null)
            {
                this._exprMTVItem.Dispose();
                this._exprMTVItem = null;
            }

            this.dynamicFillColor = null;
            this.dynamicFillBackground = null;

            this.dynamicFillTag = null;

            this.m_Brush = null;
            this.m_sUriToPicture = null;

            this.brushChanged = null;

            this._eventDTColorLowLimit = null;
            this.dynamicFillChanged = null;

            this.DisposeAnimator();

            // The base class is disposed after this class's own members, and isDisposed is set
            // last.
            base.Dispose(disposing);
            isDisposed = true;
        }

        #endregion
    }
}
