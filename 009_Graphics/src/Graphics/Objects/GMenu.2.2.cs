/*
 * Builds and styles the WPF menu that this object shows. LoadContainer and CleanContainer attach
 * and detach the menu as the Container of the brush expressions, and LoadContainer also does so
 * for the tree item logic. LoadComponentData revalidates tree logic, applies font and brushes,
 * and, when subscribed, rebuilds the menu from the configured tree through FromGTree. FromGTree
 * either passes a built TreeView to SyncMenu, or clears the menu and, when not subscribed, adds a
 * sample item through AddMenu.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Drawing;
using System.Windows.Media;
using System.Threading;

namespace Graphics.Objects
{
  public partial class GMenu : AbstractObjectWithItems, ICloneable
  {
    #region ReSize

    /// <summary>
    /// Does nothing without m_oMenu. When Format.Size is positive, the header is measured with a
    /// GDI+ font on a 1x1 bitmap, and the size only ever raises the running maxima layoutPass and
    /// maxItemHeight. For example, a header 57.3 wide against a layoutPass of 40 sets layoutPass to
    /// 57.
    /// </summary>
    public void AddMenu(string s, Style? style = null)
    {
      if (m_oMenu == null)
        return;

      MenuItemSV item = new();

      item.Header = s;

      if (Format.Size > 0)
      {
        var fnt = new Font(Format.Family, float.Parse(Format.Size.ToString()), System.Drawing.GraphicsUnit.Point);
        item.Height = fnt.Height;

        var graph = System.Drawing.Graphics.FromImage(
          new System.Drawing.Bitmap(1, 1));

        System.Drawing.SizeF size = graph.MeasureString(item.Header.ToString(), fnt);
        item.Width = size.Width;

        if (item.Width > layoutPass)
          layoutPass = Convert.ToInt32(item.Width);

        if (item.Height > maxItemHeight)
          maxItemHeight = Convert.ToInt32(item.Height);

        graph.Dispose();
        graph = null;
        fnt.Dispose();
        fnt = null;
      }

      if (style != null)
        item.Style = style;

      m_oMenu.Items.Add(item);

    }

    #endregion

    public override void LoadContainer()
    {
      // On the thread named "SaveHTMLThread" nothing is attached, so the containers keep their
      // previous values.
      if (Thread.CurrentThread.Name == "SaveHTMLThread")
        return;

      base.LoadContainer();

      backgroundBrush.Expression.Container = this;
      foregroundBrush.Expression.Container = this;
      pressedBrush.Expression.Container = this;

      foreach (GTreeItem i in MenuConfig.AllGTreeItems)
        i.Logic.Container = this;
    }

    public override void CleanContainer()
    {
      // While the application is being validated, the containers stay attached.
      if (LogicalCompiler.ValidatingApplication)
        return;

      base.CleanContainer();

      backgroundBrush.Expression.Container = null;
      foregroundBrush.Expression.Container = null;
      pressedBrush.Expression.Container = null;
    }

    protected override void LoadComponentData()
    {
      // Stops before any base loading if CheckViability fails.
      if (!CheckViability())
        return;

      base.LoadComponentData();

      VerifyTreeViewItems();

      m_oMenu.FontFamily = (font.GetFontFamily());
      font.Load(m_oMenu);

      // A background is applied only when the brush was not changed dynamically. When subscribed,
      // the menu is made transparent and the scroll viewer takes the brush. Otherwise the menu
      // takes it, but only outside runtime, so at runtime an unsubscribed menu keeps its
      // background.
      if (!backgroundBrush.DynamicChanged)
      {
        if (IsSubscribed)
        {
          m_oMenu.Background = (System.Windows.Media.Brushes.Transparent);
          scrollViewer.Background = (backgroundBrush.SelectedBrush);
          DispatcherObject?.InvokeAsync(RenderScrollerGifLoop);
        }
        else if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
          m_oMenu.Background = (backgroundBrush.SelectedBrush);
          DispatcherObject?.InvokeAsync(RenderMenuGifLoop);
        }
      }

      if (!foregroundBrush.DynamicChanged)
        m_oMenu.Foreground = (foregroundBrush.SelectedBrush);

      if (IsSubscribed)
        FromGTree(menuConfig.TreeViewItems);

      PaintHeader();

      Background.UpdateImageSource();
      Foreground.UpdateImageSource();
      PressedBrush.UpdateImageSource();
    }

    public void VerifyTreeViewItems()
    {
      // Only items with non-null logic that reports HasError get this container and are
      // revalidated.
      foreach (var item in menuConfig.AllGTreeItems)
      {
        if (item.Logic == null)
          continue;

        if (item.Logic.HasError)
        {
          item.Logic.Container = this;
          item.Logic.ValidateCodeByEvent();
        }
      }
    }

    /// <summary>
    /// The root and its direct children are built here, and deeper levels are built by
    /// BuildTreeItems. A root with no children clears the existing items instead of calling
    /// SyncMenu.
    /// </summary>
    public void FromGTree(GTreeItem gti)
    {
      TreeView tv = new TreeView();

      TreeViewItem ti = new TreeViewItem();

      // The header is translated only when language support is on and the value is non-null;
      // otherwise the raw value is used.
      if (LanguageHelper.IsLanguageEnabled && gti.Value != null)
        ti.Header = LanguageHelper.GetLanguageValue(gti.Value.ToString());
      else
        ti.Header = gti.Value;

      // Tag keeps the source GTreeItem on each tree node.
      ti.Tag = gti;

      tv.Items.Add(ti);

      gti.Logic.Container = this;

      if (gti.Items.Count != 0)
      {
        foreach (GTreeItem gti2 in gti.Items)
        {
          gti2.Logic.Container = this;

          TreeViewItem ti2 = new TreeViewItem();

          if (LanguageHelper.IsLanguageEnabled && gti2.Value != null)
            ti2.Header = LanguageHelper.GetLanguageValue(gti2.Value.ToString());
          else
            ti2.Header = gti2.Value;

          ti2.Tag = gti2;

          ti.Items.Add(ti2);

          if (gti2.Items.Count > 0)
            BuildTreeItems(gti2, ti2);
        }

        SyncMenu(tv);
        return;
      }

      if (m_oMenu != null)
      {
        if (m_oMenu.Items.Count > 0)
        {
          m_oMenu.Items.Clear();
        }
      }

      if (IsSubscribed)
      {
        return;
      }

      AddMenu(StringTable.GMenu_SampleMenuItemTile, BuildMenuItemStyle());
    }
  }
}
