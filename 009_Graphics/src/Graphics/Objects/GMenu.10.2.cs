using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ConfigSuite.AttributeHelper;

using Graphics.Objects.Properties;

using AlarmsEditor;

namespace Graphics.Objects
{
  public partial class GMenu : AbstractObjectWithItems, ICloneable
  {
#if false // repeat of GMenu.11.cs
    public enum MenuLineStyle
    {
      Solid,
      Dashed,
      Dotted
    }

    /// <summary>
    /// Safe to call more than once: after the first call the disposed flag makes later calls return
    /// at once, so resources are never released twice.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposed)
      {
        return;
      }

      if (disposing)
      {
        // Each styling resource is detached from both change handlers before disposal, so a late
        // notification cannot reach this object while it is being torn down.
        if (backgroundBrush != null)
        {
          backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
          backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
          // The brush's expression holds its own handler registrations, so it is detached and
          // disposed before the brush that owns it.
          if (backgroundBrush.Expression != null)
          {
            backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            backgroundBrush.Expression.Dispose();
            backgroundBrush.Expression = null;
          }
          backgroundBrush.Dispose();
          backgroundBrush = null;
        }

        if (foregroundBrush != null)
        {
          foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
          foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
          if (foregroundBrush.Expression != null)
          {
            foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            foregroundBrush.Expression.Dispose();
            foregroundBrush.Expression = null;
          }
          foregroundBrush.Dispose();
          foregroundBrush = null;
        }

        if (m_oPressedBrush != null)
        {
          m_oPressedBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
          m_oPressedBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
          if (m_oPressedBrush.Expression != null)
          {
            m_oPressedBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            m_oPressedBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            m_oPressedBrush.Expression.Dispose();
            m_oPressedBrush.Expression = null;
          }
          m_oPressedBrush.Dispose();
          m_oPressedBrush = null;
        }

        if (menuConfig != null)
        {
          menuConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
          menuConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
          menuConfig.Dispose();
          menuConfig = null;
        }

        if (font != null)
        {
          font.UnregisterOnPropertyChanged(ProcessPropertyChanged);
          font.UnregisterOnPropertyChanging(ProcessPropertyChanging);
          font.Dispose();
          font = null;
        }

        if (m_oMenu != null)
        {
          // Menu items belong to the dispatcher's thread, so clearing them is queued there while
          // that thread is running; otherwise only the reference is dropped and the items are left
          // as they are.
          if (m_oMenu.Dispatcher.Thread.IsAlive && m_oMenu.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
          {
            m_oMenu.Dispatcher.BeginInvoke(new Action(RebuildMenuItems));
          }
          else
          {
            m_oMenu = null;
          }
        }

        if (scrollViewer != null)
        {
          scrollViewer = null;
        }
      }

      // The base class is disposed after this class's resources, and the flag is set only once the
      // base call returns.
      base.Dispose(disposing);
      disposed = true;
    }
#endif

    private void RenderScrollerGifLoop()
    {
      // These six methods differ only in their target: the scroll viewer variants draw onto
      // scrollViewer and the menu variants onto m_oMenu. Each assumes backgroundBrush is not null,
      // so none may run after disposal.
      backgroundBrush.CreateGifBackground(scrollViewer);
    }

    private void RenderMenuGifLoop()
    {
      backgroundBrush.CreateGifBackground(m_oMenu);
    }

    private void RenderScrollerGifWhileActive()
    {
      backgroundBrush.CreateGifBackground(scrollViewer);
    }

    private void RenderMenuGifWhileActive()
    {
      backgroundBrush.CreateGifBackground(m_oMenu);
    }

    private void RenderScrollerGifWhileVisible()
    {
      backgroundBrush.CreateGifBackground(scrollViewer);
    }

    private void RenderMenuGifWhileVisible()
    {
      backgroundBrush.CreateGifBackground(m_oMenu);
    }

    #region Private methods
#if false // repeat of GMenu.11.cs
    private bool IsThisObject(IGraphicObject o)
    {
      return (o == this);
    }
#endif

    private void RebuildMenuItems()
    {
      if (m_oMenu != null)
      {
        // Click handlers are removed before the items are cleared, so a cleared item no longer
        // holds a reference back to this object.
        foreach (MenuItem item in m_oMenu.Items)
        {
          item.Click -= OnMenuItemClicked;
        }

        m_oMenu.Items.Clear();
        m_oMenu = null;
      }
    }
    #endregion Private methods
  }
}
