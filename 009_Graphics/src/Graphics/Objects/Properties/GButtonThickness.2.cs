/*
 * Builds and restores a four-sided thickness property for a button. It holds per-side sizes in
 * validated wrappers and per-side expression objects, which are seeded with each side's value as a
 * whole-number string. The constructor records the pressed state, copies the stored _Left, _Right,
 * _Top and _Bottom values into the wrappers, and sets up each expression as numeric-only under a
 * fixed property name. After deserialization, RestoreAfterDeserialize recreates any null member
 * and resyncs the wrappers from the stored values. It then rewrites expressions that are empty or
 * contain a dot, unless they start with '@' or '#', and reapplies the same expression settings.
 * IsLoading writes one flag to four state fields and reads back their logical OR.
 */
using System;

using System.Linq;

using System.ComponentModel;


using System.Windows.Controls;

using System.Runtime.Serialization;

using Editors;

using Kernel;

using Kernel.Helpers;

using Kernel.Logic;



namespace Graphics.Objects.Properties

{
    public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty

    {

	    #region 类构建的过程

        /// <summary>

        /// 构造函数的过程

        /// </summary>

        /// <param name="pressed">状态按钮：按下还是放松</param>

        public GButtonThickness(bool pressed)

        {

            isPressed = pressed;

            // Each side wrapper starts from its stored backing value, so the wrappers begin equal
            // to _Left, _Right, _Top and _Bottom.
            leftSize = new GValidatedPropSizeDouble() { Value = _Left };

            rightSize = new GValidatedPropSizeDouble() { Value = _Right };

            topSize = new GValidatedPropSizeDouble() { Value = _Top };

            bottomSize = new GValidatedPropSizeDouble() { Value = _Bottom };

            // An empty expression gets the side's current value as text, except while
            // LogicalCompiler.ValidatingApplication is true, when it stays empty. F0 rounds to no
            // decimals, so a value of 12.6 becomes "13".
            if (String.IsNullOrEmpty(_LeftTag.Expression) && !LogicalCompiler.ValidatingApplication)

                _LeftTag.Expression = Left.Value.Value.ToString("F0");

            // Each tag is tied to its side's name and limited to numeric constants, and the other
            // three sides repeat this pattern.
            _LeftTag.PropertyName = STR_LEFT_NAME;

            _LeftTag.AcceptNumericConstants = true;

            _LeftTag.AcceptStringConstants = false;

            if (String.IsNullOrEmpty(_RightTag.Expression) && !LogicalCompiler.ValidatingApplication)

                _RightTag.Expression = Right.Value.Value.ToString("F0");

            _RightTag.PropertyName = STR_RIGHT_NAME;

            _RightTag.AcceptNumericConstants = true;

            _RightTag.AcceptStringConstants = false;

            if (String.IsNullOrEmpty(_TopTag.Expression) && !LogicalCompiler.ValidatingApplication)

                _TopTag.Expression = Top.Value.Value.ToString("F0");

            _TopTag.PropertyName = STR_TOP_NAME;

            _TopTag.AcceptNumericConstants = true;

            _TopTag.AcceptStringConstants = false;

            if (String.IsNullOrEmpty(_BottomTag.Expression) && !LogicalCompiler.ValidatingApplication)

                _BottomTag.Expression = Bottom.Value.Value.ToString("F0");

            _BottomTag.PropertyName = STR_BOTTOM_NAME;

            _BottomTag.AcceptNumericConstants = true;

            _BottomTag.AcceptStringConstants = false;

        }

        /// <summary>

        /// 类完成反序列化的过程

        /// </summary>

        /// <param name="context">流的上下文</param>

        [OnDeserialized]

        private void RestoreAfterDeserialize(StreamingContext context)

        {

            // Fields missing from the stream arrive as null, so each one is recreated here before
            // the code below dereferences it.
            if (leftSize == null)

                leftSize = new GValidatedPropSizeDouble();

            if (rightSize == null)

                rightSize = new GValidatedPropSizeDouble();

            if (topSize == null)

                topSize = new GValidatedPropSizeDouble();

            if (bottomSize == null)

                bottomSize = new GValidatedPropSizeDouble();

            if (_LeftTag == null)

                _LeftTag = new GExpr();

            if (_RightTag == null)

                _RightTag = new GExpr();

            if (_TopTag == null)

                _TopTag = new GExpr();

            if (_BottomTag == null)

                _BottomTag = new GExpr();

            if (_lastLeft == null)

                _lastLeft = String.Empty;

            if (_lastRight == null)

                _lastRight = String.Empty;

            if (_lastTop == null)

                _lastTop = String.Empty;

            if (_lastBottom == null)

                _lastBottom = String.Empty;

            // The wrappers are reloaded from the deserialized backing values, so they match the
            // stored sides whether they came from the stream or were just recreated.
            leftSize.Value = _Left;

            rightSize.Value = _Right;

            topSize.Value = _Top;

            bottomSize.Value = _Bottom;

            // An expression is replaced by the side's value as a whole-number string when it is
            // empty, or when it contains a dot and does not begin with '@' or '#'. For example,
            // "2.5" with Left at 3 becomes "3", while "@a.b" and "10" are kept. Unlike the
            // constructor, this runs whether or not an application is being validated.
            if (string.IsNullOrEmpty(_LeftTag.Expression) || _LeftTag.Expression.Contains('.'.ToString()))

            {

                if (string.IsNullOrEmpty(_LeftTag.Expression) || (!_LeftTag.Expression.StartsWith('@'.ToString()) && !_LeftTag.Expression.StartsWith('#'.ToString())))

                {

                    _LeftTag.Expression = Left.Value.Value.ToString("F0");

                }

            }

            if (string.IsNullOrEmpty(_RightTag.Expression) || _RightTag.Expression.Contains('.'.ToString()))

            {

                if (string.IsNullOrEmpty(_RightTag.Expression) || (!_RightTag.Expression.StartsWith('@'.ToString()) && !_RightTag.Expression.StartsWith('#'.ToString())))

                {

                    // The right, top and bottom expressions get the same test, and the local
                    // variables refer to the same objects as the fields.
                    var c = _RightTag;

                    c.Expression = Right.Value.Value.ToString("F0");

                }

            }

            if (string.IsNullOrEmpty(_TopTag.Expression) || _TopTag.Expression.Contains('.'.ToString()))

            {

                if (string.IsNullOrEmpty(_TopTag.Expression) || (!_TopTag.Expression.StartsWith('@'.ToString()) && !_TopTag.Expression.StartsWith('#'.ToString())))

                {

                    var f = _TopTag;

                    f.Expression = Top.Value.Value.ToString("F0");

                }

            }

            if (String.IsNullOrEmpty(_BottomTag.Expression) || _BottomTag.Expression.Contains('.'.ToString()))

            {

                if (string.IsNullOrEmpty(_BottomTag.Expression) || (!_BottomTag.Expression.StartsWith('@'.ToString()) && !_BottomTag.Expression.StartsWith('#'.ToString())))

                {

                    var g = _BottomTag;

                    g.Expression = Bottom.Value.Value.ToString("F0");

                }

            }

            // The name and constant rules are applied to all four tags again, covering both tags
            // recreated above and tags read from the stream.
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

            if (_lastLeft==null)

                _lastLeft = "";

            if (_lastRight==null)

                _lastRight = "";

            if (_lastTop==null)

                _lastTop = "";

            if (_lastBottom==null)

                _lastBottom = "";

        }

        #endregion

        #region 引擎字段

        /// <summary>

        /// 获得或设置当前资源加载器的加载过程

        /// </summary>

        [Browsable(false)]

        public Boolean IsLoading

        {

            // Setting IsLoading writes the same value to all four state flags, raising or clearing
            // them together.
            set

            {

                isSelected = value;

                isHovered = value;

                isEnabled = value;

                isFocused = value;

            }



            // The getter returns true when any of the four flags is set, so after IsLoading =
            // false it reads false only until one of those flags is raised elsewhere.
            get

            {

                if (isSelected)

                    return true;

                else if (isHovered)

                    return true;

                else if (isEnabled)

                    return true;

                else

                    return isFocused;

            }

        }

        #endregion

    }

}
