/*
 * Keeps the four sides of a button's border thickness. Each side is held three ways: a stored
 * number, a validated size wrapper and an editable expression, and the class keeps the three in
 * step. Expression edits reach DisplayTagsProperyChanged, which parses them, clamps them at zero,
 * pushes them to the owning control and stores them through the validating setters such as _Left.
 * Edits to a wrapper flow the other way and rewrite the expression as a whole number unless it
 * holds a tag expression. Nothing is wired until SetNotificationChange attaches the handlers,
 * which Dispose later detaches. The deserialization hook rebuilds the wrappers and repairs the
 * stored expressions.
 */
using ConfigSuite;
using Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
    {
        /// <summary>
        /// Side names. They are set as each GExpr's PropertyName so DisplayTagsProperyChanging can
        /// tell which side changed. They are also the side keys passed to GButton's
        /// Get/SetBorderThickness and the property names reported by Validate.
        /// </summary>
        public const string STR_LEFT_NAME = "Left";
        public const string STR_RIGHT_NAME = "Right";
        public const string STR_TOP_NAME = "Top";
        public const string STR_BOTTOM_NAME = "Bottom";
        /// <summary>
        /// Serialized expression for each side, kept as a public field so Clone and SetValue can
        /// swap the instance. Its text mirrors the number as a whole number unless it holds a tag
        /// expression.
        /// </summary>
        [DataMember(Name = "LeftTag")]
        public GExpr _LeftTag = new GExpr();
        [DataMember(Name = "RightTag")]
        public GExpr _RightTag = new GExpr();
        [DataMember(Name = "TopTag")]
        public GExpr _TopTag = new GExpr();
        [DataMember(Name = "BottomTag")]
        public GExpr _BottomTag = new GExpr();
        /// <summary>
        /// Fixed at construction and copied by both Clone overloads. It is passed as the pressed
        /// argument of every GButton border-thickness call, so this object reads and writes only
        /// that state's thickness.
        /// </summary>
        [DataMember(Name = "Pressed")]
        private bool mPressed = false;
        /// <summary>
        /// Stored side values, serialized. Thickness and ToString report these. Most writes go
        /// through the _Left-style setters, which keep a value only if the wrapper accepts it, but
        /// the wrapper-change path assigns them directly.
        /// </summary>
        [DataMember(Name = "Left")]
        private double mLeft = 0;
        [DataMember(Name = "Right")]
        private double mRight = 0;
        [DataMember(Name = "Top")]
        private double mTop = 0;
        [DataMember(Name = "Bottom")]
        private double mBottom = 0;
        /// <summary>
        /// While true, DisplayTagsProperyChanged ignores expression edits entirely. Wrapper changes
        /// and the loading path are still handled.
        /// </summary>
        private bool mPreview = false;
        /// <summary>
        /// Validated wrappers for each side. They are not serialized, so both the constructor and
        /// SetValuesOnDeserialized create them. Their Value is nullable, which is why the code
        /// reads it with ?? and .Value.Value.
        /// </summary>
        private GValidatedPropSizeDouble mLeftPropValue;
        private GValidatedPropSizeDouble mRightPropValue;
        private GValidatedPropSizeDouble mTopPropValue;
        private GValidatedPropSizeDouble mBottomPropValue;
        /// <summary>
        /// Backing flag for the Changed override.
        /// </summary>
        private bool bBTChanged = false;
        /// <summary>
        /// Expression text captured just before an edit by DisplayTagsProperyChanging. The changed
        /// handler only inspects it: if an expression is cleared and this text was a valid tag name
        /// containing '@', the expression is refilled with the current number.
        /// </summary>
        [DataMember(Name = "LastLeft")]
        public string _lastLeft = "";
        [DataMember(Name = "LastRight")]
        public string _lastRight = "";
        [DataMember(Name = "LastTop")]
        public string _lastTop = "";
        [DataMember(Name = "LastBottom")]
        public string _lastBottom = "";
        /// <summary>
        /// Set only around the expression rewrite in the restore branch, so
        /// DisplayTagsProperyChanging does not overwrite the OldX and _lastX snapshots during that
        /// internal write.
        /// </summary>
        private bool bRestoringExpression = false;
        /// <summary>
        /// Set to true by DisplayTagsProperyChanging when an expression edit begins. Nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool bChangedByText = false;
        /// <summary>
        /// Previous numeric value of each side. It is recorded before an expression edit, before _X
        /// is reassigned, and on the loading path when the tag's initial value differs.
        /// </summary>
        private double oldLeft = 0;
        private double oldRight = 0;
        private double oldTop = 0;
        private double oldBottom = 0;
        /// <summary>
        /// Per-side loading flags. While a flag is set, the next change notification for that side
        /// takes the loading path, and that path clears the flag itself.
        /// </summary>
        private bool mLeftLoading = false;
        private bool mRightLoading = false;
        private bool mTopLoading = false;
        private bool mBottomLoading = false;
        /// <summary>
        /// Starts true. Changing it raises "IsCommonPropertyEqual", which DisplayTagsProperyChanged
        /// deliberately ignores.
        /// </summary>
        private bool mIsCommonPropertyEqual = true;
        /// <summary>
        /// Set at the very end of Dispose, so any later Dispose call returns at once.
        /// </summary>
        private bool bIgnoringNotification = false;

        /// <summary>
        /// Expression shown in the property grid for the left side. The setter only swaps the
        /// reference and raises "DisplayBTLeftTag". It does not attach this object's handlers to
        /// the new instance; SetNotificationChange does that.
        /// </summary>
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.AttributeDescription("Description_LeftThickness")]
        [AttributeHelper.OrderAttribute(1)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_BorderThickness_Left")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Left")]
        public virtual GExpr DisplayLeftTag
        {
            get
            {
                return _LeftTag;
            }
            set
            {
                _LeftTag = value;
                SetChanged("DisplayBTLeftTag");
            }
        }

        /// <summary>
        /// Same as DisplayLeftTag for the right side, raising "DisplayBTRightTag".
        /// </summary>
        [AttributeHelper.OrderAttribute(2)]
        [AttributeHelper.AttributeDescription("Description_RightThickness")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Right")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_BorderThickness_Right")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GExpr DisplayRightTag
        {
            get
            {
                return _RightTag;
            }
            set
            {
                _RightTag = value;
                SetChanged("DisplayBTRightTag");
            }
        }

        /// <summary>
        /// Same as DisplayLeftTag for the top side, raising "DisplayBTTopTag".
        /// </summary>
        [AttributeHelper.OrderAttribute(3)]
        [AttributeHelper.AttributeDisplayName("DisplayName_Top")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_BorderThickness_Top")]
        [AttributeHelper.AttributeDescription("Description_TopThickness")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GExpr DisplayTopTag
        {
            get
            {
                return _TopTag;
            }
            set
            {
                _TopTag = value;
                SetChanged("DisplayBTTopTag");
            }
        }

        /// <summary>
        /// Same as DisplayLeftTag for the bottom side, raising "DisplayBTBottomTag".
        /// </summary>
        [AttributeHelper.OrderAttribute(4)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_BorderThickness_Bottom")]
        [AttributeHelper.AttributeDescription("Description_BottomThickness")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Bottom")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GExpr DisplayBottomTag
        {
            get
            {
                return _BottomTag;
            }
            set
            {
                _BottomTag = value;
                SetChanged("DisplayBTBottomTag");
            }
        }

        /// <summary>
        /// Builds a new WPF Thickness from the stored numbers on each read. The constructor order
        /// is left, top, right, bottom, which differs from the order ToString uses.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public Thickness Thickness
        {
            get
            {
                return new Thickness(mLeft, mTop, mRight, mBottom);
            }
        }

        /// <summary>
        /// The getter returns the stored number, not the wrapper. The setter assigns the wrapper
        /// first and then asks it through AcceptValue. Only an accepted value is stored and raises
        /// "BTLeft". A rejected value leaves mLeft unchanged even though the wrapper's Value was
        /// assigned.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public double _Left
        {
            get
            {
                return this.mLeft;
            }
            set
            {
                this.mLeftPropValue.Value = value;
                if (mLeftPropValue.AcceptValue)
                {
                    this.mLeft = value;
                    SetChanged("BTLeft");
                }
            }
        }

        /// <summary>
        /// Same validate-then-store rule as _Left, raising "BTRight".
        /// </summary>
        [Editors.HideProperty]
        [Browsable(false)]
        public double _Right
        {
            get
            {
                return this.mRight;
            }
            set
            {
                mRightPropValue.Value = value;
                if (mRightPropValue.AcceptValue)
                {
                    this.mRight = value;
                    SetChanged("BTRight");
                }
            }
        }

        /// <summary>
        /// Same validate-then-store rule as _Left, raising "BTTop".
        /// </summary>
        [Editors.HideProperty]
        [Browsable(false)]
        public double _Top
        {
            get
            {
                return this.mTop;
            }
            set
            {
                mTopPropValue.Value = value;
                if (mTopPropValue.AcceptValue)
                {
                    this.mTop = value;
                    SetChanged("BTTop");
                }
            }
        }

        /// <summary>
        /// Same validate-then-store rule as _Left, raising "BTBottom".
        /// </summary>
        [Editors.HideProperty]
        [Browsable(false)]
        public double _Bottom
        {
            get
            {
                return this.mBottom;
            }
            set
            {
                mBottomPropValue.Value = value;
                if (mBottomPropValue.AcceptValue)
                {
                    this.mBottom = value;
                    SetChanged("BTBottom");
                }
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. No notification is raised either way.
        /// </summary>
        [Editors.HideProperty]
        [Browsable(false)]
        public bool Preview
        {
            get
            {
                return mPreview;
            }
            set
            {
                if (mPreview == value)
                    return;
                mPreview = value;
            }
        }

        /// <summary>
        /// Exposes the left wrapper. SetNotificationChange subscribes DisplayTagsProperyChanged to
        /// it, so a change here rewrites mLeft and the left expression.
        /// </summary>
        [Browsable(false)]
        public GValidatedPropSizeDouble Left
        {
            get { return mLeftPropValue; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Right
        {
            get { return mRightPropValue; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Top
        {
            get { return mTopPropValue; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Bottom
        {
            get { return mBottomPropValue; }
        }

        /// <summary>
        /// Overrides the base flag with this class's own field. It is read and written only through
        /// this property.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public override bool Changed
        {
            get { return bBTChanged; }
            set { bBTChanged = value; }
        }

        /// <summary>
        /// Guarded setter; assigning the current value is a no-op.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public bool ChangedByText
        {
            get { return bChangedByText; }
            set
            {
                if (bChangedByText == value)
                    return;
                bChangedByText = value;
            }
        }

        /// <summary>
        /// Guarded setter for the remembered left value; assigning an equal value is skipped.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty]
        public double OldLeft
        {
            get
            {
                return oldLeft;
            }
            set
            {
                if (oldLeft == value)
                    return;
                oldLeft = value;
            }
        }

        [Editors.HideProperty]
        [Browsable(false)]
        public double OldRight
        {
            get
            {
                return oldRight;
            }
            set
            {
                if (oldRight == value)
                    return;
                oldRight = value;
            }
        }

        [Browsable(false)]
        [Editors.HideProperty]
        public double OldTop
        {
            get
            {
                return oldTop;
            }
            set
            {
                if (oldTop == value)
                    return;
                oldTop = value;
            }
        }

        [Browsable(false)]
        [Editors.HideProperty]
        public double OldBottom
        {
            get
            {
                return oldBottom;
            }
            set
            {
                if (oldBottom == value)
                    return;
                oldBottom = value;
            }
        }

        /// <summary>
        /// Order here is left, right, top, bottom, and each value is formatted with F0. For
        /// example, sides 4, 0, 2, 1 print as "(4, 0, 2, 1)", and fractions are rounded to whole
        /// numbers in the output only.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", mLeft, mRight, mTop, mBottom);
        }

        /// <summary>
        /// Creates the four wrappers and seeds them from the stored numbers, which are still 0 at
        /// this point. Empty expressions are filled with the wrapper value as whole-number text, so
        /// a fresh object shows "0" on each side, but this is skipped while the application is
        /// being validated. No handlers are attached here; call SetNotificationChange for that.
        /// </summary>
        public GButtonThickness(bool pressed)
            : base()
        {
            mPressed = pressed;
            mLeftPropValue = new GValidatedPropSizeDouble();
            mRightPropValue = new GValidatedPropSizeDouble();
            mTopPropValue = new GValidatedPropSizeDouble();
            mBottomPropValue = new GValidatedPropSizeDouble();
            mLeftPropValue.Value = _Left;
            mRightPropValue.Value = _Right;
            mTopPropValue.Value = _Top;
            mBottomPropValue.Value = _Bottom;

            if (string.IsNullOrEmpty(_LeftTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                _LeftTag.Expression = Left.Value.Value.ToString("F0");
            // Side name and constant rules: expressions accept numeric constants and reject string
            // constants, and PropertyName is how the changing handler tells the sides apart.
            _LeftTag.PropertyName = STR_LEFT_NAME;
            _LeftTag.AcceptNumericConstants = true;
            _LeftTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(_RightTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                _RightTag.Expression = Right.Value.Value.ToString("F0");
            _RightTag.PropertyName = STR_RIGHT_NAME;
            _RightTag.AcceptNumericConstants = true;
            _RightTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(_TopTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                _TopTag.Expression = Top.Value.Value.ToString("F0");
            _TopTag.PropertyName = STR_TOP_NAME;
            _TopTag.AcceptNumericConstants = true;
            _TopTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(_BottomTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                _BottomTag.Expression = Bottom.Value.Value.ToString("F0");
            _BottomTag.PropertyName = STR_BOTTOM_NAME;
            _BottomTag.AcceptNumericConstants = true;
            _BottomTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// Runs after deserialization. The wrappers are not serialized, and members absent from the
        /// stream can arrive null, so each is recreated or defaulted before anything reads it.
        /// </summary>
        [OnDeserialized]
        private void SetValuesOnDeserialized(StreamingContext context)
        {
            if (mLeftPropValue == null)
                mLeftPropValue = new GValidatedPropSizeDouble();
            if (mRightPropValue == null)
                mRightPropValue = new GValidatedPropSizeDouble();
            if (mTopPropValue == null)
                mTopPropValue = new GValidatedPropSizeDouble();
            if (mBottomPropValue == null)
                mBottomPropValue = new GValidatedPropSizeDouble();

            if (_LeftTag == null)
                _LeftTag = new GExpr();
            if (_RightTag == null)
                _RightTag = new GExpr();
            if (_TopTag == null)
                _TopTag = new GExpr();
            if (_BottomTag == null)
                _BottomTag = new GExpr();

            if (_lastLeft == null)
                _lastLeft = string.Empty;
            if (_lastRight == null)
                _lastRight = string.Empty;
            if (_lastTop == null)
                _lastTop = string.Empty;
            if (_lastBottom == null)
                _lastBottom = string.Empty;

            // Seeds the wrappers from the deserialized numbers before the expressions below read
            // Left.Value.Value.
            mLeftPropValue.Value = _Left;
            mRightPropValue.Value = _Right;
            mTopPropValue.Value = _Top;
            mBottomPropValue.Value = _Bottom;

            // Repairs an expression that is empty or contains a '.' by replacing it with the
            // whole-number text of the stored value. Text starting with '@' or '#' is kept. For
            // example, with mLeft = 4, both "" and "4.0" become "4", while "@X.Y" is left as it
            // is.
            if (string.IsNullOrEmpty(_LeftTag.Expression) || _LeftTag.Expression.Contains(Convert.ToString('.')))
            {
                if (!_LeftTag.Expression.StartsWith(Convert.ToString('@')) && !_LeftTag.Expression.StartsWith(Convert.ToString('#')))
                    _LeftTag.Expression = Left.Value.Value.ToString("F0");
            }

            if (string.IsNullOrEmpty(_RightTag.Expression) || _RightTag.Expression.Contains(Convert.ToString('.')))
            {
                if (!_RightTag.Expression.StartsWith(Convert.ToString('@')) && !_RightTag.Expression.StartsWith(Convert.ToString('#')))
                    _RightTag.Expression = Right.Value.Value.ToString("F0");
            }

            if (string.IsNullOrEmpty(_TopTag.Expression) || _TopTag.Expression.Contains(Convert.ToString('.')))
            {
                if (!_TopTag.Expression.StartsWith(Convert.ToString('@')) && !_TopTag.Expression.StartsWith(Convert.ToString('#')))
                    _TopTag.Expression = Top.Value.Value.ToString("F0");
            }

            if (string.IsNullOrEmpty(_BottomTag.Expression) || _BottomTag.Expression.Contains(Convert.ToString('.')))
            {
                if (!_BottomTag.Expression.StartsWith(Convert.ToString('@')) && !_BottomTag.Expression.StartsWith(Convert.ToString('#')))
                    _BottomTag.Expression = Bottom.Value.Value.ToString("F0");
            }

            // Side name and constant rules are set again because the changing handler matches on
            // PropertyName. Expressions recreated above start without these settings.
            _LeftTag.PropertyName = STR_LEFT_NAME;
            _LeftTag.AcceptNumericConstants = true;
            _LeftTag.AcceptStringConstants = false;
            _RightTag.PropertyName = STR_RIGHT_NAME;
            _RightTag.AcceptNumericConstants = true;
            _RightTag.AcceptStringConstants = false;
            _TopTag.PropertyName = STR_TOP_NAME;
            _TopTag.AcceptNumericConstants = true;
            _TopTag.AcceptStringConstants = false;
            _BottomTag.PropertyName = STR_BOTTOM_NAME;
            _BottomTag.AcceptNumericConstants = true;
            _BottomTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// The getter is true while any side is still loading. The setter sets all four flags
        /// together. Each side clears its own flag on its first loading-path notification, so after
        /// IsLoading = true the getter stays true until all four sides have been notified.
        /// </summary>
        [Browsable(false)]
        public bool IsLoading
        {
            get
            {
                if (mLeftLoading || mRightLoading || mTopLoading)
                    return true;
                return mBottomLoading;
            }
            set
            {
                mLeftLoading = value;
                mRightLoading = value;
                mTopLoading = value;
                mBottomLoading = value;
            }
        }

        /// <summary>
        /// Central change handler for all eight sources: four wrappers and four expressions. It
        /// first finds the side by sender identity. It then takes one of three paths: the loading
        /// path while that side's flag is set; the expression-edit path for GExpr senders except
        /// "Error" notifications; and otherwise the wrapper path, which also receives an
        /// expression's "Error" notification.
        /// </summary>
        private void DisplayTagsProperyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised by this object's own IsCommonPropertyEqual setter and carries no thickness
            // change.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == mLeftPropValue || sender == _LeftTag)
            {
                if (mLeftLoading)
                {
                    // If the expression still equals the text of the default script value, the
                    // method returns without clearing mLeftLoading. The next notification for this
                    // side is then treated as loading again.
                    Kernel.Tag.ScriptVar sv = Kernel.Tag.ScriptTagWrapper.Default.Value;
                    if (sv.ToString().Equals(_LeftTag.Expression))
                        return;

                    // bt stays 0 unless parsed. On an "Expression" notification, a parsed value of
                    // 1 or more is pushed to the button; for example, "3" sets the left border to
                    // 3, while "0" or "abc" changes nothing. Any other notification pulls the
                    // button's current thickness back into the expression.
                    double bt = 0;
                    if (_LeftTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            if (double.TryParse(_LeftTag.Expression, out bt) && bt >= 1)
                                (_LeftTag.Container as GButton).SetBorderThickness(STR_LEFT_NAME, bt, mPressed);
                        }
                        else
                            _LeftTag.Expression = (_LeftTag.Container as GButton).GetBorderThickness(STR_LEFT_NAME, mPressed).ToString("F0");
                    }

                    Kernel.Tag.ITag t0 = Kernel.Tag.ViewerTagManager.GetFakeTag(Kernel.Tag.ViewerTagManager.GetTagType(_LeftTag.Expr)) as Kernel.Tag.ITag;
                    if (t0 != null)
                    {
                        double v = Kernel.Tag.ViewerTagManager.GetTagProperty(_LeftTag.Expr, t0.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (bt != v)
                            OldLeft = (_LeftTag.Container as GButton).GetBorderThickness(STR_LEFT_NAME, mPressed);
                    }
                    // Ends loading for this side so later notifications use the normal paths.
                    mLeftLoading = false;
                }
                else if (sender is GExpr && e.PropertyName != "Error")
                {
                    // Expression edits are ignored entirely during preview.
                    if (Preview)
                        return;

                    // double.TryParse overwrites bt: it gets the parsed value on success and 0 on
                    // failure.
                    double bt = mLeft;
                    if (double.TryParse(_LeftTag.Expression, out bt))
                    {
                        // Negative thickness is clamped, so "-3" is treated as 0.
                        if (bt < 0)
                            bt = 0;

                        // The live control is touched only while the owner is subscribed. For a
                        // GViewElement, the WPF ButtonBase's Thickness is copied, one side is
                        // changed and the copy is assigned back. Thickness is a struct, so without
                        // that reassignment the change would be lost. Other containers are updated
                        // through GButton.SetBorderThickness with the pressed flag.
                        if (_LeftTag.Container != null && _LeftTag.Container.IsSubscribed)
                        {
                            if (_LeftTag.Container is GViewElement)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_LeftTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                if (button != null)
                                {
                                    Thickness t = button.BorderThickness;
                                    t.Left = bt;
                                    button.BorderThickness = t;
                                }
                            }
                            else
                                (_LeftTag.Container as GButton).SetBorderThickness(STR_LEFT_NAME, bt, mPressed);
                        }

                        // An unchanged value stops here. Otherwise the previous value is recorded
                        // in OldLeft before the validating setter stores bt, so OldLeft is not
                        // overwritten by the new value.
                        if (_Left == bt)
                            return;
                        if (_Left != OldLeft)
                            OldLeft = _Left;
                        _Left = bt;
                    }
                    else
                    {
                        // Unparseable text: when the expression was cleared and the text before
                        // the edit was a valid tag name containing '@', the current number is
                        // written back. The bRestoringExpression guard keeps the changing handler
                        // from overwriting OldLeft and _lastLeft during this write. "ThicknessTag"
                        // is raised whether or not a restore happened.
                        if (_LeftTag.Expression == "" && _lastLeft.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastLeft, true))
                        {
                            bRestoringExpression = true;
                            _LeftTag.Expression = mLeft.ToString();
                            bRestoringExpression = false;
                        }
                        SetChanged("ThicknessTag");
                    }
                }
                else
                {
                    // Wrapper path. A null wrapper value compares unequal and becomes 0 through
                    // ??. The expression is rewritten as a whole number only when it holds no tag
                    // expression, so a tag binding survives a wrapper change.
                    if (mLeft == mLeftPropValue.Value)
                        return;
                    mLeft = mLeftPropValue.Value ?? 0;
                    if (_LeftTag.LogicalExpr == null || !_LeftTag.LogicalExpr.HasTagExpression)
                        _LeftTag.Expression = mLeft.ToString("F0");
                    SetChanged("BTLeft");
                }
            }
            else if (sender == mRightPropValue || sender == _RightTag)
            {
                if (mRightLoading)
                {
                    Kernel.Tag.ScriptVar sv = Kernel.Tag.ScriptTagWrapper.Default.Value;
                    // Returns with mRightLoading still set when the expression equals the default
                    // script value's text.
                    if (sv.ToString().Equals(_RightTag.Expression))
                        return;

                    double bt = 0;
                    if (_RightTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            // Only parsed values of 1 or more are pushed to the button; other
                            // notifications pull the button's current value into the expression.
                            if (double.TryParse(_RightTag.Expression, out bt) && bt >= 1)
                                (_RightTag.Container as GButton).SetBorderThickness(STR_RIGHT_NAME, bt, mPressed);
                        }
                        else
                            _RightTag.Expression = (_RightTag.Container as GButton).GetBorderThickness(STR_RIGHT_NAME, mPressed).ToString("F0");
                    }

                    Kernel.Tag.ITag t0 = Kernel.Tag.ViewerTagManager.GetFakeTag(Kernel.Tag.ViewerTagManager.GetTagType(_RightTag.Expr)) as Kernel.Tag.ITag;
                    if (t0 != null)
                    {
                        double v = Kernel.Tag.ViewerTagManager.GetTagProperty(_RightTag.Expr, t0.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (bt != v)
                            OldRight = (_RightTag.Container as GButton).GetBorderThickness(STR_RIGHT_NAME, mPressed);
                    }
                    mRightLoading = false;
                }
                else if (sender is GExpr && e.PropertyName != "Error")
                {
                    if (Preview)
                        return;

                    double bt = mRight;
                    // Parse, clamp at 0, update the live control, then store through _Right with
                    // OldRight captured first.
                    if (double.TryParse(_RightTag.Expression, out bt))
                    {
                        if (bt < 0)
                            bt = 0;

                        if (_RightTag.Container != null && _RightTag.Container.IsSubscribed)
                        {
                            if (_RightTag.Container is GViewElement)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_RightTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                if (button != null)
                                {
                                    Thickness t = button.BorderThickness;
                                    t.Right = bt;
                                    button.BorderThickness = t;
                                }
                            }
                            else
                                (_RightTag.Container as GButton).SetBorderThickness(STR_RIGHT_NAME, bt, mPressed);
                        }

                        if (_Right == bt)
                            return;
                        if (_Right != OldRight)
                            OldRight = _Right;
                        _Right = bt;
                    }
                    else
                    {
                        // Restores the number text only when a cleared expression previously held
                        // a valid '@' tag name.
                        if (_RightTag.Expression == "" && _lastRight.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastRight, true))
                        {
                            bRestoringExpression = true;
                            _RightTag.Expression = mRight.ToString();
                            bRestoringExpression = false;
                        }
                        SetChanged("ThicknessTag");
                    }
                }
                else
                {
                    // Wrapper path: stores the wrapper value (null becomes 0) and rewrites the
                    // expression unless it is a tag expression.
                    if (mRight == mRightPropValue.Value)
                        return;
                    mRight = mRightPropValue.Value ?? 0;
                    if (_RightTag.LogicalExpr == null || !_RightTag.LogicalExpr.HasTagExpression)
                        _RightTag.Expression = mRight.ToString("F0");
                    SetChanged("BTRight");
                }
            }
            else if (sender == mTopPropValue || sender == _TopTag)
            {
                if (mTopLoading)
                {
                    Kernel.Tag.ScriptVar sv = Kernel.Tag.ScriptTagWrapper.Default.Value;
                    // Returns with mTopLoading still set when the expression equals the default
                    // script value's text.
                    if (sv.ToString().Equals(_TopTag.Expression))
                        return;

                    double bt = 0;
                    if (_TopTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            // Only parsed values of 1 or more are pushed to the button; other
                            // notifications pull the button's current value into the expression.
                            if (double.TryParse(_TopTag.Expression, out bt) && bt >= 1)
                                (_TopTag.Container as GButton).SetBorderThickness(STR_TOP_NAME, bt, mPressed);
                        }
                        else
                            _TopTag.Expression = (_TopTag.Container as GButton).GetBorderThickness(STR_TOP_NAME, mPressed).ToString("F0");
                    }

                    Kernel.Tag.ITag t0 = Kernel.Tag.ViewerTagManager.GetFakeTag(Kernel.Tag.ViewerTagManager.GetTagType(_TopTag.Expr)) as Kernel.Tag.ITag;
                    if (t0 != null)
                    {
                        double v = Kernel.Tag.ViewerTagManager.GetTagProperty(_TopTag.Expr, t0.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (bt != v)
                            OldTop = (_TopTag.Container as GButton).GetBorderThickness(STR_TOP_NAME, mPressed);
                    }
                    mTopLoading = false;
                }
                else if (sender is GExpr && e.PropertyName != "Error")
                {
                    if (Preview)
                        return;

                    double bt = mTop;
                    // Parse, clamp at 0, update the live control, then store through _Top with
                    // OldTop captured first.
                    if (double.TryParse(_TopTag.Expression, out bt))
                    {
                        if (bt < 0)
                            bt = 0;

                        if (_TopTag.Container != null && _TopTag.Container.IsSubscribed)
                        {
                            if (_TopTag.Container is GViewElement)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_TopTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                if (button != null)
                                {
                                    Thickness t = button.BorderThickness;
                                    t.Top = bt;
                                    button.BorderThickness = t;
                                }
                            }
                            else
                                (_TopTag.Container as GButton).SetBorderThickness(STR_TOP_NAME, bt, mPressed);
                        }

                        if (_Top == bt)
                            return;
                        if (_Top != OldTop)
                            OldTop = _Top;
                        _Top = bt;
                    }
                    else
                    {
                        // Restores the number text only when a cleared expression previously held
                        // a valid '@' tag name.
                        if (_TopTag.Expression == "" && _lastTop.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastTop, true))
                        {
                            bRestoringExpression = true;
                            _TopTag.Expression = mTop.ToString();
                            bRestoringExpression = false;
                        }
                        SetChanged("ThicknessTag");
                    }
                }
                else
                {
                    // Wrapper path: stores the wrapper value (null becomes 0) and rewrites the
                    // expression unless it is a tag expression.
                    if (mTop == mTopPropValue.Value)
                        return;
                    mTop = mTopPropValue.Value ?? 0;
                    if (_TopTag.LogicalExpr == null || !_TopTag.LogicalExpr.HasTagExpression)
                        _TopTag.Expression = mTop.ToString("F0");
                    SetChanged("BTTop");
                }
            }
            else if (sender == mBottomPropValue || sender == _BottomTag)
            {
                if (mBottomLoading)
                {
                    Kernel.Tag.ScriptVar sv = Kernel.Tag.ScriptTagWrapper.Default.Value;
                    // Returns with mBottomLoading still set when the expression equals the default
                    // script value's text.
                    if (sv.ToString().Equals(_BottomTag.Expression))
                        return;

                    double bt = 0;
                    if (_BottomTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            // Only parsed values of 1 or more are pushed to the button; other
                            // notifications pull the button's current value into the expression.
                            if (double.TryParse(_BottomTag.Expression, out bt) && bt >= 1)
                                (_BottomTag.Container as GButton).SetBorderThickness(STR_BOTTOM_NAME, bt, mPressed);
                        }
                        else
                            _BottomTag.Expression = (_BottomTag.Container as GButton).GetBorderThickness(STR_BOTTOM_NAME, mPressed).ToString("F0");
                    }

                    Kernel.Tag.ITag bt_0 = Kernel.Tag.ViewerTagManager.GetFakeTag(Kernel.Tag.ViewerTagManager.GetTagType(_BottomTag.Expr)) as Kernel.Tag.ITag;
                    if (bt_0 != null)
                    {
                        double bv = Kernel.Tag.ViewerTagManager.GetTagProperty(_BottomTag.Expr, bt_0.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (bt != bv)
                            OldBottom = (_BottomTag.Container as GButton).GetBorderThickness(STR_BOTTOM_NAME, mPressed);
                    }
                    mBottomLoading = false;
                }
                else if (sender is GExpr && e.PropertyName != "Error")
                {
                    if (Preview)
                        return;

                    double bt = mBottom;
                    // Parse, clamp at 0, update the live control, then store through _Bottom with
                    // OldBottom captured first.
                    if (double.TryParse(_BottomTag.Expression, out bt))
                    {
                        if (bt < 0)
                            bt = 0;

                        if (_BottomTag.Container != null && _BottomTag.Container.IsSubscribed)
                        {
                            if (_BottomTag.Container is GViewElement)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_BottomTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                if (button != null)
                                {
                                    Thickness t = button.BorderThickness;
                                    t.Bottom = bt;
                                    button.BorderThickness = t;
                                }
                            }
                            else
                                (_BottomTag.Container as GButton).SetBorderThickness(STR_BOTTOM_NAME, bt, mPressed);
                        }

                        if (_Bottom == bt)
                            return;
                        if (_Bottom != OldBottom)
                            OldBottom = _Bottom;
                        _Bottom = bt;
                    }
                    else
                    {
                        // Restores the number text only when a cleared expression previously held
                        // a valid '@' tag name.
                        if (_BottomTag.Expression == "" && _lastBottom.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastBottom, true))
                        {
                            bRestoringExpression = true;
                            _BottomTag.Expression = mBottom.ToString();
                            bRestoringExpression = false;
                        }
                        SetChanged("ThicknessTag");
                    }
                }
                else
                {
                    // Wrapper path: stores the wrapper value (null becomes 0) and rewrites the
                    // expression unless it is a tag expression.
                    if (mBottom == mBottomPropValue.Value)
                        return;
                    mBottom = mBottomPropValue.Value ?? 0;
                    if (_BottomTag.LogicalExpr == null || !_BottomTag.LogicalExpr.HasTagExpression)
                        _BottomTag.Expression = mBottom.ToString("F0");
                    SetChanged("BTBottom");
                }
            }
        }

        /// <summary>
        /// Runs before a change is applied. Wrappers are subscribed here as well, but only GExpr
        /// senders are acted on. The side is found from PropertyName, and only when that side's
        /// wrapper allows a change through OnCanChanging and no internal restore is running. In
        /// that case the current number and expression text are saved as OldX and _lastX, so the
        /// changed handler can compare against them, and "BTX" changing is raised.
        /// </summary>
        private void DisplayTagsProperyChanging(object sender, PropertyChangingEventArgs e)
        {
            GExpr expr = sender as GExpr;
            if (expr == null)
                return;

            if (expr.PropertyName == STR_LEFT_NAME)
            {
                if (mLeftPropValue.OnCanChanging() && !bRestoringExpression)
                {
                    ChangedByText = true;
                    OldLeft = _Left;
                    _lastLeft = _LeftTag.Expression;
                    SetChanging("BTLeft");
                }
            }
            else if (expr.PropertyName == STR_RIGHT_NAME)
            {
                if (mRightPropValue.OnCanChanging() && !bRestoringExpression)
                {
                    ChangedByText = true;
                    OldRight = _Right;
                    _lastRight = _RightTag.Expression;
                    SetChanging("BTRight");
                }
            }
            else if (expr.PropertyName == STR_TOP_NAME)
            {
                if (mTopPropValue.OnCanChanging() && !bRestoringExpression)
                {
                    ChangedByText = true;
                    OldTop = _Top;
                    _lastTop = _TopTag.Expression;
                    SetChanging("BTTop");
                }
            }
            else if (expr.PropertyName == STR_BOTTOM_NAME)
            {
                if (mBottomPropValue.OnCanChanging() && !bRestoringExpression)
                {
                    ChangedByText = true;
                    OldBottom = _Bottom;
                    _lastBottom = _BottomTag.Expression;
                    SetChanging("BTBottom");
                }
            }
        }

        /// <summary>
        /// Copy with the same pressed state. Wrappers and expressions are cloned, and numbers are
        /// copied from the wrapper values through the validating setters. Each cloned expression
        /// shares the original's Container reference. Old values, last texts and flags are not
        /// copied, and no handlers are attached, so the copy needs SetNotificationChange before it
        /// reacts to edits.
        /// </summary>
        public object Clone()
        {
            GButtonThickness gbt = new GButtonThickness(mPressed);

            gbt.mLeftPropValue = mLeftPropValue.Clone() as GValidatedPropSizeDouble;
            gbt.mRightPropValue = mRightPropValue.Clone() as GValidatedPropSizeDouble;
            gbt.mTopPropValue = mTopPropValue.Clone() as GValidatedPropSizeDouble;
            gbt.mBottomPropValue = mBottomPropValue.Clone() as GValidatedPropSizeDouble;

            if (mLeftPropValue.Value.HasValue)
                gbt._Left = mLeftPropValue.Value.Value;
            if (mRightPropValue.Value.HasValue)
                gbt._Right = mRightPropValue.Value.Value;
            if (mTopPropValue.Value.HasValue)
                gbt._Top = mTopPropValue.Value.Value;
            if (mBottomPropValue.Value.HasValue)
                gbt._Bottom = mBottomPropValue.Value.Value;

            gbt._LeftTag = _LeftTag.Clone() as GExpr;
            gbt._LeftTag.Container = _LeftTag.Container;
            gbt._RightTag = _RightTag.Clone() as GExpr;
            gbt._RightTag.Container = _RightTag.Container;
            gbt._TopTag = _TopTag.Clone() as GExpr;
            gbt._TopTag.Container = _TopTag.Container;
            gbt._BottomTag = _BottomTag.Clone() as GExpr;
            gbt._BottomTag.Container = _BottomTag.Container;

            return gbt;
        }

        /// <summary>
        /// Builds a common-value object from this and obj. Only sides where both agree are copied;
        /// the others keep the constructor defaults of 0 and "0". For example, left 2 vs 2 and
        /// right 1 vs 3 give left 2 and right 0. Cloned expressions here get no Container. Returns
        /// null when obj is not a GButtonThickness.
        /// </summary>
        public object Clone(object obj)
        {
            if (!(obj is GButtonThickness))
                return null;

            GButtonThickness other = (GButtonThickness)obj;
            GButtonThickness gbt = new GButtonThickness(mPressed);

            if (_Left.Equals(other._Left) && mLeftPropValue.Value.HasValue)
                gbt._Left = mLeftPropValue.Value.Value;
            if (_Right.Equals(other._Right) && mRightPropValue.Value.HasValue)
                gbt._Right = mRightPropValue.Value.Value;
            if (_Top.Equals(other._Top) && mTopPropValue.Value.HasValue)
                gbt._Top = mTopPropValue.Value.Value;
            if (_Bottom.Equals(other._Bottom) && mBottomPropValue.Value.HasValue)
                gbt._Bottom = mBottomPropValue.Value.Value;

            if (_LeftTag.CompareTo(other._LeftTag) == 0)
                gbt._LeftTag = _LeftTag.Clone() as GExpr;
            if (_RightTag.CompareTo(other._RightTag) == 0)
                gbt._RightTag = _RightTag.Clone() as GExpr;
            if (_TopTag.CompareTo(other._TopTag) == 0)
                gbt._TopTag = _TopTag.Clone() as GExpr;
            if (_BottomTag.CompareTo(other._BottomTag) == 0)
                gbt._BottomTag = _BottomTag.Clone() as GExpr;

            return gbt;
        }

        /// <summary>
        /// Equality test, not an ordering. It returns 0 only when all four numbers and all four
        /// expressions match, and 1 in every other case, including null or another type.
        /// </summary>
        public int CompareTo(object obj)
        {
            GButtonThickness gbt = obj as GButtonThickness;
            if (gbt == null)
                return 1;

            if (gbt._Left == _Left)
                if (gbt._LeftTag.CompareTo(_LeftTag) == 0)
                    if (gbt._Right == _Right)
                        if (gbt._RightTag.CompareTo(_RightTag) == 0)
                            if (gbt._Top == _Top)
                                if (gbt._TopTag.CompareTo(_TopTag) == 0)
                                    if (gbt._Bottom == _Bottom)
                                        if (gbt._BottomTag.CompareTo(_BottomTag) == 0)
                                            return 0;

            return 1;
        }

        /// <summary>
        /// Takes one side, or all sides when propertyName is null or empty, from newValue. Unknown
        /// names and non-GButtonThickness values are ignored. The expression instance is shared
        /// with newValue, not cloned.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GButtonThickness gbt = newValue as GButtonThickness;

            if (gbt == null)
                return;

            // In the single-side branches, the shared expression's text is overwritten with the
            // whole-number value, which also changes it in newValue. Handlers are then re-attached
            // when a container is present, before the display name is raised.
            if (propertyName == STR_LEFT_NAME)
            {
                _Left = gbt._Left;
                _LeftTag = gbt._LeftTag;
                _LeftTag.Expression = gbt._Left.ToString("F0");
                SetChanged("BTLeft");
                if (_LeftTag.Container != null)
                    SetNotificationChange();
                SetChanged("DisplayBTLeftTag");
            }
            else if (propertyName == STR_RIGHT_NAME)
            {
                _Right = gbt._Right;
                _RightTag = gbt._RightTag;
                _RightTag.Expression = gbt._Right.ToString("F0");
                SetChanged("BTRight");
                if (_RightTag.Container != null)
                    SetNotificationChange();
                SetChanged("DisplayBTRightTag");
            }
            else if (propertyName == STR_TOP_NAME)
            {
                _Top = gbt._Top;
                _TopTag = gbt._TopTag;
                _TopTag.Expression = gbt._Top.ToString("F0");
                SetChanged("BTTop");
                if (_TopTag.Container != null)
                    SetNotificationChange();
                SetChanged("DisplayBTTopTag");
            }
            else if (propertyName == STR_BOTTOM_NAME)
            {
                _Bottom = gbt._Bottom;
                _BottomTag = gbt._BottomTag;
                _BottomTag.Expression = gbt._Bottom.ToString("F0");
                SetChanged("BTBottom");
                if (_BottomTag.Container != null)
                    SetNotificationChange();
                SetChanged("DisplayBTBottomTag");
            }
            else if (string.IsNullOrEmpty(propertyName))
            {
                // The all-sides branch keeps the incoming expression texts as they are. It
                // re-attaches handlers only when all four expressions have a container.
                _Left = gbt._Left;
                _LeftTag = gbt._LeftTag;
                SetChanged("BTLeft");
                _Right = gbt._Right;
                _RightTag = gbt._RightTag;
                SetChanged("BTRight");
                _Top = gbt._Top;
                _TopTag = gbt._TopTag;
                SetChanged("BTTop");
                _Bottom = gbt._Bottom;
                _BottomTag = gbt._BottomTag;
                SetChanged("BTBottom");

                if (_LeftTag.Container != null && _RightTag.Container != null && _TopTag.Container != null && _BottomTag.Container != null)
                    SetNotificationChange();

                SetChanged("DisplayBTLeftTag");
                SetChanged("DisplayBTRightTag");
                SetChanged("DisplayBTTopTag");
                SetChanged("DisplayBTBottomTag");
            }
        }

        /// <summary>
        /// Guarded setter that raises "IsCommonPropertyEqual" only on an actual change.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return mIsCommonPropertyEqual;
            }
            set
            {
                if (mIsCommonPropertyEqual == value)
                    return;
                mIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Empty here; it is virtual so derived classes can override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }

        /// <summary>
        /// True if any of the four expressions or any of the four wrappers reports an error.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return _LeftTag.HasError ||
                    _TopTag.HasError ||
                    _RightTag.HasError ||
                    _BottomTag.HasError ||
                    mLeftPropValue.HasError || mRightPropValue.HasError || mTopPropValue.HasError || mBottomPropValue.HasError;
            }
        }

        /// <summary>
        /// text, propertyName and filePath are not used. Each side validates its own expression
        /// under its side name. The non-short-circuit &amp;= runs every check, so errors for all
        /// sides are collected in one call. Wrapper checks pass the number as text and are skipped
        /// while the application is being validated.
        /// </summary>
        public virtual bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool ret = true;

            ret &= _LeftTag.Validate(_LeftTag.Expression, ref errors, STR_LEFT_NAME, objectName, fileName, "");
            ret &= _RightTag.Validate(_RightTag.Expression, ref errors, STR_RIGHT_NAME, objectName, fileName, "");
            ret &= _TopTag.Validate(_TopTag.Expression, ref errors, STR_TOP_NAME, objectName, fileName, "");
            ret &= _BottomTag.Validate(_BottomTag.Expression, ref errors, STR_BOTTOM_NAME, objectName, fileName, "");

            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                ret &= mLeftPropValue.Validate(mLeftPropValue.Value.Value + "", ref errors, STR_LEFT_NAME, objectName, fileName, "");
                ret &= mRightPropValue.Validate(mRightPropValue.Value.Value + "", ref errors, STR_RIGHT_NAME, objectName, fileName, "");
                ret &= mTopPropValue.Validate(mTopPropValue.Value.Value + "", ref errors, STR_TOP_NAME, objectName, fileName, "");
                ret &= mBottomPropValue.Validate(mBottomPropValue.Value.Value + "", ref errors, STR_BOTTOM_NAME, objectName, fileName, "");
            }

            return ret;
        }

        /// <summary>
        /// Wires the handlers. Changed handlers go on the expressions, and also on the wrappers
        /// outside runtime, unless the application is being validated. When subscribed or at
        /// runtime, the container's accept-expression handler is removed and the method returns
        /// before any changing handler is attached. Otherwise changing handlers and the
        /// accept-expression handler are added. A container that is not an AbstractGObject is
        /// treated as a GViewElement. Both exits return true.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    mLeftPropValue.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mRightPropValue.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mTopPropValue.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mBottomPropValue.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                }
                _LeftTag.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                _RightTag.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                _TopTag.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
                _BottomTag.RegisterOnPropertyChanged(DisplayTagsProperyChanged);
            }

            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (_LeftTag.Container != null)
                {
                    if (_LeftTag.Container is AbstractGObject)
                        _LeftTag.UnregisterOnAcceptExpressionValueEvent((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                    else
                        _LeftTag.UnregisterOnAcceptExpressionValueEvent((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                }
                if (_RightTag.Container != null)
                {
                    if (_RightTag.Container is AbstractGObject)
                        _RightTag.UnregisterOnAcceptExpressionValueEvent((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                    else
                        _RightTag.UnregisterOnAcceptExpressionValueEvent((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                }
                if (_TopTag.Container != null)
                {
                    if (_TopTag.Container is AbstractGObject)
                        _TopTag.UnregisterOnAcceptExpressionValueEvent((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                    else
                        _TopTag.UnregisterOnAcceptExpressionValueEvent((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                }
                if (_BottomTag.Container != null)
                {
                    if (_BottomTag.Container is AbstractGObject)
                        _BottomTag.UnregisterOnAcceptExpressionValueEvent((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                    else
                        _BottomTag.UnregisterOnAcceptExpressionValueEvent((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                }
                return true;
            }

            // Reached only when not subscribed and not at runtime. Changing handlers are what let
            // DisplayTagsProperyChanging capture OldX and _lastX before edits.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                mLeftPropValue.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                mRightPropValue.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                mTopPropValue.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                mBottomPropValue.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                _LeftTag.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                _RightTag.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                _TopTag.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
                _BottomTag.RegisterOnPropertyChanging(DisplayTagsProperyChanging);
            }

            // Routes each expression's accepted values to its container's
            // DisplayTags_AcceptExpressionValueEvent.
            if (_LeftTag.Container != null)
            {
                if (_LeftTag.Container is AbstractGObject)
                    _LeftTag.RegisterOnAcceptExpressionValueEvent((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                else
                    _LeftTag.RegisterOnAcceptExpressionValueEvent((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
            }
            if (_RightTag.Container != null)
            {
                if (_RightTag.Container is AbstractGObject)
                    _RightTag.RegisterOnAcceptExpressionValueEvent((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                else
                    _RightTag.RegisterOnAcceptExpressionValueEvent((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
            }
            if (_TopTag.Container != null)
            {
                if (_TopTag.Container is AbstractGObject)
                    _TopTag.RegisterOnAcceptExpressionValueEvent((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                else
                    _TopTag.RegisterOnAcceptExpressionValueEvent((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
            }
            if (_BottomTag.Container != null)
            {
                if (_BottomTag.Container is AbstractGObject)
                    _BottomTag.RegisterOnAcceptExpressionValueEvent((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                else
                    _BottomTag.RegisterOnAcceptExpressionValueEvent((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
            }
            return true;
        }

        /// <summary>
        /// For each side, detaches this object's handlers and the container's accept-expression
        /// handler, disposes the wrapper and expression, and nulls the fields. The null checks make
        /// a partly built object safe to dispose. base.Dispose runs next, and the final flag turns
        /// any later call into a no-op.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (bIgnoringNotification)
                return;

            if (disposing)
            {
                if (mLeftPropValue != null)
                {
                    mLeftPropValue.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mLeftPropValue.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    mLeftPropValue.Dispose();
                    mLeftPropValue = null;
                }

                if (_LeftTag != null)
                {
                    if (_LeftTag.Container != null)
                    {
                        if (_LeftTag.Container is AbstractGObject)
                            _LeftTag.UnregisterOnAcceptExpressionValueEvent((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                        else
                            _LeftTag.UnregisterOnAcceptExpressionValueEvent((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                    }
                    _LeftTag.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    _LeftTag.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    _LeftTag.Dispose();
                    _LeftTag = null;
                }

                // Right side teardown, in the same order as the left side.
                if (mRightPropValue != null)
                {
                    mRightPropValue.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mRightPropValue.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    mRightPropValue.Dispose();
                    mRightPropValue = null;
                }

                if (_RightTag != null)
                {
                    if (_RightTag.Container != null)
                    {
                        if (_RightTag.Container is AbstractGObject)
                            _RightTag.UnregisterOnAcceptExpressionValueEvent((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                        else
                            _RightTag.UnregisterOnAcceptExpressionValueEvent((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                    }
                    _RightTag.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    _RightTag.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    _RightTag.Dispose();
                    _RightTag = null;
                }

                // Top side teardown, in the same order as the left side.
                if (mTopPropValue != null)
                {
                    mTopPropValue.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mTopPropValue.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    mTopPropValue.Dispose();
                    mTopPropValue = null;
                }

                if (_TopTag != null)
                {
                    if (_TopTag.Container != null)
                    {
                        if (_TopTag.Container is AbstractGObject)
                            _TopTag.UnregisterOnAcceptExpressionValueEvent((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                        else
                            _TopTag.UnregisterOnAcceptExpressionValueEvent((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                    }
                    _TopTag.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    _TopTag.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    _TopTag.Dispose();
                    _TopTag = null;
                }

                // Bottom side teardown, in the same order as the left side.
                if (mBottomPropValue != null)
                {
                    mBottomPropValue.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    mBottomPropValue.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    mBottomPropValue.Dispose();
                    mBottomPropValue = null;
                }

                if (_BottomTag != null)
                {
                    if (_BottomTag.Container != null)
                    {
                        if (_BottomTag.Container is AbstractGObject)
                            _BottomTag.UnregisterOnAcceptExpressionValueEvent((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent);
                        else
                            _BottomTag.UnregisterOnAcceptExpressionValueEvent((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent);
                    }
                    _BottomTag.UnregisterOnPropertyChanged(DisplayTagsProperyChanged);
                    _BottomTag.UnregisterOnPropertyChanging(DisplayTagsProperyChanging);
                    _BottomTag.Dispose();
                    _BottomTag = null;
                }
            }

            base.Dispose(disposing);

            // Set after base.Dispose, so a repeat call returns at the first check.
            bIgnoringNotification = true;
        }
    }
}
