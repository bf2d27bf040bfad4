/*
 * Sets up the look and wiring of a WPF list-box graphic object. It builds an item style whose
 * template draws each item in a border, takes content alignment from two index settings, and
 * switches the background when an item is selected. LoadContainer and CleanContainer attach and
 * detach the brush and selection expressions to this object as their container. LoadComponentData
 * puts the foreground and background brushes on the ListBox that is the first child of a Grid and
 * restores the selected index and text kept for opening. It then refreshes the style, the image
 * sources and the alignment.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Creates styles for the ListBox with a given alignment
        /// </summary>
        public Style CreateListBoxItemStyle()
        {
            // Without a highlight brush no style is built, so callers get null and must handle
            // that.
            if (_highlightItem == null)
                return null;
            var style = new Style(typeof(ListBoxItem));

            VerticalAlignment verticalAlignment;
            // The vertical index maps 0 to Center, 1 to Bottom and 2 to Top; any other value falls
            // back to Center, so an index of 5 gives Center.
            switch (ItemsList.SelectedIndexVertical)
            {
                case 0:
                    verticalAlignment = VerticalAlignment.Center;
                    break;

                case 1:
                    verticalAlignment = VerticalAlignment.Bottom;
                    break;

                case 2:
                    verticalAlignment = VerticalAlignment.Top;
                    break;

                default:
                    verticalAlignment = VerticalAlignment.Center;
                    break;
            }

            HorizontalAlignment horizontalAlignment;

            // The horizontal index maps 0 to Left, 1 to Center and 2 to Right; any other value
            // falls back to Left.
            switch (ItemsList.SelectedIndexHorizontal)
            {
                case 0:
                    horizontalAlignment = HorizontalAlignment.Left;
                    break;

                case 1:
                    horizontalAlignment = HorizontalAlignment.Center;
                    break;

                case 2:
                    horizontalAlignment = HorizontalAlignment.Right;
                    break;

                default:
                    horizontalAlignment = HorizontalAlignment.Left;
                    break;
            }

            // These setters matter because the ContentPresenter below binds its own alignment to
            // these content alignment properties.
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, horizontalAlignment));
            style.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, verticalAlignment));

            var template = new ControlTemplate(typeof(ListBoxItem));
            var borderFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Border));
            // The trigger setter finds the border through this name, so both names must stay the
            // same or the selection highlight stops working.
            borderFactory.Name = "_Border";

            borderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));

            borderFactory.SetValue(Border.BorderThicknessProperty, new Thickness(0));


            var contPresFactory = new FrameworkElementFactory(typeof(ContentPresenter));
            contPresFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty,
                new TemplateBindingExtension(Control.HorizontalContentAlignmentProperty));
            contPresFactory.SetValue(FrameworkElement.VerticalAlignmentProperty,
                new TemplateBindingExtension(Control.VerticalContentAlignmentProperty));
            borderFactory.AppendChild(contPresFactory);

            template.VisualTree = borderFactory;

            // The template replaces the default ListBoxItem look completely, so the selected
            // appearance comes only from this trigger, which paints the border with the highlight
            // brush.
            var highlight = new Trigger
            {
                Property = ListBoxItem.IsSelectedProperty,
                Value = true
            };

            highlight.Setters.Add(new Setter(Border.BackgroundProperty, _highlightItem.SelectedBrush, "_Border"));
            template.Triggers.Add(highlight);

            style.Setters.Add(new Setter(Control.TemplateProperty, template));

            return style;
        }


        public override void LoadContainer()
        {
            // On the thread named SaveHTMLThread nothing is attached, not even the base
            // containers.
            if (Thread.CurrentThread.Name  == "SaveHTMLThread")
                return;

            base.LoadContainer();

            _foreground.Expression.Container = this;
            _background.Expression.Container = this;
            _highlightItem.Expression.Container = this;

            // The selected text and index expressions are attached at design time, when the index
            // expression is blank, or when it differs from the text expression. At runtime,
            // identical non-empty expressions stay unattached.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime
                || string.IsNullOrEmpty(m_exprSelectedIndex.Expression.Trim())
                || m_exprSelectedIndex.Expression.Trim() != m_exprSelectedText.Expression.Trim())
            {
                m_exprSelectedText.Container = this;
                m_exprSelectedIndex.Container = this;
            }

            foreach(var text in _items)
            {
                text.LoadContainer(this);
            }

            foreach (var item in _gtItems.Items)
            {
                item.Header.Container = this;
            }
        }

       
      
        public override void CleanContainer()
        {
            base.CleanContainer();

            _foreground.Expression.Container = null;
            _background.Expression.Container = null;
            _highlightItem.Expression.Container = null;
            // These two are cleared whatever condition LoadContainer used to attach them.
            m_exprSelectedText.Container = null;
            m_exprSelectedIndex.Container = null;

            foreach (var text in _items)
            {
                text.CleanContainer(); 
            }
        }


        protected override void LoadComponentData()
        {
            // The dictionary is created before the viability check, so it exists even when loading
            // stops early.
            if (_itemTextDictionary == null)
            {
                _itemTextDictionary = new Dictionary<ListBoxItem, string>();
            }

            if (!base.CheckViability())
            {
                return;
            }

            // Reserved words are allowed in the selected text expression before the base loading
            // runs.
            m_exprSelectedText.AcceptReservedWords = true;

            base.LoadComponentData();

            if (!base.IsSubscribed)
            {
                // When not subscribed, brushes are applied directly only at design time and only
                // when a content control exists.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ContentControlComponent != null)
                {
                    if (!_foreground.DynamicChanged)
                        ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = _foreground.SelectedBrush;

                    if (!_background.DynamicChanged)
                    {
                        ((ListBox)((Grid)ContentControlComponent).Children[0]).Background = _background.SelectedBrush;
                        // The style refresh is queued on the dispatcher after the background
                        // changes, and it also runs synchronously at the end of the method.
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(() => UpdateListBoxStyle());
                    }
                }
            }
            else
            {
                // A brush is pushed only when it has not changed dynamically. The Grid comes from
                // ContentControlComponent when that exists, otherwise from Component, and its
                // first child is taken to be the ListBox.
                if (!_foreground.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                        ((ListBox)((Grid)ContentControlComponent).Children[0]).Foreground = _foreground.SelectedBrush;
                    else
                        ((ListBox)((Grid)Component).Children[0]).Foreground = _foreground.SelectedBrush;
                }

                if (!_background.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                    {
                        ((ListBox)((Grid)ContentControlComponent).Children[0]).Background = _background.SelectedBrush;
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(() => UpdateListBoxStyle());
                    }
                    else
                    {
                        ((ListBox)((Grid)Component).Children[0]).Background = _background.SelectedBrush;
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(() => UpdateListBoxStyle());
                    }
                }

                // Values saved for opening are applied once and then set to null, so later loads
                // do not apply them again.
                OnOpenUpdated = false;

                if (SelectedIndex.OnOpenValue != null)
                {
                    SelectedIndex.Expression = SelectedIndex.OnOpenValue;
                    SelectedIndex.OnOpenValue = null;
                }

                if (SelectedText.OnOpenValue != null)
                {
                    var _selectedText = SelectedText.OnOpenValue;
                    SelectedText.Expression = _selectedText;
                    // The ListBox selection is set straight from the saved text, alongside the
                    // expression.
                    m_oListBox.SelectedItem = _selectedText;
                    SelectedText.OnOpenValue = null;
                }
            }

            // This runs for every viable object, whether or not it is subscribed.
            UpdateListBoxStyle();

            Background.UpdateImageSource();
            Foreground.UpdateImageSource();

            UpdateAlignment();
        }
    }
}
