/*
 * Exposes a label object to scripts through two string properties, Text and FontColor. Every read
 * and write is run synchronously on the label component's dispatcher, and any exception is
 * swallowed. On failure a getter returns an empty string and a setter leaves the label unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace LabelScripts
{
    #region SCRIPT-OBJECTS ###########################################################

    class ScriptableLabel
            : RotatableScriptObject
            , ILabel
            , IAbstractGObjectRotatable
            , IAbstractGObject
    {
        /// <summary>
        /// The same object handed to the base constructor, kept with its label type so
        /// label-specific members such as Expression, Format and Foreground can be reached.
        /// </summary>
        Graphics.Objects.GLabel _MainObject;

        public ScriptableLabel(Graphics.Objects.GLabel MainObject)
            : base(MainObject)
        {
            _MainObject = MainObject;
        }

        #region Label Text ----------------------------------------------------
        public string Text
        {
            get
            {
                string result = "";
                // Invoke blocks until the delegate has run, so result is set before it is
                // returned; a null Expression yields null rather than "".
                _MainObject.Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        result = _MainObject.Expression?.Expression;
                    }
                    catch (Exception)
                    {
                    }
                });
                return result;
            }
            set
            {
                _MainObject.Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // When there is a non-language expression, a subscribed label writes the
                        // live Expression, while an unsubscribed one stores the value in
                        // OnOpenValue. Otherwise the text goes to a TextBox that is the first
                        // child of a Grid component. If neither case applies, the value is
                        // dropped.
                        if (_MainObject.Expression != null && !_MainObject.Expression.IsLanguage)
                        {
                            if (_MainObject.IsSubscribed)
                                _MainObject.Expression.Expression = value;
                            else
                                _MainObject.Expression.OnOpenValue = value;
                        }
                        else if (_MainObject.Component is Grid && ((Grid)_MainObject.Component).Children.Count > 0 &&
                            ((Grid)_MainObject.Component).Children[0] is TextBox)
                            ((TextBox)((Grid)_MainObject.Component).Children[0]).Text = value;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
        #endregion --------------------------------------------------------------

        #region Label Font Color ----------------------------------------------
        public string FontColor
        {
            get
            {
                return _MainObject.Component.Dispatcher.Invoke(() =>
                {
                try
                {
                    // Like the other accessors, this getter reads the control through the
                    // dispatcher, and returns "" when the control is not a Control or
                    // conversion throws.
                    if (_MainObject.Format.Control is System.Windows.Controls.Control son)
                    {
                        string tmp = (new System.Windows.Media.BrushConverter()).ConvertToString(son.Foreground);
                        // For a solid brush the converter gives "#AARRGGBB". Dropping the first
                        // three characters removes the alpha, so "#FF112233" becomes "#112233".
                        if (tmp.Length > 3)
                            tmp = "#" + tmp.Substring(3);
                        return tmp;
                    }
                }
                catch (Exception)
                {
                }
                return "";
                });
            }
            set
            {
                _MainObject.Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        BrushConverter converter = new System.Windows.Media.BrushConverter();
                        // The value may be a color name or a hex string. If the converted brush is
                        // not a SolidColorBrush, the cast yields null. If the string does not
                        // parse, the exception is swallowed and SelectedBrush keeps its old value.
                        _MainObject.Foreground.SelectedBrush = converter.ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
        #endregion --------------------------------------------------------------
    }
    #endregion ########################################################################
}
