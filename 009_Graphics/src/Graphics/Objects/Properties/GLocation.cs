/*
 * Keeps the left and top position of a graphic object in two linked forms per side: a number held
 * by a validated editor and a text expression (GExpr) that may be a numeric constant or a tag
 * reference. SetNotificationChange attaches one changed handler and one changing handler to these
 * four parts, so an edit in either form is copied to the other and, when the expression's
 * container is subscribed, onto the component's Canvas position. The changing handler saves the
 * prior number in OldLeft/OldTop and the prior text in _lastLeft/_lastTop before an expression
 * edit lands, and the changed handler later uses the saved text to restore a cleared tag
 * expression. Load flags make the first changed event after loading only sync the component with
 * the expression. The object is data-contract serialized, and OnDeserializedMethod rebuilds the
 * parts that serialization leaves null.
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
using System.Windows.Controls;

namespace Graphics.Objects.Properties
{
    // Written from its callers as the mirror of GSize: the position (left, top) of an object, each side a value
    // checked by a GValidatedPropEditLocationDouble and an expression; a saved screen names it as a KnownType.
    [DataContract(Name = "GLocation", Namespace = "Graphics.Objects.Properties")]
    public class GLocation : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Names passed to SetChanged and SetChanging and given to each GExpr as PropertyName;
        /// SetValue also compares its propertyName argument against them.
        /// </summary>
        public const string STR_LEFT_NAME = "Left";
        public const string STR_TOP_NAME = "Top";

        /// <summary>
        /// Expression for the top side, serialized as TopTag. The changed and changing handlers
        /// tell sides apart by comparing the sender with this exact reference.
        /// </summary>
        [DataMember(Name = "TopTag")]
        public GExpr _TopTag;

        [DataMember(Name = "LeftTag")]
        public GExpr _LeftTag;

        /// <summary>
        /// Last accepted top value. The _Top setter writes it only after the validator accepts,
        /// while the changed handler writes it directly.
        /// </summary>
        [DataMember(Name = "Top")]
        private double _top;

        [DataMember(Name = "Left")]
        private double _left;


        /// <summary>
        /// Read only by the changed handler, which returns before parsing expression text while
        /// this is true.
        /// </summary>
        private bool _Preview = false;

        /// <summary>
        /// Numeric editors exposed as Top and Left. They are not data members, so they are always
        /// null after deserialization until OnDeserializedMethod recreates them.
        /// </summary>
        private GValidatedPropEditLocationDouble _ValidatedPropTop;
        private GValidatedPropEditLocationDouble _ValidatedPropLeft;

        private bool _changed = false;

        /// <summary>
        /// Expression text captured by the changing handler just before each user edit. The changed
        /// handler checks it for an '@' tag name when the expression has been cleared. It is reset
        /// to empty if the stream holds null.
        /// </summary>
        [DataMember(Name = "LastTop")]
        public string _lastTop = "";

        [DataMember(Name = "LastLeft")]
        public string _lastLeft = "";

        /// <summary>
        /// Set only around the programmatic restore of a cleared expression, so that the changing
        /// handler does not record that restore as a user edit.
        /// </summary>
        private bool _IsRestoringExpression = false;
        private bool _ChangedByText = false;
        private double _OldLeft;
        private double _OldTop;
        /// <summary>
        /// The top half of the changed handler reads _IsLoaded and the left half reads _IsLoading.
        /// Each half clears only its own flag after its first event, and the IsLoading setter sets
        /// both flags together.
        /// </summary>
        private bool _IsLoading = false;
        private bool _IsLoaded = false;
        /// <summary>
        /// Starts true. The IsCommonPropertyEqual setter raises a change only when the value
        /// actually differs.
        /// </summary>
        private bool _IsCommonPropertyEqual = true;
        private bool _disposed = false;

        /// <summary>
        /// Property-grid entry for the top expression. Order 1 places it after the left expression,
        /// which has Order 0. Setting it replaces the GExpr object and raises DisplayTopTag.
        /// </summary>
        [AttributeHelper.AttributeDisplayName("DisplayName_Top")]
        [AttributeHelper.AttributeDescription("Description_Top")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Location_Top")]
        [AttributeHelper.Order(1)]
        public virtual GExpr DisplayTopTag
        {
            get { return _TopTag; }
            set { _TopTag = value; SetChanged("DisplayTopTag"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Left")]
        [AttributeHelper.AttributeDescription("Description_Left")]
        [AttributeHelper.AttributeCategory("Misc")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Location_Left")]
        [AttributeHelper.Order(0)]
        public virtual GExpr DisplayLeftTag
        {
            get { return _LeftTag; }
            set { _LeftTag = value; SetChanged("DisplayLeftTag"); }
        }

        /// <summary>
        /// Raw numeric top, hidden from the grid. The setter writes to _ValidatedPropTop, so it
        /// needs the validator that Dispose sets to null.
        /// </summary>
        [HidePropertyAttribute(), Browsable(false)]
        public double _Top
        {
            get { return _top; }
            // The value goes through the validator first. A rejected value leaves _top and
            // change notices untouched, while the validator keeps the rejected value.
            set
            {
                _ValidatedPropTop.Value = value;
                if (_ValidatedPropTop.AcceptValue)
                {
                    _top = value;
                    SetChanged(STR_TOP_NAME);
                }
            }
        }
        [HidePropertyAttribute, Browsable(false)]
        public double _Left
        {
            get { return _left; }
            // Follows the same validate-then-store path as _Top. If the validator accepts 40,
            // _left becomes 40 and "Left" is raised; if it rejects 40, _left keeps its old value.
            set
            {
                _ValidatedPropLeft.Value = value;
                if (_ValidatedPropLeft.AcceptValue)
                {
                    _left = value;
                    SetChanged(STR_LEFT_NAME);
                }
            }
        }

        /// <summary>
        /// Plain flag with no notification. The changed handler checks it on each expression event.
        /// </summary>
        [HidePropertyAttribute]
        [Browsable(false)]
        public bool Preview
        {
            get { return this._Preview; }
            set { this._Preview = value; }
        }

        /// <summary>
        /// These return the validators themselves, not numbers. Their Value is nullable, which is
        /// why the constructor and Validate read Value.Value.
        /// </summary>
        [Browsable(false)]
        public GValidatedPropEditLocationDouble Top { get { return _ValidatedPropTop; } }

        [Browsable(false)]
        public GValidatedPropEditLocationDouble Left { get { return _ValidatedPropLeft; } }
        /// <summary>
        /// Stores the flag only when it differs from the current value, and raises no notification
        /// of its own.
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

        /// <summary>
        /// The changing handler sets this to true each time it accepts an expression edit. The
        /// field is private and no code in this class sets it back to false.
        /// </summary>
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

        /// <summary>
        /// Position before the latest edit. It is set by the changing handler and by the changed
        /// handler just before it moves _Left; after a load it may instead take the component's
        /// Canvas.Left.
        /// </summary>
        [HidePropertyAttribute, Browsable(false)]
        public double OldLeft
        {
            get { return this._OldLeft; }
            set { _OldLeft = value; }
        }

        [HidePropertyAttribute, Browsable(false)]
        public double OldTop
        {
            get { return this._OldTop; }
            set { _OldTop = value; }
        }

        /// <summary>
        /// F0 rounds rather than truncates, so left 12.6 and top 40.2 print as "(13, 40)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:F0}, {1:F0})", _left, _top);
        }

        /// <summary>
        /// Builds both expressions and both validators. Handlers are attached only later by
        /// SetNotificationChange, so nothing set here reaches the changed handler.
        /// </summary>
        public GLocation()
        {
            _TopTag = new GExpr();

            _LeftTag = new GExpr();

            _ValidatedPropTop = new GValidatedPropEditLocationDouble();
            _ValidatedPropLeft = new GValidatedPropEditLocationDouble();

            // _top is 0 here, so a new location starts at 0 and its expressions start as "0".
            this._ValidatedPropTop.Value = this._Top;
            this._ValidatedPropLeft.Value = this._Left;

            // During application validation this seeding is skipped and the expression text stays
            // as the new GExpr left it.
            if (string.IsNullOrEmpty(this._TopTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                this._TopTag.Expression = this.Top.Value.Value.ToString("F0");
            }
            this._TopTag.PropertyName = STR_TOP_NAME;

            // Positions accept numeric constants in their expressions but not string constants.
            this._TopTag.AcceptNumericConstants = true;
            this._TopTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(this._LeftTag.Expression) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                this._LeftTag.Expression = this.Left.Value.Value.ToString("F0");
            }
            this._LeftTag.PropertyName = STR_LEFT_NAME;

            this._LeftTag.AcceptNumericConstants = true;
            this._LeftTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// Data-contract deserialization runs no constructor or field initializer. Every reference
        /// field that may be missing from the stream is therefore recreated here before it is read.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            if (_ValidatedPropTop == null)
                _ValidatedPropTop = new GValidatedPropEditLocationDouble();
            if (_ValidatedPropLeft == null)
                _ValidatedPropLeft = new GValidatedPropEditLocationDouble();

            if (_TopTag == null)
                this._TopTag = new GExpr();
            if (_LeftTag == null)
                this._LeftTag = new GExpr();

            // Both strings are later read with Contains in the changed handler, which needs them
            // non-null.
            if (this._lastTop == null)
                this._lastTop = "";
            if (this._lastLeft == null)
                this._lastLeft = "";

            // Value and InitialValue both start at the deserialized location, so an unedited property
            // reads as unchanged.
            _ValidatedPropTop.Value = this._Top;
            // Setting InitialValue after Value makes the validator's starting point the loaded
            // number.
            _ValidatedPropTop.InitialValue = this._Top;
            _ValidatedPropLeft.Value = this._Left;
            _ValidatedPropLeft.InitialValue = this._Left;

            // An empty expression, or one containing a dot, is replaced by the stored location as a
            // whole number, e.g. "120.4" with a stored height of 120.4 becomes "120". Text
            // starting with '@' or '#' is kept even if it has a dot, so "@Tank.Level" survives.
            if (string.IsNullOrEmpty(this._TopTag.Expression) || this._TopTag.Expression.Contains("."))
            {
                if (!_TopTag.Expression.StartsWith("@") && !_TopTag.Expression.StartsWith("#"))
                    this._TopTag.Expression = this.Top.Value.Value.ToString("F0");
            }

            if (string.IsNullOrEmpty(this._LeftTag.Expression) || this._LeftTag.Expression.Contains("."))
            {
                if (!_LeftTag.Expression.StartsWith("@") && !_LeftTag.Expression.StartsWith("#"))
                    this._LeftTag.Expression = this.Left.Value.Value.ToString("F0");
            }

            // The expression settings from the constructor are applied again, because
            // deserialization skipped the constructor.
            this._TopTag.PropertyName = STR_TOP_NAME;
            this._TopTag.AcceptNumericConstants = true;
            this._TopTag.AcceptStringConstants = false;

            this._LeftTag.PropertyName = STR_LEFT_NAME;
            this._LeftTag.AcceptNumericConstants = true;
            this._LeftTag.AcceptStringConstants = false;
        }

        /// <summary>
        /// The getter reports true while either load flag is set, and the setter sets both. After
        /// IsLoading = true, the first changed event on each side takes the load path, and the
        /// getter stays true until both sides have cleared their flags.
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
        /// One handler serves both validators and both expressions. It picks height or width by
        /// comparing the sender reference, so replacing _TopTag or _LeftTag without
        /// re-registering cuts that side off.
        /// </summary>
        void _ValidatedProp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This name carries no position, so the event is dropped before any side is chosen.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == _ValidatedPropTop || sender == _TopTag)
            {
                // The first event after loading only syncs the component with the expression. It
                // never changes _top, and it clears the flag so this runs once.
                if (_IsLoaded)
                {
                    // If the top expression still holds the text of the default script value, the
                    // handler returns with _IsLoaded still set, so the next top event tries the
                    // load sync again.
                    ScriptVar defaultValue = ScriptTagWrapper.Default.Value;
                    if (defaultValue.ToString().Equals(_TopTag.Expression))
                        return;

                    double loadedTop = 0;
                    if (_TopTag.Container != null)
                    {
                        // Expression events push the parsed text onto the component. Any other
                        // property event pulls the component's current Canvas.Top back into the
                        // text, rounded, so 57.6 becomes "58".
                        if (e.PropertyName == "Expression")
                        {
                            // Values below 1 are not applied, so a loaded "0" or "0.5" cannot
                            // collapse the component. loadedTop stays 0 when the text is not a
                            // number or there is no container.
                            if (double.TryParse(FixStringFloatDecimal(_TopTag.Expression), out loadedTop))
                                Canvas.SetTop((_TopTag.Container as AbstractGObject).Component, loadedTop);
                        }
                        else
                            _TopTag.Expression = Canvas.GetTop((_TopTag.Container as AbstractGObject).Component).ToString("F0");
                    }

                    // When the expression names a tag type with a placeholder tag, a loaded value
                    // that differs from that tag's initial value records the component height as
                    // OldTop.
                    ITag fakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_TopTag.Expr)) as ITag;
                    if (fakeTag != null)
                    {
                        double initialValue = ViewerTagManager.GetTagProperty(_TopTag.Expr, fakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (loadedTop != initialValue && _TopTag.Container != null)
                            OldTop = Canvas.GetTop((_TopTag.Container as AbstractGObject).Component);
                    }
                    _IsLoaded = false;
                    return;
                }

                // Validator events, and Error or IsEnabled changes on the expression, copy the
                // validated value straight into _top. Going through _Top would push the
                // value back into the validator.
                if (!(sender is GExpr) || e.PropertyName == "Error" || e.PropertyName == "IsEnabled")
                {
                    // A null validated value never equals _top, so it continues and becomes 0.
                    if (_top == _ValidatedPropTop.Value)
                        return;
                    double h;
                    if (!_ValidatedPropTop.Value.HasValue)
                        h = 0;
                    else
                        h = Convert.ToDouble(_ValidatedPropTop.Value);
                    _top = h;

                    // The text is rewritten only when the expression contains no tag, so a tag
                    // reference is left as typed and a NaN value is never written as text.
                    if (_TopTag.LogicalExpr == null || !_TopTag.LogicalExpr.HasTagExpression)
                    {
                        if (!Microsoft.Research.DynamicDataDisplay.MathHelper.IsNaN(_top))
                            _TopTag.Expression = _top.ToString("F0");
                    }
                    SetChanged(STR_TOP_NAME);
                    return;
                }

                // While previewing, expression edits leave the location untouched.
                if (Preview)
                    return;

                // TryParse overwrites result with 0 when it fails, so result is used only inside
                // the success branch. For example, "150" parses to 150, while "@Level" fails and
                // falls through to the restore check below.
                double result = _top;
                if (double.TryParse(FixStringFloatDecimal(_TopTag.Expression), out result))
                {

                    // With a subscribed container the component moves at once.
                    if (_TopTag.Container != null && _TopTag.Container.IsSubscribed)
                    {
                        AbstractGObject gObject = _TopTag.Container as AbstractGObject;
                        if (gObject != null && gObject.Component != null)
                        {
                            Canvas.SetTop(gObject.Component, result);
                        }

                        // An unchanged value returns before line breaks are stripped and before
                        // "LocationTag" is raised.
                        if (_Top == result)
                            return;
                        // OldTop is recorded before assigning _Top. That assignment goes through
                        // the validator, so with _Top at 100 and text "150", OldTop becomes 100
                        // and _top becomes 150 only if the validator accepts 150.
                        OldTop = _Top;
                        _Top = result;
                        return;
                    }

                    // Without a subscribed container the value is stored but the component is not
                    // moved, and the code continues to the line-break stripping and the
                    // "LocationTag" notice below.
                    if (_Top != result)
                    {
                        OldTop = _Top;
                        _Top = result;
                    }
                }
                else if (_TopTag.Expression == "" && _lastTop.Contains('@') && TagManager.IsValidTagName(_lastTop, true))
                {
                    // The flag stops the changing handler from overwriting _lastTop and
                    // OldTop while the text is restored.
                    _IsRestoringExpression = true;
                    // Uses default number formatting rather than F0, so 120.5 is written back as
                    // "120.5".
                    _TopTag.Expression = _top.ToString();
                    _IsRestoringExpression = false;
                }

                // Removes CR and LF characters, so "12\r\n" is stored as "12".
                _TopTag.Expression = _TopTag.Expression.Replace("\n", "").Replace("\r", "");
                // Raised for every expression edit that gets this far, whether or not the text
                // parsed as a number.
                SetChanged("LocationTag");
                return;
            }

            // Mirrors the top branch, using Canvas left, _left, OldLeft and _lastLeft instead of
            // their top counterparts.
            if (sender == _ValidatedPropLeft || sender == _LeftTag)
            {
                // This side's load path is gated by _IsLoading, which is also the flag it clears
                // at the end.
                if (_IsLoading)
                {
                    ScriptVar defaultValue = ScriptTagWrapper.Default.Value;
                    if (defaultValue.ToString().Equals(_LeftTag.Expression))
                        return;

                    double loadedLeft = 0;
                    if (_LeftTag.Container != null)
                    {
                        if (e.PropertyName == "Expression")
                        {
                            if (double.TryParse(FixStringFloatDecimal(_LeftTag.Expression), out loadedLeft))
                                Canvas.SetLeft((_LeftTag.Container as AbstractGObject).Component, loadedLeft);
                        }
                        else
                            _LeftTag.Expression = Canvas.GetLeft((_LeftTag.Container as AbstractGObject).Component).ToString("F0");
                    }

                    ITag fakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_LeftTag.Expr)) as ITag;
                    if (fakeTag != null)
                    {
                        double initialValue = ViewerTagManager.GetTagProperty(_LeftTag.Expr, fakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
                        if (loadedLeft != initialValue && _LeftTag.Container != null)
                            OldLeft = Canvas.GetLeft((_LeftTag.Container as AbstractGObject).Component);
                    }
                    _IsLoading = false;
                    return;
                }

                if (!(sender is GExpr) || e.PropertyName == "Error" || e.PropertyName == "IsEnabled")
                {
                    if (_left == _ValidatedPropLeft.Value)
                        return;
                    double w;
                    if (!_ValidatedPropLeft.Value.HasValue)
                        w = 0;
                    else
                        w = Convert.ToDouble(_ValidatedPropLeft.Value);
                    _left = w;

                    if (_LeftTag.LogicalExpr == null || !_LeftTag.LogicalExpr.HasTagExpression)
                    {
                        if (!Microsoft.Research.DynamicDataDisplay.MathHelper.IsNaN(_left))
                            _LeftTag.Expression = _left.ToString("F0");
                    }
                    SetChanged(STR_LEFT_NAME);
                    return;
                }

                if (Preview)
                    return;

                // As on the top side, resultLeft is used only when TryParse succeeds, because a
                // failed parse sets it to 0.
                double resultLeft = _left;
                if (double.TryParse(FixStringFloatDecimal(_LeftTag.Expression), out resultLeft))
                {

                    if (_LeftTag.Container != null && _LeftTag.Container.IsSubscribed)
                    {
                        AbstractGObject gObject = _LeftTag.Container as AbstractGObject;
                        if (gObject != null && gObject.Component != null)
                        {
                            Canvas.SetLeft(gObject.Component, resultLeft);
                        }

                        if (_Left == resultLeft)
                            return;
                        OldLeft = _Left;
                        _Left = resultLeft;
                        return;
                    }

                    if (_Left != resultLeft)
                    {
                        OldLeft = _Left;
                        _Left = resultLeft;
                    }
                }
                else if (_LeftTag.Expression == "" && _lastLeft.Contains('@') && TagManager.IsValidTagName(_lastLeft, true))
                {
                    _IsRestoringExpression = true;
                    // Writes the numeric left back as text. The restore flag around this line
                    // keeps _lastLeft, the value the tag check above read, unchanged.
                    _LeftTag.Expression = _left.ToString();
                    _IsRestoringExpression = false;
                }

                _LeftTag.Expression = _LeftTag.Expression.Replace("\n", "").Replace("\r", "");
                SetChanged("LocationTag");
            }
        }

        /// <summary>
        /// Runs before a watched object changes. Only expression events act, because validator
        /// events match neither branch. OnCanChanging on the matching validator gates each edit;
        /// when it allows the edit and no restore is in progress, the handler saves the old number
        /// and the old text and raises a changing notice.
        /// </summary>
        void _ValidatedProp_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender == _TopTag)
            {
                if (_ValidatedPropTop.OnCanChanging())
                {
                    if (!_IsRestoringExpression)
                    {
                        ChangedByText = true;
                        OldTop = _Top;
                        _lastTop = _TopTag.Expression;
                        SetChanging(STR_TOP_NAME);
                    }
                }
            }
            else if (sender == _LeftTag)
            {
                if (_ValidatedPropLeft.OnCanChanging())
                {
                    if (!_IsRestoringExpression)
                    {
                        ChangedByText = true;
                        OldLeft = _Left;
                        _lastLeft = _LeftTag.Expression;
                        SetChanging(STR_LEFT_NAME);
                    }
                }
            }
        }

        /// <summary>
        /// Positions are copied through an int cast, so 120.7 becomes 120. Containers are shared, not
        /// copied. The copy registers no handlers until SetNotificationChange is called.
        /// </summary>
        public object Clone()
        {
            // The constructor of L already built validators and expressions, and these are
            // replaced below.
            GLocation L = new GLocation();

            // The validators are copied before _Top and _Left are set, so the truncated values
            // pass through the copied validators.
            L._ValidatedPropTop = _ValidatedPropTop.Clone() as GValidatedPropEditLocationDouble;
            L._ValidatedPropLeft = _ValidatedPropLeft.Clone() as GValidatedPropEditLocationDouble;

            // A side whose validator has no value is skipped, and the copy keeps the 0 set by its
            // constructor.
            if (_ValidatedPropTop.Value.HasValue)
                L._Top = (int)_ValidatedPropTop.Value.Value;
            if (_ValidatedPropLeft.Value.HasValue)
                L._Left = (int)_ValidatedPropLeft.Value.Value;

            L._TopTag = _TopTag.Clone() as GExpr;
            L._TopTag.Container = this._TopTag.Container;
            L._LeftTag = _LeftTag.Clone() as GExpr;
            L._LeftTag.Container = this._LeftTag.Container;

            return L;
        }

        /// <summary>
        /// Builds a location holding only what matches between this and obj. Fields that differ keep
        /// the constructor defaults: position 0 and a fresh expression. Returns null when obj is not a
        /// GLocation.
        /// </summary>
        public object Clone(object obj)
        {
            // The position is compared using the _Top and _Left fields, but the copied number is
            // read from this object's validator.
            if (obj is GLocation)
            {
                GLocation other = (GLocation)obj;
                GLocation L = new GLocation();
                double tmpValue;

                tmpValue = this._Top;
                if (tmpValue.Equals(other._Top) && _ValidatedPropTop.Value.HasValue)
                    L._Top = (int)_ValidatedPropTop.Value.Value;

                tmpValue = this._Left;
                if (tmpValue.Equals(other._Left) && _ValidatedPropLeft.Value.HasValue)
                    L._Left = (int)_ValidatedPropLeft.Value.Value;

                // A differing expression stays as the constructor's fresh GExpr, which holds the
                // text "0" outside application validation.
                if (this._TopTag.CompareTo(other._TopTag) == 0)
                    L._TopTag = _TopTag.Clone() as GExpr;

                if (this._LeftTag.CompareTo(other._LeftTag) == 0)
                    L._LeftTag = _LeftTag.Clone() as GExpr;

                return L;
            }
            else
                return null;
        }

        /// <summary>
        /// Only tests equality. It returns 0 when positions and both expressions match, otherwise 1,
        /// never -1, so it gives no ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GLocation L = obj as GLocation;
            if (L != null)
                if (L._Left == this._Left)
                    if (L._Top == this._Top)
                        if (L._LeftTag.CompareTo(this._LeftTag).Equals(0))
                            if (L._TopTag.CompareTo(this._TopTag).Equals(0))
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
        /// Copies the side named by propertyName, or both sides when the name is null or empty. Any
        /// other name, or a value that is not a GLocation, does nothing. The expression object is
        /// adopted by reference rather than cloned, so both locations then hold the same GExpr.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GLocation L = newValue as GLocation;
            if (L != null)
            {
                if (propertyName == STR_LEFT_NAME)
                {
                    // _Left goes through this object's validator, so a rejected number keeps the
                    // old value while the expression is still replaced.
                    _Left = L._Left;
                    _LeftTag = L._LeftTag;
                    SetChanged(STR_LEFT_NAME);
                    if (_LeftTag.Container != null)
                        SetNotificationChange();
                    SetChanged("DisplayLeftTag");
                    return;
                }

                if (propertyName == STR_TOP_NAME)
                {
                    _Top = L._Top;
                    _TopTag = L._TopTag;
                    SetChanged(STR_TOP_NAME);
                    if (_TopTag.Container != null)
                        SetNotificationChange();
                    SetChanged("DisplayTopTag");
                    return;
                }

                // When both sides are copied, handlers are attached again only if both adopted
                // expressions have a container.
                if (string.IsNullOrEmpty(propertyName))
                {
                    _Left = L._Left;
                    _LeftTag = L._LeftTag;
                    SetChanged(STR_LEFT_NAME);

                    _Top = L._Top;
                    _TopTag = L._TopTag;
                    SetChanged(STR_TOP_NAME);

                    if (_LeftTag.Container != null && _TopTag.Container != null)
                        SetNotificationChange();

                    SetChanged("DisplayLeftTag");
                    SetChanged("DisplayTopTag");
                    return;
                }
            }
        }

        /// <summary>
        /// Raised under its own name, which the changed handler ignores.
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

        /// <summary>
        /// Empty virtual hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Checks the left expression, the top expression, the left validator and then the top
        /// validator, and returns true at the first one that reports an error.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (_LeftTag.HasError) return true;
                if (_TopTag.HasError) return true;
                if (_ValidatedPropLeft.HasError) return true;
                return _ValidatedPropTop.HasError;
            }

        }

        /// <summary>
        /// The text and propertyName arguments are not used. Each part is checked with its own
        /// current text and the Left or Top name, and errors are added to the shared list. The
        /// first check assigns result, and &amp;= runs every later check even after a failure.
        /// During application validation only the two expressions are checked.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool result = true;

            result = _LeftTag.Validate(_LeftTag.Expression, ref errors, STR_LEFT_NAME, objectName, fileName, "");
            result &= _TopTag.Validate(_TopTag.Expression, ref errors, STR_TOP_NAME, objectName, fileName, "");

            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return result;

            // Both validators need a value here, because Value.Value is read directly.
            result &= _ValidatedPropLeft.Validate(_ValidatedPropLeft.Value.Value.ToString(), ref errors, STR_LEFT_NAME, objectName, fileName, "");
            result &= _ValidatedPropTop.Validate(_ValidatedPropTop.Value.Value.ToString(), ref errors, STR_TOP_NAME, objectName, fileName, "");
            return result;
        }

        /// <summary>
        /// Attaches the changed handlers first: on the validators only outside runtime, and on the
        /// expressions in any case, with all of them skipped during application validation. When
        /// the object is subscribed or running at runtime, the method then removes the containers'
        /// accept-expression handlers and returns before any changing handler is attached.
        /// Otherwise it attaches the changing handlers and each container's accept-expression
        /// handler. It returns true on both paths.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _ValidatedPropTop.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropLeft.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                }
                _TopTag.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                _LeftTag.RegisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
            }

            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (_TopTag.Container != null)
                {
                    // A container that is not an AbstractGObject is cast to GViewElement.
                    if (_TopTag.Container is AbstractGObject)
                        _TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        _TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                if (_LeftTag.Container != null)
                {
                    if (_LeftTag.Container is AbstractGObject)
                        _LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        _LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                return true;
            }

            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                // Changing handlers go on the validators only outside application validation, but
                // on the expressions in every case.
                _ValidatedPropTop.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                _ValidatedPropLeft.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
            }

            _TopTag.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
            _LeftTag.RegisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);

            // Each expression with a container sends accepted values to that container's
            // DisplayTags_AcceptExpressionValueEvent.
            if (_TopTag.Container != null)
            {
                if (_TopTag.Container is AbstractGObject)
                    _TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    _TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            if (_LeftTag.Container != null)
            {
                if (_LeftTag.Container is AbstractGObject)
                    _LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    _LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            return true;
        }

        /// <summary>
        /// Calling this a second time does nothing, because _disposed is checked first. With
        /// disposing true, each validator and expression is detached from both handlers, each
        /// expression is also detached from its container's accept handler, and each part is then
        /// disposed and set to null. The object must not be used afterwards, since _Top, _Left and
        /// HasError read these fields.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_ValidatedPropTop != null)
                {
                    _ValidatedPropTop.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropTop.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _ValidatedPropTop.Dispose();
                    _ValidatedPropTop = null;
                }

                if (_TopTag != null)
                {
                    if (_TopTag.Container != null)
                    {
                        if (_TopTag.Container is AbstractGObject)
                            _TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            _TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    _TopTag.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _TopTag.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _TopTag.Dispose();
                    _TopTag = null;
                }

                if (_ValidatedPropLeft != null)
                {
                    _ValidatedPropLeft.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _ValidatedPropLeft.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _ValidatedPropLeft.Dispose();
                    _ValidatedPropLeft = null;
                }

                if (_LeftTag != null)
                {
                    if (_LeftTag.Container != null)
                    {
                        if (_LeftTag.Container is AbstractGObject)
                            _LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            _LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    _LeftTag.UnregisterOnPropertyChanged(this._ValidatedProp_PropertyChanged);
                    _LeftTag.UnregisterOnPropertyChanging(this._ValidatedProp_PropertyChanging);
                    _LeftTag.Dispose();
                    _LeftTag = null;
                }
            }
            // Base disposal runs whether or not disposing is true, and _disposed is set only after
            // it returns.
            base.Dispose(disposing);
            _disposed = true;
        }
    }

}
