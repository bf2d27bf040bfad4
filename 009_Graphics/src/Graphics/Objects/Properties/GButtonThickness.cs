using ConfigSuite.AttributeHelper;
using Editors;
using Kernel;
using Kernel.Helpers;
using Memento;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties;

[DataContract(Name = nameof(GButtonThickness), Namespace = "Graphics.Objects.Properties")]
public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
{
    #region Fields

#if false // repeat of GButtonThickness.7.cs
    public const string STR_LEFT_NAME = "Left";
    public const string STR_RIGHT_NAME = "Right";
    public const string STR_TOP_NAME = "Top";
    public const string STR_BOTTOM_NAME = "Bottom";
    /// <summary>
    /// Tags are saved apart from the numeric sizes, and each starts as the expression "0" whatever
    /// the size is.
    /// </summary>
    [DataMember(Name = "LeftTag")]
    public GExpr _LeftTag = new GExpr("0");
    [DataMember(Name = "RightTag")]
    public GExpr _RightTag = new GExpr("0");
    [DataMember(Name = "TopTag")]
    public GExpr _TopTag = new GExpr("0");
    [DataMember(Name = "BottomTag")]
    public GExpr _BottomTag = new GExpr("0");
    [DataMember(Name = "Pressed")]
    private bool isPressed = false;
    /// <summary>
    /// Each side starts at 12 and is saved under "Left", "Right", "Top" or "Bottom", which are also
    /// the names of the validator properties.
    /// </summary>
    [DataMember(Name = nameof(Left))]
    private double left = 12;
    [DataMember(Name = nameof(Right))]
    private double right = 12;
    [DataMember(Name = nameof(Top))]
    private double top = 12;
    [DataMember(Name = nameof(Bottom))]
    private double bottom = 12;
#endif
    private bool isPreview = false;
    /// <summary>
    /// The validators are not data members, so they are not saved with the screen.
    /// </summary>
    private GValidatedPropSizeDouble leftSize = GValidatedPropSizeDouble.Unlimited;
    private GValidatedPropSizeDouble rightSize = GValidatedPropSizeDouble.Unlimited;
    private GValidatedPropSizeDouble topSize = GValidatedPropSizeDouble.Unlimited;
    private GValidatedPropSizeDouble bottomSize = GValidatedPropSizeDouble.Unlimited;
    private bool isChanged = false;
#if false // repeat of GButtonThickness.7.cs
    [DataMember(Name = "LastLeft")]
    public string _lastLeft = "";
    [DataMember(Name = "LastRight")]
    public string _lastRight = "";
    [DataMember(Name = "LastTop")]
    public string _lastTop = "";
    [DataMember(Name = "LastBottom")]
    public string _lastBottom = "";
#endif
    private bool isLoading;
    private bool isChangedByText = false;
#if false // repeat of GButtonThickness.7.cs
    private double oldLeft;
    private double oldRight;
    private double oldTop;
    private double oldBottom;
#endif
    private bool isSelected;
    private bool isHovered;
    private bool isEnabled;
    private bool isFocused;
    private bool isCommonPropertyEqual;
    private bool isDisposed;

    #endregion

    #region Public Properties
#if false // repeat of GButtonThickness.7.cs
    [AttributeCategory("Misc")]
    [OrderAttribute(1)]
    [AttributeDisplayName("DisplayName_Left")]
    [AttributeDescription("Description_LeftThickness")]
    [AttributeTooltip("PropertyGrid_BorderThickness_Left")]
    public virtual GExpr DisplayLeftTag
    {
        get => _LeftTag;
        // Unlike the numeric sides, a tag is stored without validation and reported under
        // "DisplayBTLeftTag".
        set { _LeftTag = value; SetChanged("DisplayBTLeftTag"); }
    }
    [AttributeCategory("Misc")]
    [OrderAttribute(2)]
    [AttributeDisplayName("DisplayName_Right")]
    [AttributeDescription("Description_RightThickness")]
    [AttributeTooltip("PropertyGrid_BorderThickness_Right")]
    public virtual GExpr DisplayRightTag
    {
        get => _RightTag;
        set { _RightTag = value; SetChanged("DisplayBTRightTag"); }
    }
    [AttributeCategory("Misc")]
    [OrderAttribute(3)]
    [AttributeDisplayName("DisplayName_Top")]
    [AttributeDescription("Description_TopThickness")]
    [AttributeTooltip("PropertyGrid_BorderThickness_Top")]
    public virtual GExpr DisplayTopTag
    {
        get => _TopTag;
        set { _TopTag = value; SetChanged("DisplayBTTopTag"); }
    }
    [AttributeCategory("Misc")]
    [OrderAttribute(4)]
    [AttributeDisplayName("DisplayName_Bottom")]
    [AttributeDescription("Description_BottomThickness")]
    [AttributeTooltip("PropertyGrid_BorderThickness_Bottom")]
    public virtual GExpr DisplayBottomTag
    {
        get => _BottomTag;
        set { _BottomTag = value; SetChanged("DisplayBTBottomTag"); }
    }

    [Editors.HideProperty]
    [System.ComponentModel.Browsable(false)]
    public Thickness Thickness => new(left, top, right, bottom);

    [Browsable(false), HideProperty]
    public double _Left { get => left; set { leftSize.Value = value; if (leftSize.AcceptValue) { left = value; SetChanged("BTLeft"); } } }
    [Browsable(false), HideProperty]
    public double _Right { get => right; set { rightSize.Value = value; if (rightSize.AcceptValue) { right = value; SetChanged("BTRight"); } } }
    [Browsable(false), HideProperty]
    public double _Top { get => top; set { topSize.Value = value; if (topSize.AcceptValue) { top = value; SetChanged("BTTop"); } } }
    [Browsable(false), HideProperty]
    public double _Bottom { get => bottom; set { bottomSize.Value = value; if (bottomSize.AcceptValue) { bottom = value; SetChanged("BTBottom"); } } }
    [Browsable(false), HideProperty]
    public bool Preview { get => isPreview; set { isPreview = value; } }
    /// <summary>
    /// This exposes the validator, not the number. Read the side's size through _Left.
    /// </summary>
    [Browsable(false)]
    public GValidatedPropSizeDouble Left => leftSize;
    [Browsable(false)]
    public GValidatedPropSizeDouble Right => rightSize;
    [Browsable(false)]
    public GValidatedPropSizeDouble Top => topSize;
    [Browsable(false)]
    public GValidatedPropSizeDouble Bottom => bottomSize;
    [Browsable(false), HideProperty]
    public override bool Changed
    {
        get => isChanged;
        // Setting the flag raises no change notice.
        set { isChanged = value; }
    }
    [Browsable(false), HideProperty]
    public bool ChangedByText { get => isChangedByText; set { isChangedByText = value; } }
    [Browsable(false), HideProperty]
    public double OldLeft { get => oldLeft; set { oldLeft = value; } }
    [Browsable(false), HideProperty]
    public double OldRight { get => oldRight; set { oldRight = value; } }
    [Browsable(false), HideProperty]
    public double OldTop { get => oldTop; set { oldTop = value; } }
    [Browsable(false), HideProperty]
    public double OldBottom { get => oldBottom; set { oldBottom = value; } }
#endif

    #endregion
#if false // repeat of GButtonThickness.7.cs
    public override string ToString()
    {
        // Sides are printed as left, right, top, bottom, not in Thickness order, and rounded by
        // F0: 12.6 prints as 13.
        return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", this.left, this.right, this.top, this.bottom);
    }
#endif
}
