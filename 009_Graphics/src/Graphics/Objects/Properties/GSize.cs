/*
 * Holds a graphic object's width and height and keeps three views of each dimension in step: a raw
 * double that is serialized, a validated wrapper that decides whether a value is accepted, and an
 * expression object whose text is either a number or a tag reference. The constructor or the
 * deserialization hook sets defaults, and SetNotificationChange then wires the change and changing
 * handlers and the container's accept-expression handler. Once wired, a text edit first passes
 * through the changing handler, which records the previous size and text. It then passes through
 * the changed handler, which parses the text, clamps it to the container's minimum size and pushes
 * it into the component and the raw fields. A change raised by a validated wrapper goes the other
 * way: its value is copied into the raw field and written back as text. Dispose detaches every
 * handler and releases the four helper objects.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using ConfigSuite;
using Editors;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using System.ComponentModel;
using Kernel.Helpers;
using Kernel.Logic;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the two expressions, the two raw doubles and the two last-text strings are data
    /// members. The wrappers and every flag come back empty from deserialization, so
    /// OnDeserializedMethod rebuilds them.
    /// </summary>
    [DataContract(Name = "GSize", Namespace = "Graphics.Objects.Properties")]
    public class GSize : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// These names are used in change notifications, as the expressions' PropertyName and as
        /// the keys SetValue compares against.
        /// </summary>
        public const string STR_WIDTH_NAME = "Width";
        public const string STR_HEIGHT_NAME = "Height";

        /// <summary>
        /// The text of this expression is what the changed handler parses into a height. Text
        /// beginning with '@' or '#' survives the deserialization rewrite unchanged.
        /// </summary>
        [DataMember(Name = "HeightTag")]
        public GExpr _HeightTag;

        [DataMember(Name = "WidthTag")]
        public GExpr _WidthTag;

        /// <summary>
        /// The _Height setter writes this field only after validation. The wrapper branch of the
        /// changed handler writes it directly and skips validation.
        /// </summary>
        [DataMember(Name = "Height")]
        private double _height;

        [DataMember(Name = "Width")]
        private double _width;


        /// <summary>
        /// While true, text edits to either expression are not applied to the size. Changes raised
        /// by the wrappers are still copied.
        /// </summary>
        private bool _Preview = false;

        /// <summary>
        /// Every write through _Height or _Width goes to these wrappers first, and the raw field
        /// changes only when the wrapper reports AcceptValue.
        /// </summary>
        private GValidatedPropSizeDouble _ValidatedPropHeight;
        private GValidatedPropSizeDouble _ValidatedPropWidth;

        private bool _changed = false;

        /// <summary>
        /// The changing handler saves the expression text here just before an edit. If the text is
        /// later cleared and this held a valid '@' tag name, the changed handler writes the numeric
        /// height back.
        /// </summary>
        [DataMember(Name = "LastHeight")]
        public string _lastHeight = "";

        [DataMember(Name = "LastWidth")]
        public string _lastWidth = "";

        /// <summary>
        /// Raised around the write that restores a cleared expression, so the changing handler does
        /// not treat that write as a user edit and overwrite OldHeight or the last text.
        /// </summary>
        private bool _IsRestoringExpression = false;
        private bool _ChangedByText = false;
        private double _OldWidth;
        private double _OldHeight;
        /// <summary>
        /// The IsLoading setter sets both flags together. The height branch of the changed handler
        /// consumes _IsLoaded and the width branch consumes _IsLoading, each clearing only its own
        /// flag, so one load pass handles one height event and one width event.
        /// </summary>
        private bool _IsLoading = false;
        private bool _IsLoaded = false;
        private bool _IsCommonPropertyEqual = true;
        private bool _disposed = false;

        /// <summary>
        /// The setter only swaps the reference and raises a notification. Unlike SetValue, it does
        /// not call SetNotificationChange.
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_Height")]
        [AttributeHelper.AttributeDescription("Description_Height")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Size_Height")]
        [AttributeHelper.Order(1)]
        public virtual GExpr DisplayHeightTag
        {
            get { return _HeightTag; }
            set { _HeightTag = value; SetChanged("DisplayHeightTag"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Width")]
        [AttributeHelper.AttributeDescription("Description_Width")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Size_Width")]
        [AttributeHelper.Order(0)]
        public virtual GExpr DisplayWidthTag
        {
            get { return _WidthTag; }
            set { _WidthTag = value; SetChanged("DisplayWidthTag"); }
        }

        [HidePropertyAttribute(), Browsable(false)]
        public double _Height
        {
            get { return _height; }
            // The value goes to the wrapper first. If the wrapper does not accept it, _height and
            // listeners are left as they were; otherwise the new height is stored and a Height
            // change is raised.
            set
            {
                _ValidatedPropHeight.Value = value;
                if (_ValidatedPropHeight.AcceptValue)
                {
                    _height = value;
                    SetChanged(STR_HEIGHT_NAME);
                }
            }
        }
        [HidePropertyAttribute, Browsable(false)]
        public double _Width
        {
            get { return _width; }
            // Same rule as _Height: the wrapper's AcceptValue decides whether _width changes and
            // whether a Width change is raised.
            set
            {
                _ValidatedPropWidth.Value = value;
                if (_ValidatedPropWidth.AcceptValue)
                {
                    _width = value;
                    SetChanged(STR_WIDTH_NAME);
                }
            }
        }

        [HidePropertyAttribute]
        [Browsable(false)]
        public bool Preview
        {
            get { return this._Preview; }
            set { this._Preview = value; }
        }

        /// <summary>
        /// This returns the wrapper, not a number. The numeric value is Height.Value.Value, a
        /// nullable double.
        /// </summary>
        [Browsable(false)]
        public GValidatedPropSizeDouble Height { get { return _ValidatedPropHeight; } }

        [Browsable(false)]
        public GValidatedPropSizeDouble Width { get { return _ValidatedPropWidth; } }
        /// <summary>
        /// Only stores the flag and skips equal writes. No notification is raised here.
        /// </summary>
        [Browsable(false)]
        [HidePropertyAttribute()]
        public override bool Changed
        {
            get
            {
                return _changed;
            }

            set
            {                
                if (_changed == value)
                    return;
                _changed = value;   
                
            }
        }

        [Browsable(false)]
        [HidePropertyAttribute()]
        public bool ChangedByText
        {
            get
            {
                return _ChangedByText;
            }

            set
            {
                if (_ChangedByText == value)
                    return;
                _ChangedByText = value;
            }
        }

        [HidePropertyAttribute, Browsable(false)]
        public double OldWidth
        {
            get { return this._OldWidth; }
            set { _OldWidth = value; }
        }

        [HidePropertyAttribute, Browsable(false)]
        public double OldHeight
        {
            get { return this._OldHeight; }
            set { _OldHeight = value; }
        }

        public override string ToString()
        {
            // Both values are rounded to whole numbers. For example, width 120.6 and height 40.2
            // give "(121, 40)".
            return string.Format("({0:F0}, {1:F0})", _width, _height);
        }

        /// <summary>
        /// The raw fields are still 0 here, so both wrappers start at 0 and both expressions start
        /// as "0". The exception is application validation mode, where the expressions are left
        /// empty.
        /// </summary>
        public GSize()
        {
            _HeightTag = new GExpr();

            _WidthTag = new GExpr();

            _ValidatedPropHeight = new GValidatedPropSizeDouble();
            _ValidatedPropWidth = new GValidatedPropSizeDouble();

            // The wrappers must hold a value before the next lines, because Height.Value.Value
            // reads the nullable directly.
            this._ValidatedPropHeight.Value = this._Height;
            this._ValidatedPropWidth.Value = this._Width;

            if (string.IsNullOrEmpty(this._HeightTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                this._HeightTag.Expression = this.Height.Value.Value.ToString("F0");
            }
            this._HeightTag.PropertyName = STR_HEIGHT_NAME;

            // The size expressions accept numeric literals but not string literals.
            this._HeightTag.AcceptNumericConstants = true;
            this._HeightTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(this._WidthTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                this._WidthTag.Expression = this.Width.Value.Value.ToString("F0");
            }
            this._WidthTag.PropertyName = STR_WIDTH_NAME;

            this._WidthTag.AcceptNumericConstants = true;
            this._WidthTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so the non-member fields arrive
        /// null. They are rebuilt here from the deserialized raw doubles, which also become the
        /// wrappers' InitialValue.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            if (_ValidatedPropHeight == null)
                _ValidatedPropHeight = new GValidatedPropSizeDouble();
            if (_ValidatedPropWidth == null)
                _ValidatedPropWidth = new GValidatedPropSizeDouble();

            if (_HeightTag == null)
                this._HeightTag = new GExpr();
            if (_WidthTag == null)
                this._WidthTag = new GExpr();

            if (this._lastHeight == null)
                this._lastHeight = "";
            if (this._lastWidth == null)
                this._lastWidth = "";

            _ValidatedPropHeight.Value = this._Height;
            _ValidatedPropHeight.InitialValue = this._Height;
            _ValidatedPropWidth.Value = this._Width;
            _ValidatedPropWidth.InitialValue = this._Width;

            // An empty expression, or one containing '.', is replaced by the stored height rounded
            // to a whole number. For example, "abc.d" with height 50.7 becomes "51". Text
            // beginning with '@' or '#' is kept even if it contains '.'.
            if (string.IsNullOrEmpty(this._HeightTag.Expression) || this._HeightTag.Expression.Contains("."))
            {
                if (!_HeightTag.Expression.StartsWith("@") && !_HeightTag.Expression.StartsWith("#"))
                    this._HeightTag.Expression = this.Height.Value.Value.ToString("F0");
            }

            if (string.IsNullOrEmpty(this._WidthTag.Expression) || this._WidthTag.Expression.Contains("."))
            {
                if (!_WidthTag.Expression.StartsWith("@") && !_WidthTag.Expression.StartsWith("#"))
                    this._WidthTag.Expression = this.Width.Value.Value.ToString("F0");
            }

            // These settings are reapplied on every load, whatever was stored, so the expressions
            // report under the Width and Height names and accept only numeric constants.
            this._HeightTag.PropertyName = STR_HEIGHT_NAME;
            this._HeightTag.AcceptNumericConstants = true;
            this._HeightTag.AcceptStringConstants = false;

            this._WidthTag.PropertyName = STR_WIDTH_NAME;
            this._WidthTag.AcceptNumericConstants = true;
            this._WidthTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// The getter returns true while either flag is set. For example, after IsLoading = true, a
        /// width event clears _IsLoading, but the getter stays true until a height event clears
        /// _IsLoaded.
        /// </summary>
        [Browsable(false)]
        public bool IsLoading
        {
            get
            {
                if (_IsLoaded)
                    return true;
                return _IsLoading;
            }
            set
            {
                this._IsLoading = value;
                this._IsLoaded = value;
            }
        }

        /// <summary>
        /// A single handler serves all four helpers. It picks the height or width branch by sender
        /// and then works in one of three modes: load mode (the first event after IsLoading was
        /// set), wrapper mode (the change came from the validated value), or text mode (the
        /// expression text was edited).
        /// </summary>
        void _ValidatedProp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the shared equality flag is not a size edit, so it is ignored.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == _ValidatedPropHeight || sender == _HeightTag)
            {
                // In load mode, if the expression still equals the default script value text, the
                // method returns and leaves the flag set for a later event. For an Expression
                // event, text such as "80" is parsed and, when it is at least 1, pushed to the
                // component. Any other event copies the component's height back into the text.
                if (_IsLoaded)
                {
                    ScriptVar defaultValue = ScriptTagWrapper.Default.Value;
                    if (defaultValue.ToString().Equals(_HeightTag.Expression))
                        return;

                    double loadedHeight = 0;
                    if (_HeightTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            if (double.TryParse(FixStringFloatDecimal(_HeightTag.Expression), out loadedHeight) && loadedHeight >= 1)
                                (_HeightTag.Container as AbstractGObject).Component.Height = loadedHeight;
                        }
                        else
                            _HeightTag.Expression = (_HeightTag.Container as AbstractGObject).Component.Height.ToString("F0");
                    }

                    // When the expression's tag type yields a fake tag, its INITIALVALUE is read.
                    // If the loaded number differs, OldHeight takes the component's current
                    // height. loadedHeight stays 0 unless an Expression event parsed it.
                    ITag fakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_HeightTag.Expr)) as ITag;
                    if (fakeTag != null)
                    {
                        double initialValue = ViewerTagManager.GetTagProperty(_HeightTag.Expr, fakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (loadedHeight != initialValue && _HeightTag.Container != null)
                            OldHeight = (_HeightTag.Container as AbstractGObject).Component.Height;
                    }
                    _IsLoaded = false;
                    return;
                }

                // The wrapper branch covers changes from the wrapper itself and the Error or
                // IsEnabled events of the expression. It copies the wrapper value straight into
                // _height, using 0 when the value is null, without going through validation.
                if (!(sender is GExpr) || e.PropertyName == "Error" || e.PropertyName == "IsEnabled")
                {
                    if (_height == _ValidatedPropHeight.Value)
                        return;
                    double h;
                    if (!_ValidatedPropHeight.Value.HasValue)
                        h = 0;
                    else
                        h = Convert.ToDouble(_ValidatedPropHeight.Value);
                    _height = h;

                    // The text is rewritten only when it holds no tag reference, so tag bindings
                    // are kept. For example, a wrapper set to 150 while the text is "100" changes
                    // the text to "150".
                    if (_HeightTag.LogicalExpr == null || !_HeightTag.LogicalExpr.HasTagExpression)
                    {
                        if (!Microsoft.Research.DynamicDataDisplay.MathHelper.IsNaN(_height))
                            _HeightTag.Expression = _height.ToString("F0");
                    }
                    SetChanged(STR_HEIGHT_NAME);
                    return;
                }

                // In preview mode, text edits stop here: neither the component nor the raw height
                // is changed.
                if (Preview)
                    return;

                double result = _height;
                // A negative parse result is dropped entirely: no newline cleanup and no SizeTag
                // notification.
                if (double.TryParse(FixStringFloatDecimal(_HeightTag.Expression), out result))
                {
                    if (result < 0)
                        return;

                    // With a subscribed container, the component height is clamped to the object's
                    // minimum, but the raw height takes the unclamped number. For example, with a
                    // minimum of 10, the text "4" gives a component height of 10 and a raw height
                    // of 4 (if the wrapper accepts it). This path returns before the newline
                    // cleanup.
                    if (_HeightTag.Container != null && _HeightTag.Container.IsSubscribed)
                    {
                        AbstractGObject gObject = _HeightTag.Container as AbstractGObject;
                        if (gObject != null && gObject.Component != null)
                        {
                            if (result < gObject.getMinimumSize().Height)
                                gObject.Component.Height = gObject.getMinimumSize().Height;
                            else
                                gObject.Component.Height = result;
                        }

                        if (_Height == result)
                            return;
                        OldHeight = _Height;
                        _Height = result;
                        return;
                    }

                    // Without a subscribed container, only the raw height is updated, and only
                    // through validation.
                    if (_Height != result)
                    {
                        OldHeight = _Height;
                        _Height = result;
                    }
                }
                else if (_HeightTag.Expression == "" && _lastHeight.Contains('@') && TagManager.IsValidTagName(_lastHeight, true))
                {
                    _IsRestoringExpression = true;
                    _HeightTag.Expression = _height.ToString();
                    _IsRestoringExpression = false;
                }

                // Line breaks are stripped from the text before the SizeTag change is raised.
                _HeightTag.Expression = _HeightTag.Expression.Replace("\n", "").Replace("\r", "");
                SetChanged("SizeTag");
                return;
            }

            // This mirrors the height branch for width, except that load mode is keyed on
            // _IsLoading instead of _IsLoaded.
            if (sender == _ValidatedPropWidth || sender == _WidthTag)
            {
                if (_IsLoading)
                {
                    ScriptVar defaultValue = ScriptTagWrapper.Default.Value;
                    if (defaultValue.ToString().Equals(_WidthTag.Expression))
                        return;

                    double loadedWidth = 0;
                    if (_WidthTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            if (double.TryParse(FixStringFloatDecimal(_WidthTag.Expression), out loadedWidth) && loadedWidth >= 1)
                                (_WidthTag.Container as AbstractGObject).Component.Width = loadedWidth;
                        }
                        else
                            _WidthTag.Expression = (_HeightTag.Container as AbstractGObject).Component.Width.ToString("F0");
                    }

                    ITag fakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_WidthTag.Expr)) as ITag;
                    if (fakeTag != null)
                    {
                        double initialValue = ViewerTagManager.GetTagProperty(_WidthTag.Expr, fakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (loadedWidth != initialValue && _WidthTag.Container != null)
                            OldWidth = (_WidthTag.Container as AbstractGObject).Component.Width;
                    }
                    _IsLoading = false;
                    return;
                }

                if (!(sender is GExpr) || e.PropertyName == "Error" || e.PropertyName == "IsEnabled")
                {
                    if (_width == _ValidatedPropWidth.Value)
                        return;
                    double w;
                    if (!_ValidatedPropWidth.Value.HasValue)
                        w = 0;
                    else
                        w = Convert.ToDouble(_ValidatedPropWidth.Value);
                    _width = w;

                    if (_WidthTag.LogicalExpr == null || !_WidthTag.LogicalExpr.HasTagExpression)
                    {
                        if (!Microsoft.Research.DynamicDataDisplay.MathHelper.IsNaN(_width))
                            _WidthTag.Expression = _width.ToString("F0");
                    }
                    SetChanged(STR_WIDTH_NAME);
                    return;
                }

                if (Preview)
                    return;

                double resultWidth = _width;
                // Negative results are dropped. Otherwise the parsed width is clamped for the
                // component when the container is subscribed, while the raw width takes the
                // unclamped number.
                if (double.TryParse(FixStringFloatDecimal(_WidthTag.Expression), out resultWidth))
                {
                    if (resultWidth < 0)
                        return;

                    if (_WidthTag.Container != null && _WidthTag.Container.IsSubscribed)
                    {
                        AbstractGObject gObject = _WidthTag.Container as AbstractGObject;
                        if (gObject != null && gObject.Component != null)
                        {
                            if (resultWidth < gObject.getMinimumSize().Width)
                                gObject.Component.Width = gObject.getMinimumSize().Width;
                            else
                                gObject.Component.Width = resultWidth;
                        }

                        if (_Width == resultWidth)
                            return;
                        OldWidth = _Width;
                        _Width = resultWidth;
                        return;
                    }

                    if (_Width != resultWidth)
                    {
                        OldWidth = _Width;
                        _Width = resultWidth;
                    }
                }
                else if (_WidthTag.Expression == "" && _lastWidth.Contains('@') && TagManager.IsValidTagName(_lastWidth, true))
                {
                    _IsRestoringExpression = true;
                    _WidthTag.Expression = _width.ToString();
                    _IsRestoringExpression = false;
                }

                _WidthTag.Expression = _WidthTag.Expression.Replace("\n", "").Replace("\r", "");
                SetChanged("SizeTag");
            }
        }

        /// <summary>
        /// This runs before an expression changes. It acts only when the sender is one of the
        /// expressions; events from the wrappers are ignored. The wrapper's OnCanChanging decides
        /// whether the edit proceeds. If it does and no restore is under way, the handler saves the
        /// old size and text, marks the edit as text-driven and raises the changing notification.
        /// </summary>
        void _ValidatedProp_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender == _HeightTag)
            {
                if (_ValidatedPropHeight.OnCanChanging())
                {
                    if (!_IsRestoringExpression)
                    {
                        ChangedByText = true;
                        OldHeight = _Height;
                        _lastHeight = _HeightTag.Expression;
                        SetChanging(STR_HEIGHT_NAME);
                    }
                }
            }
            else if (sender == _WidthTag)
            {
                if (_ValidatedPropWidth.OnCanChanging())
                {
                    if (!_IsRestoringExpression)
                    {
                        ChangedByText = true;
                        OldWidth = _Width;
                        _lastWidth = _WidthTag.Expression;
                        SetChanging(STR_WIDTH_NAME);
                    }
                }
            }
        }

        /// <summary>
        /// Wrappers and expressions are cloned, but the new expressions share this instance's
        /// Container. Sizes are copied through validation and truncated to int, so 12.9 becomes 12.
        /// No handlers are subscribed on the copy until SetNotificationChange is called on it.
        /// </summary>
        public object Clone()
        {
            GSize L = new GSize();

            L._ValidatedPropHeight = _ValidatedPropHeight.Clone() as GValidatedPropSizeDouble;
            L._ValidatedPropWidth = _ValidatedPropWidth.Clone() as GValidatedPropSizeDouble;

            if (_ValidatedPropHeight.Value.HasValue)
                L._Height = (int)_ValidatedPropHeight.Value.Value;
            if (_ValidatedPropWidth.Value.HasValue)
                L._Width = (int)_ValidatedPropWidth.Value.Value;

            L._HeightTag = _HeightTag.Clone() as GExpr;
            L._HeightTag.Container = this._HeightTag.Container;
            L._WidthTag = _WidthTag.Clone() as GExpr;
            L._WidthTag.Container = this._WidthTag.Container;

            return L;
        }

        /// <summary>
        /// This builds a copy that keeps only the parts that are equal in this and obj; the rest
        /// keep the constructor defaults of 0 and "0". For example, 100x50 against 100x60 gives
        /// width 100 and height 0. Any other type returns null.
        /// </summary>
        public object Clone(object obj)
        {
            if (obj is GSize)
            {
                GSize other = (GSize)obj;
                GSize L = new GSize();
                double tmpValue;

                tmpValue = this._Height;
                if (tmpValue.Equals(other._Height) && _ValidatedPropHeight.Value.HasValue)
                    L._Height = (int)_ValidatedPropHeight.Value.Value;

                tmpValue = this._Width;
                if (tmpValue.Equals(other._Width) && _ValidatedPropWidth.Value.HasValue)
                    L._Width = (int)_ValidatedPropWidth.Value.Value;

                if (this._HeightTag.CompareTo(other._HeightTag) == 0)
                    L._HeightTag = _HeightTag.Clone() as GExpr;

                if (this._WidthTag.CompareTo(other._WidthTag) == 0)
                    L._WidthTag = _WidthTag.Clone() as GExpr;

                return L;
            }
            else
                return null;
        }

        /// <summary>
        /// This is only an equality test: it returns 0 when both sizes and both expressions match,
        /// and 1 otherwise, including for null or another type. It never returns -1, so it does not
        /// define an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GSize L = obj as GSize;
            if (L != null)
                if (L._Width == this._Width)
                    if (L._Height == this._Height)
                        if (L._WidthTag.CompareTo(this._WidthTag).Equals(0))
                            if (L._HeightTag.CompareTo(this._HeightTag).Equals(0))
                                return 0;
                            else
                                return 1;
                        else
                            return 1;
                    else
                        return 1;
                else
                    return 1;
            else
                return 1;
        }

        /// <summary>
        /// The property name selects Width, Height or, when null or empty, both; any other name
        /// does nothing. The expression object is taken by reference from the source, not cloned.
        /// Handlers are rewired only when the relevant Container is set, and in the both-case only
        /// when both are set.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GSize L = newValue as GSize;
            if (L != null)
            {
                if (propertyName == STR_WIDTH_NAME)
                {
                    _Width = L._Width;
                    _WidthTag = L._WidthTag;
                    SetChanged(STR_WIDTH_NAME);
                    if (_WidthTag.Container != null)
                        SetNotificationChange();
                    SetChanged("DisplayWidthTag");
                    return;
                }

                if (propertyName == STR_HEIGHT_NAME)
                {
                    _Height = L._Height;
                    _HeightTag = L._HeightTag;
                    SetChanged(STR_HEIGHT_NAME);
                    if (_HeightTag.Container != null)
                        SetNotificationChange();
                    SetChanged("DisplayHeightTag");
                    return;
                }

                if (string.IsNullOrEmpty(propertyName))
                {
                    _Width = L._Width;
                    _WidthTag = L._WidthTag;
                    SetChanged(STR_WIDTH_NAME);

                    _Height = L._Height;
                    _HeightTag = L._HeightTag;
                    SetChanged(STR_HEIGHT_NAME);

                    if (_WidthTag.Container != null && _HeightTag.Container != null)
                        SetNotificationChange();

                    SetChanged("DisplayWidthTag");
                    SetChanged("DisplayHeightTag");
                    return;
                }
            }
        }

        /// <summary>
        /// A notification is raised only on a real change, and the changed handler ignores this
        /// name.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get => _IsCommonPropertyEqual; set
            {
                if (_IsCommonPropertyEqual == value) return; else
                {
                    _IsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Reports an error if either expression or either wrapper has one.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (_WidthTag.HasError) return true;
                if (_HeightTag.HasError) return true;
                if (_ValidatedPropWidth.HasError) return true;
                return _ValidatedPropHeight.HasError;
            }

        }

        /// <summary>
        /// The text and propertyName arguments are not used. Using &amp;= keeps every validator
        /// running, so all errors are collected even after the first failure. In application
        /// validation mode the wrappers are skipped, and the check rests on the expressions alone.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool result = true;

            result = _WidthTag.Validate(_WidthTag.Expression, ref errors, STR_WIDTH_NAME, objectName, fileName, "");
            result &= _HeightTag.Validate(_HeightTag.Expression, ref errors, STR_HEIGHT_NAME, objectName, fileName, "");

            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return result;

            // Value.Value needs the wrappers to hold a value, which the constructor and the
            // deserialization hook both set.
            result &= _ValidatedPropWidth.Validate(_ValidatedPropWidth.Value.Value.ToString(), ref errors, STR_WIDTH_NAME, objectName, fileName, "");
            result &= _ValidatedPropHeight.Validate(_ValidatedPropHeight.Value.Value.ToString(), ref errors, STR_HEIGHT_NAME, objectName, fileName, "");
            return result;
        }

        /// <summary>
        /// Outside validation mode, the changed handler is subscribed on both expressions, and on
        /// the wrappers only at design time. Then, if this object is subscribed or the program is
        /// at runtime, the container's accept-expression handler is removed and the method returns
        /// early, so no changing handlers are added. Otherwise the changing handlers and the
        /// container's handler are registered. It returns true on every path.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _ValidatedPropHeight.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropWidth.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                }
                _HeightTag.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                _WidthTag.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
            }

            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (_HeightTag.Container != null)
                {
                    // Any container that is not an AbstractGObject is treated as a GViewElement.
                    if (_HeightTag.Container is AbstractGObject)
                        _HeightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        _HeightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                if (_WidthTag.Container != null)
                {
                    if (_WidthTag.Container is AbstractGObject)
                        _WidthTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        _WidthTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                return true;
            }

            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                _ValidatedPropHeight.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                _ValidatedPropWidth.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
            }

            _HeightTag.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
            _WidthTag.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);

            if (_HeightTag.Container != null)
            {
                if (_HeightTag.Container is AbstractGObject)
                    _HeightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    _HeightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            if (_WidthTag.Container != null)
            {
                if (_WidthTag.Container is AbstractGObject)
                    _WidthTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    _WidthTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            return true;
        }

        /// <summary>
        /// The _disposed guard makes repeated calls a no-op. For each helper, the container handler
        /// and both handlers are detached, the helper is disposed and the field is nulled. The base
        /// Dispose runs once, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_ValidatedPropHeight != null)
                {
                    _ValidatedPropHeight.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropHeight.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _ValidatedPropHeight.Dispose();
                    _ValidatedPropHeight = null;
                }

                if (_HeightTag != null)
                {
                    if (_HeightTag.Container != null)
                    {
                        if (_HeightTag.Container is AbstractGObject)
                            _HeightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            _HeightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_HeightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    _HeightTag.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _HeightTag.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _HeightTag.Dispose();
                    _HeightTag = null;
                }

                if (_ValidatedPropWidth != null)
                {
                    _ValidatedPropWidth.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropWidth.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _ValidatedPropWidth.Dispose();
                    _ValidatedPropWidth = null;
                }

                if (_WidthTag != null)
                {
                    if (_WidthTag.Container != null)
                    {
                        if (_WidthTag.Container is AbstractGObject)
                            _WidthTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            _WidthTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_WidthTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    _WidthTag.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _WidthTag.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _WidthTag.Dispose();
                    _WidthTag = null;
                }
            }
            base.Dispose(disposing);
            _disposed = true;
        }
    }

}
