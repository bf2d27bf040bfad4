/*
 * Exposes a GGroupScreen to scripts as an IGroupScreen, giving its current screen, its size and
 * the wrapped object. Width and Height reads return the stored size, or 0 if reading throws.
 * Writes run on the component's dispatcher and swallow any exception. When the size is bound to a
 * logical expression, the new value is written into the expression text, and the window hosted in
 * the scroll viewer is only grown, never shrunk; otherwise the plain size field is set.
 */
using Graphics.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.ScriptObjects
{
  public class ScriptGroupScreen : ScriptAbstracGObject, IGroupScreen
  {
    private GGroupScreen _GGroupScreen;

    public ScriptGroupScreen(GGroupScreen gObject) : base(gObject)
    {
      _GGroupScreen = gObject;
    }

    public string GetCurrentScreen()
    {
      return _GGroupScreen.GetCurrentScreen();
    }

    public double Width
    {
      get
      {
        try
        {
          return _GGroupScreen.Size._Width;
        }
        catch (Exception)
        {
          return 0;
        }
      }
      set
      {
        // Invoke runs synchronously on the UI thread that owns ContentControl and the hosted
        // window.
        _GGroupScreen.Component.Dispatcher.Invoke(() =>
        {
          try
          {
            if (null != _GGroupScreen.ContentControl)
            {
              var sv = _GGroupScreen.ContentControl.Content as ScrollViewer;
              var content = sv?.Content as IGWindow;
              if (null != content)
              {
                // Example: with an expression-bound width and a hosted window 600 wide, setting
                // 800 makes the expression "800" and widens the window to 800, while setting 500
                // leaves the window at 600.
                if (_GGroupScreen.Size._WidthTag.LogicalExpr is null)
                  _GGroupScreen.Size._Width = value;
                else
                {
                  _GGroupScreen.Size._WidthTag.Expression = value.ToString();

                  if (value > content.Width)
                  {
                    content.Width = value;
                  }
                }
                return;
              }
            }
            // Reached when there is no ContentControl or the scroll viewer holds no IGWindow.
            _GGroupScreen.Size._Width = value;
          }
          catch (Exception)
          {
          }
        });
      }
    }

    public double Height
    {
      get
      {
        try
        {
          return _GGroupScreen.Size._Height;
        }
        catch (Exception)
        {
          return 0;
        }
      }
      set
      {
        _GGroupScreen.Component.Dispatcher.Invoke(() =>
        {
          try
          {
            if (null != _GGroupScreen.ContentControl)
            {
              // Unlike Width, an expression-bound height returns here even with no hosted window,
              // so _Height is left unchanged.
              if (null != _GGroupScreen.Size._HeightTag.LogicalExpr)
              {
                _GGroupScreen.Size._HeightTag.Expression = value.ToString();

                var sv = _GGroupScreen.ContentControl.Content as ScrollViewer;
                var content = sv?.Content as IGWindow;
                if (null != content)
                {
                  if (value > content.Height)
                  {
                    content.Height = value;
                  }
                }
                return;
              }
            }
            // Reached when there is no ContentControl or the height has no logical expression.
            _GGroupScreen.Size._Height = value;

          }
          catch (Exception)
          {
          }
        });
      }
    }

    public GGroupScreen Screen
    {
      get
      {
        return _GGroupScreen;
      }
    }
  }
}
