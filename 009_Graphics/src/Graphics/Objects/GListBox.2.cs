/*
 * Builds the WPF item style for a list box and manages how the box and its expression objects are
 * bound to it as their container. LoadContainer attaches the selection expressions, list items,
 * brush expressions and header items to this object, and CleanContainer detaches them after the
 * base cleanup. LoadComponentData applies the foreground and background brushes to the ListBox
 * inside the component Grid and prepares the item text dictionary. It then applies pending on-open
 * selection values once and runs the style, image source and alignment updates, queued on the
 * dispatcher when one is available.
 */
namespace Graphics.Objects;

internal partial class GListBox
    : AbstractGObjectWithActionRotatable,
        Kernel.Tag.IEventHandler,
        System.ICloneable,
        Properties.INumberOfDecimals
{
    #region Methods

    /// <summary>
    /// Returns null when there is no highlight brush, so the caller gets no custom style. Otherwise
    /// the template replaces the default item chrome with a borderless Border that wraps a
    /// ContentPresenter.
    /// </summary>
    public System.Windows.Style CreateListBoxItemStyle()
    {
        if (_highlightItem == null)
        {
            return null;
        }

        var style = new System.Windows.Style(typeof(System.Windows.Controls.ListBoxItem));

        System.Windows.VerticalAlignment vAlign = System.Windows.VerticalAlignment.Stretch;
        // Maps the index as 0 to Top, 1 to Bottom and 2 to Center, and any other value keeps
        // Stretch. For example, SelectedIndexVertical 2 gives Center and 5 gives Stretch.
        switch (ItemsList.SelectedIndexVertical)
        {
            case 0:
                vAlign = System.Windows.VerticalAlignment.Top;
                break;
            case 1:
                vAlign = System.Windows.VerticalAlignment.Bottom;
                break;
            case 2:
                vAlign = System.Windows.VerticalAlignment.Center;
                break;
        }

        System.Windows.HorizontalAlignment hAlign = System.Windows.HorizontalAlignment.Stretch;
        // Uses the same mapping horizontally: 0 to Left, 1 to Right, 2 to Center, and anything
        // else to Stretch.
        switch (ItemsList.SelectedIndexHorizontal)
        {
            case 0:
                hAlign = System.Windows.HorizontalAlignment.Left;
                break;
            case 1:
                hAlign = System.Windows.HorizontalAlignment.Right;
                break;
            case 2:
                hAlign = System.Windows.HorizontalAlignment.Center;
                break;
        }

        var template = new System.Windows.Controls.ControlTemplate(typeof(System.Windows.Controls.ListBoxItem));
        var element = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Border));
        // The selection trigger's setter targets this element by the name "_Border", so the two
        // names must stay equal or the highlight stops showing.
        element.Name = "_Border";
        element.SetValue(System.Windows.Controls.Border.BorderThicknessProperty, new System.Windows.Thickness(0));
        // Binding to the item's own Background keeps normal items painted with their usual
        // background while they are not selected.
        element.SetValue(System.Windows.Controls.Border.BackgroundProperty,
            new System.Windows.TemplateBindingExtension(System.Windows.Controls.Border.BackgroundProperty));


        var content = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.ContentPresenter));

        // The presenter takes its alignment from the item's content alignment properties, which
        // the style setters below fill with vAlign and hAlign.
        content.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty,
            new System.Windows.TemplateBindingExtension(
                System.Windows.Controls.Control.HorizontalContentAlignmentProperty));
        content.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty,
            new System.Windows.TemplateBindingExtension(
                System.Windows.Controls.Control.VerticalContentAlignmentProperty));

        element.AppendChild(content);

        template.VisualTree = element;

        // While an item is selected, the Border background becomes the highlight brush that is
        // read here, when the style is built.
        var trigger = new System.Windows.Trigger()
        {
            Property = System.Windows.Controls.ListBoxItem.IsSelectedProperty,
            Value = true
        };
        trigger.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Border.BackgroundProperty,
            _highlightItem.SelectedBrush, "_Border"));
        template.Triggers.Add(trigger);

        style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.VerticalContentAlignmentProperty,
            vAlign));
        style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
            hAlign));

        style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.TemplateProperty, template));

        return style;
    }

    /// <summary>
    /// Sets this object as the container of each expression it owns, so those expressions resolve
    /// against this list box.
    /// </summary>
    public override void LoadContainer()
    {
        if (m_exprSelectedIndex != null)
        {
            m_exprSelectedIndex.Container = this;
        }

        if (m_exprSelectedText != null)
        {
            m_exprSelectedText.Container = this;
        }

        // At runtime the selected-text expression accepts reserved words in two cases. Either its
        // trimmed text matches a non-blank selected-index expression, as with index "x" and text "
        // x ", or the index expression is blank and the text expression is not.
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        {
            if (!string.IsNullOrEmpty(m_exprSelectedIndex?.Expression?.Trim()))
            {
                if (m_exprSelectedText != null &&
                    m_exprSelectedIndex.Expression.Trim() == m_exprSelectedText.Expression?.Trim())
                {
                    m_exprSelectedText.AcceptReservedWords = true;
                }
            }
            else if (!string.IsNullOrEmpty(m_exprSelectedText?.Expression?.Trim()))
            {
                m_exprSelectedText.AcceptReservedWords = true;
            }
        }

        // Each list item receives this object through its own LoadContainer call instead of a
        // direct assignment.
        if (_items != null)
        {
            foreach (var t in _items)
            {
                t.LoadContainer(this);
            }
        }

        if (_foreground != null)
        {
            if (_foreground.Expression != null)
            {
                _foreground.Expression.Container = this;
            }
        }

        if (_background != null)
        {
            if (_background.Expression != null)
            {
                _background.Expression.Container = this;
            }
        }

        if (_highlightItem != null)
        {
            if (_highlightItem.Expression != null)
            {
                _highlightItem.Expression.Container = this;
            }
        }

        #region items

        if (_gtItems != null)
        {
            foreach (var item in _gtItems.Items)
            {
                item.Header.Container = this;
            }
        }

        #endregion

        // The base attachment is skipped on a thread named "SaveHTMLThread", so only the local
        // expressions are attached there.
        if (System.Threading.Thread.CurrentThread.Name != "SaveHTMLThread")
        {
            base.LoadContainer();
        }
    }

    /// <summary>
    /// Does the base cleanup first, then clears the Container of each owned expression. Header
    /// items are cleaned through their own CleanContainer.
    /// </summary>
    public override void CleanContainer()
    {
        base.CleanContainer();

        if (m_exprSelectedIndex != null)
        {
            m_exprSelectedIndex.Container = null;
        }

        if (m_exprSelectedText != null)
        {
            m_exprSelectedText.Container = null;
        }

        if (_foreground != null && _foreground.Expression != null)
        {
            _foreground.Expression.Container = null;
        }

        if (_background != null && _background.Expression != null)
        {
            _background.Expression.Container = null;
        }

        if (_highlightItem != null && _highlightItem.Expression != null)
        {
            _highlightItem.Expression.Container = null;
        }

        #region items

        if (_gtItems != null)
        {
            foreach (var item in _gtItems.Items)
            {
                item.CleanContainer();
            }
        }

        #endregion
    }

    protected override void LoadComponentData()
    {
        base.LoadComponentData();

        // All brush, selection and style work runs only while the object is subscribed.
        if (IsSubscribed)
        {
            if (_foreground != null)
            {
                // A brush is applied when it changed dynamically, at runtime, or when a content
                // control component exists. The target must be a Grid whose first child is the
                // ListBox, because the casts depend on that layout.
                if (_foreground.DynamicChanged || ConfigSuite.RuntimeConfiguration.Program.IsRuntime ||
                    ContentControlComponent != null)
                {
                    // The content control component takes precedence over Component when both are
                    // present.
                    if (ContentControlComponent != null)
                    {
                        ((System.Windows.Controls.ListBox)((System.Windows.Controls.Grid)
                                (ContentControlComponent)).Children[0]).Foreground =
                            _foreground.SelectedBrush;
                    }
                    else
                    {
                        ((System.Windows.Controls.ListBox)((System.Windows.Controls.Grid)
                                (Component)).Children[0]).Foreground =
                            _foreground.SelectedBrush;
                    }
                }
            }

            if (_background != null)
            {
                if (_background.DynamicChanged || ConfigSuite.RuntimeConfiguration.Program.IsRuntime ||
                    ContentControlComponent != null)
                {
                    if (ContentControlComponent != null)
                    {
                        ((System.Windows.Controls.ListBox)((System.Windows.Controls.Grid)
                            (ContentControlComponent)).Children[0]).Background = _background.SelectedBrush;
                    }
                    else
                    {
                        ((System.Windows.Controls.ListBox)((System.Windows.Controls.Grid)
                                (Component)).Children[0])
                            .Background = _background.SelectedBrush;
                    }
                }
            }

            // An existing dictionary means data was loaded before. A failed CheckViability then
            // returns at once, which also skips resetting OnOpenUpdated at the end.
            if (_itemTextDictionary != null)
            {
                if (!CheckViability())
                {
                    return;
                }
            }
            else
            {
                _itemTextDictionary = new System.Collections.Generic.Dictionary<System.Windows.Controls.ListBoxItem, string>();
            }

            // On-open values are one-shot: each is copied into the expression and then cleared, so
            // a later load does not apply it again.
            if (SelectedIndex.OnOpenValue != null)
            {
                SelectedIndex.Expression = SelectedIndex.OnOpenValue;

                SelectedIndex.OnOpenValue = null;
            }

            if (SelectedText.OnOpenValue != null)
            {
                ((System.Windows.Controls.Primitives.Selector)m_oListBox).SelectedItem =
                    (SelectedText.Expression = SelectedText.OnOpenValue);

                SelectedText.OnOpenValue = null;
            }

            // With a dispatcher, the updates are queued and run after this method returns. Without
            // one they run inline, in the same order.
            System.Windows.Threading.Dispatcher disp = DispatcherObject;
            if (disp != null)
            {
                disp.InvokeAsync(() =>
                {
                    UpdateListBoxStyle();

                    Background.UpdateImageSource();
                    Foreground.UpdateImageSource();

                    UpdateAlignment();
                });
            }
            else
            {
                UpdateListBoxStyle();

                Background.UpdateImageSource();
                Foreground.UpdateImageSource();

                UpdateAlignment();
            }
        }


        // Reached on every path except the early return after a failed CheckViability.
        OnOpenUpdated = false;
    }

    #endregion
}
