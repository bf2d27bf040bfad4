/*
 * Routes property-change notifications from the list box's child objects to the matching reaction.
 * Most senders only mark a named property as changed through SetChanged. Selection expressions are
 * applied at runtime, either at once when the WPF ListBox is loaded or deferred until open. Colour
 * changes are written onto the inner ListBox, the first child of a Grid. Anything unmatched goes
 * to base.ProcessPropertyChanged, and GetPreviewObject hands out that same inner ListBox.
 */
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
  internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
  {
    /// <summary>
    /// The checks are ordered and each matching branch returns, so the first matching sender
    /// decides the reaction. Only senders that match nothing, or fall out of the _gtItems switch,
    /// reach the base handler.
    /// </summary>
    private void ExecuteProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
      if (_component == null)
      {
        return;
      }
      // These two property names are ignored whatever the sender is.
      if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
      {
        return;
      }
      if (obj == null)
      {
        return;
      }

      if (obj == _items)
      {
        SetChanged("CBItems");
        return;
      }

      if (obj == _selectionChanged)
      {
        if (!_selectionChanged.IsCompiling)
        {
          SetChanged(SelectionChangedSuffix);
        }
        return;
      }

      if (obj == _esign)
      {
        SetChanged("Esign");
        return;
      }

      // At runtime the new index is applied to the control. At design time it is only marked as
      // changed.
      if (obj == m_exprSelectedIndex)
      {
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
          if (m_oListBox.IsLoaded)
          {
            ProcessSelectedIndexChanged();
          }
          else
          {
            // The ListBox is not loaded yet, so the work is queued under the
            // PROCESS_SELECTED_INDEX key and runs when the control opens.
            AddOnOpenActionToExecute(PROCESS_SELECTED_INDEX, new Action(() => ProcessSelectedIndexChanged()));
          }
        }
        else
        {
          SetChanged("SelectedIndex");
        }
        return;
      }

      // Changes to AcceptReservedWords or IsEnabled on the selected-text expression are not
      // treated as a selection change. They drop through to the remaining checks.
      if (obj == m_exprSelectedText && e.PropertyName != "AcceptReservedWords" && e.PropertyName != "IsEnabled")
      {
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
          if (m_oListBox.IsLoaded)
          {
            ProcessSelectedTextChanged();
          }
          else
          {
            AddOnOpenActionToExecute(PROCESS_SELECTED_TEXT, new Action(() => ProcessSelectedTextChanged()));
          }
        }
        else
        {
          SetChanged("SelectedText");
        }
        return;
      }

      if (obj == _cornerRadius)
      {
        if (m_oListBox != null)
        {
          UpdateListBoxStyle();
        }
        SetChanged("CornerRadius");
        return;
      }

      // Each colour branch finds the ListBox as the first child of a Grid. ContentControlComponent
      // is used when it is set, otherwise Component.
      if (obj == _foreground)
      {
        if (ContentControlComponent != null)
        {
          ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = _foreground.SelectedBrush;
        }
        else
        {
          ((ListBox)((Grid)Component).Children[0]).Foreground = _foreground.SelectedBrush;
        }
        SetChanged("Foreground");
        return;
      }

      if (obj == _foreground.Expression)
      {
        // The brush is applied and DynamicChanged is set only when the expression is dynamic and
        // converts to a non-null brush. SetChanged still runs in every case.
        if (_foreground.IsDynamic)
        {
          Brush brush = _foreground.ConvertToBrush(true);
          if (brush != null)
          {
            if (ContentControlComponent != null)
            {
              ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = brush;
            }
            else
            {
              ((ListBox)((Grid)Component).Children[0]).Foreground = brush;
            }
            _foreground.DynamicChanged = true;
          }
        }
        SetChanged("Foreground.Expression");
        return;
      }

      if (obj == _background)
      {
        if (ContentControlComponent != null)
        {
          UpdateListBoxBackground((ListBox)((Grid)ContentControlComponent).Children[0], _background.SelectedBrush);
          // After the background is set, a further action is queued on the dispatcher without
          // waiting. The null-conditional call skips this when there is no dispatcher.
          DispatcherObject?.InvokeAsync(re);
        }
        else
        {
          UpdateListBoxBackground((ListBox)((Grid)Component).Children[0], _background.SelectedBrush);
          DispatcherObject?.InvokeAsync(rf);
        }
        SetChanged("Background");
        return;
      }

      if (obj == _background.Expression)
      {
        if (_background.IsDynamic)
        {
          Brush brush2 = _background.ConvertToBrush(true);
          if (brush2 != null)
          {
            if (ContentControlComponent != null)
            {
              UpdateListBoxBackground((ListBox)((Grid)ContentControlComponent).Children[0], brush2);
              DispatcherObject?.InvokeAsync(rg);
            }
            else
            {
              UpdateListBoxBackground((ListBox)((Grid)Component).Children[0], brush2);
              DispatcherObject?.InvokeAsync(rh);
            }
            _background.DynamicChanged = true;
          }
        }
        SetChanged("Background.Expression");
        return;
      }

      if (obj == _highlightItem)
      {
        SetChanged("HighlightItem");
        return;
      }

      if (obj == _highlightItem.Expression)
      {
        if (_highlightItem.IsDynamic)
        {
          // A dynamic highlight expression rebuilds the list box style instead of setting a brush
          // directly.
          UpdateListBoxStyle();
          _highlightItem.DynamicChanged = true;
        }
        SetChanged("HighlightItem.Expression");
        return;
      }

      // A GText that is one of the _items entries is swallowed here and never reaches the base
      // handler.
      GText item = obj as GText;
      if (item != null && _items.Contains(item))
      {
        return;
      }

      if (obj == _gtItems)
      {
        // Only these property names mark ItemsList and refresh the item text expression. Any other
        // change on _gtItems falls through.
        switch (e.PropertyName)
        {
          case "Font":
          case "Items":
          case "Font.Bold":
          case "Font.Size":
          case "Font.Family":
          case "Font.Italic":
          case "SelectedIndexVertical":
          case "SelectedIndexHorizontal":
            SetChanged("ItemsList");
            _gtItems.UpdateTextExpression();
            return;
        }
      }

      if (obj == _numberOfDecimals)
      {
        SetChanged("NumberOfDecimals");
        return;
      }

      base.ProcessPropertyChanged(obj, e);
    }

    public ListBox GetPreviewObject()
    {
      _ = Component;
      // The as-cast returns null when the first child is not a ListBox, but the Grid cast throws
      // if the container is not a Grid.
      return ((Grid)(ContentControlComponent != null ? ContentControlComponent : Component)).Children[0] as ListBox;
    }
  }
}
