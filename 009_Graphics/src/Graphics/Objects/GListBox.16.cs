/*
 * Keeps the list box's item texts in step with the language feature and restores its state after
 * deserialization. When language is switched on, item header expressions are entered into the
 * language dictionary; when it is off, their logical expressions are removed and cleared. On a
 * language change, each displayed item whose source text is stored in _itemTextDictionary is shown
 * in the current language. The deserialization callback rewires the selection handlers and
 * expression settings, and fills in defaults for properties that were not deserialized.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Helpers;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        public override void UpdateLanguageExpression()
        {
            // With language enabled, empty headers and headers containing '@' or '#' are skipped;
            // every other header expression is passed to UpdateLanguageDictionary.
            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (var item in _gtItems.Items)
                {
                    if (string.IsNullOrEmpty(item.Header.Expression))
                    {
                        continue;
                    }

                    if (item.Header.Expression.Contains('@'))
                    {
                        continue;
                    }

                    if (item.Header.Expression.Contains('#'))
                    {
                        continue;
                    }

                    LanguageHelper.UpdateLanguageDictionary(item.Header.Expression);
                }
            }
            else
            {
                foreach (var item in _gtItems.Items)
                {
                    // With language disabled, headers without a logical expression or whose Expr
                    // contains '@' or '#' are left alone; the rest go to RemoveExpr and then have
                    // their language expression reset with null.
                    if (item.Header.LogicalExpr == null)
                    {
                        continue;
                    }

                    if (item.Header.Expr.Contains("@"))
                    {
                        continue;
                    }

                    if (item.Header.Expr.Contains("#"))
                    {
                        continue;
                    }

                    RemoveExpr(item.Header.LogicalExpr);
                    item.Header.UpdateLanguageExpression(null);
                }
            }

            // The base update runs after either branch.
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            // Returns before the base call, so base.UpdateLanguageChanged is not reached while
            // language is disabled.
            if (!LanguageHelper.IsLanguageEnabled)
            {
                return;
            }

            foreach (ListBoxItem listBoxItem in m_oListBox.ItemContainerGenerator.Items)
            {
                // Only containers with a stored source text are changed; the stored text is looked
                // up again so switching languages repeatedly always starts from the same key.
                if (_itemTextDictionary.TryGetValue(listBoxItem, out var text))
                    listBoxItem.Content = LanguageHelper.GetLanguageValue(text);
            }

            base.UpdateLanguageChanged();
        }

        [OnDeserialized]
        private void Deserialized(StreamingContext context)
        {
            // InitLogic receives _selectionChanged even when it is null; the handler wiring below
            // needs a non-null value.
            InitLogic(_selectionChanged);
            if (_selectionChanged != null)
            {
                _selectionChanged.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _selectionChanged.RegisterOnPropertyChanging(ProcessPropertyChanging);
                _selectionChanged.IsEnabled = true;
            }

            if (m_exprSelectedText != null)
            {
                m_exprSelectedText.IsEnabled = true;
                m_exprSelectedText.AcceptStringConstants = true;
                m_exprSelectedText.AcceptNumericConstants = false;
                m_exprSelectedText.PropertyName = "Selected Text";
            }

            if (m_exprSelectedIndex != null)
            {
                m_exprSelectedIndex.IsEnabled = true;
                m_exprSelectedIndex.AcceptStringConstants = false;
                m_exprSelectedIndex.AcceptNumericConstants = true;
                m_exprSelectedIndex.PropertyName = "Selected Index";
            }

            if (_cornerRadius == null)
            {
                // The style is refreshed only if the list box control already exists.
                _cornerRadius = new GCornerRadius();
                if (m_oListBox != null)
                {
                    UpdateListBoxStyle();
                }
            }

            if (_esign == null)
            {
                _esign = new GEsignConfig();
                _esign.HasEsign = false;
            }

            if (_gtItems != null)
            {
                _gtItems.ParentType = "ListBox";
                _gtItems.UpdateTextExpression();

                // Items with no entries but a text expression are rebuilt by splitting the
                // displayed text on ';', so "A;B;C" yields three items headed A, B and C. _items
                // is cleared, not _gtItems.Items.
                if (_gtItems.Items.Count == 0 && !string.IsNullOrEmpty(_gtItems.Text.Expression))
                {
                    string[] strArray = _gtItems.TextBlock.Text.Split(';');
                    _items.Clear();
                    foreach (var s in strArray)
                    {
                        var item = new GItem();
                        item.Header.Expression = s;
                        _gtItems.Items.Add(item);
                    }
                }

                // A font size of zero is treated as unset and becomes 12.
                if (_gtItems.Font.Size == 0.0)
                {
                    _gtItems.Font.Size = 12.0;
                }
            }

            foreach (var textBlock in _items)
            {
                // Each text block has AddressesITag set to false before setExpressionAddressITag
                // runs.
                textBlock.Text.AddressesITag = false;
                textBlock.setExpressionAddressITag();

                // Expressions starting with a double quote are not registered; other non-empty
                // expressions register ProcessPropertyChanged.
                if (textBlock.Text.Expression.StartsWith("\""))
                {
                    continue;
                }

                if (textBlock.Text.Expression != "")
                {
                    textBlock.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }
            }

            if (_foreground == null)
            {
                _foreground = new GPropBrush();

                if (m_oListBox != null)
                {
                    _foreground.SelectedBrush = m_oListBox.Foreground;
                }
                else
                {
                    _foreground.SelectedBrush = Brushes.Black;
                }
            }
            else if (_foreground.SelectedBrush is ImageBrush)
            {
                _foreground.SelectedBrush = Brushes.Black;
            }

            _foreground.ShowImage = Visibility.Collapsed;

            if (_background == null)
            {
                // Without a list box, a new background defaults to white.
                _background = new GPropBrush();

                if (m_oListBox != null)
                {
                    _background.SelectedBrush = m_oListBox.Foreground;
                }
                else
                {
                    _background.SelectedBrush = Brushes.White;
                }
            }

            if (_highlightItem == null)
            {
                _highlightItem = new GPropBrush();
                _highlightItem.SelectedBrush = Brushes.Blue;
            }

            // The highlight brush defaults to blue when missing, and its image option is always
            // hidden.
            _highlightItem.ShowImage = Visibility.Collapsed;

            if (_numberOfDecimals == null)
            {
                // A missing decimals setting is created with UseDefault set to true.
                _numberOfDecimals = new GNumberOfDecimals();
                _numberOfDecimals.UseDefault = true;
            }
        }
    }
}
