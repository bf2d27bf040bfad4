using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Xml.Linq;
using static System.Windows.Media.Brushes;
using static System.Windows.Visibility;

namespace Graphics.Objects;

public partial class GSymbol : AbstractGObjectWithActionRotatable
{
    public override string GetStyle
    {
        get
        {
            // SelectedIndex 1, 2 and 3 map to contain, none and cover. Any other index, including
            // -1 when nothing is selected, falls back to fill.
            var fit = stretchSymbolCombo.SelectedIndex == 1 ? "contain"
                : stretchSymbolCombo.SelectedIndex == 2 ? "none"
                : stretchSymbolCombo.SelectedIndex == 3 ? "cover"
                : "fill";

            // These stay 0 when the symbol file or an attribute is missing, and a failed TryParse
            // also writes 0.
            double symbolWidth = 0d;
            double symbolHeight = 0d;
            var path = Kernel.Helpers.Paths.SymbolLibraryPath + Config.SelectedSymbolCategory +
                       @"\" + Path.GetFileName(Config.SelectedSymbolPath);

            if (File.Exists(path))
            {
                var root = XDocument.Load(path).Root;
                if (root.Attribute("Width") is not null)
                    double.TryParse(root.Attribute("Width").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out symbolWidth);
                if (root.Attribute("Height") is not null)
                    double.TryParse(root.Attribute("Height").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out symbolHeight);
            }

            var position = "0px 0";
            if (fit == "none")
            {
                // Only fit "none" gets a position. A taller but narrower box centres the picture
                // vertically, and a wider but shorter one centres it horizontally. A box at least
                // as large both ways centres it fully, for example 200x100 around 150x80.
                // Otherwise the position stays top-left.
                if (Size._Height > symbolHeight && Size._Width < symbolWidth)
                    position = "0 50%";
                else if (Size._Height < symbolHeight && Size._Width > symbolWidth)
                    position = "50% 0";
                else if (Size._Height >= symbolHeight && Size._Width >= symbolWidth)
                    position = "50% 50%";
            }

            var style = "style=\"object-fit:" + fit +
                        "; object-position:" + position +
                        "; position:absolute; " +
                        "top:{0}px; " +
                        "left:{1}px; " +
                        "width:{2}px; " +
                        "height:{3}px; " +
                        "z-index:{4}; \"";

            // Rounding leaves whole numbers, and the Replace guards against a decimal comma from
            // the current culture. For example, Top 12.6 becomes "13".
            return string.Format(style,
                Math.Round((double)Location.Top.Value).ToString().Replace(',', '.'),
                Math.Round((double)Location.Left.Value).ToString().Replace(',', '.'),
                Math.Round((double)Size.Width.Value).ToString().Replace(',', '.'),
                Math.Round((double)Size.Height.Value).ToString().Replace(',', '.'),
                ZIndex);
        }
    }

#if false // repeat of GSymbol.3.2.cs
    /// <summary>
    /// Runs after the fields are filled. Fields absent from the saved data are still null here, so
    /// each one is rebuilt or refreshed.
    /// </summary>
    [OnDeserialized]
    private void RestoreBrushState(StreamingContext _)
    {
        if (fillBrush is not null)
        {
            fillBrush.HasDynDlgImage = false;
            fillBrush.HasDynDlgGrad = false;
        }

        if (backgroundBrush is not null)
        {
            backgroundBrush.HasDynDlgImage = false;
            backgroundBrush.HasDynDlgGrad = false;
        }

        if (colorMode is null)
            InitializeColorModeCombo();
        else
            BuildColorModeOptions();

        if (flipCombo is null)
            InitializeFlipCombo();
        else
            BuildFlipOptions();

        if (fillBrush is null)
        {
            fillBrush = new()
            {
                HasDynDlgImage = false,
                HasDynDlgGrad = false
            };
            fillBrush.SelectedBrush = Black;
            fillBrush.ShowImage = Collapsed;
            fillBrush.ShowGradient = Collapsed;
        }

        // This needs fillBrush to be non-null, which is why the creation step above must come
        // first.
        if (fillBrush.DynamicColors?.Count > 0)
        {
            // Gradient and image entries become an empty solid brush, so their settings are lost
            // on load.
            foreach (var tmpColor in fillBrush.DynamicColors)
            {
                if (tmpColor.Color is LinearGradientBrush)
                    tmpColor.Color = new SolidColorBrush();
                else if (tmpColor.Color is ImageBrush)
                    tmpColor.Color = new SolidColorBrush();
                else if (tmpColor.Color is RadialGradientBrush)
                    tmpColor.Color = new SolidColorBrush();
            }
        }

        if (backgroundBrush is null)
        {
            backgroundBrush = new()
            {
                HasDynDlgImage = false,
                HasDynDlgGrad = false
            };
            backgroundBrush.SelectedBrush = Transparent;
            backgroundBrush.ShowImage = Collapsed;
            backgroundBrush.ShowGradient = Collapsed;
        }

        if (backgroundBrush.DynamicColors?.Count > 0)
        {
            foreach (var tmpColor in backgroundBrush.DynamicColors)
            {
                if (tmpColor.Color is LinearGradientBrush)
                    tmpColor.Color = new SolidColorBrush();
                else if (tmpColor.Color is ImageBrush)
                    tmpColor.Color = new SolidColorBrush();
                else if (tmpColor.Color is RadialGradientBrush)
                    tmpColor.Color = new SolidColorBrush();
            }
        }

        if (symbolConfig is null)
            symbolConfig = new();
        else
            symbolConfig.UpdateInvalidCharacterName();

        if (stretchSymbolCombo is null)
            InitializeStretchSymbolCombo();
        else
            BuildStretchOptions();
    }
#endif
}
