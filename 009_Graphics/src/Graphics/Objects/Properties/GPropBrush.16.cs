using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects.ItemObjects;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using XamlAnimatedGif;

namespace Graphics.Objects.Properties
{
    [KnownType(typeof(SolidColorBrush))]
    [KnownType(typeof(BitmapImage))]
    [KnownType(typeof(DrawingBrush))]
    [KnownType(typeof(DrawingGroup))]
    [KnownType(typeof(GeometryDrawing))]
    [KnownType(typeof(PathGeometry))]
    [KnownType(typeof(LineSegment))]
    [KnownType(typeof(RectangleGeometry))]
    [KnownType(typeof(ImageBrush))]
    [KnownType(typeof(ArcSegment))]
    [KnownType(typeof(LinearGradientBrush))]
    [KnownType(typeof(RadialGradientBrush))]
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty,
                              ITooltip
    {
        #region Fields

        [DataMember(Name = "SelectedBrush")] protected Brush m_Brush;

        private string tooltipPG;

        private Brush imageFillBrush;
        private bool isAnimationActive;

        private BrushAnimator brushAnimator;

        protected string m_sUriToPicture;

        protected GExpr _expression;
        protected GItemExpr _exprMTVItem;

        protected bool _isDynamic;

        [DataMember(Name = "IsFillDynamic")] protected bool _isFillDynamic;

        // campos referentes a propriedade DynamicFill
        [DataMember(Name = "DynamicFillTag")] private string dynamicFillTag;

        [DataMember(Name = "DynamicFillUseTagLimits")]
        private bool? dynamicFillUseTagLimits;

        [DataMember(Name = "DynamicFillMinValue")]
        private string dynamicFillMinValue;

        [DataMember(Name = "DynamicFillMaxValue")]
        private string dynamicFillMaxValue;

        [DataMember(Name = "DynamicFillBackground")]
        private Brush dynamicFillBackground;

        [DataMember(Name = "DynamicFillColor")]
        private Brush dynamicFillColor;

        [DataMember(Name = "DynamicFillOrientation")]
        private int dynamicFillOrientation;

#if false // repeat of GPropBrush.cs
        [DataMember(Name = "DynamicFillFlip")] private bool _dynamicFillFlip;
#endif

        private PHIObservableCollectionWpf<DynamicColorColumns> dynamicColorColumns;
        private bool hasChangedFlag;
        private bool dynamicChangedFlag;
        private Visibility dynamicFillVisibility2;
        private Visibility dynamicFillVisibility;
        private Visibility dynamicBackgroundVisibility;
        private bool hideBrushFlag;
        private Visibility colorVisibility;

#if false // repeat of GPropBrush.cs
        [DataMember(Name = "HasDynDlgImage")] private bool dynDlgImageFlag;
        [DataMember(Name = "HasDynDlgGrad")] private bool dynDlgGradFlag;
#endif
        [DataMember(Name = "ShowDynamicFill")] private Visibility? showDynamicFill;
        private Visibility? angularFillVisibility;
        private IEvent ExpressionEvent;
        private IEvent BaseTagEvent;
        private IEvent MinTagEvent;
        private IEvent FillTagEvent;
        private string SavedTagName;
        private bool isCommonPropertyEqualValue;
        private bool isAnimationRunning;

        #endregion Fields

        // preferir usar o objeto Brush

        #region Properties

        [Editors.HidePropertyAttribute]
        [Browsable(false)]
        public string TooltipBrushes
        {
            get
            {
                if (!ProjectSettingsHandler.ShowTooltip)
                    return null;

                return StringTable.PropertyGrid_Brushes;
            }
        }

        public virtual Brush SelectedBrush
        {
            get
            {
                if (Thread.CurrentThread.Name == StringTable.ValidateApp_Caption)
                {
                    //analisa se a fonte esta correta
                    if (!string.IsNullOrEmpty(_expression.Expression))
                    {
                        var brushSolid = ConvertToBrush(false);
                        if (brushSolid != null)
                            return brushSolid;
                    }

                    return m_Brush;
                }

                //se esta no runtime e possui expression pega a cor da expression
                if (Program.IsRuntime && IsDynamic && _expression != null && !string.IsNullOrEmpty(_expression.Expression))
                {
                    var brushSolid = ConvertToBrush(false);
                    if (brushSolid != null)
                        return brushSolid;
                }

                return m_Brush;
            }
            set
            {
                if (m_Brush != null && BrushesEquals(value))
                    return;

                if (InUndoRedo)
                {
                    m_Brush = value;
                }
                else
                {
                    SetChanging(nameof(SelectedBrush));
                    m_Brush = value;
                }

                SetChanged(nameof(SelectedBrush));
                SetChanged(nameof(SelectedBrushDesc));    //update parent method BrushDesc
            }
        }

        [Browsable(false)]
        public string TooltipPG
        {
            get => tooltipPG;
            set
            {
                if (value == tooltipPG)
                    return;
                tooltipPG = value;
            }
        }

        [Browsable(false)]
        public Brush InitialValue => imageFillBrush;
        #endregion Properties

        public void CreateGifBackground(FrameworkElement element)
        {
            CreateAnimatedBackground(element);
        }

        public async Task<bool> CreateAnimatedBackground(FrameworkElement element)
        {
            if (brushAnimator

#if NETCOREAPP
                == null
#else
                == default
#endif
               ) return false;

            if (!File.Exists(m_sUriToPicture))
                return false;

            return await StartBackgroundAnimation(element);
        }

        private async Task<bool> StartBackgroundAnimation(FrameworkElement element)
        {
            DisposeBrushAnimator();

            try
            {
                brushAnimator = new BrushAnimator(element, m_sUriToPicture);

                return true;

            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, ex);
                return false;
            }
        }

        private void DisposeBrushAnimator()
        {
            if (brushAnimator == null)
                return;

            brushAnimator.Dispose();
            brushAnimator = null;
        }
    }
}
