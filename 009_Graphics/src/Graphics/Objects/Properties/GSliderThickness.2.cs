/*
 * Holds the four side widths (left, right, top, bottom) of a border thickness and keeps each side
 * in three forms that must agree: a raw serialized double, a GValidatedPropSizeDouble wrapper that
 * accepts or rejects values, and a GExpr whose text is either a number or a tag reference. The
 * constructor and OnDeserialized seed the expressions from the numbers and set each expression to
 * accept numeric constants but not string constants. SetNotificationChange hooks the change and
 * changing events of all eight parts into OnPartPropertyChanged and OnPartPropertyChanging, which
 * copy edits between the three forms and raise notifications through SetChanged and SetChanging.
 * Until SetNotificationChange has run, an edit to one form does not reach the others. Clone,
 * CompareTo and SetValue copy or compare a whole set, and Dispose removes the same handlers.
 */
#nullable disable
using ConfigSuite;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GSliderThickness", Namespace = "Graphics.Objects.Properties")]
public class GSliderThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
{
	/// <summary>
	/// Side names serve as each GExpr's PropertyName, which OnPartPropertyChanging uses to tell
	/// which side is changing; they are also the keys SetValue accepts and the names Validate
	/// reports errors under.
	/// </summary>
	public const string STR_LEFT_NAME = "Left";

	public const string STR_RIGHT_NAME = "Right";

	public const string STR_TOP_NAME = "Top";

	public const string STR_BOTTOM_NAME = "Bottom";

	/// <summary>
	/// Per-side expressions, serialized; shown in the property grid through the DisplayXTag
	/// properties.
	/// </summary>
	[DataMember(Name = "LeftTag")]
	public GExpr _LeftTag;

	[DataMember(Name = "RightTag")]
	public GExpr _RightTag;

	[DataMember(Name = "TopTag")]
	public GExpr _TopTag;

	[DataMember(Name = "BottomTag")]
	public GExpr _BottomTag;

	/// <summary>
	/// Passed to the constructor of every new instance that Clone and Clone(object) create.
	/// </summary>
	[DataMember(Name = "Pressed")]
	private bool _Pressed;

	/// <summary>
	/// Raw widths, serialized; Thickness and ToString read these, and the _Left-style setters write
	/// them only when the validator accepts the value.
	/// </summary>
	[DataMember(Name = "Left")]
	private double _left;

	[DataMember(Name = "Right")]
	private double _right;

	[DataMember(Name = "Top")]
	private double _top;

	[DataMember(Name = "Bottom")]
	private double _bottom;

	/// <summary>
	/// While true, OnPartPropertyChanged ignores expression edits, so typed text does not change
	/// the widths.
	/// </summary>
	private bool _preview;

	/// <summary>
	/// Validators are not data members, so OnDeserialized has to build them and reload their values
	/// from the raw doubles.
	/// </summary>
	private GValidatedPropSizeDouble _validatedLeft;

	private GValidatedPropSizeDouble _validatedRight;

	private GValidatedPropSizeDouble _validatedTop;

	private GValidatedPropSizeDouble _validatedBottom;

	private bool _changed;

	/// <summary>
	/// Expression text saved by OnPartPropertyChanging just before an edit; when an expression is
	/// then cleared, OnPartPropertyChanged checks this text to decide whether to write the number
	/// back.
	/// </summary>
	[DataMember(Name = "LastLeft")]
	public string _lastLeft;

	[DataMember(Name = "LastRight")]
	public string _lastRight;

	[DataMember(Name = "LastTop")]
	public string _lastTop;

	[DataMember(Name = "LastBottom")]
	public string _lastBottom;

	/// <summary>
	/// Set only while a number is written back into a cleared expression, so OnPartPropertyChanging
	/// does not overwrite the saved last text and old width during that internal write.
	/// </summary>
	private bool _restoringExpression;

	/// <summary>
	/// Set to true by OnPartPropertyChanging whenever an expression edit starts.
	/// </summary>
	private bool _changedByText;

	/// <summary>
	/// Width before the latest change, written by OnPartPropertyChanging and by
	/// OnPartPropertyChanged before it assigns a new width.
	/// </summary>
	private double _oldLeft;

	private double _oldRight;

	private double _oldTop;

	private double _oldBottom;

	/// <summary>
	/// While a side's flag is set, OnPartPropertyChanged handles that side's events only in its
	/// loading branch, which clears the flag once the expression differs from the default script
	/// value.
	/// </summary>
	private bool _loadingLeft;

	private bool _loadingRight;

	private bool _loadingTop;

	private bool _loadingBottom;

	/// <summary>
	/// Starts true; its own notification name is the one event OnPartPropertyChanged ignores.
	/// </summary>
	private bool _isCommonPropertyEqual;

	/// <summary>
	/// Makes Dispose run its cleanup only once.
	/// </summary>
	private bool _disposed;

