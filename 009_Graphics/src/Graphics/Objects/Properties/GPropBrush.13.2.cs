/*
 * Part of a brush property for graphic objects. It copies settings from another brush, validates
 * its two expressions and releases its dynamic colour columns and expressions. SetValue copies
 * only when the source differs by CompareTo. It then either takes the source's expression and
 * dynamic colours or clears them, with InUndoRedo raised on both this object and its Expression
 * while it does so. Dispose uses isAnimationRunning as a guard: it returns early while the flag is
 * set, and it sets the flag after disposing.
 */
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
	{
        #region Properties and Attributes
        /// <summary>
        /// If newValue is not a GPropBrush, or CompareTo reports it equal, nothing is copied and
        /// only UpdateImageSource runs.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropBrush brush = newValue as GPropBrush;

            if (brush != null && CompareTo(brush) != 0)
            {
                // This tests this instance's flag, before IsFillDynamic is copied below, and the
                // source's, so the dynamic fill settings are copied if either fill is dynamic.
                if (this.IsFillDynamic || brush.IsFillDynamic)
                {
                    this.DynamicFillBackground = brush.DynamicFillBackground;
                    this.DynamicFill = brush.DynamicFill;
                    this.DynamicFillTag = brush.DynamicFillTag;
                    this.DynamicFillUseTagLimits = brush.DynamicFillUseTagLimits;
                    this.DynamicFillMinValue = brush.DynamicFillMinValue;
                    this.DynamicFillMaxValue = brush.DynamicFillMaxValue;
                    this.DynamicFillOrientation = brush.DynamicFillOrientation;
                    this.DynamicFillFlip = brush.DynamicFillFlip;
                }
                this.SelectedBrush = brush.SelectedBrush;
                this.UriToPicture = brush.UriToPicture;
                // Both handlers are detached from the column collection before IsDynamic and the
                // dynamic colours change below.
                dynamicColorColumns.UnregisterOnCollectionChanged(OnDynamicColorsCollectionChanged);
                dynamicColorColumns.UnregisterOnPropertyChanging(OnDynamicColorsChanging);
                this.IsDynamic = brush.IsDynamic;
                this.IsFillDynamic = brush.IsFillDynamic;
 
                SetNotificationChanges(false);
                if (IsDynamic)
                {
                    // The flag is raised here on this object and then on Expression, and lowered
                    // in the reverse order, so the expression and colour copy runs with both set.
                    InUndoRedo = true;
                    Expression.InUndoRedo = true;
                    Expression.Expression = brush.Expression.Expression;
                    DynamicColors.SetCollection(brush.DynamicColors);
                    // The first column's colour replaces the SelectedBrush copied earlier. With no
                    // columns, the source's brush stays.
                    if (dynamicColorColumns.Count > 0)
                    {
                        SelectedBrush = dynamicColorColumns[0].Color;
                    }
                    Expression.InUndoRedo = false;
                    InUndoRedo = false;
                }
                else
                {
                    // For a non-dynamic source, the expression is emptied and the colours are
                    // cleared only when there are any. SelectedBrush is then taken from the source
                    // again.
                    InUndoRedo = true;
                    Expression.InUndoRedo = true;
                    Expression.Expression = "";
                    if (DynamicColors.Count != 0)
                    {
                        DynamicColors.Clear();
                    }
                    SelectedBrush = brush.SelectedBrush;
                    Expression.InUndoRedo = false;
                    InUndoRedo = false;
                }
            }
            // This runs on every call, including when no copy took place.
            UpdateImageSource();
        }

        #endregion

        #region ICommonProperty Members
        

        /// <summary>
        /// The change notification is raised only when the stored value actually changes.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual {
			get {return isCommonPropertyEqualValue;}
			set {
				if (isCommonPropertyEqualValue != value) {
					isCommonPropertyEqualValue = value;
					SetChanged("IsCommonPropertyEqual");
				}
			}
		}
		/// <summary>
		/// The body is empty, so a call does nothing unless a derived class overrides it.
		/// </summary>
		public virtual void CloneValidationEvents(object oTargetObject)
        {

		}
        #endregion ICommonProperty Members

        #region Validación

        /// <summary>
        /// Reports an error if either the main expression or the one in _exprMTVItem has one.
        /// </summary>
        [Browsable(false)]
        public bool HasError { get => _expression.HasError || _exprMTVItem.HasError; }
		public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // When the dynamic fill row is not visible, validation passes without checking either
            // expression.
            if (dynamicFillVisibility2 != Visibility.Visible)
            {
                return true;
            }
            // The non-short-circuit & makes both expressions validate and add their messages to
            // errors, even when the first one fails.
            return _expression.Validate(_expression.Expression, ref errors, propertyName, objectName, fileName) &
            _exprMTVItem.Validate(_exprMTVItem.Expression, ref errors, propertyName, objectName, fileName); 
        }

        #endregion

        #region ITooltip

        public void UpdateTooltip()
        {
            // This only raises a change notification for TooltipName, so listeners read it again.
            SetChanged("TooltipName");
        }

        #endregion ITooltip Members

        #region IDisposable Members
		/// <summary>
		/// Called to dispose of the object.
		/// </summary>
		public override void Dispose() 
		{
			Dispose(true);
            GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called to dispose of the object.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
            // Once this method has finished, the flag is set, so a later call returns here as long
            // as the flag stays set.
            if (isAnimationRunning)
            {
                return;
            }
			if (disposing) 
			{
                if (dynamicColorColumns != null)
                {
                    dynamicColorColumns.UnregisterOnCollectionChanged(OnDynamicColorsCollectionChanged);
                    dynamicColorColumns.UnregisterOnPropertyChanging(OnDynamicColorsChanging);
                    // Each column has both handlers removed and is disposed, and its slot is
                    // nulled. The list is then cleared and dropped.
                    for (int i = 0; i < dynamicColorColumns.Count; i++)
                    {
                        dynamicColorColumns[i].UnregisterOnPropertyChanged(OnDynamicColorsPropertyChanged);
                        dynamicColorColumns[i].UnregisterOnPropertyChanging(OnDynamicColorsPropertyChanging);
                        dynamicColorColumns[i].Dispose();
                        dynamicColorColumns[i] = null;
                    }
                    dynamicColorColumns.Clear();
                    dynamicColorColumns = null;
                }

                if (_expression != null)
                {
                    _expression.Dispose();
                    _expression = null;
                }

                if (_exprMTVItem != null)
                {
                    _exprMTVItem.Dispose();
                    _exprMTVItem = null;
                }

                // These references are dropped so the brush, picture path and tag references are
                // no longer held by this object.
                dynamicFillColor = null;
                dynamicFillBackground = null;
                dynamicFillTag = null;
				m_Brush = null;
				m_sUriToPicture = null;

                // Assigning null drops any handlers attached to the three tag events.
                BaseTagEvent = null;
                MinTagEvent = null;
                FillTagEvent = null;
                DisposeBrushAnimator();
            }

			base.Dispose (disposing);
            // The flag is set after the base class has disposed, which arms the guard at the top
            // of this method.
            isAnimationRunning = true;
		}
		#endregion IDisposable Members
	}
}
