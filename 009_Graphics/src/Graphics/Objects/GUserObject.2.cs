using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
  /// <summary>
  /// Obiekt u¿ytkownika.
  /// </summary>
  public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
  {
    #region Functions
    /// <summary>
    /// Rejestruje metodę pobierania stylu dla obiektu oraz jego elementów podrzędnych.
    /// </summary>
    /// <param name="obj">Obiekt, dla którego rejestrowana jest metoda.</param>
    private void RegisterStyleHandlers(IGraphicObject obj)
    {
      // Children are registered before the object itself, and nested groups and user objects are
      // walked recursively.
      if (obj != null)
      {
        GGrouping group = obj as GGrouping;
        if (group != null)
        {
          foreach (IGraphicObject item in group.Children)
            RegisterStyleHandlers(item);
        }

        GUserObject userObject = obj as GUserObject;
        if (userObject != null)
        {
          foreach (IGraphicObject item in userObject.Children)
            RegisterStyleHandlers(item);
        }

        obj.RegisterGetObjectStyle(Gobj_GetObjectStyleEvent);
      }
    }

    /// <summary>
    /// Wyrejestrowuje metodę pobierania stylu dla obiektu oraz jego elementów podrzędnych.
    /// </summary>
    /// <param name="obj">Obiekt, dla którego wyrejestrowywana jest metoda.</param>
    private void UnregisterStyleHandlers(IGraphicObject obj)
    {
      if (obj != null)
      {
        GGrouping group = obj as GGrouping;
        if (group != null)
        {
          // Unlike registration, null Children is tolerated here. A GGrouping never falls through
          // to the GUserObject branch.
          if (group.Children != null)
            foreach (IGraphicObject item in group.Children)
              UnregisterStyleHandlers(item);
        }
        else
        {
          GUserObject userObject = obj as GUserObject;
          if (userObject != null && userObject.Children != null)
          {
            foreach (IGraphicObject item in userObject.Children)
              UnregisterStyleHandlers(item);
          }
        }

        obj.UnregisterGetObjectStyle(Gobj_GetObjectStyleEvent);
      }
    }
    #endregion
    #region IEventHandler 
    /// <summary>
    /// Metoda wywo³ywana przez wszystkie wewnêtrzne elementy.
    /// </summary>
    /// <param name="styleName">Nazwa stylu</param>
    /// <returns>Styl o podanej nazwie</returns>
    public Style Gobj_GetObjectStyleEvent(string styleName)
    {
      return GetObjectStyle(styleName);
    }

    #endregion
    /// <summary>
    /// Ustawia rozmiary kontrolki
    /// </summary>
    public void SetCanvasSize()
    {
      // The canvas takes the extent from GetSize(false), while the hosting ContentControl below
      // takes Size, so the two can differ.
      var T = GetSize(false);
      canvas.Height = T._Height;
      canvas.Width = T._Width;

      ContentControl content = canvas.Parent as ContentControl;
      if (content != null)
      {
        content.Width = Size._Width;
        content.Height = Size._Height;
      }
    }
    /// <summary>
    /// Pobiera obiek, który zwraca grafikê jako zawarto¶æ np. okna.
    /// </summary>
    /// <returns>Obiek FrameworkElement z grafik±</returns>
    public FrameworkElement GetCanvasObject()
    {
      if (canvas != null)
      {
        // Sizes are refreshed on every call, so the returned canvas matches the current GetSize
        // result.
        SetCanvasSize();
        return canvas;
      }
      else
        return null;
    }

    /// <summary>
    /// Pobiera wektor przesuniêcia dla elementów tablicy
    /// </summary>
    /// <param name="items">Tablica elementów do przesuniêcia</param>
    /// <returns>przesuniêcie</returns>
    public static (double leftOffset, double topOffset) GetItemsLocationOffsets(ReadOnlyCollection<IGraphicObject> items)
    {
      if (items.Count == 0)
        return (0, 0);

      if (items.Count == 1)
      {
        double dleftOffset = items[0].Location._Left;
        double dtopOffset = items[0].Location._Top;
        // Offsets are rounded to two decimals, so 10.4567 becomes 10.46.
        return (Math.Round(dleftOffset, 2), Math.Round(dtopOffset, 2));
      }

      double leftOffset = double.MaxValue;
      double topOffset = double.MaxValue;

      // Bounds come from GetItemBounds here, but the single-item case above uses Location
      // directly. GViewElement items never affect the minimum.
      for (int i = 0; i < items.Count; i++)
      {
        IGraphicObject item = items[i];
        if (item is not GViewElement)
        {
          var res = GetRotatedBoundingBox(item);
          double left = res.Item1;
          double top = res.Item2;

          leftOffset = Math.Min(leftOffset, left);
          topOffset = Math.Min(topOffset, top);
        }
      }

      return (Math.Round(leftOffset, 2), Math.Round(topOffset, 2));
    }
    /// <summary>
    /// Pobiera wektor przesuniêcia dla elementów tablicy
    /// </summary>
    /// <param name="items">Tablica elementów do przesuniêcia</param>
    /// <returns>przesuniêcie</returns>
    public static (double leftOffset, double topOffset, double rightLocation, double bottomLocation) GetItemsSizeLocationsOffsets(ReadOnlyCollection<IGraphicObject> items)
    {
      if (items.Count == 0)
        return (0, 0, 0, 0);

      if (items.Count == 1)
      {
        double dleftOffset = items[0].Location._Left;
        double dtopOffset = items[0].Location._Top;
        double drightLocation = dleftOffset + items[0].Size._Width;
        double dbottomLocation = dtopOffset + items[0].Size._Height;
        return ((Math.Round(dleftOffset, 2), Math.Round(dtopOffset, 2), Math.Round(drightLocation, 2), Math.Round(dbottomLocation, 2)));
      }

      double leftOffset = double.MaxValue;
      double topOffset = double.MaxValue;
      double rightLocation = double.MinValue;
      double bottomLocation = double.MinValue;

      // Right and bottom are far edges, Left plus Width: Left 10 and Width 30 give 40.
      for (int i = 0; i < items.Count; i++)
      {
        IGraphicObject item = items[i];
        if (item is not GViewElement)
        {
          leftOffset = Math.Min(leftOffset, item.Location._Left);
          topOffset = Math.Min(topOffset, item.Location._Top);
          rightLocation = Math.Max(rightLocation, item.Location._Left + item.Size._Width);
          bottomLocation = Math.Max(bottomLocation, item.Location._Top + item.Size._Height);
        }
      }

      return ((Math.Round(leftOffset, 2), Math.Round(topOffset, 2), Math.Round(rightLocation, 2), Math.Round(bottomLocation, 2)));
    }
    /// <summary>
    /// Pobiera wspó³czynnik skalowania wielko¶ci obiektu oraz przesuniêcie obiektu
    /// </summary>
    /// <param name="leftMod">Przesunięcie w poziomie.</param>
    /// <param name="topMod">Przesunięcie w pionie.</param>
    /// <param name="widthScale">Współczynnik skalowania szerokości.</param>
    /// <param name="heightScale">Współczynnik skalowania wysokości.</param>
    public void GetSizeLocationOffsets(ref double? leftMod, ref double? topMod, ref double widthScale, ref double heightScale)
    {
      // Returning early leaves every ref argument as the caller passed it, so the caller's
      // defaults stand.
      if (TemplateDocument == null)
        return;

      if (IncludeBackground)
        return;

      var itemsRect = GetItemsLocationOffsets(TemplateDocument.Items);
      leftMod = itemsRect.leftOffset;
      topMod = itemsRect.topOffset;

      GSize newMaxSize = GetSize(false);

      // At index 2 Size is set to the content size, so the check below finds no smaller side and
      // the scales stay unchanged.
      if (stretchCombo.SelectedIndex == 2)
      {
        Size._Width = newMaxSize._Width;
        Size._Height = newMaxSize._Height;
      }

      // jak rozmiary s± takie same to brak wspó³czynnika
      if (Size._Width < newMaxSize._Width || Size._Height < newMaxSize._Height)
      {
        widthScale = Size._Width / newMaxSize._Width;
        heightScale = Size._Height / newMaxSize._Height;
      }
    }
    /// <summary>
    /// Dodaje element do obiektu użytkownika i umieszcza go na kanwie.
    /// </summary>
    /// <param name="obj">Element do dodania.</param>
    /// <param name="leftMod">Przesunięcie w poziomie.</param>
    /// <param name="topMod">Przesunięcie w pionie.</param>
    private void AddChildObject(IGraphicObject obj, double? leftMod, double? topMod, double widthDifference, double heightDifference)
    {
      leftMod = Math.Round(leftMod ?? 0.0, 2);
      topMod = Math.Round(topMod ?? 0.0, 2);

      AbstractGObjectWithAction awa = obj as AbstractGObjectWithAction;
      if (awa != null)
        awa.HasParentWithLogic = hasCode();

      // Handlers are registered before the Component check, so an object without a component still
      // gets them but is not placed on the canvas.
      RegisterStyleHandlers(obj);
      if (obj?.Component != null)
      {
        GSymbol gSymbol = obj as GSymbol;
        if (gSymbol != null)
        {
          // Nested symbols always start at stretch index 0, whatever the template stored.
          gSymbol.Stretch.SelectedIndex = 0;
        }
        // The location is shifted before the component enters the canvas, so it is first placed at
        // the shifted position.
        UpdateLocation(obj, leftMod, topMod, widthDifference, heightDifference);
        canvas.Children.Add(obj.Component);
        childItems.Add(obj);
      }
    }
    /// <summary>
    /// Aktualizuje po³o¿enia elementu.
    /// </summary>
    /// <param name="obj">Element do zmiany.</param>
    /// <param name="leftOffset">Wspó³czynnik przesuniêcia dla dokumentu.</param>
    /// <param name="topOffset">Wspó³czynnik przesuniêcia dla dokumentu.</param>
    public static void UpdateObjectLocation(IGraphicObject obj, double leftOffset, double topOffset)
    {
      // A zero offset is a no-op, so points are neither recalculated nor stored as initial.
      if (leftOffset == 0 && topOffset == 0)
        return;

      if (obj is AbstractGObjectWithPoints gop)
      {
        foreach (GPosition p in gop.Points)
        {
          // Points move with Location. With an offset of 100, a point at X 120 ends at 20.
          p._X -= leftOffset;
          p._Y -= topOffset;
        }

        if (obj is not GLine)
          gop.RecalculatePoints();

        // Runs after the shift, so the shifted points become the new initial points.
        gop.UpdateInitialPoints();
      }

      obj.Location._Left -= leftOffset;
      obj.Location._Top -= topOffset;
    }

    /// <summary>
    /// Aktualizuje po³o¿enie elementu.
    /// </summary>
    /// <param name="obj">Element do zmiany.</param>
    public void UpdateLocation(IGraphicObject obj, double? leftMod, double? topMod, double widthDifference, double heightDifference)
    {
      if (IncludeBackground == false)
      {
        UpdateObjectLocation(obj, leftMod ?? 0.0, topMod ?? 0.0);
      }
    }
  }
}