	/// <summary>
	/// Grid entry for the left expression. The setter replaces the GExpr object without moving
	/// handlers onto it, so the new object is not wired until SetNotificationChange runs again. It
	/// notifies under DisplayBTLeftTag, the same name SetValue uses.
	/// </summary>
	[AttributeHelper.AttributeDisplayName("DisplayName_Left")]
	[AttributeHelper.AttributeDescription("Description_LeftThickness")]
	[AttributeHelper.AttributeCategory("Misc")]
	[AttributeHelper.OrderAttribute(1)]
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
	/// Grid entry for the right expression; the rules of DisplayLeftTag apply here too.
	/// </summary>
	[AttributeHelper.AttributeCategory("Misc")]
	[AttributeHelper.AttributeDisplayName("DisplayName_Right")]
	[AttributeHelper.AttributeDescription("Description_RightThickness")]
	[AttributeHelper.OrderAttribute(2)]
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
	/// Grid entry for the top expression; the rules of DisplayLeftTag apply here too.
	/// </summary>
	[AttributeHelper.AttributeDisplayName("DisplayName_Top")]
	[AttributeHelper.OrderAttribute(3)]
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
	/// Grid entry for the bottom expression; the rules of DisplayLeftTag apply here too.
	/// </summary>
	[AttributeHelper.AttributeCategory("Misc")]
	[AttributeHelper.AttributeDescription("Description_BottomThickness")]
	[AttributeHelper.OrderAttribute(4)]
	[AttributeHelper.AttributeDisplayName("DisplayName_Bottom")]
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
	/// Built fresh on each read from the raw fields. The WPF Thickness constructor takes the order
	/// left, top, right, bottom.
	/// </summary>
	[HideProperty]
	[Browsable(false)]
	public Thickness Thickness
	{
		get
		{
			return new Thickness(_left, _top, _right, _bottom);
		}
	}

	/// <summary>
	/// The value goes into the validator first, and _left and the BTLeft notification change only
	/// if AcceptValue is true. If the validator raises PropertyChanged on this assignment and
	/// handlers are wired, OnPartPropertyChanged runs while _left still holds the previous width.
	/// </summary>
	[HideProperty]
	[Browsable(false)]
	public double _Left
	{
		get
		{
			return _left;
		}
		set
		{
			_validatedLeft.Value = value;
			if (_validatedLeft.AcceptValue)
			{
				_left = value;
				SetChanged("BTLeft");
			}
		}
	}

	/// <summary>
	/// Same accept-then-store rule as _Left, for the right side.
	/// </summary>
	[HideProperty]
	[Browsable(false)]
	public double _Right
	{
		get
		{
			return _right;
		}
		set
		{
			_validatedRight.Value = value;
			if (_validatedRight.AcceptValue)
			{
				_right = value;
				SetChanged("BTRight");
			}
		}
	}

	/// <summary>
	/// Same accept-then-store rule as _Left, for the top side.
	/// </summary>
	[HideProperty]
	[Browsable(false)]
	public double _Top
	{
		get
		{
			return _top;
		}
		set
		{
			_validatedTop.Value = value;
			if (_validatedTop.AcceptValue)
			{
				_top = value;
				SetChanged("BTTop");
			}
		}
	}

	/// <summary>
	/// Same accept-then-store rule as _Left, for the bottom side.
	/// </summary>
	[Browsable(false)]
	[HideProperty]
	public double _Bottom
	{
		get
		{
			return _bottom;
		}
		set
		{
			_validatedBottom.Value = value;
			if (_validatedBottom.AcceptValue)
			{
				_bottom = value;
				SetChanged("BTBottom");
			}
		}
	}

	[HideProperty]
	[Browsable(false)]
	public bool Preview
	{
		get
		{
			return _preview;
		}
		set
		{
			_preview = value;
		}
	}

	/// <summary>
	/// The wrappers expose Value as a nullable double. The constructor, OnDeserialized and Validate
	/// read Value.Value, which throws if the value is null.
	/// </summary>
	[Browsable(false)]
	public GValidatedPropSizeDouble Left => _validatedLeft;

	[Browsable(false)]
	public GValidatedPropSizeDouble Right => _validatedRight;

	[Browsable(false)]
	public GValidatedPropSizeDouble Top => _validatedTop;

	[Browsable(false)]
	public GValidatedPropSizeDouble Bottom => _validatedBottom;

	/// <summary>
	/// Override of the base flag; this class only stores it.
	/// </summary>
	[Browsable(false)]
	[HideProperty]
	public override bool Changed
	{
		get
		{
			return _changed;
		}
		set
		{
			_changed = value;
		}
	}

	[Browsable(false)]
	[HideProperty]
	public bool ChangedByText
	{
		get
		{
			return _changedByText;
		}
		set
		{
			_changedByText = value;
		}
	}

	[HideProperty]
	[Browsable(false)]
	public double OldLeft
	{
		get
		{
			return _oldLeft;
		}
		set
		{
			_oldLeft = value;
		}
	}

	[HideProperty]
	[Browsable(false)]
	public double OldRight
	{
		get
		{
			return _oldRight;
		}
		set
		{
			_oldRight = value;
		}
	}

	[Browsable(false)]
	[HideProperty]
	public double OldTop
	{
		get
		{
			return _oldTop;
		}
		set
		{
			_oldTop = value;
		}
	}

	[HideProperty]
	[Browsable(false)]
	public double OldBottom
	{
		get
		{
			return _oldBottom;
		}
		set
		{
			_oldBottom = value;
		}
	}

	/// <summary>
	/// The order is left, right, top, bottom, which differs from the Thickness order, and each side
	/// is rounded to no decimals: widths 1.6, 2, 0, 3 give "(2, 2, 0, 3)".
	/// </summary>
	public override string ToString()
	{
		return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", new object[4] { _left, _right, _top, _bottom });
	}

