/*
 * Gives scripts read and write access to a GGroupbox's header text and font color through
 * IGroupbox. Every access runs synchronously on the component's Dispatcher thread via Invoke. Any
 * exception inside is swallowed, so a get that throws returns an empty string and a set that
 * throws is silently ignored.
 */
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GroupboxScripts
{
    class GroupboxScript : ScriptAbstracGObject, IGroupbox
    {
        public GroupboxScript(GGroupbox groupbox) : base(groupbox)
        {
            this.groupbox = groupbox;
        }

        /// <summary>
        /// Held as object and cast to GGroupbox at each use.
        /// </summary>
        private object groupbox;
        public string Text
        {
            get
            {
                string text = "";
                {
                    ((GGroupbox)groupbox).Component.Dispatcher.Invoke(() => {
                        try
                        {
                            // When there is no Expression, the null-conditional yields null, so
                            // the getter returns null instead of the empty default.
                            text = ((GGroupbox)groupbox).Expression?.Expression;
                        }
                        catch(Exception) { }
                    });
                }
                return text;
            }
            set
            {
                {
                    ((GGroupbox)groupbox).Component.Dispatcher.Invoke(() => {
                        try
                        {
                            // A non-language Expression takes the value: as its Expression when
                            // subscribed, otherwise as its OnOpenValue. With no Expression, or a
                            // language one, the value is written straight to the header.
                            if (((GGroupbox)groupbox).Expression != null && !((GGroupbox)groupbox).Expression.IsLanguage)
                            {
                                if (((GGroupbox)groupbox).IsSubscribed)
                                {
                                    ((GGroupbox)groupbox).Expression.Expression=(value);
                                }
                                else
                                {
                                    ((GGroupbox)groupbox).Expression.OnOpenValue=(value);
                                }
                            } else
                            {
                                ((Graphics.Objects.GGroupbox)groupbox).Component.Header=(value);
                            }
                        }
                        catch(Exception) { }
                    });
                }
            }
		}

        public string FontColor
        {
            get
            {
                try
                {
                    var color = ((GGroupbox)groupbox).Component.Dispatcher.Invoke(() => new BrushConverter().ConvertToString(((GGroupbox)groupbox).Format.Control.Foreground));
                    {
                        // ConvertToString gives #AARRGGBB for a solid color. Dropping the first
                        // three characters removes '#' and the alpha, so #FF102030 becomes
                        // #102030.
                        if (color.Length > 3)
                        {
                            color = "#" + color.Substring(3);
                        }
                        return color;
                    }
                }
                catch (Exception)
                {
                    { }
                }
                return "";
            }
            set
            {
                {
                    ((GGroupbox)groupbox).Component.Dispatcher.Invoke(() => {
                        try
                        {
                            ((GGroupbox)groupbox).Foreground.SelectedBrush=new BrushConverter().ConvertFromString(value) as SolidColorBrush;
                        }
                        catch(Exception) { }
                    });
                }
            }
        }
    }
}
