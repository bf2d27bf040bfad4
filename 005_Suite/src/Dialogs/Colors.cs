/*
 * Implements a WPF dialog that edits the GBrush handed to its constructor. It fills two combo
 * boxes with swatches built from the ColorRes.SafeColors palette and preselects the entries whose
 * ARGB values match the brush's primary and secondary colours. It also sets the type, angle and
 * opacity controls from the brush. After that, every handler writes the user's choices straight
 * into manipulatedGBrush and funnels into ChangeColor, which copies the selected palette entries
 * into the brush and rebuilds the linear and radial previews. Combo index i always stands for
 * colors[i], so both combos and the colors field must come from the same palette order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using Graphics.Resources;
using WPFHelpers;

namespace Suite.Dialogs
{
    public partial class Colors : Window
    {
        #region Fields (4) 

        /// <summary>
        /// Referência do objeto de cores.
        /// </summary>
        ARGB[] colors;

        /// <summary>
        /// GradientBrush objeto manipulado.
        /// </summary>
        GBrush manipulatedGBrush;

        /// <summary>
        /// Determina se as alterações de cor já podem ser aplicadas.
        /// </summary>
        bool modifyingPrimaryColor = true;

        /// <summary>
        /// Read-only access to the brush field as the dialog has modified it.
        /// </summary>
        public GBrush GBrush
        {
            get { return manipulatedGBrush; }
        }

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Construtor, determina o GBrush a ser manipulado.
        /// </summary>
        public Colors(GBrush gBrush)
        {
            // Must run first, because every named control used below is created here.
            InitializeComponent();

            ConfigurationHelper.SetWindowImage(this, "Suite");

            #region Vars
            colors = ColorRes.SafeColors();

            manipulatedGBrush = gBrush;
            #endregion

            #region ComboBox

            // Each swatch is the combo's width minus 25 and 10 high, so a combo 125 wide gives
            // 100-wide swatches.
            Border[] standardColors = ConvertTo(_primaryColor.Width - 25, 10);
            Border[] secundaryColors = ConvertTo(_secundaryColor.Width - 25, 10);

            for (int i = 0; i < standardColors.Length; i++)
            {
                _primaryColor.Items.Add(standardColors[i]);
            }

            for (int i = 0; i < secundaryColors.Length; i++)
            {
                _secundaryColor.Items.Add(secundaryColors[i]);
            }

            #endregion

            #region Primary color set

            //Procura e seleciona a cor primeira.
            for (int i = 0; i < colors.Length; i++)
            {
                // All four channels must match. The loop does not stop on a hit, so with duplicate
                // palette entries the last one wins, and with no match the selection is left as it
                // was. Setting SelectedIndex raises OnColorSelectionChanged, so ChangeColor runs
                // while the secondary combo may still have no selection.
                if (gBrush.PrimaryColor.R == colors[i].R)
                if (gBrush.PrimaryColor.G == colors[i].G)
                if (gBrush.PrimaryColor.B == colors[i].B)
                if (gBrush.PrimaryColor.A == colors[i].A)
                {
                    _primaryColor.SelectedIndex = i;
                }
            }

            #endregion

            #region Secundary color set

            //Procura e seleciona a cor secundaria.
            for (int i = 0; i < colors.Length; i++)
            {
                if (gBrush.SecundaryColor.R == colors[i].R)
                if (gBrush.SecundaryColor.G == colors[i].G)
                if (gBrush.SecundaryColor.B == colors[i].B)
                if (gBrush.SecundaryColor.A == colors[i].A)
                {
                    _secundaryColor.SelectedIndex = i;
                }
            }
            #endregion

            #region Type Select

            // The two checks are independent, so a ColorType other than these two leaves both
            // radio buttons unchecked.
            if (gBrush.ColorType == ColorType.Plain)
            {
                _normal.IsChecked = true;
            }

            if (gBrush.ColorType == ColorType.Gradient)
            {
                _gradient.IsChecked = true;
            }

            #endregion

            #region Angle Select

            // Only these four angles map to a radio button; any other angle leaves all of them
            // unchecked.
            if (gBrush.Angle == 0)
            {
                angle_0.IsChecked = true;
            }

            if (gBrush.Angle == 45)
            {
                angle_45.IsChecked = true;
            }

            if (gBrush.Angle == 90)
            {
                angle_90.IsChecked = true;
            }
            if (gBrush.Angle == 135)
            {
                angle_135.IsChecked = true;
            }

            #endregion

            #region Opacity

            // The brush stores opacity as 0 to 1 and the slider uses 0 to 100, so 0.4 becomes a
            // slider value of 40.
            recOpacity.Opacity = gBrush.Opacity;
            sliderOpacity.Value = gBrush.Opacity * 100; 

            #endregion

            // Nothing shown sets this flag to false, so the guard at the start of ChangeColor lets
            // every call through.
            modifyingPrimaryColor = true;
        }


        #endregion Constructors 

        #region Methods (6) 

        // Private Methods (6) 

        /// <summary>
        /// Converte as cores como double a sua referência em int
        /// passando por todos os lugares necessários, list, array e
        /// border, retornando Border[].
        /// </summary>
        Border[] ConvertTo(double width, double height)
        {
            // Reloads the palette into the colors field as well, so the swatches and the index
            // lookups share one array.
            List<Border> a = new List<Border>();
            colors = ColorRes.SafeColors();
            ARGB[] cs = colors;

            for (int i = 0; i < cs.Length; i++)
            {
                Border border = new Border();
                Rectangle b = new Rectangle();
                ARGB c = cs[i];

                border.BorderBrush = Brushes.Silver;
                border.BorderThickness = new Thickness(0.5);

                b.Width = width;
                b.Height = height;

                // Only RGB is used, so every swatch is drawn fully opaque whatever the palette
                // entry's alpha.
                b.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
                b.ToolTip = "R: " + c.R + " G: " + c.G + " B: " + c.B;

                border.Child = b;

                a.Add(border);
            }

            return a.ToArray();
        }

        /// <summary>
        /// Muda a cor preview, com base na tabela de cores.
        /// </summary>
        void ChangeColor()
        {
            // Returns without touching the brush or the preview when the flag is false.
            if (!modifyingPrimaryColor)
            {
                return;
            }

            try
            {
                // A combo with no selection has index -1, which throws here. If the primary combo
                // has none, nothing is written. If only the secondary has none, the primary
                // channels are already copied when the exception reaches the empty catch.
                manipulatedGBrush.PrimaryColor.R = colors[_primaryColor.SelectedIndex].R;
                manipulatedGBrush.PrimaryColor.G = colors[_primaryColor.SelectedIndex].G;
                manipulatedGBrush.PrimaryColor.B = colors[_primaryColor.SelectedIndex].B;
                manipulatedGBrush.PrimaryColor.A = colors[_primaryColor.SelectedIndex].A;

                manipulatedGBrush.SecundaryColor.R = colors[_secundaryColor.SelectedIndex].R;
                manipulatedGBrush.SecundaryColor.G = colors[_secundaryColor.SelectedIndex].G;
                manipulatedGBrush.SecundaryColor.B = colors[_secundaryColor.SelectedIndex].B;
                manipulatedGBrush.SecundaryColor.A = colors[_secundaryColor.SelectedIndex].A;

                // The previews ignore alpha; transparency is shown separately through
                // recOpacity.Opacity.
                System.Windows.Media.Color start = Color.FromRgb(colors[_primaryColor.SelectedIndex].R,
                colors[_primaryColor.SelectedIndex].G,
                colors[_primaryColor.SelectedIndex].B);

                System.Windows.Media.Color end = Color.FromRgb(colors[_secundaryColor.SelectedIndex].R,
                    colors[_secundaryColor.SelectedIndex].G,
                    colors[_secundaryColor.SelectedIndex].B);

                // Both previews are rebuilt on every call, whichever gradient type is active. The
                // linear one takes the brush's angle in degrees.
                _linearGradientBrush.Fill = new LinearGradientBrush(start, end, manipulatedGBrush.Angle);
                _radialGradientBrush.Fill = new RadialGradientBrush(start, end);

                // recOpacity copies the fill of the preview matching GradientType; any other value
                // leaves its fill unchanged.
                if (manipulatedGBrush.GradientType == GradientType.Linear)
                {
                    recOpacity.Fill = _linearGradientBrush.Fill;
                }

                if (manipulatedGBrush.GradientType == GradientType.Radial)
                {
                    recOpacity.Fill = _radialGradientBrush.Fill;
                }
            }
            catch(Exception e)
            {
                ;
            }

        }

        void OnColorOptionChecked(object a, RoutedEventArgs c)
        {
            try
            {
                // IsChecked is a nullable bool, so a null state counts as not plain and falls to
                // the gradient branch.
                if (_normal.IsChecked == true)
                {
                    manipulatedGBrush.ColorType = ColorType.Plain;

                    // Plain mode hides the secondary colour, opacity, angle and type groups.
                    _secundaryColor.Visibility = lbl_secundaryColor.Visibility = Visibility.Hidden;
                    opacityGroup.Visibility = angleGroup.Visibility = typeGroup.Visibility = Visibility.Hidden;
                }
                else
                {

                    manipulatedGBrush.ColorType = ColorType.Gradient;

                    // The sender tells which button fired. When the gradient radio itself fires,
                    // none of these match and the brush keeps its current angle.
                    if (angle_0 == a)
                    {
                        manipulatedGBrush.Angle = 0;
                    }
                    else if (angle_45 == a)
                    {
                        manipulatedGBrush.Angle = 45;
                    }
                    else if (angle_90 == a)
                    {
                        manipulatedGBrush.Angle = 90;
                    }
                    else if (angle_135 == a)
                    {
                        manipulatedGBrush.Angle = 135;
                    }


                    // Gradient mode shows again the controls hidden in plain mode.
                    _secundaryColor.Visibility = lbl_secundaryColor.Visibility = Visibility.Visible;
                    opacityGroup.Visibility = angleGroup.Visibility = typeGroup.Visibility = Visibility.Visible;
                }

                ChangeColor();
            }
            catch(Exception e)
            {
                ;
            }
        }

        void OnGradientTypeMouseDown(object a, System.Windows.Input.MouseButtonEventArgs c)
        {
            // The sender is the preview shape that was clicked. The gray border marks the active
            // one.
            if (a == _linearGradientBrush)
            {
                manipulatedGBrush.GradientType = GradientType.Linear;

                _linearBorderGradientBrush.BorderBrush = Brushes.Gray;
                _radialBorderGradientBrush.BorderBrush = Brushes.Transparent;

                angle_0.IsEnabled = angle_45.IsEnabled = angle_90.IsEnabled = angle_135.IsEnabled = true;
            }
            else if (a == _radialGradientBrush)
            {
                manipulatedGBrush.GradientType = GradientType.Radial;

                _linearBorderGradientBrush.BorderBrush = Brushes.Transparent;
                _radialBorderGradientBrush.BorderBrush = Brushes.Gray;

                // A radial gradient takes no angle, so the angle buttons are disabled while radial
                // is chosen.
                angle_0.IsEnabled = angle_45.IsEnabled = angle_90.IsEnabled = angle_135.IsEnabled = false;
            }

            ChangeColor();
        }

        void OnOpacityChanged(object a, RoutedPropertyChangedEventArgs<double> c)
        {
            // Skips events that arrive before the constructor assigns the brush field, such as
            // slider changes raised while the window is being built.
            if (manipulatedGBrush != null)
            {
                // A slider value of 40 sets both the brush and the preview rectangle to 0.4.
                manipulatedGBrush.Opacity = recOpacity.Opacity = sliderOpacity.Value / 100;
            }
        }

        void OnColorSelectionChanged(object a, SelectionChangedEventArgs c)
        {
            // Both combo boxes share this handler, and ChangeColor reads both selections every
            // time.
            ChangeColor();
        }
    }

    #endregion Methods 
}