	/// <summary>
	/// The raw fields still hold their default of 0 here, so every validator starts at 0, and each
	/// expression whose text is empty gets "0" unless the application is being validated.
	/// </summary>
	public GSliderThickness(bool pressed)
	{
		_LeftTag = new GExpr();
		_RightTag = new GExpr();
		_TopTag = new GExpr();
		_BottomTag = new GExpr();
		_lastLeft = "";
		_lastRight = "";
		_lastTop = "";
		_lastBottom = "";
		_isCommonPropertyEqual = true;
		_Pressed = pressed;
		_validatedLeft = new GValidatedPropSizeDouble();
		_validatedRight = new GValidatedPropSizeDouble();
		_validatedTop = new GValidatedPropSizeDouble();
		_validatedBottom = new GValidatedPropSizeDouble();
		_validatedLeft.Value = _Left;
		_validatedRight.Value = _Right;
		_validatedTop.Value = _Top;
		_validatedBottom.Value = _Bottom;
		// During application validation the new expressions keep whatever text GExpr starts with.
		if (string.IsNullOrEmpty(_LeftTag.Expression) && !LogicalCompiler.ValidatingApplication)
		{
			_LeftTag.Expression = Left.Value.Value.ToString("F0");
		}
		// PropertyName is what lets OnPartPropertyChanging map a changing expression back to its
		// side.
		_LeftTag.PropertyName = STR_LEFT_NAME;
		_LeftTag.AcceptNumericConstants = true;
		_LeftTag.AcceptStringConstants = false;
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

	/// <summary>
	/// The data-contract serializer does not run the constructor, so fields that are not data
	/// members are still null here. Tags and last texts may also be missing from the stored data,
	/// so each one is created when null.
	/// </summary>
	[OnDeserialized]
	private void OnThicknessDeserialized(StreamingContext context)
	{
		if (_validatedLeft == null)
		{
			_validatedLeft = new GValidatedPropSizeDouble();
		}
		if (_validatedRight == null)
		{
			_validatedRight = new GValidatedPropSizeDouble();
		}
		if (_validatedTop == null)
		{
			_validatedTop = new GValidatedPropSizeDouble();
		}
		if (_validatedBottom == null)
		{
			_validatedBottom = new GValidatedPropSizeDouble();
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
		// Validators are loaded from the deserialized raw widths, so they agree with _left and the
		// other fields.
		_validatedLeft.Value = _Left;
		_validatedRight.Value = _Right;
		_validatedTop.Value = _Top;
		_validatedBottom.Value = _Bottom;
		// An expression is replaced by the rounded width when it is empty, or when it contains "."
		// and starts with neither "@" nor "#". With _left 12.7, the text "12.7" becomes "13",
		// while "@A.B" and "5" stay unchanged.
		string leftExpression = _LeftTag.Expression;
		if (string.IsNullOrEmpty(leftExpression) || (leftExpression.Contains(".") && !leftExpression.StartsWith("@") && !leftExpression.StartsWith("#")))
		{
			_LeftTag.Expression = Left.Value.Value.ToString("F0");
		}
		string rightExpression = _RightTag.Expression;
		if (string.IsNullOrEmpty(rightExpression) || (rightExpression.Contains(".") && !rightExpression.StartsWith("@") && !rightExpression.StartsWith("#")))
		{
			_RightTag.Expression = Right.Value.Value.ToString("F0");
		}
		string topExpression = _TopTag.Expression;
		if (string.IsNullOrEmpty(topExpression) || (topExpression.Contains(".") && !topExpression.StartsWith("@") && !topExpression.StartsWith("#")))
		{
			_TopTag.Expression = Top.Value.Value.ToString("F0");
		}
		string bottomExpression = _BottomTag.Expression;
		if (string.IsNullOrEmpty(bottomExpression) || (bottomExpression.Contains(".") && !bottomExpression.StartsWith("@") && !bottomExpression.StartsWith("#")))
		{
			_BottomTag.Expression = Bottom.Value.Value.ToString("F0");
		}
		// These settings are applied on every load, whatever the stored expressions carried.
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
	/// Reads true if any side is still loading; assigning sets all four flags at once.
	/// </summary>
	[Browsable(false)]
	public bool IsLoading
	{
		get
		{
			return _loadingLeft || _loadingRight || _loadingTop || _loadingBottom;
		}
		set
		{
			_loadingLeft = value;
			_loadingRight = value;
			_loadingTop = value;
			_loadingBottom = value;
		}
	}

	/// <summary>
	/// Works out which side sent the event by reference identity against the current field objects,
	/// then takes one of three paths: a loading branch, an expression-edit path (a GExpr sender
	/// with a property other than Error), or a validator path. The four side blocks are alike.
	/// Events from an object that has since been replaced match no side and end at the bottom
	/// check.
	/// </summary>
	private void OnPartPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// This notification comes from IsCommonPropertyEqual on this object and carries no width
		// change.
		if (e.PropertyName == "IsCommonPropertyEqual")
		{
			return;
		}
		if (ReferenceEquals(sender, _validatedLeft) || ReferenceEquals(sender, _LeftTag))
		{
			// While loading, the event is swallowed. The loading flag stays set as long as the
			// expression text equals the default script value, and is cleared once they differ,
			// after the fake tag for the expression's tag type is fetched.
			if (_loadingLeft)
			{
				ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
				if (!scriptVar.ToString().Equals(_LeftTag.Expression))
				{
					ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_LeftTag.Expr));
					_loadingLeft = false;
				}
				return;
			}
			// Expression-edit path. Error notifications fall through to the validator path
			// instead.
			if (sender is GExpr && e.PropertyName != "Error")
			{
				if (Preview)
				{
					return;
				}
				// Numeric text is parsed with the current culture, so "4" gives 4. When the owning
				// container is subscribed and its component is a ButtonBase, the live border's
				// left side is set at once. The width then goes through the validated setter with
				// OldLeft recorded, and the method returns without raising ThicknessTag.
				if (double.TryParse(_LeftTag.Expression, out double left))
				{
					if (_LeftTag.Container != null && _LeftTag.Container.IsSubscribed)
					{
						if (_LeftTag.Container is GViewElement leftElement && leftElement.Component is ButtonBase leftButton)
						{
							Thickness borderThickness = leftButton.BorderThickness;
							borderThickness.Left = left;
							leftButton.BorderThickness = borderThickness;
						}
						if (_Left != left)
						{
							OldLeft = _Left;
							_Left = left;
						}
						return;
					}
					// Numeric text with no subscribed container updates the width and then falls
					// through to raise ThicknessTag.
					if (_Left != left)
					{
						OldLeft = _Left;
						_Left = left;
					}
				}
				else if (_LeftTag.Expression == "" && _lastLeft.Contains('@') && TagManager.IsValidTagName(_lastLeft, true))
				{
					_restoringExpression = true;
					_LeftTag.Expression = _left.ToString();
					_restoringExpression = false;
				}
				// Raised for numeric text without a subscribed container, and for text that is not
				// a number.
				SetChanged("ThicknessTag");
				return;
			}
			// Validator path. A null validator value never equals a double, so it goes on and
			// stores 0.
			if (_left == _validatedLeft.Value)
			{
				return;
			}
			_left = _validatedLeft.Value ?? 0d;
			// The number is written into the expression only when the expression has no compiled
			// logic or no tag reference, so a tag-bound expression keeps its text. For example,
			// 7.4 becomes "7".
			if (_LeftTag.LogicalExpr == null || !((ILogicalUnit)_LeftTag.LogicalExpr).HasTagExpression)
			{
				_LeftTag.Expression = _left.ToString("F0");
			}
			SetChanged("BTLeft");
			return;
		}
		// Right side: the same three paths as the left block.
		if (ReferenceEquals(sender, _validatedRight) || ReferenceEquals(sender, _RightTag))
		{
			if (_loadingRight)
			{
				ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
				if (!scriptVar.ToString().Equals(_RightTag.Expression))
				{
					// Unlike the left block, this one also reads the fake tag's INITIALVALUE
					// property for the expression when the fake tag is an ITag.
					ITag rightFakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_RightTag.Expr)) as ITag;
					if (rightFakeTag != null)
					{
						_ = ViewerTagManager.GetTagProperty(_RightTag.Expr, rightFakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
					}
					_loadingRight = false;
				}
				return;
			}
			if (sender is GExpr && e.PropertyName != "Error")
			{
				if (Preview)
				{
					return;
				}
				// Same numeric handling as the left side, setting the button border's Right.
				if (double.TryParse(_RightTag.Expression, out double right))
				{
					if (_RightTag.Container != null && _RightTag.Container.IsSubscribed)
					{
						if (_RightTag.Container is GViewElement rightElement && rightElement.Component is ButtonBase rightButton)
						{
							Thickness borderThickness = rightButton.BorderThickness;
							borderThickness.Right = right;
							rightButton.BorderThickness = borderThickness;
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
				else if (_RightTag.Expression == "" && _lastRight.Contains('@') && TagManager.IsValidTagName(_lastRight, true))
				{
					_restoringExpression = true;
					_RightTag.Expression = _right.ToString();
					_restoringExpression = false;
				}
				SetChanged("ThicknessTag");
				return;
			}
			// Same validator path as the left side.
			if (_right == _validatedRight.Value)
			{
				return;
			}
			_right = _validatedRight.Value ?? 0d;
			if (_RightTag.LogicalExpr == null || !((ILogicalUnit)_RightTag.LogicalExpr).HasTagExpression)
			{
				_RightTag.Expression = _right.ToString("F0");
			}
			SetChanged("BTRight");
			return;
		}
		// Top side: the same three paths as the left block.
		if (ReferenceEquals(sender, _validatedTop) || ReferenceEquals(sender, _TopTag))
		{
			if (_loadingTop)
			{
				ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
				if (!scriptVar.ToString().Equals(_TopTag.Expression))
				{
					ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_TopTag.Expr));
					_loadingTop = false;
				}
				return;
			}
			if (sender is GExpr && e.PropertyName != "Error")
			{
				if (Preview)
				{
					return;
				}
				// Same numeric handling as the left side, setting the button border's Top.
				if (double.TryParse(_TopTag.Expression, out double top))
				{
					if (_TopTag.Container != null && _TopTag.Container.IsSubscribed)
					{
						if (_TopTag.Container is GViewElement topElement && topElement.Component is ButtonBase topButton)
						{
							Thickness borderThickness = topButton.BorderThickness;
							borderThickness.Top = top;
							topButton.BorderThickness = borderThickness;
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
				else if (_TopTag.Expression == "" && _lastTop.Contains('@') && TagManager.IsValidTagName(_lastTop, true))
				{
					_restoringExpression = true;
					_TopTag.Expression = _top.ToString();
					_restoringExpression = false;
				}
				SetChanged("ThicknessTag");
				return;
			}
			// Same validator path as the left side.
			if (_top == _validatedTop.Value)
			{
				return;
			}
			_top = _validatedTop.Value ?? 0d;
			if (_TopTag.LogicalExpr == null || !((ILogicalUnit)_TopTag.LogicalExpr).HasTagExpression)
			{
				_TopTag.Expression = _top.ToString("F0");
			}
			SetChanged("BTTop");
			return;
		}
		// Bottom is the last side checked; a sender that matches none of the four ends here.
		if (!ReferenceEquals(sender, _validatedBottom) && !ReferenceEquals(sender, _BottomTag))
		{
			return;
		}
		if (_loadingBottom)
		{
			ScriptVar scriptVar = ScriptTagWrapper.Default.Value;
			if (!scriptVar.ToString().Equals(_BottomTag.Expression))
			{
				// Like the right block, this reads the fake tag's INITIALVALUE property when the
				// fake tag is an ITag.
				ITag bottomFakeTag = ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(_BottomTag.Expr)) as ITag;
				if (bottomFakeTag != null)
				{
					_ = ViewerTagManager.GetTagProperty(_BottomTag.Expr, bottomFakeTag.GetPropertyIndex("INITIALVALUE"), false).ValueReal;
				}
				_loadingBottom = false;
			}
			return;
		}
		if (sender is GExpr && e.PropertyName != "Error")
		{
			if (Preview)
			{
				return;
			}
			// Same numeric handling as the left side, setting the button border's Bottom.
			if (double.TryParse(_BottomTag.Expression, out double bottom))
			{
				if (_BottomTag.Container != null && _BottomTag.Container.IsSubscribed)
				{
					if (_BottomTag.Container is GViewElement bottomElement && bottomElement.Component is ButtonBase bottomButton)
					{
						Thickness borderThickness = bottomButton.BorderThickness;
						borderThickness.Bottom = bottom;
						bottomButton.BorderThickness = borderThickness;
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
			else if (_BottomTag.Expression == "" && _lastBottom.Contains('@') && TagManager.IsValidTagName(_lastBottom, true))
			{
				_restoringExpression = true;
				_BottomTag.Expression = _bottom.ToString();
				_restoringExpression = false;
			}
			SetChanged("ThicknessTag");
			return;
		}
		// Same validator path as the left side.
		if (_bottom == _validatedBottom.Value)
		{
			return;
		}
		_bottom = _validatedBottom.Value ?? 0d;
		if (_BottomTag.LogicalExpr == null || !((ILogicalUnit)_BottomTag.LogicalExpr).HasTagExpression)
		{
			_BottomTag.Expression = _bottom.ToString("F0");
		}
		SetChanged("BTBottom");
	}

	/// <summary>
	/// Acts only on GExpr senders. Changing events from the validators reach this method but return
	/// at the first check. For the matching side it checks the validator's OnCanChanging and the
	/// restore guard, then records the pending text edit: ChangedByText, the old width and the
	/// current expression text, before SetChanging.
	/// </summary>
	private void OnPartPropertyChanging(object sender, PropertyChangingEventArgs e)
	{
		GExpr expression = sender as GExpr;
		if (expression == null)
		{
			return;
		}
		if (expression.PropertyName == STR_LEFT_NAME)
		{
			if (!_validatedLeft.OnCanChanging() || _restoringExpression)
			{
				return;
			}
			ChangedByText = true;
			OldLeft = _Left;
			_lastLeft = _LeftTag.Expression;
			SetChanging("BTLeft");
		}
		else if (expression.PropertyName == STR_RIGHT_NAME)
		{
			if (!_validatedRight.OnCanChanging() || _restoringExpression)
			{
				return;
			}
			ChangedByText = true;
			OldRight = _Right;
			_lastRight = _RightTag.Expression;
			SetChanging("BTRight");
		}
		else if (expression.PropertyName == STR_TOP_NAME)
		{
			if (!_validatedTop.OnCanChanging() || _restoringExpression)
			{
				return;
			}
			ChangedByText = true;
			OldTop = _Top;
			_lastTop = _TopTag.Expression;
			SetChanging("BTTop");
		}
		else if (expression.PropertyName == STR_BOTTOM_NAME)
		{
			if (!_validatedBottom.OnCanChanging() || _restoringExpression)
			{
				return;
			}
			ChangedByText = true;
			OldBottom = _Bottom;
			_lastBottom = _BottomTag.Expression;
			SetChanging("BTBottom");
		}
	}

	/// <summary>
	/// The constructor builds fresh parts, which are then replaced by clones of the validators.
	/// Widths go through the validated setters, so they are validated again and raise BTx
	/// notifications. Expressions are cloned, but each clone shares its Container with the source.
	/// The clone has no handlers until SetNotificationChange is called on it.
	/// </summary>
	public object Clone()
	{
		GSliderThickness gSliderThickness = new GSliderThickness(_Pressed);
		gSliderThickness._validatedLeft = _validatedLeft.Clone() as GValidatedPropSizeDouble;
		gSliderThickness._validatedRight = _validatedRight.Clone() as GValidatedPropSizeDouble;
		gSliderThickness._validatedTop = _validatedTop.Clone() as GValidatedPropSizeDouble;
		gSliderThickness._validatedBottom = _validatedBottom.Clone() as GValidatedPropSizeDouble;
		if (_validatedLeft.Value.HasValue)
		{
			gSliderThickness._Left = _validatedLeft.Value.Value;
		}
		if (_validatedRight.Value.HasValue)
		{
			gSliderThickness._Right = _validatedRight.Value.Value;
		}
		if (_validatedTop.Value.HasValue)
		{
			gSliderThickness._Top = _validatedTop.Value.Value;
		}
		if (_validatedBottom.Value.HasValue)
		{
			gSliderThickness._Bottom = _validatedBottom.Value.Value;
		}
		gSliderThickness._LeftTag = _LeftTag.Clone() as GExpr;
		gSliderThickness._LeftTag.Container = _LeftTag.Container;
		gSliderThickness._RightTag = _RightTag.Clone() as GExpr;
		gSliderThickness._RightTag.Container = _RightTag.Container;
		gSliderThickness._TopTag = _TopTag.Clone() as GExpr;
		gSliderThickness._TopTag.Container = _TopTag.Container;
		gSliderThickness._BottomTag = _BottomTag.Clone() as GExpr;
		gSliderThickness._BottomTag.Container = _BottomTag.Container;
		return gSliderThickness;
	}

	/// <summary>
	/// Returns null unless obj is a GSliderThickness. Otherwise it builds a new instance that keeps
	/// only the members equal in both. For example, if both left widths are 5 and the right widths
	/// are 3 and 4, the result has left 5 and right left at its default 0 with expression "0".
	/// Expression containers are not copied.
	/// </summary>
	public object Clone(object obj)
	{
		if (!(obj is GSliderThickness))
		{
			return null;
		}
		GSliderThickness other = (GSliderThickness)obj;
		GSliderThickness gSliderThickness = new GSliderThickness(_Pressed);
		if (_Left.Equals(other._Left) && _validatedLeft.Value.HasValue)
		{
			gSliderThickness._Left = _validatedLeft.Value.Value;
		}
		if (_Right.Equals(other._Right) && _validatedRight.Value.HasValue)
		{
			gSliderThickness._Right = _validatedRight.Value.Value;
		}
		if (_Top.Equals(other._Top) && _validatedTop.Value.HasValue)
		{
			gSliderThickness._Top = _validatedTop.Value.Value;
		}
		if (_Bottom.Equals(other._Bottom) && _validatedBottom.Value.HasValue)
		{
			gSliderThickness._Bottom = _validatedBottom.Value.Value;
		}
		if (_LeftTag.CompareTo(other._LeftTag) == 0)
		{
			gSliderThickness._LeftTag = _LeftTag.Clone() as GExpr;
		}
		if (_RightTag.CompareTo(other._RightTag) == 0)
		{
			gSliderThickness._RightTag = _RightTag.Clone() as GExpr;
		}
		if (_TopTag.CompareTo(other._TopTag) == 0)
		{
			gSliderThickness._TopTag = _TopTag.Clone() as GExpr;
		}
		if (_BottomTag.CompareTo(other._BottomTag) == 0)
		{
			gSliderThickness._BottomTag = _BottomTag.Clone() as GExpr;
		}
		return gSliderThickness;
	}

	/// <summary>
	/// An equality test, not an ordering: it returns 0 when all four widths (compared exactly) and
	/// all four expressions match, and 1 otherwise, including for null or another type.
	/// </summary>
	public int CompareTo(object obj)
	{
		GSliderThickness gSliderThickness = obj as GSliderThickness;
		if (gSliderThickness == null)
		{
			return 1;
		}
		if (gSliderThickness._Left != _Left)
		{
			return 1;
		}
		if (gSliderThickness._Right != _Right)
		{
			return 1;
		}
		if (gSliderThickness._Top != _Top)
		{
			return 1;
		}
		if (gSliderThickness._Bottom != _Bottom)
		{
			return 1;
		}
		if (gSliderThickness._LeftTag.CompareTo(_LeftTag) != 0)
		{
			return 1;
		}
		if (gSliderThickness._RightTag.CompareTo(_RightTag) != 0)
		{
			return 1;
		}
		if (gSliderThickness._TopTag.CompareTo(_TopTag) != 0)
		{
			return 1;
		}
		if (gSliderThickness._BottomTag.CompareTo(_BottomTag) != 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// For a single side name, the width is copied through the validated setter and the other
	/// instance's GExpr object is taken over, not cloned. Its text is then overwritten with the
	/// rounded width (3.6 gives "4"), so that text also changes in newValue, which holds the same
	/// object. Handlers are rewired when the expression has a container.
	/// </summary>
	public void SetValue(object newValue, string propertyName)
	{
		GSliderThickness gSliderThickness = newValue as GSliderThickness;
		if (gSliderThickness == null)
		{
			return;
		}
		if (propertyName == STR_LEFT_NAME)
		{
			_Left = gSliderThickness._Left;
			_LeftTag = gSliderThickness._LeftTag;
			_LeftTag.Expression = gSliderThickness._Left.ToString("F0");
			SetChanged("BTLeft");
			if (_LeftTag.Container != null)
			{
				SetNotificationChange();
			}
			SetChanged("DisplayBTLeftTag");
			return;
		}
		if (propertyName == STR_RIGHT_NAME)
		{
			_Right = gSliderThickness._Right;
			_RightTag = gSliderThickness._RightTag;
			_RightTag.Expression = gSliderThickness._Right.ToString("F0");
			SetChanged("BTRight");
			if (_RightTag.Container != null)
			{
				SetNotificationChange();
			}
			SetChanged("DisplayBTRightTag");
			return;
		}
		if (propertyName == STR_TOP_NAME)
		{
			_Top = gSliderThickness._Top;
			_TopTag = gSliderThickness._TopTag;
			_TopTag.Expression = gSliderThickness._Top.ToString("F0");
			SetChanged("BTTop");
			if (_TopTag.Container != null)
			{
				SetNotificationChange();
			}
			SetChanged("DisplayBTTopTag");
			return;
		}
		if (propertyName == STR_BOTTOM_NAME)
		{
			_Bottom = gSliderThickness._Bottom;
			_BottomTag = gSliderThickness._BottomTag;
			_BottomTag.Expression = gSliderThickness._Bottom.ToString("F0");
			SetChanged("BTBottom");
			if (_BottomTag.Container != null)
			{
				SetNotificationChange();
			}
			SetChanged("DisplayBTBottomTag");
			return;
		}
		// Any other non-empty name is ignored; an empty or null name copies all four sides.
		if (!string.IsNullOrEmpty(propertyName))
		{
			return;
		}
		// The whole-set copy takes over the other instance's expression objects without rewriting
		// their text.
		_Left = gSliderThickness._Left;
		_LeftTag = gSliderThickness._LeftTag;
		SetChanged("BTLeft");
		_Right = gSliderThickness._Right;
		_RightTag = gSliderThickness._RightTag;
		SetChanged("BTRight");
		_Top = gSliderThickness._Top;
		_TopTag = gSliderThickness._TopTag;
		SetChanged("BTTop");
		_Bottom = gSliderThickness._Bottom;
		_BottomTag = gSliderThickness._BottomTag;
		SetChanged("BTBottom");
		// Rewiring happens only when all four expressions have a container.
		if (_LeftTag.Container != null && _RightTag.Container != null && _TopTag.Container != null && _BottomTag.Container != null)
		{
			SetNotificationChange();
		}
		SetChanged("DisplayBTLeftTag");
		SetChanged("DisplayBTRigthTag");
		SetChanged("DisplayBTTopTag");
		SetChanged("DisplayBTBottomTag");
	}

	/// <summary>
	/// Setting an equal value raises nothing; only a real change notifies.
	/// </summary>
	[Browsable(false)]
	public bool IsCommonPropertyEqual
	{
		get
		{
			return _isCommonPropertyEqual;
		}
		set
		{
			if (_isCommonPropertyEqual != value)
			{
				_isCommonPropertyEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}
	}

	public virtual void CloneValidationEvents(object oTargetObject)
	{
	}

	/// <summary>
	/// True when any of the eight parts reports an error.
	/// </summary>
	[Browsable(false)]
	public bool HasError
	{
		get
		{
			return _LeftTag.HasError || _RightTag.HasError || _TopTag.HasError || _BottomTag.HasError || _validatedLeft.HasError || _validatedRight.HasError || _validatedTop.HasError || _validatedBottom.HasError;
		}
	}

	/// <summary>
	/// The text and propertyName arguments are not used. Each expression is checked under its side
	/// name, and &amp;= makes every check run, so errors from all of them collect in errors. The
	/// validators are checked only outside application validation, and each must then hold a value.
	/// </summary>
	public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
	{
		bool isValid = _LeftTag.Validate(_LeftTag.Expression, ref errors, STR_LEFT_NAME, objectName, fileName, "");
		isValid &= _RightTag.Validate(_RightTag.Expression, ref errors, STR_RIGHT_NAME, objectName, fileName, "");
		isValid &= _TopTag.Validate(_TopTag.Expression, ref errors, STR_TOP_NAME, objectName, fileName, "");
		isValid &= _BottomTag.Validate(_BottomTag.Expression, ref errors, STR_BOTTOM_NAME, objectName, fileName, "");
		if (LogicalCompiler.ValidatingApplication)
		{
			return isValid;
		}
		isValid &= _validatedLeft.Validate(_validatedLeft.Value.Value.ToString(), ref errors, STR_LEFT_NAME, objectName, fileName, "");
		isValid &= _validatedRight.Validate(_validatedRight.Value.Value.ToString(), ref errors, STR_RIGHT_NAME, objectName, fileName, "");
		isValid &= _validatedTop.Validate(_validatedTop.Value.Value.ToString(), ref errors, STR_TOP_NAME, objectName, fileName, "");
		isValid &= _validatedBottom.Validate(_validatedBottom.Value.Value.ToString(), ref errors, STR_BOTTOM_NAME, objectName, fileName, "");
		return isValid;
	}

	/// <summary>
	/// Runs in stages. Outside application validation, changed handlers go on the expressions, and
	/// on the validators as well at design time. When this object is subscribed, or in runtime, the
	/// containers' accept-expression handlers are removed and the method returns. Otherwise
	/// changing handlers go on all eight parts, and each container's accept-expression handler is
	/// added. It returns true on both paths.
	/// </summary>
	public bool SetNotificationChange()
	{
		if (!LogicalCompiler.ValidatingApplication)
		{
			if (!RuntimeConfiguration.Program.IsRuntime)
			{
				_validatedLeft.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedRight.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedTop.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedBottom.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
			}
			_LeftTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
			_RightTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
			_TopTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
			_BottomTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
		}
		if (IsSubscribed || RuntimeConfiguration.Program.IsRuntime)
		{
			// A container that is not an AbstractGObject is cast to GViewElement.
			if (_LeftTag.Container != null)
			{
				if (_LeftTag.Container is AbstractGObject leftObject)
				{
					_LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(leftObject.DisplayTags_AcceptExpressionValueEvent));
				}
				else
				{
					_LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
				}
			}
			if (_RightTag.Container != null)
			{
				if (_RightTag.Container is AbstractGObject rightObject)
				{
					_RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(rightObject.DisplayTags_AcceptExpressionValueEvent));
				}
				else
				{
					_RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
				}
			}
			if (_TopTag.Container != null)
			{
				if (_TopTag.Container is AbstractGObject topObject)
				{
					_TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(topObject.DisplayTags_AcceptExpressionValueEvent));
				}
				else
				{
					_TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
				}
			}
			if (_BottomTag.Container != null)
			{
				if (_BottomTag.Container is AbstractGObject bottomObject)
				{
					_BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(bottomObject.DisplayTags_AcceptExpressionValueEvent));
				}
				else
				{
					_BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
				}
			}
			return true;
		}
		// Changing handlers are wired only on this unsubscribed design path, so
		// OnPartPropertyChanging, and the last-text tracking it does, runs only here.
		if (!LogicalCompiler.ValidatingApplication)
		{
			_validatedLeft.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_validatedRight.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_validatedTop.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_validatedBottom.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_LeftTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_RightTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_TopTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
			_BottomTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
		}
		// Each expression that has a container reports accepted values to it through that
		// container's DisplayTags_AcceptExpressionValueEvent.
		if (_LeftTag.Container != null)
		{
			if (_LeftTag.Container is AbstractGObject leftObject)
			{
				_LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(leftObject.DisplayTags_AcceptExpressionValueEvent));
			}
			else
			{
				_LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
			}
		}
		if (_RightTag.Container != null)
		{
			if (_RightTag.Container is AbstractGObject rightObject)
			{
				_RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(rightObject.DisplayTags_AcceptExpressionValueEvent));
			}
			else
			{
				_RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
			}
		}
		if (_TopTag.Container != null)
		{
			if (_TopTag.Container is AbstractGObject topObject)
			{
				_TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(topObject.DisplayTags_AcceptExpressionValueEvent));
			}
			else
			{
				_TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
			}
		}
		if (_BottomTag.Container != null)
		{
			if (_BottomTag.Container is AbstractGObject bottomObject)
			{
				_BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(bottomObject.DisplayTags_AcceptExpressionValueEvent));
			}
			else
			{
				_BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
			}
		}
		return true;
	}

