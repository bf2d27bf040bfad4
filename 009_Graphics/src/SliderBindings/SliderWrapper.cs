/*
 * Lets scripts read and change a GSlider's value, minimum and maximum. Reads reach the WPF Slider
 * that is the first child of the GSlider's UniformGrid component, and they fall back to 0 when
 * that chain is missing or throws. Writes prefer the GSlider's own Value, Minimum or Maximum
 * object and replace its Expression with the number's text. They set the WPF Slider directly only
 * when that object is null.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace SliderBindings
{
  /// <summary>
  /// Объект "Ползунок" для скриптов
  /// </summary>
  internal class SliderWrapper : RotatableScriptBase.RotatableScriptObject, ISlider, IAbstractGObjectRotatable, IAbstractGObject
  {
    /// <summary>
    /// Kept as object and cast back to GSlider on each access; the constructor takes a GSlider.
    /// </summary>
    private object sliderObject;
    public SliderWrapper(GSlider a) : base(a)
    {
      this.sliderObject = (object)a;
    }
    /// <summary>
    /// Значение
    /// </summary>
    public double Value
    {
      // Any exception, including one from a null component, is swallowed and yields 0, so a failed
      // read looks the same as a slider at 0.
      get
      {
        try
        {
          var grid = (this.sliderObject as GSlider).Component as UniformGrid;
          if (grid != null)
          {
            if (grid.Children.Count > 0)
            {
              var slider = (grid.Children[0] as Slider);
              if (slider != null)
                return slider.Value;
              // The first child exists but is not a Slider.
              return 0;
            }
          }
        }
        catch (Exception)
        {
        }
        return 0;
      }
      set
      {
        // When an expression object exists it takes priority: assigning 7.5, for example, stores
        // the text of 7.5 as the expression and leaves the WPF Slider untouched here. Unlike the
        // getter, this path has no try/catch, so errors reach the script.
        if ((this.sliderObject as GSlider).Value != null)
        {
          (this.sliderObject as GSlider).Value.Expression = value.ToString();
          return;
        }
        var grid = (this.sliderObject as GSlider).Component as UniformGrid;
        if (grid != null)
        {
          if (grid.Children.Count > 0)
          {
            var slider = (grid.Children[0] as Slider);
            if (slider != null)
              slider.Value = value;
          }
        }
      }
    }

    /// <summary>
    /// Минимум
    /// </summary>
    public double Min
    {
      get
      {
        try
        {
          var grid = (this.sliderObject as GSlider).Component as UniformGrid;
          if (grid != null)
          {
            if (grid.Children.Count > 0)
            {
              var slider = (grid.Children[0] as Slider);
              if (slider != null)
                return slider.Minimum;
              }
          }
        }
        catch (Exception)
        {
        }
        return 0;
      }
      set
      {
        if ((this.sliderObject as GSlider).Minimum != null)
        {
          (this.sliderObject as GSlider).Minimum.Expression = value.ToString();
          return;
        }
        var grid = (this.sliderObject as GSlider).Component as UniformGrid;
        if (grid != null)
        {
          if (grid.Children.Count > 0)
          {
            var slider = (grid.Children[0] as Slider);
            // WPF coerces Value into range when Minimum changes, so setting 10 on a slider at 5
            // moves its Value to 10.
            if (slider != null)
              slider.Minimum = value;
          }
        }
      }
    }

    /// <summary>
    /// Максимум
    /// </summary>
    public double Max
    {
      get
      {
        try
        {
          var grid = (this.sliderObject as GSlider).Component as UniformGrid;
          if (grid != null)
          {
            if (grid.Children.Count > 0)
            {
              var slider = (grid.Children[0] as Slider);
              if (slider != null)
                return slider.Maximum;
              }
          }
        }
        catch (Exception)
        {
        }
        return 0;
      }
      set
      {
        if ((this.sliderObject as GSlider).Maximum != null)
        {
          (this.sliderObject as GSlider).Maximum.Expression = value.ToString();
          return;
        }
        var grid = (this.sliderObject as GSlider).Component as UniformGrid;
        if (grid != null)
        {
          if (grid.Children.Count > 0)
          {
            var slider = (grid.Children[0] as Slider);
            // Likewise, lowering Maximum to 3 pulls a Value of 5 down to 3.
            if (slider != null)
              slider.Maximum = value;
          }
        }
      }
    }
  }
}
