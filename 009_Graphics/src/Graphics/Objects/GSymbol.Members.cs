using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;

namespace Graphics.Objects
{
    /// <summary>
    /// The symbol (a drawing of the symbol library, recoloured through the SYROZA.SymbolFactory stand-in):
    /// the members its pieces use and none declares, written from its pieces and callers: the
    /// symbol chosen, its flip and its fill and background colours (colour mode and stretch are
    /// GObjects.Core.cs's), its element (the Viewbox generateComponent builds, named symbolViewbox in
    /// GSymbol.cs), the keeping of its proportions while resized, and the PNG of a symbol the web export
    /// writes. GSymbol.3.2.cs names the colour mode and stretch colorModeCombo and stretchCombo.
    /// </summary>
    public partial class GSymbol
    {
        [DataMember(Name = "Config")]
        private GSymbolConfig symbolConfig;

        [DataMember(Name = "Flip")]
        private GPropCombo flipCombo;

        [DataMember(Name = "FillColor")]
        private GPropBrush fillBrush;

        [DataMember(Name = "BackgroundColor")]
        private GPropBrush backgroundBrush;

        private FrameworkElement symbolViewbox;
        private GBrushes brushes;

        private ref GPropCombo colorModeCombo => ref colorMode;
        private ref GPropCombo stretchCombo => ref stretchSymbolCombo;

        public GSymbol()
        {
            symbolConfig = new GSymbolConfig();
            InitializeColorMode();
            InitializeFlip();
            InitializeStretch();
            fillBrush = new GPropBrush
            {
                SelectedBrush = Brushes.Black,
                ShowImage = Visibility.Collapsed,
                ShowGradient = Visibility.Collapsed,
                HasDynDlgImage = false,
                HasDynDlgGrad = false
            };
            backgroundBrush = new GPropBrush
            {
                SelectedBrush = Brushes.Transparent,
                ShowImage = Visibility.Collapsed,
                ShowGradient = Visibility.Collapsed,
                HasDynDlgImage = false,
                HasDynDlgGrad = false
            };
            fillBrush.Expression.PropertyName = "FillColor";
            backgroundBrush.Expression.PropertyName = "BackgroundColor";
        }

        #region Properties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_SmartConfig")]
        [AttributeDescription("Description_SmartConfig")]
        public new GSymbolConfig Config
        {
            get { return symbolConfig; }
            set { symbolConfig = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_Orientation")]
        [AttributeTooltip("PropertyGrid_Config_Orientation")]
        public GPropCombo Flip
        {
            get { return flipCombo; }
            set { flipCombo = value; }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Fill")]
        [AttributeDisplayName("DisplayName_FillColor")]
        [AttributeDescription("Description_FillColor")]
        [Browsable(false)]
        public GPropBrush FillColor
        {
            get { return fillBrush; }
            set { SetChanging("SymbolFillColor"); fillBrush = value; SetChanged("FillColor"); }
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [Browsable(false)]
        public GPropBrush BackgroundColor
        {
            get { return backgroundBrush; }
            set { SetChanging("SymbolBackground"); backgroundBrush = value; SetChanged("BackgroundColor"); }
        }

        /// <summary>
        /// The symbol's colours; they apply only to a recoloured symbol (colour mode other than 0).
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                if (disposed)
                    return null;
                return brushes ??= new GBrushes(this);
            }
        }

        #endregion

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            symbolViewbox ??= generateComponent();
            return symbolViewbox;
        }

        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;
            base.LoadComponentData();
            if (symbolViewbox is Viewbox box && box.Child == null)
                box.Child = getChild();
        }

        /// <summary>
        /// A symbol that keeps its proportions (stretch index 1) follows a change of one side with the
        /// other, in the proportions of its drawing.
        /// </summary>
        private void ReajustResize(bool widthChanged)
        {
            if (IsResizingByMouse || !(symbolViewbox is Viewbox box) || !(box.Child is FrameworkElement child)
                || child.ActualWidth <= 0 || child.ActualHeight <= 0)
                return;

            IsResizingByMouse = true;
            try
            {
                if (widthChanged)
                    Size.Height.Value = Math.Round(Size._Width * (child.ActualHeight / child.ActualWidth), 0);
                else
                    Size.Width.Value = Math.Round(Size._Height * (child.ActualWidth / child.ActualHeight), 0);
            }
            finally
            {
                IsResizingByMouse = false;
            }
        }

        /// <summary>
        /// Draws the element at its own size into a PNG file (the web export's picture of a symbol); the
        /// file's folder is made when missing.
        /// </summary>
        public static void generatePngFromFrameWorkElement(FrameworkElement element, string path)
        {
            double width = double.IsNaN(element.Width) || element.Width <= 0 ? 200 : element.Width;
            double height = double.IsNaN(element.Height) || element.Height <= 0 ? 200 : element.Height;
            element.Measure(new Size(width, height));
            element.Arrange(new Rect(0, 0, width, height));
            element.UpdateLayout();

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(path))
                encoder.Save(stream);
        }

        #endregion

        #region Run time

        public override void LoadContainer()
        {
            base.LoadContainer();
            fillBrush.Expression.Container = this;
            backgroundBrush.Expression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            fillBrush.Expression.Container = null;
            backgroundBrush.Expression.Container = null;
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(ISymbol);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::Symbols.ScriptSymbol(this);
        }

        #endregion
    }
}
