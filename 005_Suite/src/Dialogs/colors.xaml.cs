/*
 * Edits a GBrush through two lists of color swatches, simple/gradient and angle radio buttons,
 * clickable linear and radial previews, and an opacity slider. The constructor builds the swatch
 * lists from ColorRes.SafeColors, selects the entries matching the brush's current colors, and
 * only then sets _allowEvents so that later selection changes write back. The selection, type and
 * preview handlers write into _brush, the brush given to the constructor, and call UpdateColors to
 * redraw the previews. The slider writes only opacity. The GBrush property exposes that same
 * _brush.
 */
using Graphics.Resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using WPFHelpers;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for Colors.xaml
    /// </summary>
    public partial class Colors : Window
    {
        #region Atributos

        /// <summary>
        /// Cores seguras
        /// </summary>
        private ARGB[] _safeColors;

        /// <summary>
        /// Brush
        /// </summary>
        private GBrush _brush;

        /// <summary>
        /// Habilitação de evento.
        /// </summary>
        private bool _allowEvents;

        #endregion
    
        #region Propriedades

        /// <summary>
        /// Pincel de gradiente.
        /// </summary>
        public GBrush GBrush
        {
            // Returns the brush held since construction, carrying every edit the dialog has made
            // to it.
            get { return _brush; }
        }

        #endregion

        #region Construtores

        /// <summary>
        /// Inicializa uma nova instância da janela, com o gradiente informado.
        /// </summary>
        /// <param name="gBrush">Gradiente</param>
        public Colors(GBrush gBrush)
        {
            #region Inicialização

            InitializeComponent();

            #endregion
            
            #region Montagem da janela

            _brush = gBrush;

            // The brush keeps opacity on a 0 to 1 scale while the slider runs 0 to 100, so 0.4
            // shows as 40; _brush is assigned first so a ValueChanged raised here finds it set and
            // writes back the same value.
            recOpacity.Opacity = _brush.Opacity;
            sliderOpacity.Value = _brush.Opacity * 100;

            // Each call refreshes _safeColors and returns swatches in its order, so index i in
            // either list stands for _safeColors[i].
            var items = AddRectColor(_primaryColor.Width - 25, 10);
            var items1 = AddRectColor(_secundaryColor.Width - 25, 10);

            // Both arrays are built from the same safe color list, so one length serves both.
            for (int i = 0; i < items.Length; i++)
            {
                _primaryColor.Items.Add(items[i]);
                _secundaryColor.Items.Add(items1[i]);
            }

            // Requires an exact A, R, G and B match; if several entries match, the last one wins,
            // and with no match the selection is left as it was. _allowEvents is still false here,
            // so a SelectionChanged raised by these assignments writes nothing back.
            for (int i = 0; i < _safeColors.Length; i++)
            {
                if (_brush.PrimaryColor.A == _safeColors[i].A && _brush.PrimaryColor.R == _safeColors[i].R && _brush.PrimaryColor.G == _safeColors[i].G && _brush.PrimaryColor.B == _safeColors[i].B)
                {
                    _primaryColor.SelectedIndex = i;
                }

                if (_brush.SecundaryColor.A == _safeColors[i].A && _brush.SecundaryColor.R == _safeColors[i].R && _brush.SecundaryColor.G == _safeColors[i].G && _brush.SecundaryColor.B == _safeColors[i].B)
                {
                    _secundaryColor.SelectedIndex = i;
                }
            }

            // From here on selection changes update the brush; the radio checks below therefore
            // run with events enabled.
            _allowEvents = true;

            if (_brush.ColorType == ColorType.Gradient)
            {
                _gradient.IsChecked = true;
            }
            else if (_brush.ColorType == ColorType.Simple)
            {
                _normal.IsChecked = true;
            }

            #endregion

            #region Ícone

            this.SetWindowImage("Suite");

            #endregion
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Muda a cor selecionada.
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void cbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateColors();
        }

        /// <summary>
        /// Retorna o quadro com as cores.
        /// </summary>
        /// <param name="Width">Width</param>
        /// <param name="Height">Altura</param>
        /// <returns>Array para o StackPanel</returns>
        private Border[] AddRectColor(double Width, double Height)
        {
            // Builds one silver-bordered rectangle per safe color; the fill uses only R, G and B,
            // so alpha does not show in the swatch.
            List<Border> _List = new List<Border>();

            // Reassigning the field here is what the constructor relies on when it matches colors
            // and maps indexes.
            _safeColors = ColorRes.SafeColors();

            foreach (ARGB color in _safeColors)
            {
                Rectangle _rect = new Rectangle();

                var brd = new Border();
                brd.BorderBrush = System.Windows.Media.Brushes.Silver;
                brd.BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);

                _rect.Width = Width;
                _rect.Height = Height;
                _rect.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
                _rect.ToolTip = "R: " + color.R + " G: " + color.G + " B: " + color.B;

                brd.Child = _rect;

                _List.Add(brd);
            }

            return _List.ToArray();
        }
        
        /// <summary>
        /// Atualiza cor
        /// </summary>
        private void UpdateColors()
        {
            // Copies the full ARGB of the selected entries into the brush, then rebuilds both
            // previews from RGB only. A selection of -1 throws when indexing; the catch ends the
            // update quietly, and any primary color values already written stay written.
            try
            {
                if (_allowEvents)
                {
                    _brush.PrimaryColor.A = _safeColors[_primaryColor.SelectedIndex].A;
                    _brush.PrimaryColor.R = _safeColors[_primaryColor.SelectedIndex].R;
                    _brush.PrimaryColor.G = _safeColors[_primaryColor.SelectedIndex].G;
                    _brush.PrimaryColor.B = _safeColors[_primaryColor.SelectedIndex].B;
                    _brush.SecundaryColor.A = _safeColors[_secundaryColor.SelectedIndex].A;
                    _brush.SecundaryColor.R = _safeColors[_secundaryColor.SelectedIndex].R;
                    _brush.SecundaryColor.G = _safeColors[_secundaryColor.SelectedIndex].G;
                    _brush.SecundaryColor.B = _safeColors[_secundaryColor.SelectedIndex].B;

                    Color pColor = Color.FromRgb(_safeColors[_primaryColor.SelectedIndex].R, _safeColors[_primaryColor.SelectedIndex].G, _safeColors[_primaryColor.SelectedIndex].B);
                    Color sColor = Color.FromRgb(_safeColors[_secundaryColor.SelectedIndex].R, _safeColors[_secundaryColor.SelectedIndex].G, _safeColors[_secundaryColor.SelectedIndex].B);

                    // Both previews are refreshed on every call; the angle is passed to the linear
                    // brush in degrees, for example 45 for a diagonal.
                    _linearGradientBrush.Fill = new LinearGradientBrush(pColor, sColor, _brush.Angle);
                    _radialGradientBrush.Fill = new RadialGradientBrush(pColor, sColor);

                    // recOpacity copies the preview that matches the brush's gradient type, so the
                    // opacity preview follows the chosen type.
                    if (_brush.GradientType == GradientType.Linear)
                    {
                        recOpacity.Fill = _linearGradientBrush.Fill;
                    }
                    else if (_brush.GradientType == GradientType.Radial)
                    {
                        recOpacity.Fill = _radialGradientBrush.Fill;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Altera o tipo de cor.
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void cColors_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so it is compared with true; Simple hides the
                // secondary color, type, angle and opacity groups, and Hidden still keeps their
                // layout space.
                if (_normal.IsChecked == true)
                {
                    _secundaryColor.Visibility = lbl_secundaryColor.Visibility = typeGroup.Visibility = angleGroup.Visibility = opacityGroup.Visibility = System.Windows.Visibility.Hidden;
                    _brush.ColorType = Graphics.Resources.ColorType.Simple;
                }
                else
                {
                    _secundaryColor.Visibility = lbl_secundaryColor.Visibility = typeGroup.Visibility = angleGroup.Visibility = opacityGroup.Visibility = System.Windows.Visibility.Visible;
                    _brush.ColorType = Graphics.Resources.ColorType.Gradient;
                }

                // Only the four angle buttons change the angle; a Checked raised by any other
                // radio button leaves it as it was but still re-reads the simple/gradient choice.
                if (sender as RadioButton == angle_0)
                {
                    _brush.Angle = 0;
                }
                else if (sender as RadioButton == angle_45)
                {
                    _brush.Angle = 45;
                }
                else if (sender as RadioButton == angle_90)
                {
                    _brush.Angle = 90;
                }
                else if (sender as RadioButton == angle_135)
                {
                    _brush.Angle = 135;
                }

                // UpdateColors has its own catch and its own _allowEvents check, so this call
                // writes nothing while the constructor is still selecting colors.
                UpdateColors();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Altera os parâmetros de gradiente.
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento.</param>
        private void _Fill_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Matches the clicked element by reference; the gray border marks the chosen preview.
            if (_linearGradientBrush == sender)
            {
                _linearBorderGradientBrush.BorderBrush = System.Windows.Media.Brushes.Gray;
                _radialBorderGradientBrush.BorderBrush = System.Windows.Media.Brushes.Transparent;
                angle_0.IsEnabled = angle_45.IsEnabled = angle_90.IsEnabled = angle_135.IsEnabled = true;
                _brush.GradientType = GradientType.Linear;
            }
            else if (_radialGradientBrush == sender)
            {
                _linearBorderGradientBrush.BorderBrush = System.Windows.Media.Brushes.Transparent;
                _radialBorderGradientBrush.BorderBrush = System.Windows.Media.Brushes.Gray;
                // A radial gradient takes no angle, so the angle buttons are turned off until
                // linear is chosen again.
                angle_0.IsEnabled = angle_45.IsEnabled = angle_90.IsEnabled = angle_135.IsEnabled = false;
                _brush.GradientType = GradientType.Radial;
            }

            UpdateColors();
        }

        /// <summary>
        /// Altera a opacidade selecionada.
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Argumentos</param>
        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Unlike the other handlers this one does not touch the colors, only the opacity.
            UpdateOpacity();
        }

        /// <summary>
        /// Realiza o update na opacidade.
        /// </summary>
        private void UpdateOpacity()
        {
            // Covers slider changes raised while _brush has not yet been assigned.
            if (_brush != null)
            {
                // Maps the 0 to 100 slider onto 0 to 1, for example 75 becomes 0.75, and applies
                // it to the preview and the brush in one step.
                _brush.Opacity = (recOpacity.Opacity = sliderOpacity.Value / 100);
            }
        }

        #endregion
    }
}
