/*
 * Holds the four side widths of a border thickness (left, right, top, bottom) as editable,
 * serializable properties. Each side keeps three things in step: a plain double, a validating size
 * holder, and an expression that is either a number or a tag reference. Edits arrive as change
 * notifications from the expressions or holders. LeftRightChanging records the prior width and
 * text, and LeftRightChanged parses the new text and writes the side back. None of that wiring
 * exists until SetNotificationChange is called, and Dispose removes it again. Deserialization, the
 * two Clone methods and SetValue each rebuild or copy the per-side state so the three stay
 * consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

using Kernel.Tag;
using System.Runtime.Serialization;
using Kernel.Messages;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Persisted with DataContractSerializer under this fixed name and namespace. Only members
    /// marked DataMember are written. The validating holders, the preview flag, the old values and
    /// the loading and guard flags therefore come back as defaults after loading, and
    /// OnDeserialized restores what it needs.
    /// </summary>
    [DataContract(Name = "GSliderThickness", Namespace = "Graphics.Objects.Properties")]
    public class GSliderThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Side names stored in each expression's PropertyName. LeftRightChanging matches on them
        /// to tell which side an expression belongs to, SetValue takes them as property names, and
        /// Validate passes them into messages, so renaming one affects all three paths.
        /// </summary>
        public const string STR_LEFT_NAME = "Left";
        public const string STR_RIGHT_NAME = "Right";
        public const string STR_TOP_NAME = "Top";
        public const string STR_BOTTOM_NAME = "Bottom";

        /// <summary>
        /// Expression text for the left side: a numeric constant such as "12" or a tag reference,
        /// kept in step with m_Left by LeftRightChanged. Public and serialized as LeftTag; the
        /// right, top and bottom expressions follow the same pattern.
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
        /// Serialized flag that is only handed to the constructor when cloning; no other code in
        /// this class reads it.
        /// </summary>
        [DataMember(Name = "Pressed")]
        private bool m_Pressed = false;

        /// <summary>
        /// Persisted widths, read by Thickness, ToString and CompareTo. They start at zero and are
        /// normally written through the _Left style setters, which validate first; the holder path
        /// in LeftRightChanged writes them directly.
        /// </summary>
        [DataMember(Name = "Left")]
        private double m_Left = 0;
        [DataMember(Name = "Right")]
        private double m_Right = 0;
        [DataMember(Name = "Top")]
        private double m_Top = 0;
        [DataMember(Name = "Bottom")]
        private double m_Bottom = 0;

        #region Campi NonSerialized

        /// <summary>
        /// While true, LeftRightChanged ignores expression edits, so the stored widths stay put as
        /// the text changes. Not serialized.
        /// </summary>
        private bool m_Preview = false;

        /// <summary>
        /// Validating holders for each side, exposed through Left, Right, Top and Bottom. They are
        /// not serialized, so OnDeserialized recreates any that are null and reseeds them from the
        /// persisted doubles.
        /// </summary>
        private GValidatedPropSizeDouble m_Left_Value = new GValidatedPropSizeDouble();
        private GValidatedPropSizeDouble m_Right_Value = new GValidatedPropSizeDouble();
        private GValidatedPropSizeDouble m_Top_Value = new GValidatedPropSizeDouble();
        private GValidatedPropSizeDouble m_Bottom_Value = new GValidatedPropSizeDouble();

        #region Campi necessari per il supporto alle notifiche
        /// <summary>
        /// Backing field of the overridden Changed flag; this class only touches it through that
        /// property.
        /// </summary>
        private bool m_bChanged = false;

        /// <summary>
        /// Expression text captured just before the left expression changes (see
        /// LeftRightChanging). Suppose the user then clears the field and this text was a valid tag
        /// name containing '@'. LeftRightChanged then puts the numeric width back into the
        /// expression.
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
        /// Set around writes this class makes to an expression inside LeftRightChanged.
        /// LeftRightChanging then does not treat them as user edits or overwrite the captured last
        /// text and old value.
        /// </summary>
        private bool m_bSettingExpression = false;

        /// <summary>
        /// Set true by LeftRightChanging when an expression edit starts; nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool m_bChangedByText = false;

        /// <summary>
        /// Width each side had before the most recent edit, saved by LeftRightChanging and again by
        /// LeftRightChanged just before a new width is written.
        /// </summary>
        private double m_dOldLeft = 0;

        private double m_dOldRight = 0;

        private double m_dOldTop = 0;

        private double m_dOldBottom = 0;

        /// <summary>
        /// Per-side loading flags, set together through IsLoading. While a flag is set,
        /// LeftRightChanged consumes the next change event for that side instead of updating the
        /// width, then clears the flag. The exception is an expression equal to the default script
        /// tag name: then the flag stays set.
        /// </summary>
        private bool m_bLoadingLeft = false;
        private bool m_bLoadingRight = false;
        private bool m_bLoadingTop = false;
        private bool m_bLoadingBottom = false;

        /// <summary>
        /// Starts true. Changes raise a notification named IsCommonPropertyEqual, which
        /// LeftRightChanged filters out.
        /// </summary>
        private bool m_bIsCommonPropertyEqual = true;

        /// <summary>
        /// Makes Dispose run its cleanup at most once.
        /// </summary>
        private bool m_bDisposed = false;

        #endregion

        #endregion

        #region Costruttori
        /// <summary>
        /// Builds a zero thickness. The holders are seeded from the backing fields, which are still
        /// zero here, so every empty expression gets the text "0". Each expression is also tied to
        /// its side name and restricted to numeric constants.
        /// </summary>
        public GSliderThickness(bool pressed)
        {
            m_Pressed = pressed;

            // Seeding the holders first lets the default-text lines below read Left.Value.Value
            // without it being null.
            m_Left_Value.Value = (double)_Left;
            m_Right_Value.Value = (double)_Right;
            m_Top_Value.Value = (double)_Top;
            m_Bottom_Value.Value = (double)_Bottom;

            // During application validation the default text is not written, so an empty
            // expression stays empty.
            if (string.IsNullOrEmpty(_LeftTag.Expression) && !LogicalCompiler.ValidatingApplication)
            {
                _LeftTag.Expression = Left.Value.Value.ToString("F0");
            }
            // LeftRightChanging switches on PropertyName, so it has to be set for each side before
            // SetNotificationChange attaches the handlers.
            _LeftTag.PropertyName = STR_LEFT_NAME;
            _LeftTag.AcceptNumericConstants = true;
            _LeftTag.AcceptStringConstants = false;

            // Same defaulting and settings as the left side, for the right expression.
            if (string.IsNullOrEmpty(_RightTag.Expression) && !LogicalCompiler.ValidatingApplication)
            {
                _RightTag.Expression = Right.Value.Value.ToString("F0");
            }
            _RightTag.PropertyName = STR_RIGHT_NAME;
            _RightTag.AcceptNumericConstants = true;
            _RightTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(_TopTag.Expression) && !LogicalCompiler.ValidatingApplication)
            {
                _TopTag.Expression = Top.Value.Value.ToString("F0");
            }
            _TopTag.PropertyName = STR_TOP_NAME;
            _TopTag.AcceptNumericConstants = true;
            _TopTag.AcceptStringConstants = false;

            if (string.IsNullOrEmpty(_BottomTag.Expression) && !LogicalCompiler.ValidatingApplication)
            {
                _BottomTag.Expression = Bottom.Value.Value.ToString("F0");
            }
            _BottomTag.PropertyName = STR_BOTTOM_NAME;
            _BottomTag.AcceptNumericConstants = true;
            _BottomTag.AcceptStringConstants = false;
        }
        #endregion

        #region Property
        #region DataMember Property

        /// <summary>
        /// WPF Thickness for the stored widths. Its constructor takes left, top, right, bottom,
        /// which differs from the left, right, top, bottom order of the fields and ToString.
        /// </summary>
        [Editors.HideProperty()]
        [Browsable(false)]
        public System.Windows.Thickness Thickness
        {
            get
            {
                // Built fresh from the four doubles on each read; neither the holders nor the
                // expressions are consulted.
                return new Thickness(m_Left, m_Top, m_Right, m_Bottom);
            }
        }

        /// <summary>
        /// Editor-facing accessor for the left expression. The setter swaps the GExpr instance and
        /// raises DisplayBTLeftTag but registers no handlers on the new instance; SetValue follows
        /// a swap with SetNotificationChange when a container is present.
        /// </summary>
        [AttributeCategory("Misc")]
        [AttributeDisplayName("DisplayName_Left")]
        [AttributeDescription("Description_LeftThickness")]
        [Order(1)]
        public virtual GExpr DisplayLeftTag
        {
            get { return _LeftTag; }
            set
            {
                _LeftTag = value;
                SetChanged("DisplayBTLeftTag");
            }
        }

        /// <summary>
        /// Same contract as DisplayLeftTag for the right side, notifying DisplayBTRightTag.
        /// </summary>
        [AttributeCategory("Misc")]
        [AttributeDisplayName("DisplayName_Right")]
        [AttributeDescription("Description_RightThickness")]
        [Order(2)]
        public virtual GExpr DisplayRightTag
        {
            get { return _RightTag; }
            set
            {
                _RightTag = value;
                SetChanged("DisplayBTRightTag");
            }
        }

        /// <summary>
        /// Same contract as DisplayLeftTag for the top side, notifying DisplayBTTopTag.
        /// </summary>
        [AttributeCategory("Misc")]
        [AttributeDisplayName("DisplayName_Top")]
        [AttributeDescription("Description_TopThickness")]
        [Order(3)]
        public virtual GExpr DisplayTopTag
        {
            get { return _TopTag; }
            set
            {
                _TopTag = value;
                SetChanged("DisplayBTTopTag");
            }
        }

        /// <summary>
        /// Same contract as DisplayLeftTag for the bottom side, notifying DisplayBTBottomTag.
        /// </summary>
        [AttributeCategory("Misc")]
        [AttributeDisplayName("DisplayName_Bottom")]
        [AttributeDescription("Description_BottomThickness")]
        [Order(4)]
        public virtual GExpr DisplayBottomTag
        {
            get { return _BottomTag; }
            set
            {
                _BottomTag = value;
                SetChanged("DisplayBTBottomTag");
            }
        }

        /// <summary>
        /// Validated access to the left width. The candidate is written into the holder first. If
        /// the holder then reports AcceptValue false, m_Left keeps its previous value, no BTLeft
        /// notification is raised, and the holder still carries the refused candidate. An accepted
        /// value raises BTLeft even when it equals the old one.
        /// </summary>
        [Browsable(false)]
        [HideProperty()]
        public double _Left
        {
            get
            {
                return m_Left;
            }
            set
            {
                m_Left_Value.Value = value;
                if (!m_Left_Value.AcceptValue)
                {
                    return;
                }
                m_Left = value;
                SetChanged("BTLeft");
            }
        }

        /// <summary>
        /// Same validate-then-store contract as _Left, raising BTRight on acceptance.
        /// </summary>
        [Browsable(false)]
        [HideProperty()]
        public double _Right
        {
            get { return m_Right; }
            set
            {
                m_Right_Value.Value = value;
                if (!m_Right_Value.AcceptValue)
                {
                    return;
                }
                m_Right = value;
                SetChanged("BTRight");
            }
        }

        /// <summary>
        /// Same validate-then-store contract as _Left, raising BTTop on acceptance.
        /// </summary>
        [Browsable(false)]
        [HideProperty()]
        public double _Top
        {
            get { return m_Top; }
            set
            {
                m_Top_Value.Value = value;
                if (!m_Top_Value.AcceptValue)
                {
                    return;
                }
                m_Top = value;
                SetChanged("BTTop");
            }
        }

        /// <summary>
        /// Same validate-then-store contract as _Left, raising BTBottom on acceptance.
        /// </summary>
        [Browsable(false)]
        [HideProperty()]
        public double _Bottom
        {
            get { return m_Bottom; }
            set
            {
                m_Bottom_Value.Value = value;
                if (!m_Bottom_Value.AcceptValue)
                {
                    return;
                }
                m_Bottom = value;
                SetChanged("BTBottom");
            }
        }

        /// <summary>
        /// Plain switch read by LeftRightChanged to suspend expression-driven updates; setting it
        /// raises nothing.
        /// </summary>
        [Editors.HideProperty()]
        [Browsable(false)]
        public bool Preview
        {
            get { return m_Preview; }
            set { m_Preview = value; }
        }

        #endregion

        #region NonDataMember Property

        /// <summary>
        /// Returns the validating holder itself, not a number; the width is its nullable Value.
        /// </summary>
        [Browsable(false)]
        public GValidatedPropSizeDouble Left
        {
            get { return m_Left_Value; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Right
        {
            get { return m_Right_Value; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Top
        {
            get { return m_Top_Value; }
        }

        [Browsable(false)]
        public GValidatedPropSizeDouble Bottom
        {
            get { return m_Bottom_Value; }
        }

        #region Property supporto notifiche

        /// <summary>
        /// Overrides the base Changed flag with a local field.
        /// </summary>
        [Editors.HideProperty()]
        [Browsable(false)]
        public override bool Changed
        {
            get { return m_bChanged; }
            set { m_bChanged = value; }
        }

        [Editors.HideProperty()]
        [Browsable(false)]
        public bool ChangedByText
        {
            get { return m_bChangedByText; }
            set { m_bChangedByText = value; }
        }

        /// <summary>
        /// Plain access to the saved previous widths; setting them neither validates nor notifies.
        /// </summary>
        [Browsable(false)]
        [Editors.HideProperty()]
        public double OldLeft
        {
            get { return m_dOldLeft; }
            set { m_dOldLeft = value; }
        }

        [Browsable(false)]
        [Editors.HideProperty()]
        public double OldRight
        {
            get { return m_dOldRight; }
            set { m_dOldRight = value; }
        }

        [Browsable(false)]
        [Editors.HideProperty()]
        public double OldTop
        {
            get { return m_dOldTop; }
            set { m_dOldTop = value; }
        }

        [Browsable(false)]
        [Editors.HideProperty()]
        public double OldBottom
        {
            get { return m_dOldBottom; }
            set { m_dOldBottom = value; }
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Formats the stored widths as (left, right, top, bottom) with no decimals, so widths 1.6,
        /// 2, 3, 4 print as "(2, 2, 3, 4)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", m_Left, m_Right, m_Top, m_Bottom);
        }

        #region Public
        #region Deserializzazione

        /// <summary>
        /// Runs after DataContractSerializer has filled the DataMember fields. No constructor or
        /// field initializer ran, so the holders are null, and any expression or last text missing
        /// from the data is null as well. The method rebuilds those, copies the persisted widths
        /// into the holders, normalizes expressions, and reapplies the per-side expression
        /// settings.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (m_Left_Value == null)
            {
                m_Left_Value = new GValidatedPropSizeDouble();
            }
            if (m_Right_Value == null)
            {
                m_Right_Value = new GValidatedPropSizeDouble();
            }
            if (m_Top_Value == null)
            {
                m_Top_Value = new GValidatedPropSizeDouble();
            }
            if (m_Bottom_Value == null)
            {
                m_Bottom_Value = new GValidatedPropSizeDouble();
            }

            if (_LeftTag == null)
            {
                _LeftTag = new GExpr();
            }
            if (_RightTag == null)
            {
                _RightTag = new GExpr();
            }
            if (_TopTag == null)
            {
                _TopTag = new GExpr();
            }
            if (_BottomTag == null)
            {
                _BottomTag = new GExpr();
            }

            // LeftRightChanged calls Contains on the last texts, so null ones become empty strings
            // here.
            if (_lastLeft == null)
            {
                _lastLeft = string.Empty;
            }
            if (_lastRight == null)
            {
                _lastRight = string.Empty;
            }
            if (_lastTop == null)
            {
                _lastTop = string.Empty;
            }
            if (_lastBottom == null)
            {
                _lastBottom = string.Empty;
            }

            // The holders must be reseeded before the block below, which reads their values to
            // regenerate expression text.
            m_Left_Value.Value = _Left;
            m_Right_Value.Value = _Right;
            m_Top_Value.Value = _Top;
            m_Bottom_Value.Value = _Bottom;

            #region Left
            // An expression that is empty or contains a dot, and does not start with @ or #, is
            // replaced by the stored width without decimals. For example, "2.4" with a stored
            // width of 2.4 becomes "2", while "@A.B" is kept. Integer text such as "5" is never
            // touched here.
            if (string.IsNullOrEmpty(_LeftTag.Expression) || _LeftTag.Expression.Contains(@"."))
            {
                if (!_LeftTag.Expression.StartsWith(@"@") && !_LeftTag.Expression.StartsWith(@"#"))
                {
                    _LeftTag.Expression = Left.Value.Value.ToString("F0");
                }
            }
            #endregion
            #region Right
            if (string.IsNullOrEmpty(_RightTag.Expression) || _RightTag.Expression.Contains(@"."))
            {
                if (!_RightTag.Expression.StartsWith(@"@") && !_RightTag.Expression.StartsWith(@"#"))
                {
                    _RightTag.Expression = Right.Value.Value.ToString("F0");
                }
            }
            #endregion
            #region Top
            if (string.IsNullOrEmpty(_TopTag.Expression) || _TopTag.Expression.Contains(@"."))
            {
                if (!_TopTag.Expression.StartsWith(@"@") && !_TopTag.Expression.StartsWith(@"#"))
                {
                    _TopTag.Expression = Top.Value.Value.ToString("F0");
                }
            }
            #endregion
            #region Bottom
            if (string.IsNullOrEmpty(_BottomTag.Expression) || _BottomTag.Expression.Contains(@"."))
            {
                if (!_BottomTag.Expression.StartsWith(@"@") && !_BottomTag.Expression.StartsWith(@"#"))
                {
                    _BottomTag.Expression = Bottom.Value.Value.ToString("F0");
                }
            }
            #endregion

            // Same settings the constructor applies. They are set again because the constructor
            // does not run during deserialization and the tags may just have been recreated.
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
        /// Reads true while any side still waits to swallow its first post-load change. Setting it
        /// writes all four per-side flags at once. LeftRightChanged clears each flag on its own, so
        /// the getter can stay true after some sides have finished.
        /// </summary>
        [Browsable(false)]
        public bool IsLoading
        {
            get
            {
                if (m_bLoadingLeft || m_bLoadingRight || m_bLoadingTop)
                {
                    return true;
                }
                else
                {
                    return m_bLoadingBottom;
                }
            }
            set
            {
                m_bLoadingLeft = value;
                m_bLoadingRight = value;
                m_bLoadingTop = value;
                m_bLoadingBottom = value;
            }
        }
        #endregion

        /// <summary>
        /// PropertyChanged handler attached by SetNotificationChange to the expressions and,
        /// outside runtime, to the holders. It finds the side by comparing the sender with that
        /// side's holder and expression, then takes one of three paths: a loading path, an
        /// expression path for GExpr senders, or a holder path that copies the holder value into
        /// the field. A sender matching none of the eight parts does nothing.
        /// </summary>
        private void LeftRightChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Filtering this name keeps IsCommonPropertyEqual notifications from the parts from
            // being handled as value edits.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            ScriptVar tagName;

            #region Left
            // Left side; the right, top and bottom blocks repeat this logic with their own fields.
            if (sender == m_Left_Value || sender == _LeftTag)
            {
                // Loading path: if the expression text equals the default script tag name, the
                // event is ignored and the flag stays set. Otherwise the tag manager is queried
                // with the expression's tag type, the flag is cleared, and the width is left as it
                // was.
                if (m_bLoadingLeft)
                {
                    tagName = ScriptTagWrapper.Default.Value;
                    if (tagName.ToString().Equals(_LeftTag.Expression))
                    {
                        return;
                    }
                    Kernel.Tag.ViewerTagManager.GetFakeTag(Kernel.Tag.ViewerTagManager.GetTagType(_LeftTag.Expr));
                    m_bLoadingLeft = false;
                    return;
                }

                // Expression path. An Error notification from the expression skips it and drops to
                // the holder path below.
                if (sender is GExpr && e.PropertyName != @"Error")
                {
                    if (Preview)
                    {
                        return;
                    }

                    double left;
                    // Text that parses as a double under the current culture, such as "12",
                    // updates the width; a tag reference such as "@X" does not parse and goes to
                    // the else branch.
                    if (double.TryParse(_LeftTag.Expression, out left))
                    {
                        // With a subscribed container, the new value is also pushed straight into
                        // the button's BorderThickness when the container's component is a
                        // ButtonBase. The method then returns without raising ThicknessTag.
                        if (_LeftTag.Container != null && _LeftTag.Container.IsSubscribed)
                        {
                            if (_LeftTag.Container is GViewElement && (_LeftTag.Container as GViewElement).Component is System.Windows.Controls.Primitives.ButtonBase)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_LeftTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                // Thickness is a struct, so the copy is changed and assigned back;
                                // changing the copy alone would not reach the button.
                                Thickness tex = button.BorderThickness;
                                tex.Left = left;
                                button.BorderThickness = tex;
                            }
                            // OldLeft is saved only when the width really changes; the _Left
                            // setter then validates and raises BTLeft.
                            if (_Left != left)
                            {
                                OldLeft = _Left;
                                _Left = left;
                            }
                            return;
                        }

                        // Without a subscribed container only the stored width changes, and
                        // ThicknessTag is raised below.
                        if (_Left != left)
                        {
                            OldLeft = _Left;
                            _Left = left;
                        }
                    }
                    else if (_LeftTag.Expression == "" && _lastLeft.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastLeft, true))
                    {
                        // Reached when the text has just been cleared and the last text was a
                        // valid tag name with '@'. The expression is refilled with the
                        // full-precision width, such as "12.5", inside the guard so
                        // LeftRightChanging does not record the refill as a user edit.
                        m_bSettingExpression = true;
                        _LeftTag.Expression = m_Left.ToString();
                        m_bSettingExpression = false;
                    }
                    // Raised after a numeric update or a restore without a subscribed container,
                    // and also when the text is neither numeric nor restorable.
                    base.SetChanged(@"ThicknessTag");
                    return;
                }

                // Holder path: the holder's nullable value is copied into m_Left directly,
                // bypassing the _Left setter. A null value compares unequal to any double, so it
                // ends up stored as 0.
                double? leftValue = m_Left_Value.Value;
                if (m_Left == leftValue)
                {
                    return;
                }
                m_Left = leftValue.HasValue ? leftValue.Value : 0d;
                // The expression is regenerated only when LogicalExpr is missing or reports no tag
                // expression; a width of 7.6 then becomes the text "8".
                if (_LeftTag.LogicalExpr == null || !_LeftTag.LogicalExpr.HasTagExpression)
                {
                    _LeftTag.Expression = m_Left.ToString("F0");
                }
                base.SetChanged(@"BTLeft");
                return;
            }
            #endregion

            #region Right
            // Right side: same three paths as the left. When the tag manager returns an ITag, the
            // loading path also reads the INITIALVALUE property of the tag found for the
            // expression.
            if (sender == m_Right_Value || sender == _RightTag)
            {
                if (m_bLoadingRight)
                {
                    tagName = ScriptTagWrapper.Default.Value;
                    if (tagName.ToString().Equals(_RightTag.Expression))
                    {
                        return;
                    }
                    ITag tex = Kernel.Tag.ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_RightTag.Expr)) as ITag;
                    if (tex != null)
                    {
                        _ = ViewerTagManager.GetTagProperty(_RightTag.Expr, tex.GetPropertyIndex(@"INITIALVALUE"), false).ValueReal;
                    }
                    m_bLoadingRight = false;
                    return;
                }

                if (sender is GExpr && e.PropertyName != @"Error")
                {
                    if (Preview)
                    {
                        return;
                    }

                    double right;
                    if (double.TryParse(_RightTag.Expression, out right))
                    {
                        if (_RightTag.Container != null && _RightTag.Container.IsSubscribed)
                        {
                            if (_RightTag.Container is GViewElement && (_RightTag.Container as GViewElement).Component is System.Windows.Controls.Primitives.ButtonBase)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_RightTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                Thickness tex = button.BorderThickness;
                                tex.Right = right;
                                button.BorderThickness = tex;
                            }
                            if (_Right != right)
                            {
                                OldRight = _Right;
                                _Right = right;
                            }
                            return;
                        }

                        if (_Right != right)
                        {
                            OldRight = _Right;
                            _Right = right;
                        }
                    }
                    else if (_RightTag.Expression == "" && _lastRight.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastRight, true))
                    {
                        m_bSettingExpression = true;
                        _RightTag.Expression = m_Right.ToString();
                        m_bSettingExpression = false;
                    }
                    base.SetChanged(@"ThicknessTag");
                    return;
                }

                double? rightValue = m_Right_Value.Value;
                if (m_Right == rightValue)
                {
                    return;
                }
                m_Right = rightValue.HasValue ? rightValue.Value : 0d;
                if (_RightTag.LogicalExpr == null || !_RightTag.LogicalExpr.HasTagExpression)
                {
                    _RightTag.Expression = m_Right.ToString("F0");
                }
                base.SetChanged(@"BTRight");
                return;
            }
            #endregion

            #region Top
            // Top side: the same logic as the left side, applied to the top fields.
            if (sender == m_Top_Value || sender == _TopTag)
            {
                if (m_bLoadingTop)
                {
                    tagName = ScriptTagWrapper.Default.Value;
                    if (tagName.ToString().Equals(_TopTag.Expression))
                    {
                        return;
                    }
                    Kernel.Tag.ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_TopTag.Expr));
                    m_bLoadingTop = false;
                    return;
                }

                if (sender is GExpr && e.PropertyName != @"Error")
                {
                    if (Preview)
                    {
                        return;
                    }

                    double top;
                    if (double.TryParse(_TopTag.Expression, out top))
                    {
                        if (_TopTag.Container != null && _TopTag.Container.IsSubscribed)
                        {
                            if (_TopTag.Container is GViewElement && (_TopTag.Container as GViewElement).Component is System.Windows.Controls.Primitives.ButtonBase)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_TopTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                Thickness tex = button.BorderThickness;
                                tex.Top = top;
                                button.BorderThickness = tex;
                            }
                            if (_Top != top)
                            {
                                OldTop = _Top;
                                _Top = top;
                            }
                            return;
                        }

                        if (_Top != top)
                        {
                            OldTop = _Top;
                            _Top = top;
                        }
                    }
                    else if (_TopTag.Expression == "" && _lastTop.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastTop, true))
                    {
                        m_bSettingExpression = true;
                        _TopTag.Expression = m_Top.ToString();
                        m_bSettingExpression = false;
                    }
                    base.SetChanged(@"ThicknessTag");
                    return;
                }

                double? topValue = m_Top_Value.Value;
                if (m_Top == topValue)
                {
                    return;
                }
                m_Top = topValue.HasValue ? topValue.Value : 0d;
                if (_TopTag.LogicalExpr == null || !_TopTag.LogicalExpr.HasTagExpression)
                {
                    _TopTag.Expression = m_Top.ToString("F0");
                }
                base.SetChanged(@"BTTop");
                return;
            }
            #endregion

            #region Bottom
            // Bottom side: the same logic as the right side, including the INITIALVALUE read while
            // loading.
            if (sender == m_Bottom_Value || sender == _BottomTag)
            {
                if (m_bLoadingBottom)
                {
                    tagName = ScriptTagWrapper.Default.Value;
                    if (tagName.ToString().Equals(_BottomTag.Expression))
                    {
                        return;
                    }
                    ITag tex = Kernel.Tag.ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_BottomTag.Expr)) as ITag;
                    if (tex != null)
                    {
                        _ = ViewerTagManager.GetTagProperty(_BottomTag.Expr, tex.GetPropertyIndex(@"INITIALVALUE"), false).ValueReal;
                    }
                    m_bLoadingBottom = false;
                    return;
                }

                if (sender is GExpr && e.PropertyName != @"Error")
                {
                    if (Preview)
                    {
                        return;
                    }

                    double bottom;
                    if (double.TryParse(_BottomTag.Expression, out bottom))
                    {
                        if (_BottomTag.Container != null && _BottomTag.Container.IsSubscribed)
                        {
                            if (_BottomTag.Container is GViewElement && (_BottomTag.Container as GViewElement).Component is System.Windows.Controls.Primitives.ButtonBase)
                            {
                                System.Windows.Controls.Primitives.ButtonBase button = (_BottomTag.Container as GViewElement).Component as System.Windows.Controls.Primitives.ButtonBase;
                                Thickness tex = button.BorderThickness;
                                tex.Bottom = bottom;
                                button.BorderThickness = tex;
                            }
                            if (_Bottom != bottom)
                            {
                                OldBottom = _Bottom;
                                _Bottom = bottom;
                            }
                            return;
                        }

                        if (_Bottom != bottom)
                        {
                            OldBottom = _Bottom;
                            _Bottom = bottom;
                        }
                    }
                    else if (_BottomTag.Expression == "" && _lastBottom.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(_lastBottom, true))
                    {
                        m_bSettingExpression = true;
                        _BottomTag.Expression = m_Bottom.ToString();
                        m_bSettingExpression = false;
                    }
                    base.SetChanged(@"ThicknessTag");
                    return;
                }

                double? bottomValue = m_Bottom_Value.Value;
                if (m_Bottom == bottomValue)
                {
                    return;
                }
                m_Bottom = bottomValue.HasValue ? bottomValue.Value : 0d;
                if (_BottomTag.LogicalExpr == null || !_BottomTag.LogicalExpr.HasTagExpression)
                {
                    _BottomTag.Expression = m_Bottom.ToString("F0");
                }
                base.SetChanged(@"BTBottom");
                return;
            }
            #endregion
        }

        /// <summary>
        /// PropertyChanging handler that runs before an expression's text changes. Only GExpr
        /// senders are handled, matched by PropertyName; holder events reach this method but fall
        /// through. When the side's holder allows the change and no refill is in progress, it marks
        /// the change as text-driven, saves the current width and text, and raises a BTLeft style
        /// changing notification.
        /// </summary>
        private void LeftRightChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender is GExpr)
            {
                if (((GExpr)sender).PropertyName == STR_LEFT_NAME)
                {
                    // If OnCanChanging returns false or a refill is in progress, nothing is
                    // captured, so a later restore in LeftRightChanged works from the older saved
                    // text.
                    if (m_Left_Value.OnCanChanging() && !m_bSettingExpression)
                    {
                        ChangedByText = true;
                        OldLeft = _Left;
                        // The text saved here is the one before the edit, which the
                        // clear-and-restore check in LeftRightChanged depends on.
                        _lastLeft = _LeftTag.Expression;
                        base.SetChanging(@"BTLeft");
                    }
                    return;
                }
                if (((GExpr)sender).PropertyName == STR_RIGHT_NAME)
                {
                    if (m_Right_Value.OnCanChanging() && !m_bSettingExpression)
                    {
                        ChangedByText = true;
                        OldRight = _Right;
                        _lastRight = _RightTag.Expression;
                        base.SetChanging(@"BTRight");
                    }
                    return;
                }
                if (((GExpr)sender).PropertyName == STR_TOP_NAME)
                {
                    if (m_Top_Value.OnCanChanging() && !m_bSettingExpression)
                    {
                        ChangedByText = true;
                        OldTop = _Top;
                        _lastTop = _TopTag.Expression;
                        base.SetChanging(@"BTTop");
                    }
                    return;
                }
                if (((GExpr)sender).PropertyName == STR_BOTTOM_NAME)
                {
                    if (m_Bottom_Value.OnCanChanging() && !m_bSettingExpression)
                    {
                        ChangedByText = true;
                        OldBottom = _Bottom;
                        _lastBottom = _BottomTag.Expression;
                        base.SetChanging(@"BTBottom");
                    }
                    return;
                }
            }
        }
        #endregion

        #region ICloneable, IComparable, ICommonProperty Members
        /// <summary>
        /// Copy built through the constructor with the same pressed flag. Holders and expressions
        /// are copied with their own Clone methods, and each copied expression keeps the original's
        /// container reference. Preview, the last texts, the old values and IsCommonPropertyEqual
        /// are not copied. No handlers exist on the copy until SetNotificationChange is called on
        /// it.
        /// </summary>
        public object Clone()
        {
            GSliderThickness obj = new GSliderThickness(m_Pressed);

            obj.m_Left_Value = m_Left_Value.Clone() as GValidatedPropSizeDouble;
            obj.m_Right_Value = m_Right_Value.Clone() as GValidatedPropSizeDouble;
            obj.m_Top_Value = m_Top_Value.Clone() as GValidatedPropSizeDouble;
            obj.m_Bottom_Value = m_Bottom_Value.Clone() as GValidatedPropSizeDouble;

            // A null holder value leaves that side at the constructor default of 0. Otherwise the
            // width goes through the copy's validating setter and is checked against the copy's
            // cloned holder.
            double? x;
            x = m_Left_Value.Value;
            if (x != null)
                obj._Left = (double)x;
            x = m_Right_Value.Value;
            if (x != null)
                obj._Right = (double)x;
            x = m_Top_Value.Value;
            if (x != null)
                obj._Top = (double)x;
            x = m_Bottom_Value.Value;
            if (x != null)
                obj._Bottom = (double)x;

            // The container is assigned by reference after cloning, so the copy's expressions
            // point at the same owner as the original's.
            obj._LeftTag = (_LeftTag.Clone() as GExpr);
            obj._LeftTag.Container = _LeftTag.Container;
            obj._RightTag = (_RightTag.Clone() as GExpr);
            obj._RightTag.Container = _RightTag.Container;
            obj._TopTag = (_TopTag.Clone() as GExpr);
            obj._TopTag.Container = _TopTag.Container;
            obj._BottomTag = (_BottomTag.Clone() as GExpr);
            obj._BottomTag.Container = _BottomTag.Container;

            return obj;
        }


        /// <summary>
        /// Builds a merged instance: a side's width and expression come from this instance only
        /// where this instance and obj agree. Differing sides keep the constructor defaults. For
        /// example, lefts 5 and 5 give a merged left of 5, while rights 3 and 4 give 0. Returns
        /// null when obj is not a GSliderThickness, and unlike Clone(), no containers are assigned.
        /// </summary>
        public object Clone(object obj)
        {
            if (!(obj is GSliderThickness))
            {
                return null;
            }

            GSliderThickness other = (GSliderThickness)obj;
            GSliderThickness clone = new GSliderThickness(m_Pressed);
            double? x2;

            // Agreement is judged on the stored widths, and the width written to the merged
            // instance is then read from this instance's holder.
            if (_Left.Equals(other._Left))
            {
                x2 = m_Left_Value.Value;
                if (x2.HasValue)
                    clone._Left = (double)x2;
            }
            if (_Right.Equals(other._Right))
            {
                x2 = m_Right_Value.Value;
                if (x2.HasValue)
                    clone._Right = (double)x2;
            }
            if (_Top.Equals(other._Top))
            {
                x2 = m_Top_Value.Value;
                if (x2.HasValue)
                    clone._Top = (double)x2;
            }
            if (_Bottom.Equals(other._Bottom))
            {
                x2 = m_Bottom_Value.Value;
                if (x2.HasValue)
                    clone._Bottom = (double)x2;
            }

            if (_LeftTag.CompareTo(other._LeftTag) == 0)
                clone._LeftTag = (_LeftTag.Clone() as GExpr);
            if (_RightTag.CompareTo(other._RightTag) == 0)
                clone._RightTag = (_RightTag.Clone() as GExpr);
            if (_TopTag.CompareTo(other._TopTag) == 0)
                clone._TopTag = (_TopTag.Clone() as GExpr);
            if (_BottomTag.CompareTo(other._BottomTag) == 0)
                clone._BottomTag = (_BottomTag.Clone() as GExpr);

            return clone;
        }

        /// <summary>
        /// Equality test rather than an ordering. It returns 0 only when all four widths and all
        /// four expressions compare equal, and 1 in every other case, including null or another
        /// type, so it never returns a negative number.
        /// </summary>
        public int CompareTo(object obj)
        {
            GSliderThickness p = obj as GSliderThickness;
            if (p != null)
            {
                // Widths are compared with exact double equality, so 1.0 and 1.0000001 count as
                // different.
                if (p.m_Left == _Left &&
                    p._LeftTag.CompareTo(_LeftTag) == 0 &&
                    p._Right == _Right &&
                    p._RightTag.CompareTo(_RightTag) == 0 &&
                    p._Top == _Top &&
                    p._TopTag.CompareTo(_TopTag) == 0 &&
                    p._Bottom == _Bottom &&
                    p._BottomTag.CompareTo(_BottomTag) == 0
                    )
                    return 0;
                else
                    return 1;
            }
            else
                return 1;
        }

        /// <summary>
        /// Copies one named side, or every side when propertyName is null or empty, from another
        /// GSliderThickness. Any other name, or a value of another type, changes nothing.
        /// Expressions are taken over by reference, so both instances share them afterwards.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GSliderThickness nav = newValue as GSliderThickness;
            if (nav == null)
            {
                return;
            }

            if (propertyName == STR_LEFT_NAME)
            {
                _Left = nav._Left;
                _LeftTag = nav._LeftTag;
                // Because the expression is shared, rewriting its text here changes it in nav too.
                // The text becomes nav's width without decimals, so 4.7 becomes "5".
                _LeftTag.Expression = nav._Left.ToString("F0");
                SetChanged(@"BTLeft");
                // With a container present, handlers are attached to the newly taken expression,
                // which the Display property setters do not do.
                if (_LeftTag.Container != null)
                {
                    SetNotificationChange();
                }
                // Raised after the width notification, so listeners see the width before the
                // expression swap.
                SetChanged(@"DisplayBTLeftTag");
                return;
            }
            if (propertyName == STR_RIGHT_NAME)
            {
                _Right = nav._Right;
                _RightTag = nav._RightTag;
                _RightTag.Expression = nav._Right.ToString("F0");
                SetChanged(@"BTRight");
                if (_RightTag.Container != null)
                {
                    SetNotificationChange();
                }
                SetChanged(@"DisplayBTRightTag");
                return;
            }
            if (propertyName == STR_TOP_NAME)
            {
                _Top = nav._Top;
                _TopTag = nav._TopTag;
                _TopTag.Expression = nav._Top.ToString("F0");
                SetChanged(@"BTTop");
                if (_TopTag.Container != null)
                {
                    SetNotificationChange();
                }
                SetChanged(@"DisplayBTTopTag");
                return;
            }
            if (propertyName == STR_BOTTOM_NAME)
            {
                _Bottom = nav._Bottom;
                _BottomTag = nav._BottomTag;
                _BottomTag.Expression = nav._Bottom.ToString("F0");
                SetChanged(@"BTBottom");
                if (_BottomTag.Container != null)
                {
                    SetNotificationChange();
                }
                SetChanged(@"DisplayBTBottomTag");
                return;
            }

            // Whole-object copy. Unlike the single-side branches, expression texts stay as nav had
            // them, and handlers are attached only when all four expressions have a container.
            if (string.IsNullOrEmpty(propertyName))
            {
                _Left = nav._Left;
                _LeftTag = nav._LeftTag;
                SetChanged(@"BTLeft");

                _Right = nav._Right;
                _RightTag = nav._RightTag;
                SetChanged(@"BTRight");

                _Top = nav._Top;
                _TopTag = nav._TopTag;
                SetChanged(@"BTTop");

                _Bottom = nav._Bottom;
                _BottomTag = nav._BottomTag;
                SetChanged(@"BTBottom");

                if (_LeftTag.Container != null && _RightTag.Container != null && _TopTag.Container != null && _BottomTag.Container != null)
                {
                    SetNotificationChange();
                }
                SetChanged(@"DisplayBTLeftTag");
                SetChanged(@"DisplayBTRightTag");
                SetChanged(@"DisplayBTTopTag");
                SetChanged(@"DisplayBTBottomTag");
            }
        }

        /// <summary>
        /// Notifies only on a real change, so writing the same value again raises nothing.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged(@"IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Does nothing here; derived classes can override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion

        #region NotyfyChanged

        /// <summary>
        /// True if any of the four expressions or four holders reports an error; the expressions
        /// are checked first and the first hit ends the scan.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                if (_LeftTag.HasError)
                    return true;
                else if (_RightTag.HasError)
                    return true;
                else if (_TopTag.HasError)
                    return true;
                else if (_BottomTag.HasError)
                    return true;
                else if (m_Left_Value.HasError)
                    return true;
                else if (m_Right_Value.HasError)
                    return true;
                else if (m_Top_Value.HasError)
                    return true;
                else
                    return m_Bottom_Value.HasError;
            }
        }

        /// <summary>
        /// Validates each side's expression text under its side name and, outside application
        /// validation, each holder's current value, appending messages to errors. The
        /// non-short-circuit &amp; runs every check even after a failure, so all messages are
        /// collected, and the result is true only if all pass.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool ret = _LeftTag.Validate(_LeftTag.Expression, ref errors, STR_LEFT_NAME, objectName, fileName, "");
            ret = ret & _RightTag.Validate(_RightTag.Expression, ref errors, STR_RIGHT_NAME, objectName, fileName, "");
            ret = ret & _TopTag.Validate(_TopTag.Expression, ref errors, STR_TOP_NAME, objectName, fileName, "");
            ret = ret & _BottomTag.Validate(_BottomTag.Expression, ref errors, STR_BOTTOM_NAME, objectName, fileName, "");

            if (!LogicalCompiler.ValidatingApplication)
            {
                // Relies on each holder having a value, which the constructor and OnDeserialized
                // both ensure by seeding them.
                ret = ret & m_Left_Value.Validate(Left.Value.Value.ToString(), ref errors, STR_LEFT_NAME, objectName, fileName, "");
                ret = ret & m_Right_Value.Validate(Right.Value.Value.ToString(), ref errors, STR_RIGHT_NAME, objectName, fileName, "");
                ret = ret & m_Top_Value.Validate(Top.Value.Value.ToString(), ref errors, STR_TOP_NAME, objectName, fileName, "");
                ret = ret & m_Bottom_Value.Validate(Bottom.Value.Value.ToString(), ref errors, STR_BOTTOM_NAME, objectName, fileName, "");
            }
            return ret;
        }

        /// <summary>
        /// Attaches this instance to its parts and always returns true. Outside application
        /// validation it attaches LeftRightChanged to the expressions, and to the holders as well
        /// when not at runtime. If the base is subscribed or the program is at runtime, it only
        /// detaches each container's AcceptExpressionValue handler and stops there. Otherwise it
        /// attaches LeftRightChanging to all eight parts outside validation, and each container's
        /// AcceptExpressionValue handler to its expression.
        /// </summary>
        public bool SetNotificationChange()
        {
            // During application validation no change handlers are attached, so edits are not
            // carried between expressions, holders and widths.
            if (!LogicalCompiler.ValidatingApplication)
            {
                // At runtime the holders get no changed handler, so only expression changes reach
                // LeftRightChanged there.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    this.m_Left_Value.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Right_Value.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Top_Value.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Bottom_Value.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                }

                this._LeftTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                this._RightTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                this._TopTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                this._BottomTag.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
            }

            // On this path LeftRightChanging is never attached, so old values and last texts are
            // not recorded.
            if (base.IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (_LeftTag.Container != null)
                {
                    // A container that is not an AbstractGObject is treated as a GViewElement; the
                    // handler comes from DisplayTags_AcceptExpressionValueEvent either way.
                    if (_LeftTag.Container is AbstractGObject)
                        this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                if (_RightTag.Container != null)
                {
                    if (_RightTag.Container is AbstractGObject)
                        this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                if (_TopTag.Container != null)
                {
                    if (_TopTag.Container is AbstractGObject)
                        this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                if (_BottomTag.Container != null)
                {
                    if (_BottomTag.Container is AbstractGObject)
                        this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                    else
                        this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
                return true;
            }

            if (!LogicalCompiler.ValidatingApplication)
            {
                this.m_Left_Value.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this.m_Right_Value.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this.m_Top_Value.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this.m_Bottom_Value.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));

                this._LeftTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this._RightTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this._TopTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                this._BottomTag.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
            }

            // Each expression with a container forwards its AcceptExpressionValue event to that
            // container's DisplayTags_AcceptExpressionValueEvent.
            if (_LeftTag.Container != null)
            {
                if (_LeftTag.Container is AbstractGObject)
                    this._LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    this._LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            if (_RightTag.Container != null)
            {
                if (_RightTag.Container is AbstractGObject)
                    this._RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    this._RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            if (_TopTag.Container != null)
            {
                if (_TopTag.Container is AbstractGObject)
                    this._TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    this._TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            if (_BottomTag.Container != null)
            {
                if (_BottomTag.Container is AbstractGObject)
                    this._BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                else
                    this._BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
            }
            return true;
        }

        /// <summary>
        /// When disposing, each side's holder and expression lose this class's handlers and any
        /// container handler, are disposed, and are set to null; members that read them cannot be
        /// used afterwards. The base disposal runs in both cases, and only then is the disposed
        /// flag set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so the unhook and dispose steps never run twice.
            if (m_bDisposed)
                return;

            if (disposing)
            {
                // The null checks let disposal tolerate parts that are already cleared.
                if (m_Left_Value != null)
                {
                    this.m_Left_Value.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Left_Value.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this.m_Left_Value.Dispose();
                    m_Left_Value = null;
                }

                // The container is read from the expression itself, so its handler is removed
                // while _LeftTag is still set.
                if (_LeftTag != null)
                {
                    if (_LeftTag.Container != null)
                    {
                        if (_LeftTag.Container is AbstractGObject)
                            this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    // Removing LeftRightChanged and LeftRightChanging here stops the expression
                    // from calling back into this instance.
                    this._LeftTag.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this._LeftTag.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this._LeftTag.Dispose();
                    _LeftTag = null;
                }

                if (m_Right_Value != null)
                {
                    this.m_Right_Value.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Right_Value.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this.m_Right_Value.Dispose();
                    m_Right_Value = null;
                }

                if (_RightTag != null)
                {
                    if (_RightTag.Container != null)
                    {
                        if (_RightTag.Container is AbstractGObject)
                            this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    this._RightTag.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this._RightTag.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this._RightTag.Dispose();
                    _RightTag = null;
                }

                if (m_Top_Value != null)
                {
                    this.m_Top_Value.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Top_Value.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this.m_Top_Value.Dispose();
                    m_Top_Value = null;
                }

                if (_TopTag != null)
                {
                    if (_TopTag.Container != null)
                    {
                        if (_TopTag.Container is AbstractGObject)
                            this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    this._TopTag.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this._TopTag.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this._TopTag.Dispose();
                    _TopTag = null;
                }

                if (m_Bottom_Value != null)
                {
                    this.m_Bottom_Value.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this.m_Bottom_Value.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this.m_Bottom_Value.Dispose();
                    m_Bottom_Value = null;
                }

                if (_BottomTag != null)
                {
                    if (_BottomTag.Container != null)
                    {
                        if (_BottomTag.Container is AbstractGObject)
                            this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                        else
                            this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                    }
                    this._BottomTag.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.LeftRightChanged));
                    this._BottomTag.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.LeftRightChanging));
                    this._BottomTag.Dispose();
                    _BottomTag = null;
                }
            }

            // Runs whether or not disposing is true, as in the usual Dispose(bool) pattern.
            base.Dispose(disposing);
            m_bDisposed = true;
        }
        #endregion

    }
}
