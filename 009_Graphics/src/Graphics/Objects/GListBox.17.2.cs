/*
 * Handles language switching and post-deserialization setup for the list-box graphic object.
 * UpdateLanguageExpression either registers item header expressions in the language dictionary or
 * removes their language logic, depending on whether language support is enabled.
 * UpdateLanguageChanged rewrites the displayed item texts from tags kept in _itemTextDictionary.
 * Deserialized runs after the object is read back: it rewires expression handlers, fills in any
 * brush, radius, e-sign or decimals settings left null, and turns a semicolon-separated item
 * string into item objects when the item list is empty.
 */
using Graphics.Enums;
using Graphics.Objects.Properties;
using Graphics.Style;
using Kernel;
using Kernel.Debug;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Klasa obiekt摟 ListBox z pomocniczego menu.
    /// </summary>
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// The enabled and disabled branches each end by calling the base implementation exactly
        /// once, so item handling always happens before the base update.
        /// </summary>
        public override void UpdateLanguageExpression()
        {
            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (GItem item in _gtItems.Items)
                {
                    if (!LanguageHelper.IsLanguageEnabled)
                        continue;
                    // Headers whose expression is empty or contains "@" or "#" are skipped, so
                    // only plain text headers reach the language dictionary.
                    if (string.IsNullOrEmpty(item.Header.Expression))
                        continue;
                    if (item.Header.Expression.Contains("@"))
                        continue;
                    if (item.Header.Expression.Contains("#"))
                        continue;
                    LanguageHelper.UpdateLanguageDictionary(item.Header.Expression);
                }

                // The return keeps the disabled-language branch below from also running.
                base.UpdateLanguageExpression();
                return;
            }

            // With language support off, each item that has a logical expression without "@" or
            // "#" is passed to RemoveExpr, and then its header is reset with a null language
            // expression.
            foreach (GItem item in _gtItems.Items)
            {
                if (item.Header.LogicalExpr == null)
                    continue;
                string temp = item.Header.Expr;
                if (temp.Contains("@"))
                {
                    continue;
                }
                if (temp.Contains("#"))
                {
                    continue;
                }
                // LogicalExpr is read and handed to the base before the header's language
                // expression is reset on the next line.
                base.RemoveExpr(item.Header.LogicalExpr);
                item.Header.UpdateLanguageExpression(null);
            }

            base.UpdateLanguageExpression();
        }
        /// <summary>
        /// Nothing happens while language support is off or before the WPF ListBox exists.
        /// </summary>
        public override void UpdateLanguageChanged()
        {
            if (!LanguageHelper.IsLanguageEnabled)
                return;

            if (m_oListBox == null)
                return;

            // Each generator item is cast to ListBoxItem, so a non-ListBoxItem entry would throw
            // here.
            foreach (object oItem in ((ListBox)m_oListBox).ItemContainerGenerator.Items)
            {
                ListBoxItem item = (ListBoxItem)oItem;
                string? tag = null;
                // Items with no stored tag keep their current content.
                if (!_itemTextDictionary.TryGetValue(item, out tag))
                    continue;
                item.Content = LanguageHelper.GetLanguageValue(tag);
            }

            base.UpdateLanguageChanged();

        }


        /// <summary>
        /// The serializer calls this after the object graph is rebuilt, so handlers and defaults
        /// are restored here rather than in a constructor.
        /// </summary>
        [OnDeserialized]
        private void Deserialized(StreamingContext context)
        {
            InitLogic(_selectionChanged);

            #region SelectionChanged

            if (_selectionChanged != null)
            {
                // Handlers are attached before the expression is enabled.
                _selectionChanged.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _selectionChanged.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _selectionChanged.IsEnabled = true;
            }

            #endregion SelectionChanged

            #region SelectedText

            if (m_exprSelectedText != null)
            {
                m_exprSelectedText.IsEnabled = true;
                // Selected Text accepts only string constants, while Selected Index below accepts
                // only numeric ones.
                m_exprSelectedText.AcceptStringConstants = true;
                m_exprSelectedText.AcceptNumericConstants = false;
                m_exprSelectedText.PropertyName = "Selected Text";
            }

            #endregion

            #region SelectedIndex

            if (m_exprSelectedIndex != null)
            {
                m_exprSelectedIndex.IsEnabled = true;
                m_exprSelectedIndex.AcceptStringConstants = false;
                m_exprSelectedIndex.AcceptNumericConstants = true;
                m_exprSelectedIndex.PropertyName = "Selected Index";
            }

            #endregion SelectedIndex
            #region CornerRadius

            if (_cornerRadius == null)
            {
                // The list box style is refreshed only when the control already exists.
                _cornerRadius = new GCornerRadius();

                if (m_oListBox != null)
                {
                    UpdateListBoxStyle();
                }
            }

            #endregion

            #region Esign

            if (_esign == null)
            {
                _esign = new GEsignConfig();
                _esign.HasEsign = false;
            }

            #endregion

            #region Items list

            if (_gtItems != null)
            {
                _gtItems.ParentType = "ListBox";
                _gtItems.UpdateTextExpression();

                // The emptiness check reads Text.Expression, but the items come from
                // TextBlock.Text; for example "A;B;C" gives three items with headers A, B and C,
                // and a trailing ";" adds one item with an empty header.
                if (_gtItems.Items.Count == 0)
                {
                    // Sprawdzamy czy wczytujemy stary obiekt,
                    // Je‘eli tak, zaczytujemy info o elementach z string'a _gtItems.TextBlock.Text
                    if (!string.IsNullOrEmpty(_gtItems.Text.Expression))
                    {
                        string[] lbItems = _gtItems.TextBlock.Text.Split(';');
                        _items.Clear();
                        foreach (var item in lbItems)
                        {
                            GItem itemLB = new();
                            itemLB.Header.Expression = item;

                            _gtItems.Items.Add(itemLB);
                        }
                    }
                }

                // A font size of 0 falls back to 12.
                if (_gtItems.Font.Size == 0)
                {
                    _gtItems.Font.Size = 12;
                }
            }

            // Every item is excluded from ITag addressing; items whose expression is empty or
            // starts with a double quote (a string literal) get no property-changed handler.
            for (int i = 0; i < _items.Count; ++i)
            {
                // Ale nie chcemy go widzie
                _items[i].Text.AddressesITag = false;
                _items[i].setExpressionAddressITag();

                // Je‘eli znajdziemy cudzys쓾w到w na pocz졊ku wyra瞠nia, itag nas nie interesuje
                if (_items[i].Text.Expression.StartsWith(@"""") == true)
                {
                    continue;
                }

                if (_items[i].Text.Expression != "")
                {
                    _items[i].RegisterOnPropertyChanged(ProcessPropertyChanged);
                }
            }

            #endregion

            #region Foreground

            if (_foreground == null)
            {
                _foreground = new GPropBrush();
                if (m_oListBox != null)
                {
                    _foreground.SelectedBrush = ((Control)m_oListBox).Foreground;
                }
                else
                {
                    _foreground.SelectedBrush = Brushes.Black;
                    _foreground.ShowImage = Visibility.Hidden;
                }
            }
            // A null or image foreground is replaced with black, and the image option is always
            // hidden, so the foreground stays a plain brush.
            if (_foreground.SelectedBrush != null)
            {
                if (_foreground.SelectedBrush is ImageBrush)
                {
                    _foreground.SelectedBrush = Brushes.Black;
                }
            }
            else
            {
                _foreground.SelectedBrush = Brushes.Black;
            }
            _foreground.ShowImage = Visibility.Hidden;
            #endregion Foreground

            #region Background

            if (_background == null)
            {
                _background = new GPropBrush();
                // Without a control, a newly created background defaults to white.
                if (m_oListBox == null)
                {
                    _background.SelectedBrush = Brushes.White;
                }
                else
                {
                    _background.SelectedBrush = ((Control)m_oListBox).Foreground;
                }
            }
            #endregion

            #region HighlightItem

            // A missing highlight defaults to blue, and its image option is always hidden.
            if (_highlightItem == null)
            {
                _highlightItem = new GPropBrush();
                _highlightItem.SelectedBrush = Brushes.Blue;
            }
            _highlightItem.ShowImage = Visibility.Hidden;
            #endregion HighlightItem

            #region Number of decimals
            // A missing decimals setting is created with UseDefault set to true.
            if (_numberOfDecimals == null)
            {
                _numberOfDecimals = new GNumberOfDecimals();
                _numberOfDecimals.UseDefault = true;
            }
            #endregion Number of decimals
        }

    }
}
