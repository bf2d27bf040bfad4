/*
 * Exposes a menu component to scripts as an IMenu, letting them read and set its font colour as a
 * text colour string. Reads convert the foreground's selected brush to text. Writes parse the text
 * into a solid brush on the UI thread and repaint the header.
 */
using System;
using System.Windows.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Windows.Media.Media3D;
using ControlToolkit;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Timers;
using ControlToolkit.Controls;
using Xceed.Wpf.Toolkit.Primitives;

namespace ScriptWrappers
{
    class MenuScript : ScriptAbstracGObject, IMenu
    {
        private object m_component;

        public MenuScript(GMenu comp)
            : base(comp)
		 {
             m_component = comp; 
         }

        public string FontColor
        {
            get
            {
                string str;
                try
                {
                    str = new System.Windows.Media.BrushConverter().ConvertToString(((GMenu)m_component).Foreground.SelectedBrush);
                    // ConvertToString gives #AARRGGBB for a solid colour; dropping the first three
                    // characters removes the # and the alpha pair, so #FFFF0000 becomes #FF0000.
                    if (str.Length > 3)
                    {
                        str = "#" + str.Substring(3);
                    }
                    return str;
                }
                catch (Exception)
                {

                }
                // Any exception during conversion ends here and reads as an empty string.
                return "";
            }
            set
            {
                ((AbstractGObject)m_component).Component.Dispatcher.Invoke(new Action(() =>
                {
                    // If the string cannot be converted, the exception is swallowed before the
                    // brush is assigned or PaintHeader runs, leaving the menu as it was.
                    try
                    {
                        System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();

                        ((GMenu)m_component).Foreground.SelectedBrush = brushConverter.ConvertFromString(value) as System.Windows.Media.SolidColorBrush;
                        ((GMenu)m_component).PaintHeader();
                    }
                    catch (Exception)
                    {
                       
                    }
                }));
            }
        }
    }
}
