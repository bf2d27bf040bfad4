/*
 * Lets scripts read and set a menu object's foreground colour as a string. The getter turns the
 * selected brush into text with BrushConverter and replaces its first three characters with "#".
 * Any exception on the way yields an empty string. The setter parses the text on the component's
 * dispatcher, stores it as the selected brush and repaints the header, silently ignoring failures.
 */
namespace MenuScripts
{
    using System;
    using DynamicExpresso;
    using System.Windows.Controls.DataVisualization.Charting;
    using Graphics.Objects.ScriptObjects;

    internal class MenuScript : ScriptAbstracGObject, IMenu
    {
        private object target;

        public MenuScript(Graphics.Objects.GMenu arg) :
                base(arg)
        {
            this.target = arg;
        }
        public string FontColor
        {
            get
            {
                try
                {
                    var converter = new System.Windows.Media.BrushConverter();
                    var brush = ((Graphics.Objects.GMenu)this.target).Foreground;
                    var result = converter.ConvertToString(brush.SelectedBrush);
                    // Drops the alpha pair of an ARGB string: "#FF00FF00" becomes "#00FF00";
                    // strings of three characters or fewer are returned as they are.
                    if (result.Length > 3)
                    {
                        result = ("#" + result.Substring(3));
                    }
                    return result;
                }
                catch (Exception) {}
                return "";
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.target).Component.Dispatcher.Invoke(new System.Action(() =>
                {
                    try
                    {
                        // The as cast stores null when the parsed brush is not a SolidColorBrush,
                        // and PaintHeader still runs after it.
                        var converter = new System.Windows.Media.BrushConverter();
                        ((Graphics.Objects.GMenu)this.target).Foreground.SelectedBrush =
                            converter.ConvertFromString(value) as System.Windows.Media.SolidColorBrush;
                        ((Graphics.Objects.GMenu)this.target).PaintHeader();
                    }
                    catch (Exception) {}
                }));
            }
        }
    }
}
