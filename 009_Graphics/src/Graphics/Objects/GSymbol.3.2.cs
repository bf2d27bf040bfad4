using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;


// ReSharper disable once CheckNamespace
namespace Graphics.Objects
{
    /// <summary>
    /// Base class for all display symbols which show a bit map image
    /// Derived from  <see cref="AbstractGObjectWithActionRotatable" />
    /// </summary>
    /// <seealso cref="Graphics.Objects.AbstractGObjectWithActionRotatable" />
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        /// <summary>
        /// Creates the color mode combo and fills its options.
        /// </summary>
        private void InitializeColorMode()
        {
            colorModeCombo = new Properties.GPropCombo();
            PopulateColorModeOptions();
        }

        
        /// <summary>
        ///     Fills the options of the color mode combo.
        /// </summary>
        private void PopulateColorModeOptions()
        {
            // The order of these entries is the meaning of the stored index (0 Original, 1 Shaded,
            // 2 Solid), so add new modes only at the end.
            List<string> aux = new List<string>();
            aux.Add(StringTable.ColorMode_Original);
            aux.Add(StringTable.ColorMode_Shaded);
            aux.Add(StringTable.ColorMode_Solid);
            colorModeCombo.Options = aux;
        }


        /// <summary>
        ///     Creates the flip combo and fills its options.
        /// </summary>
        private void InitializeFlip()
        {
            flipCombo = new Properties.GPropCombo();
            PopulateFlipOptions();
        }


        /// <summary>
        ///     Fills the options of the flip combo.
        /// </summary>
        private void PopulateFlipOptions()
        {
            // Indices 0 to 3 are what gets saved, so keep this order and append new entries rather
            // than inserting them.
            List<string> aux = new List<string>();
            aux.Add(StringTable.Flip_None);
            aux.Add(StringTable.Flip_Horizontal);
            aux.Add(StringTable.Flip_Vertical);
            aux.Add(StringTable.Flip_Both);
            flipCombo.Options = aux;
        }

        
        /// <summary>
        ///     InitializeStretch
        /// </summary>
        private void InitializeStretch()
        {
            // Stretch
            stretchCombo = new Properties.GPropCombo();
            PopulateStretchOptions();
            // Index 1 is the second entry added by PopulateStretchOptions, so this default breaks
            // if that list is reordered.
            stretchCombo.SelectedIndex = 1; // Uniform
        }

        
        /// <summary>
        ///     Fills the options of the stretch combo.
        /// </summary>
        private void PopulateStretchOptions()
        {
            List<string> aux = new List<string>();
            aux.Add(StringTable.Bitmap_StretchType_Fill);
            aux.Add(StringTable.Bitmap_StretchType_Uniform);
            aux.Add(StringTable.Bitmap_StretchType_None);
            aux.Add(StringTable.Bitmap_StretchType_UniformToFill);
            stretchCombo.Options = aux;
        }

        /// <summary>
        /// Maps a stretch combo index to the WPF value, so the order must match
        /// PopulateStretchOptions: 0 Fill, 1 Uniform, 2 None, anything else UniformToFill.
        /// </summary>
        private static System.Windows.Media.Stretch ToWpfStretch(int index)
        {
            if (index == 0)
            {
                return System.Windows.Media.Stretch.Fill;
            }

            if (index == 1)
            {
                return System.Windows.Media.Stretch.Uniform;
            }

            if (index == 2)
            {
                return System.Windows.Media.Stretch.None;
            }

            // Any index other than 0, 1 or 2, including -1 for no selection, falls through to
            // UniformToFill.
            return System.Windows.Media.Stretch.UniformToFill;
        }

        /// <summary>
        /// Sets the fields to defaults which could not be initialized previous
        /// </summary>
        /// <param name="context">Unused</param>
        [OnDeserialized] private void RestoreBrushState(StreamingContext context)
        {
            // Check if new properties are missing in serialized XML data and create them if so

            #region FillColor

            if (fillBrush == null)
            {
                // A null field means the saved layout had no fill setting, so it gets the same
                // defaults a new object would: black, with only solid colours offered.
                fillBrush = new Properties.GPropBrush();
                fillBrush.SelectedBrush = Brushes.Black;
                fillBrush.ShowImage = Visibility.Collapsed; // Hide unused brush options
                fillBrush.ShowGradient = Visibility.Collapsed;
                fillBrush.HasDynDlgImage = false;
                fillBrush.HasDynDlgGrad = false;
            }
            else
            {
                // Image and gradient brushes are hidden for this object, so a loaded dynamic
                // colour of those kinds is replaced by a plain SolidColorBrush and its original
                // colour is lost.
                foreach (DynamicColorColumns dyncol in fillBrush.DynamicColors)
                {
                    if ((dyncol.Color is ImageBrush) || (dyncol.Color is LinearGradientBrush) || (dyncol.Color is RadialGradientBrush))
                    {
                        dyncol.Color = new SolidColorBrush();
                    }
                }
            }

            #endregion

            #region BackgroundColor

            if (backgroundBrush == null)
            {
                backgroundBrush = new Properties.GPropBrush();
                // A missing background defaults to transparent, so older layouts still show no
                // background behind the symbol.
                backgroundBrush.SelectedBrush = Brushes.Transparent;
                backgroundBrush.ShowImage = Visibility.Collapsed; // Hide unused brush options
                backgroundBrush.ShowGradient = Visibility.Collapsed;
                backgroundBrush.HasDynDlgImage = false;
                backgroundBrush.HasDynDlgGrad = false;
            }
            else
            {
                foreach (DynamicColorColumns dyncol in backgroundBrush.DynamicColors)
                {
                    if ((dyncol.Color is ImageBrush) || (dyncol.Color is LinearGradientBrush) || (dyncol.Color is RadialGradientBrush))
                    {
                        dyncol.Color = new SolidColorBrush();
                    }
                }
            }

            #endregion

            // Each missing combo is created with its defaults, and each existing one only has its
            // options filled again, so saved selections stay as they were.
            if (colorModeCombo == null)
            {
                // Inicializar el modo de color
                InitializeColorMode();
            }
            else
            {
                // The combo came from saved data, so its option texts are rebuilt from the string
                // table in the current language; the saved selection is left as it was.
                PopulateColorModeOptions();
            }

            // Updates RGB config with characters which are color tags
            if (symbolConfig == null)
            {
                // A missing config gets a fresh default; an existing one is only repaired.
                symbolConfig = new Properties.GSymbolConfig();
            }
            else
            {
                symbolConfig.UpdateInvalidCharacterName();
            }

            if (flipCombo == null)
            {
                // Flip
                InitializeFlip();
            }
            else
            {
                PopulateFlipOptions();
            }

            if (stretchCombo == null)
            {
                InitializeStretch();
            }
            else
            {
                PopulateStretchOptions();
            }
        }
    }
}
