/*
 * Exposes a groupbox's header text and text color to scripts by delegating to the wrapped
 * GGroupbox. Every get and set runs synchronously on the control's UI thread through its
 * Dispatcher. Any exception inside is swallowed, so a failed read returns an empty string and a
 * failed write leaves the groupbox unchanged.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace GroupboxScripts
{
    internal class GroupboxScript : ScriptAbstracGObject, IGroupbox
    {
        private GGroupbox _groupbox;

        public GroupboxScript(GGroupbox gObject) : base(gObject)
        {
            _groupbox = gObject;
        }

        /// <summary>
        /// Text dispalyed on GroupBox
        /// </summary>
        public string Text
        {
            get
            {
                // Stays empty if the read throws, and becomes null when the groupbox has no
                // expression.
                string ans = "";
                _groupbox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        ans = _groupbox.Expression?.Expression;
                    }
                    catch (Exception) { }
                });
                return ans;
            }
            set
            {
                _groupbox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // With no expression, or a language expression, the header is set
                        // directly. Otherwise a subscribed groupbox gets a new expression, and an
                        // unsubscribed one stores the text as its open value.
                        if (_groupbox.Expression == null || _groupbox.Expression.IsLanguage)
                            (_groupbox.Component as GroupBox).Header = value;
                        else if (_groupbox.IsSubscribed)
                            _groupbox.Expression.Expression = value;
                        else
                            _groupbox.Expression.OnOpenValue = value;
                    }
                    catch (Exception) { }
                });
            }
        }

        /// <summary>
        /// Text color of GroupBox
        /// </summary>
        public string FontColor
        {
            get
            {
                return _groupbox.Component.Dispatcher.Invoke(() =>
                {
                try
                {
                    string ans = new System.Windows.Media.BrushConverter().ConvertToString(((System.Windows.Controls.Control)_groupbox.Format.Control).Foreground);
                    // The converter yields #AARRGGBB, so #FF336699 becomes #336699 and the alpha
                    // pair is dropped.
                    if (ans.Length > 3)
                        ans = "#" + ans.Substring(3);
                    return ans;
                }
                catch (Exception) { }
                return "";
                });
            }
            set
            {
                _groupbox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var c = new System.Windows.Media.BrushConverter();
                        // Takes any string BrushConverter parses, such as #336699 or Red. A brush
                        // that is not a SolidColorBrush is stored as null, and an unparsable
                        // string throws and is ignored.
                        _groupbox.Foreground.SelectedBrush = c.ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception) { }
                });
            }
        }
    }
}
