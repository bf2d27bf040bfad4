using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using ConfigSuite.Ioc;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects.Extensions;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties.BackgroundHelpers;
using Graphics.Objects.Resources;
using Graphics.Services;
using Graphics.Services.Contracts;
using Graphics.ViewModels;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Translation;
using Microsoft.Win32;
using ServiceCommonTypes;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Html;
using XamlAnimatedGif;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Graphic property which handle different types of brushes
	/// </summary>
	[DataContract(Name = "GPropBrush", Namespace = "Graphics.Objects.Properties")]
	[KnownType(typeof(ImageBrush))]
	[KnownType(typeof(SolidColorBrush))]
	[KnownType(typeof(RadialGradientBrush))]
	[KnownType(typeof(LinearGradientBrush))]
	[KnownType(typeof(DrawingBrush))]
	[KnownType(typeof(GeometryDrawing))]
	[KnownType(typeof(PathGeometry))]
	[KnownType(typeof(LineSegment))]
	[KnownType(typeof(DrawingGroup))]
	[KnownType(typeof(ArcSegment))]
	[KnownType(typeof(BitmapImage))]
	[KnownType(typeof(RectangleGeometry))]
	public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, Kernel.Helpers.ICommonProperty, IGraphicProperty, ITooltip
	{
		#region Members
#if false // repeat of GPropBrush.16.cs
		[DataMember(Name = "SelectedBrush")] protected Brush m_Brush;
#endif
		string tooltipPgText = "";
		Brush initialBrush;
		bool isBackgroundAnimated;
#if false // repeat of GPropBrush.16.cs
		private BrushAnimator brushAnimator;
		protected string m_sUriToPicture = "";
		protected GExpr _expression;
		[DataMember(Name = "DynamicFillTag")] private string dynamicFillTag;
		[DataMember(Name = "DynamicFillUseTagLimits")] private bool? dynamicFillUseTagLimits;
		[DataMember(Name = "DynamicFillMinValue")] private string dynamicFillMinValue;
		[DataMember(Name = "DynamicFillMaxValue")] private string dynamicFillMaxValue;
		[DataMember(Name = "DynamicFillBackground")] private Brush dynamicFillBackground;
		[DataMember(Name = "DynamicFillColor")] private Brush dynamicFillColor;
		[DataMember(Name = "DynamicFillOrientation")] private int dynamicFillOrientation;
#endif
		[DataMember(Name = "DynamicFillFlip")] private bool dynamicFillFlip;
#if false // repeat of GPropBrush.16.cs
		protected GItemExpr _exprMTVItem;
		protected bool _isDynamic;
		[DataMember(Name = "IsFillDynamic")] protected bool _isFillDynamic;
		PHIObservableCollectionWpf<DynamicColorColumns> dynamicColorColumns;
#endif
		bool changeDetected;
#if false // repeat of GPropBrush.16.cs
		bool dynamicChangedFlag;
		Visibility dynamicFillVisibility;
		Visibility dynamicFillVisibility2;
#endif
		Visibility gradientFillVisibility;
		bool hideBrush;
		Visibility showGradientVisibility;
		[DataMember(Name = "HasDynDlgImage")] bool hasDynDlgImage;
		[DataMember(Name = "HasDynDlgGrad")] bool hasDynDlgGrad;
#if false // repeat of GPropBrush.16.cs
		[DataMember(Name = "ShowDynamicFill")] private Visibility? showDynamicFill;
#endif
		private Visibility? dynamicVisibility;
		IEvent brushChanging;
		IEvent brushChanged;
		IEvent _eventDTColorLowLimit;
		IEvent dynamicFillChanged;
		string _onSelectBrush;
		bool isCommonEqual;
		bool isDisposed;
		#endregion Members

		#region Properties

#if false // repeat of GPropBrush.16.cs
		[HidePropertyAttribute]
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

        /// <summary>
        /// Current Brush
        /// </summary>
        public virtual Brush SelectedBrush
		{
			get
			{
                Brush res = null;

                // On the thread named after the validation caption the getter always returns
                // black, before the dynamic expression is evaluated or the stored brush is read.
                if (Thread.CurrentThread.Name == StringTable.ValidateApp_Caption)
				{
					return Brushes.Black;
				}

				// The expression brush is used only at runtime for a dynamic item with a non-empty
				// expression; a null conversion falls back to the stored brush.
				if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && IsDynamic)
				{
					if (_expression != null && !string.IsNullOrEmpty(_expression.Expression))
					{
						res = ConvertToBrush(false);

						if (res != null)
							return res;
					}
				}

				return m_Brush;
			}

			set
			{
				// Assigning an equal brush raises no notifications, but while m_Brush is null
				// every assignment, null included, goes through.
				if (m_Brush != null && BrushesEquals(value))
				{
					return;
				}

				// During undo or redo no Changing is reported, so replaying a step is not recorded
				// as a new one; Changed is still raised.
				if (!InUndoRedo)
				{
					SetChanging(nameof(SelectedBrush));
				}

				m_Brush = value;

                SetChanged(nameof(SelectedBrush));
                // The description is derived from the brush, so it is refreshed on every change.
                SetChanged("SelectedBrushDesc");
            }
		}

		/// <summary>
		/// Description tooltip
		/// </summary>
		[Browsable(false)]
		public string TooltipPG
		{
			get { return tooltipPgText; }
			set
			{
				tooltipPgText = value;
			}
		}

		/// <summary>
		/// Initial Brush
		/// </summary>
		[Browsable(false)]
		public Brush InitialValue => initialBrush;

		public void CreateGifBackground(FrameworkElement element)
		{
			// The task is discarded; failures inside are caught and only show as a false result.
			_ = CreateAnimatedBackground(element);
		}

		public async Task<bool> CreateAnimatedBackground(FrameworkElement element)
		{
			var brush = ConvertToBrush(false);

			if (brush != null && element != null)
			{
				try
				{
					// Any previous animator is released first, even when the new brush is not an
					// image brush.
					DisposeAnimator();

					var imageBrush = brush as ImageBrush;
					if (imageBrush != null)
					{
						IAnimationController animationController;
						var aniBrush = imageBrush.AsAnimation(new RepeatBehavior(), element, out animationController);

						if (aniBrush != null)
						{
							// Kept so the next call or DisposeAnimator can release it.
							brushAnimator = aniBrush;

							// This assignment is reported for undo like any user edit, unless an
							// undo or redo is running.
							SelectedBrush = aniBrush.Brush;
						}
						else
						{
							SelectedBrush = imageBrush;
						}
					}
					else
					{
						SelectedBrush = brush;
					}
				}
				catch (Exception)
				{
					// The old animator may already be released here, with no replacement.
					return false;
				}

				return true;
			}

			return false;
		}
#endif

		private void DisposeAnimator()
		{
			if (brushAnimator != null)
			{
				brushAnimator.Dispose();
			}

			brushAnimator = null;
		}
        #endregion Properties
    }
}
