/*
 * Routes property-change notifications from the list box's sub-objects to a matching reaction.
 * Each recognised source either marks a named property as changed, or restyles or recolours the
 * inner WPF ListBox first. At runtime, a new selected index or text is applied at once or deferred
 * until the control has loaded. Sources that match no branch go to the base class handler.
 */
using ConfigSuite;
using ConfigSuite.BasicExpression;
using ConfigSuite.Cloning;
using ConfigSuite.Core.Config;
using ConfigSuite.Core.Debugging;
using ConfigSuite.Core.Documenting;
using ConfigSuite.Licence;
using ConfigSuite.Serializer;
using DynamicExpresso;
using Graphics.Images;
using Graphics.Objects.Properties;
using Graphics.Tools;
using Kernel;
using Kernel.Configuration;
using Kernel.Data.GTag;
using Kernel.FactoryTypes.Managed;
using Kernel.FactoryTypes.Primitives;
using Kernel.Path;
using Kernel.Tag;
using Kernel.User;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
  internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
  {
    #region Events

    /// <summary>
    /// Propagating the Property 
    /// changes to other subelements
    /// </summary>
    private void ExecuteProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Before the visual component exists there is nothing to update, so earlier notifications
      // are dropped.
      if (_component is null)
        return;
      // These two property names are ignored for every source, so they reach neither SetChanged
      // nor the base handler.
      if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
        return;
      if (obj is null)
        return;

      if (obj == _items)
      {
        SetChanged("CBItems");
      }
      else if (obj == _selectionChanged)
      {
        // Notifications raised while the selection-changed expression is compiling do not mark the
        // object as changed.
        if (!_selectionChanged.IsCompiling)
          SetChanged(SelectionChangedSuffix);
      }
      else if (obj == _esign)
      {
        SetChanged("Esign");
      }
      else if (obj == m_exprSelectedIndex)
      {
        // At runtime the new index is applied to the control, while in the editor it only marks
        // SelectedIndex as changed.
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
          if (m_oListBox.IsLoaded)
            ProcessSelectedIndexChanged();
          else
          {
            // If the ListBox has not loaded yet, the update is queued under PROCESS_SELECTED_INDEX
            // and runs when the object opens.
            AddOnOpenActionToExecute(PROCESS_SELECTED_INDEX, () =>
            {
              ProcessSelectedIndexChanged();
            });
          }
        }
        else
          SetChanged("SelectedIndex");
      }
      else if (obj == m_exprSelectedText && e.PropertyName != "AcceptReservedWords" && e.PropertyName != "IsEnabled")
      {
        // AcceptReservedWords and IsEnabled changes on this expression skip this branch and
        // continue down the chain. Other changes are handled like the selected index, with
        // deferred work queued under PROCESS_SELECTED_TEXT.
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
          if (m_oListBox.IsLoaded)
            ProcessSelectedTextChanged();
          else
          {
            AddOnOpenActionToExecute(PROCESS_SELECTED_TEXT, () =>
            {
              ProcessSelectedTextChanged();
            });
          }
        }
        else
          SetChanged("SelectedText");
      }
      else if (obj == _cornerRadius)
      {
        if (m_oListBox is not null)
          UpdateListBoxStyle();
        SetChanged("CornerRadius");
      }
      else if (obj == _foreground)
      {
        // The ListBox is the first child of a Grid, which is ContentControlComponent when it is
        // set and Component otherwise.
        if (ContentControlComponent is not null)
          ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = _foreground.SelectedBrush;
        else
          ((ListBox)((Grid)Component).Children[0]).Foreground = _foreground.SelectedBrush;
        SetChanged("Foreground");
      }
      else if (obj == _foreground.Expression)
      {
        if (_foreground.IsDynamic)
        {
          // When the brush comes back null, the foreground and DynamicChanged are left as they
          // are, yet the change is still reported below.
          var brush = _foreground.ConvertToBrush(true);
          if (brush is not null)
          {
            if (ContentControlComponent is not null)
              ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = brush;
            else
              ((ListBox)((Grid)Component).Children[0]).Foreground = brush;
            _foreground.DynamicChanged = true;
          }
        }
        SetChanged("Foreground.Expression");
      }
      else if (obj == _background)
      {
        if (ContentControlComponent is not null)
        {
          UpdateListBoxBackground((ListBox)((Grid)ContentControlComponent).Children[0], _background.SelectedBrush);
          // The follow-up is posted to the dispatcher so it runs after the background assignment,
          // using a separate callback for each host.
          DispatcherObject?.InvokeAsync(new Action(AfterContentBackgroundUpdate));
        }
        else
        {
          UpdateListBoxBackground((ListBox)((Grid)Component).Children[0], _background.SelectedBrush);
          DispatcherObject?.InvokeAsync(new Action(AfterComponentBackgroundUpdate));
        }
        SetChanged("Background");
      }
      else if (obj == _background.Expression)
      {
        if (_background.IsDynamic)
        {
          var brush = _background.ConvertToBrush(true);
          if (brush is not null)
          {
            if (ContentControlComponent is not null)
            {
              // Same flow as the static background, but it uses the dynamic-update callbacks and
              // flags DynamicChanged only when a brush was produced.
              UpdateListBoxBackground((ListBox)((Grid)ContentControlComponent).Children[0], brush);
              DispatcherObject?.InvokeAsync(new Action(AfterContentDynamicBackgroundUpdate));
            }
            else
            {
              UpdateListBoxBackground((ListBox)((Grid)Component).Children[0], brush);
              DispatcherObject?.InvokeAsync(new Action(AfterComponentDynamicBackgroundUpdate));
            }
            _background.DynamicChanged = true;
          }
        }
        SetChanged("Background.Expression");
      }
      else if (obj == _highlightItem)
      {
        SetChanged("HighlightItem");
      }
      else if (obj == _highlightItem.Expression)
      {
        if (_highlightItem.IsDynamic)
        {
          // A dynamic highlight affects the item style, so the style is rebuilt rather than a
          // brush being set.
          UpdateListBoxStyle();
          _highlightItem.DynamicChanged = true;
        }
        SetChanged("HighlightItem.Expression");
      }
      else if (obj is GText text && _items.Contains(text))
      {
        // Changes inside an item text are swallowed here and do not reach the base handler.
        return;
      }
      else if (obj == _gtItems && e.PropertyName is "Font" or "Items" or "Font.Bold" or "Font.Size"
        or "Font.Family" or "Font.Italic" or "SelectedIndexVertical" or "SelectedIndexHorizontal")
      {
        // Only font, item and selection-index changes rebuild the text expression, and other
        // _gtItems properties fall through to the base handler.
        SetChanged("ItemsList");
        _gtItems.UpdateTextExpression();
      }
      else if (obj == _numberOfDecimals)
      {
        SetChanged("NumberOfDecimals");
      }
      else
      {
        // Anything not matched above, including owner-level properties, is handled by the base
        // class.
        base.ProcessPropertyChanged(obj, e);
      }
    }

    #endregion Events
  }
}
