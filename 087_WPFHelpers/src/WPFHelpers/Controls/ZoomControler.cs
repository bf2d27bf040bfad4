/*
 * Provides a zoom picker whose slider works in base-2 logarithm space: a slider value v means a
 * zoom factor of 2^v, so 0 is 100% and 1 is 200%. Preset combo entries, the +/- buttons and typed
 * percentages all write to the slider, and the slider's ValueChanged handler turns that into
 * ZoomLevel. ZoomLevel is clamped to 0.25–4, and PropertyChanged is raised for ZoomLevel and the
 * derived ZoomPresenter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace WPFHelpers.Controls;

/// <summary>
/// Interaction logic for ZoomControler.xaml
/// </summary>
public partial class ZoomControler : UserControl, INotifyPropertyChanged, IComponentConnector
{
    /// <summary>
    /// Identifies the dependency property used to determine how a document is displayed to fit the viewing area.
    /// </summary>
    public static readonly DependencyProperty FitToWindowProperty = DependencyProperty.Register("FitToWindow", typeof(double), typeof(ZoomControler));

    /// <summary>
    /// Identifies the ZoomLevel dependency property.
    /// </summary>
    public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ZoomControler));

    /// <summary>
    /// Initializes a new instance of the ZoomControler class. 
    /// </summary>
    public ZoomControler()
    {
        // ZoomLevel's setter touches only the dependency property and PropertyChanged, so it can
        // run before the XAML elements exist.
        ZoomLevel = 1.0;
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the FitToWindow property. This dependency property 
    /// indicates the factor which must be used to scale the document to fit the viewing area.
    /// </summary>
    public double FitToWindow
    {
        get
        {
            return (double)base.GetValue(FitToWindowProperty);
        }

        set
        {
            // Values of 1 or more, and NaN, become 1, so the fit factor never enlarges past 100%.
            if (!(value < 1))
            {
                value = 1;
            }
            base.SetValue(FitToWindowProperty, value);

            SetChanged("FitToWindow");
        }
    }

    /// <summary>
    /// Gets or sets the ZoomLevel property. This dependency property 
    /// indicates the zoom factor, kept between 0.25 and 4.
    /// </summary>
    public double ZoomLevel
    {
        get
        {
            return (double)base.GetValue(ZoomLevelProperty);
        }

        set
        {
            // A value above 4 becomes 4; anything else out of range, including NaN, becomes 0.25.
            if (!(value >= .25 && value <= 4))
            {
                value = value > 4 ? 4 : .25;
            }
            base.SetValue(ZoomLevelProperty, value);
            
            // ZoomPresenter is derived from ZoomLevel, so its listeners are notified on every
            // change as well.
            SetChanged("ZoomPresenter");
            
            SetChanged("ZoomLevel");
        }
    }

    public double ZoomPresenter
    {
        get => Math.Round(ZoomLevel, 2);
        set
        {
            // The setter reads its input as a percentage: 150 gives log2(1.5) ≈ 0.585 on the
            // slider, which then yields ZoomLevel 1.5.
            ZoomSlider.Value = Math.Log(value / 100.0, 2.0);
            
            SetChanged("ZoomPresenter");
        }
    }

    public Slider ZoomSlider => zoomSlider;

    private void CmbZoomLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        switch (cmbZoomLevel.SelectedIndex)
        {
            case 0:
                // Only a finite, positive fit factor is applied, since Math.Log of zero or a
                // negative number gives no usable slider value.
                if (double.IsFinite(FitToWindow) && FitToWindow > 0)
                {
                    ZoomSlider.Value = Math.Log(FitToWindow, 2.0);
                }
                break;
            case 2:
                ZoomSlider.Value = Math.Log(4.0, 2.0);
                break;
            case 3:
                ZoomSlider.Value = Math.Log(2.0, 2.0);
                break;
            case 4:
                ZoomSlider.Value = Math.Log(1.5, 2.0);
                break;
            case 5:
                ZoomSlider.Value = Math.Log(1.0, 2.0);
                break;
            case 6:
                ZoomSlider.Value = Math.Log(0.75, 2.0);
                break;
            case 7:
                ZoomSlider.Value = Math.Log(0.5, 2.0);
                break;
            case 8:
                ZoomSlider.Value = Math.Log(0.25, 2.0);
                break;
        }
        // Clearing the selection lets the same preset be chosen again, because reselecting the
        // current item raises no SelectionChanged. The event this raises hits no case.
        cmbZoomLevel.SelectedIndex = -1;
    }

    private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> _)
    {
        // Inverse of the Math.Log mapping. For example, slider 1 gives 2.0 and slider -2 gives
        // 0.25.
        ZoomLevel = Math.Pow(2.0, ZoomSlider.Value);
    }

    private void ZoomOut_Click(object sender, RoutedEventArgs _)
    {
        // Steps the factor by 0.05, not by a slider step: 1.0 becomes 0.95, or log2 ≈ -0.074.
        // Results below 0.25 are clamped by ZoomLevel.
        ZoomSlider.Value = Math.Log(ZoomLevel - .05, 2.0);
    }

    private void ZoomIn_Click(object sender, RoutedEventArgs e)
    {
        ZoomSlider.Value = Math.Log(ZoomLevel + .05, 2.0);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A helper for firing PropertyChanged for every kind of property.
    /// </summary>
    protected void SetChanged(string prop)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }

    private void TbZoomLevel_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            string text = ((TextBox)sender).Text;
            // Anything from the first '%' on is dropped, so "150%" parses as 150.
            if (text.Contains("%"))
            {
                text = text.Substring(0, text.IndexOf('%'));
            }
            // Dots become commas before parsing with the current culture, so "150.5" is read with
            // a comma as the decimal separator.
            text = text.Replace('.', ',');
            if (double.TryParse(text, out double result))
            {
                if (result > 0.0)
                {
                    ZoomPresenter = result;
                    return;
                }
                // Zero or a negative entry becomes 0.1 percent, which the ZoomLevel clamp lifts to
                // 0.25.
                ZoomPresenter = .1;
            }
        }
    }

    /// <summary>
    /// Same parsing as the Return-key handler, run when the box loses focus.
    /// </summary>
    private void TbZoomLevel_LostFocus(object sender, RoutedEventArgs _)
    {
        string text = ((TextBox)sender).Text;
        if (text.Contains("%"))
        {
            text = text.Substring(0, text.IndexOf('%'));
        }
        text = text.Replace('.', ',');
        if (double.TryParse(text, out double result))
        {
            if (result > 0.0)
            {
                ZoomPresenter = result;
            }
            else
            {
                ZoomPresenter = .1;
            }
        }
    }

    public void RemoveFitToViewItem()
    {
        // The separator is hidden together with the entry, so no stray divider remains.
        cbiFitToZoom.Visibility = Visibility.Collapsed;
        sepFitToZoom.Visibility = Visibility.Collapsed;
    }
}
