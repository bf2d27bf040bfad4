/*
 * Lets scripts treat a GTabRuntimeView tab as a window through IGWindow. Indexing, the window
 * commands, position, title, OpenGraphic and caching mostly forward straight to the view. Owner is
 * the one member with its own logic: it searches the view's ancestors for an IGWindow. Writes to
 * Width and Height are ignored, and ShowWindow does nothing. Dispose releases the view and drops
 * the reference, after which Container reports null.
 */
using System.Collections.Generic;
using System.Windows;
using WPFHelpers;

namespace Graphics.Objects.ScriptObjects
{
   public class ScriptGTabWindow : IGWindow
   {
      private GTabRuntimeView view;
      public ScriptGTabWindow(GTabRuntimeView view)
      {
         this.view = view;
      }

      public string this[string sVar]
      {
         get
         {
            return view[sVar];
         }
      }

      public IGWindow Owner
      {
         get
         {
            IGWindow r = null;

            // Try the WPF Window that visually contains the tab item first; the cast gives null
            // when that window is not an IGWindow.
            r = WPFHelper.GetVisualParent<System.Windows.Window>(this.view.TabItem) as IGWindow;

            if (r == null)
            {
               var ds = view.Parent as FrameworkElement;
               // Fall back to climbing the view's logical Parent chain, stopping at the first
               // IGWindow; reaching the root without a match leaves r null.
               while (ds != null)
               {
                  if (ds is IGWindow)
                  {
                     r = ds as IGWindow;
                     break;
                  }

                  ds = ds.Parent as FrameworkElement;
               }
            }

            return r;
         }
      }

      public FrameworkElement Container
      {
         get
         {
            // After Dispose clears the view, this returns null instead of forwarding.
            if (this.view != null)
               return view.Container;
            return null;
         }
      }

      /// <summary>
      /// Does nothing; the view is never asked to show itself.
      /// </summary>
      void IGWindow.ShowWindow()
      {
      }

      void IGWindow.Maximize()
      {
         view.Maximize();
      }
      void IGWindow.Minimize()
      {
         view.Minimize();
      }
      void IGWindow.Restore()
      {
         view.Restore();
      }
      void IGWindow.Close()
      {
         view.Close();
      }
      void IGWindow.Print(string title)
      {
         view.Print(title);
      }
      void IGWindow.PrintTo(string printerName)
      {
         view.PrintTo(printerName);
      }

      double IGWindow.Width
      {
         get => view.Width;
         // Values written through IGWindow are discarded, so the size always comes from the view.
         set { }
      }
      double IGWindow.Height
      {
         get => view.Height;
         set { }
      }

      public double Top
      {
         get { return view.Top; }
         set { view.Top = value; }
      }
      public double Left
      {
         get { return view.Left; }
         set { view.Left = value; }
      }
      public string Title
      {
         get { return view.Title; }
         set { view.Title = value; }
      }

      public void OpenGraphic(string graphic)
      {
         view.OpenGraphic(graphic);
      }
      public void OpenGraphic(string graphic, string tag)
      {
         view.OpenGraphic(graphic, tag);
      }
      public void OpenGraphic(string graphic, Dictionary<string, string> tags)
      {
         view.OpenGraphic(graphic, tags);
      }
      public void OpenGraphic(string graphic, Kernel.Tag.ScriptTagWrapper tag)
      {
         view.OpenGraphic(graphic, tag);
      }
      public void OpenGraphic(string graphic, Dictionary<string, Kernel.Tag.ScriptTagWrapper> tags)
      {
         view.OpenGraphic(graphic, tags);
      }

      public bool KeepOwnerNull
      {
         get { return view.KeepOwnerNull; }
         set { view.KeepOwnerNull = value; }
      }
      public bool IsCached
      {
         get { return view.IsCached; }
      }
      public void Dispose()
      {
         // The null check keeps repeated calls from disposing the view twice, and clearing the
         // field is what makes Container return null afterwards.
         if (view != null)
         {
            view.Dispose();
            view = null;
         }
      }
   }
}