	/// <summary>
	/// For each side, the validator's handlers are removed before it is disposed, then the
	/// expression's handlers are removed, including the container hook, before it is disposed. The
	/// fields are then nulled. base.Dispose runs even when disposing is false, and _disposed keeps
	/// later calls from doing anything.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (_disposed)
		{
			return;
		}
		if (disposing)
		{
			if (_validatedLeft != null)
			{
				_validatedLeft.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedLeft.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_validatedLeft.Dispose();
				_validatedLeft = null;
			}
			if (_LeftTag != null)
			{
				if (_LeftTag.Container != null)
				{
					if (_LeftTag.Container is AbstractGObject leftObject)
					{
						_LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(leftObject.DisplayTags_AcceptExpressionValueEvent));
					}
					else
					{
						_LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
					}
				}
				_LeftTag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_LeftTag.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_LeftTag.Dispose();
				_LeftTag = null;
			}
			if (_validatedRight != null)
			{
				_validatedRight.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedRight.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_validatedRight.Dispose();
				_validatedRight = null;
			}
			if (_RightTag != null)
			{
				if (_RightTag.Container != null)
				{
					if (_RightTag.Container is AbstractGObject rightObject)
					{
						_RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(rightObject.DisplayTags_AcceptExpressionValueEvent));
					}
					else
					{
						_RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
					}
				}
				_RightTag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_RightTag.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_RightTag.Dispose();
				_RightTag = null;
			}
			if (_validatedTop != null)
			{
				_validatedTop.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedTop.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_validatedTop.Dispose();
				_validatedTop = null;
			}
			if (_TopTag != null)
			{
				if (_TopTag.Container != null)
				{
					if (_TopTag.Container is AbstractGObject topObject)
					{
						_TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(topObject.DisplayTags_AcceptExpressionValueEvent));
					}
					else
					{
						_TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
					}
				}
				_TopTag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_TopTag.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_TopTag.Dispose();
				_TopTag = null;
			}
			if (_validatedBottom != null)
			{
				_validatedBottom.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_validatedBottom.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_validatedBottom.Dispose();
				_validatedBottom = null;
			}
			if (_BottomTag != null)
			{
				if (_BottomTag.Container != null)
				{
					if (_BottomTag.Container is AbstractGObject bottomObject)
					{
						_BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(bottomObject.DisplayTags_AcceptExpressionValueEvent));
					}
					else
					{
						_BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((_BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
					}
				}
				_BottomTag.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnPartPropertyChanged));
				_BottomTag.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnPartPropertyChanging));
				_BottomTag.Dispose();
				_BottomTag = null;
			}
		}
		base.Dispose(disposing);
		_disposed = true;
	}
}
