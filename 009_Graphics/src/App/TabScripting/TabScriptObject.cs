/*
 * Exposes a GTab to scripts as an ITab, reading and writing its font colour and the visibility,
 * enabled state and selection of its tabs by index. Colour access runs on the dispatcher of the
 * wrapped component, since it touches WPF brushes. Visibility and enabled changes update the tab
 * and also overwrite that column's configured expression, if it has a logical one, with a
 * constant.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Graphics.Objects;
using Graphics.Objects.ScriptObjects;


namespace App.TabScripting {
    class TabScriptObject : ScriptAbstracGObject, ITab {
        /// <summary>
        /// Wrapped GTab, held as object and cast at each use.
        /// </summary>
        object tab;
        public TabScriptObject(GTab tab) : base(tab) {
            this.tab = tab;
        }

        public string FontColor {
            get {
                try {
                    // BrushConverter renders a solid brush as #AARRGGBB; the brush is read through
                    // the dispatcher.
                    string tColor = new System.Windows.Media.BrushConverter().ConvertToString(((AbstractGObject)tab).Component.Dispatcher.Invoke(() => ((GTab)tab).m_oTab.Foreground));
                    // Drops the alpha digits, e.g. "#FF112233" becomes "#112233"; any failure
                    // yields "".
                    if (tColor.Length > 3)
                        tColor = "#" + tColor.Substring(3);
                    return tColor;
                } catch (Exception) {
                    return "";
                }
            }
            set {
                // Colour parsing and application run together on the UI thread; a string that
                // cannot be parsed is ignored.
                var action = new Action(() => {
                    try {
                        BrushConverter convertFromString = new System.Windows.Media.BrushConverter();
                        Brush Foreground = convertFromString.ConvertFromString(value) as SolidColorBrush;
                        ((GTab)tab).SetForeground(Foreground);
                    } catch (Exception) {
                    }
                });
                ((AbstractGObject)tab).Component.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Метод устанавливает видимость вкладки
        /// </summary>
        public void SetVisibility(int index, bool visibility) {
            // Indexes at or beyond the column count change nothing.
            if (((GTab)tab).TabConfig.ColumnsFields.Count > index) {
                ((GTab)tab).setVisibility(index, visibility);
                ((GTab)tab).SetTabControlVisibility();
                var item = ((GTab)tab).TabConfig.ColumnsFields[index];
                // Replaces the existing logical expression with "1" or "0", matching the
                // visibility just applied.
                if (item.IsVisible.LogicalExpr is not null)
                    item.IsVisible.Expression = visibility ? "1" : "0";
            }
        }

        public void SetIsEnabled(int index, bool enabled) {
            if (((GTab)tab).TabConfig.ColumnsFields.Count > index) {
                ((GTab)tab).setIsEnabled(index, enabled);
                var item = ((GTab)tab).TabConfig.ColumnsFields[index];
                // Same as for visibility, using "1" or "0" for the enabled state.
                if (item.IsEnabled.LogicalExpr is not null)
                    item.IsEnabled.Expression = enabled ? "1" : "0";
            }
        }

        /// <summary>
        /// Метод выбирает нужную вкладку
        /// </summary>
        public void ChangeSelectedIndex (int index) {
            ((GTab)tab).ChangeSelectedIndex(index);
        }

        public bool IsTabVisible(int index) {
            return ((GTab)tab).IsTabItemVisible(index);
        }
    }
}
