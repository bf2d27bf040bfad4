using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Graphics.Objects
{
  public partial class GSlider : AbstractGObjectWithActionRotatable, IEventHandler
  {
    /// <summary>
    /// Routes a changed editor setting to the matching slider update and change flag. Range, step,
    /// value and thickness changes return early and skip the base handler.
    /// </summary>
    private void HandleSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (_component == null)
        return;

      // These two property names are ignored, so they never mark anything as changed and never
      // repaint the slider.
      if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
        return;

      if (sender == stepFrequency || sender == minimum || sender == maximum || sender == valueExpr || sender == thickness)
      {
        // An "AcceptReservedWords" change on a range source takes none of the range path. It falls
        // through the branches below and so reaches the base handler.
        if (e.PropertyName != "AcceptReservedWords")
        {
          UpdateProperties();

          if (sender == stepFrequency)
            SetChanged("SStepFrequency");
          else if (sender == minimum)
            SetChanged("SMinimum");
          else if (sender == maximum)
            SetChanged("SMaximum");
          else if (sender == valueExpr)
            SetChanged("SValue");
          else if (sender == thickness)
            SetChanged("Thickness");

          // The foreground is reapplied after any range or thickness change, because
          // UpdateProperties may have rebuilt what it was painted on.
          SetForeground(foregroundBrush.SelectedBrush);
          UpdateSlider();
          return;
        }
      }

      if (sender == verticalAlignmentCombo)
      {
        SetChanged("VerticalAlignment");
      }
      else if (sender == backgroundBrush.Expression)
      {
        if (backgroundBrush.IsDynamic)
        {
          var brush = backgroundBrush.ConvertToBrush(true);
          if (brush != null)
          {
            if (ContentControlComponent != null)
            {
              ((UniformGrid) ContentControlComponent).Background = brush;
              ((Slider)((UniformGrid) ContentControlComponent).Children[0]).Background = Brushes.Transparent;
              // The refresh is queued on the dispatcher, so it runs after this handler has
              // returned.
              DispatcherObject?.InvokeAsync(RefreshContentControlDynamicBackground);
            }
            else
            {
              ((UniformGrid) Component).Background = brush;
              ((Slider)((UniformGrid) Component).Children[0]).Background = Brushes.Transparent;
              DispatcherObject?.InvokeAsync(RefreshComponentDynamicBackground);
            }

            // Set only when the expression produced a brush. A null result leaves the previous
            // background and the flag as they were.
            backgroundBrush.DynamicChanged = true;
          }
        }

        SetChanged("Background.Expression");
      }
      else if (sender == backgroundBrush)
      {
        if (ContentControlComponent != null)
        {
          ((UniformGrid) ContentControlComponent).Background = backgroundBrush.SelectedBrush;
          ((Slider)((UniformGrid) ContentControlComponent).Children[0]).Background = Brushes.Transparent;
          DispatcherObject?.InvokeAsync(RefreshContentControlBackground);
        }
        else
        {
          ((UniformGrid) Component).Background = backgroundBrush.SelectedBrush;
          ((Slider)((UniformGrid) Component).Children[0]).Background = Brushes.Transparent;
          DispatcherObject?.InvokeAsync(RefreshComponentBackground);
        }

        SetChanged("Background");
      }
      else if (sender == foregroundBrush.Expression)
      {
        if (foregroundBrush.IsDynamic)
        {
          var foreground = foregroundBrush.ConvertToBrush(true);
          if (foreground != null)
          {
            SetForeground(foreground);
            foregroundBrush.DynamicChanged = true;
          }
        }

        SetChanged("Foreground.Expression");
      }
      else if (sender == foregroundBrush)
      {
        SetForeground(foregroundBrush.SelectedBrush);
        SetChanged("Foreground");
      }
      else
      {
        base.ProcessPropertyChanged(sender, e);
      }

      UpdateSlider();
    }

#if false // repeat of GSlider.2.cs
    /// <summary>
    /// Change-pending names differ from the changed names used above. For example, thickness raises
    /// "SThickness" here but "Thickness" after the change.
    /// </summary>
    protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
      if (obj == stepFrequency)
      {
        SetChanging("SStepFrequency");
        return;
      }

      if (obj == minimum)
      {
        SetChanging("SMinimum");
        return;
      }

      if (obj == maximum)
      {
        SetChanging("SMaximum");
        return;
      }

      if (obj == valueExpr)
      {
        SetChanging("SValue");
        return;
      }

      if (obj == thickness)
      {
        SetChanging("SThickness");
        return;
      }

      if (obj == verticalAlignmentCombo)
      {
        SetChanging("SVerticalAlignment");
        return;
      }

      if (obj == foregroundBrush || obj == foregroundBrush.Expression)
      {
        SetChanging("SForeground");
        return;
      }

      if (obj == backgroundBrush || obj == backgroundBrush.Expression)
      {
        SetChanging("SBackground");
        return;
      }

      base.ProcessPropertyChanging(obj, e);
    }

    private DictionaryOfScreenTags GetScreenTags()
    {
      // Without a parent document this returns a new empty dictionary on every call, so changes to
      // the result are not kept.
      return ParentDocument != null ? ParentDocument.ScreenTags : new DictionaryOfScreenTags();
    }
#endif
  }
}
