/*
 * Exposes a GTabRuntimeView to scripts through the IGWindow interface. Most members hand their
 * call or value straight to the wrapped view, including printing, opening graphics, position,
 * title and window state. Owner is the exception: it searches the view's element tree for an
 * enclosing IGWindow. Dispose disposes the view and clears the reference, after which Container
 * returns null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Ink;
using System.ComponentModel;
using Graphics.BaseObjects.Elements;
using ConfigSuite.Core;
using System.Windows.Media.Animation;
using WPFHelpers;
using Kernel.Tag;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGTabWindow : IGWindow
    {
        private GTabRuntimeView TabView;

        public ScriptGTabWindow(GTabRuntimeView view)
        {
            TabView = view;
        }

        public string this[string sVar]
        {
            get { return TabView[sVar]; }
        }
        public IGWindow Owner
        {
            get
            {
                IGWindow owner = null;
                FrameworkElement el = null;
                // First try the nearest Window above the tab item in the visual tree. It is used
                // only if that Window also implements IGWindow.
                owner = WPFHelper.GetVisualParent<Window>(TabView.TabItem) as IGWindow;

                // When the visual lookup fails, start from the view's logical Parent and check it
                // and each ancestor in turn.
                if (owner == null)
                {
                    el = TabView.Parent as FrameworkElement;
                }
                // The walk ends at the first ancestor that implements IGWindow, or when a Parent
                // is null or is not a FrameworkElement. In that case Owner returns null.
                while (el != null)
                {
                    owner = el as IGWindow;

                    if (owner != null)
                    {
                        break;
                    }
                    el = el.Parent as FrameworkElement;
                }

                return owner;
            }
        }
        public FrameworkElement Container
        {
            get
            {

                // TabView is null once Dispose has run, so this returns null instead of reaching
                // into a released view.
                if (TabView == null)
                    return null;
                return TabView.Container;
            }
        }
        void IGWindow.ShowWindow()
        {
            
        }

        void IGWindow.Maximize()
        {
            TabView.Maximize();
        }
        void IGWindow.Minimize()
        {
            TabView.Minimize();
        }
        void IGWindow.Restore()
        {
            TabView.Restore();
        }
        void IGWindow.Close()
        {
            TabView.Close();
        }
        void IGWindow.Print(string title)
        {
            TabView.Print(title);
        }

        void IGWindow.PrintTo(string printerName)
        {
            TabView.PrintTo(printerName);
        }
        /// <summary>
        /// Width and Height only report the view's size. Setting them through IGWindow has no
        /// effect.
        /// </summary>
        double IGWindow.Width { get => TabView.Width; set { } }
        double IGWindow.Height { get => TabView.Height; set { } }
        public double Top
        {
            get
            {
                return TabView.Top;
            }
            set
            {
                TabView.Top = value;
            }
        }
        public double Left
        {
            get
            {
                return TabView.Left;
            }
            set
            {
                TabView.Left = value;
            }
        }
        public string Title
        {
            get
            {
                return TabView.Title;
            }
            set
            {
                TabView.Title = value;
            }
        }
        public void OpenGraphic(string graphic)
        {
            TabView.OpenGraphic(graphic);
        }
        public void OpenGraphic(string graphic, string tag)
        {
            TabView.OpenGraphic(graphic, tag);
        }
        public void OpenGraphic(string graphic, Dictionary<string, string> tags)
        {
            TabView.OpenGraphic(graphic, tags);
        }
        public void OpenGraphic(string graphic, ScriptTagWrapper tag)
        {
            TabView.OpenGraphic(graphic, tag);
        }

        public void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags)
        {
            TabView.OpenGraphic(graphic, tags);
        }

        public bool KeepOwnerNull
        {
            get => TabView.KeepOwnerNull;
            set
            {
                TabView.KeepOwnerNull = value;
            }
        }
        public bool IsCached { get => TabView.IsCached; }
        public void Dispose()
        {
            // Because of this check, a second Dispose call does nothing. Clearing the field is
            // what makes Container return null afterwards.
            if (TabView != null)
            {
                TabView.Dispose();
                TabView = null;
            }
        }
    }
}
