using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ZoomControler.xaml
    /// </summary>
    public partial class ZoomControler 
        : UserControl, INotifyPropertyChanged
    {
        #region Data
        /// <summary>
        /// The upper bound of the fit-to-window zoom factor, used by the "Fit To Screen" preset.
        /// The setter caps it at 1.
        /// </summary>
        public static readonly DependencyProperty FitToWindowProperty
            = DependencyProperty.Register("FitToWindow", typeof(double), typeof(ZoomControler));
        /// <summary>
        /// The zoom factor, kept between 0.25 and 4. That matches the slider's log2 range of -2 to
        /// 2.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty
            = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ZoomControler));
        #endregion

        #region Constructor
        public ZoomControler()
        {
            // This is set before InitializeComponent. The slider's default value of 0 already
            // equals log2(1), so the two agree from the start.
            ZoomLevel = 1d;
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        
        #region Properties

        public double FitToWindow
        {
            get
            {
                double fit = (double)GetValue(FitToWindowProperty);

                return fit;
            }
            set
            {
                // Format the changed value.
                if (!(value < 1)) value = 1D;
                // Apply the changed value.
                this.SetValue(ZoomControler.FitToWindowProperty, value);
                this.SetChanged("FitToWindow");
            }
        }
        public double ZoomLevel
        {
            get
            {
                double zoom = (double)GetValue(ZoomLevelProperty);

                return zoom;
            }
            set
            {
                // Format the changed value.
                if (!(value >= 0.25)) value = 0.25;
                else if (value > 4) value = 4;

                // Apply the changed value.
                this.SetValue(ZoomLevelProperty, value);
                // ZoomPresenter depends on ZoomLevel, so it is raised here so that the bound text
                // box refreshes.
                this.SetChanged("ZoomPresenter");
                this.SetChanged("ZoomLevel");
            }
        }
        public double ZoomPresenter
        {
            get
            {
                return Math.Round(ZoomLevel, 2);
            }
            set
            {
                // The text box shows ZoomLevel as a percentage, so typed values are percents and
                // are divided by 100 before going to the slider's log2 scale. For example, 150
                // gives 1.5, and log2(1.5) is about 0.585.
                ZoomSlider.Value = Math.Log(value / 100d, 2);
                this.SetChanged("ZoomPresenter");
            }
        }

        #endregion

        #region Event Hooks

        /// <summary>
        /// The Zoom ComboBox event handler.
        /// </summary>
        private void cmbZoomLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 is the Separator, so it has no case. Each preset index maps to log2 of its
            // factor.
            switch(cmbZoomLevel.SelectedIndex)
            {
                case 0: // Fit To Screen
                    // FitToWindow is never above 1, so this preset never zooms past 100%; it is 0
                    // until the view has set it, and the log of 0 is not a slider value.
                    if (FitToWindow > 0)
                        ZoomSlider.Value = Math.Log(FitToWindow, 2);
                    break;
                case 2: // 400%
                    ZoomSlider.Value = Math.Log(4, 2);
                    break;
                case 3: // 200%
                    ZoomSlider.Value = Math.Log(2, 2);
                    break;
                case 4: // 150%
                    ZoomSlider.Value = Math.Log(1.5, 2);
                    break;
                case 5: // 100%
                    ZoomSlider.Value = Math.Log(1, 2);
                    break;
                case 6: // 75%
                    ZoomSlider.Value = Math.Log(0.75, 2);
                    break;
                case 7: // 50%
                    ZoomSlider.Value = Math.Log(0.5, 2);
                    break;
                case 8: // 25%
                    ZoomSlider.Value = Math.Log(0.25, 2);
                    break;
                default:
                    break;
            }
            // Clearing the selection lets the same preset be chosen again. It raises this handler
            // once more with index -1, which falls to default.
            cmbZoomLevel.SelectedIndex = -1;
        }

        /// <summary>
        /// The Zoom Slider event handler.
        /// </summary>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ZoomSlider is on Log2 scale so use Pow2 to get the translated value.
            ZoomLevel = Math.Pow(2, ZoomSlider.Value);
        }

        /// <summary>
        /// The ZoomOut button event handler.
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // The step is 0.05 in linear factor, or five percentage points, not on the log scale.
            // From 0.25 the result, log2(0.2) ≈ -2.32, is held at the slider minimum of -2.
            ZoomSlider.Value = Math.Log(ZoomLevel - 0.05, 2);
        }

        /// <summary>
        /// The ZoomIn button event handler.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // From 4, log2(4.05) is above the slider maximum of 2 and is held at 2.
            ZoomSlider.Value = Math.Log(ZoomLevel + 0.05, 2);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event if
        /// anEventHandler is not null.
        /// Note that variable 'prop' is the name of the 'Property' 
        /// which raising the event.
        /// </summary>
        /// <param name="prop">Event raising property name</param>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        /// <summary>
        /// The ZoomLevel Changed event handler.
        /// </summary>
        private void tbZoomLevel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the text. Other keys pass through to the box.
            if (e.Key == Key.Enter)
            {
                double valueZoom;
                string textZoom = tbZoomLevel.Text;
                if (textZoom.Contains("%"))
                {
                    textZoom = textZoom.Substring(0, textZoom.IndexOf('%'));
                }
                // different culture info with comma instead of decimal point.
                textZoom = textZoom.Replace('.', ',');
                if (double.TryParse(textZoom, out valueZoom))
                {
                    if (valueZoom > 0)
                    {
                        // A percent value is expected here. Values outside 25 to 400 are held to
                        // the slider range.
                        ZoomPresenter = valueZoom;
                        return;
                    }
                    else
                    {
                        // set UI to zero
                        ZoomPresenter = 0.1;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// This applies the same parsing as the Enter key when the box loses focus. Unparsable text
        /// changes nothing.
        /// </summary>
        private void tbZoomLevel_LostFocus(object sender, RoutedEventArgs e)
        {
            double valueZoom;
            string textZoom = tbZoomLevel.Text;
            if (textZoom.Contains("%"))
            {
                textZoom = textZoom.Substring(0, textZoom.IndexOf('%'));
            }
            // different culture info with comma instead of decimal point.
            textZoom = textZoom.Replace('.', ',');
            if (double.TryParse(textZoom, out valueZoom))
            {
                if (valueZoom > 0)
                {
                    ZoomPresenter = valueZoom;
                }
                else
                {
                    // set UI to zero
                    ZoomPresenter = 0.1;
                }
                return;
            }
        }
    }
}
