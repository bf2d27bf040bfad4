/*
 * Subscribes the list box's handlers to change notifications from its item table, its items, its
 * selection expressions and its visual properties, so edits to any of them reach the list box.
 * Registration happens in tiers. Property-changed and screen-tag handlers are attached in every
 * mode. Property-changing and expression-acceptance handlers are attached only when the
 * application is not being validated. The remaining changing handlers and InitLogic run only
 * outside runtime. Every path, including both early exits, returns true.
 */
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects;

/// <summary>
/// Class that stores list box information.
/// </summary>
[DataContract(Name = "GListBox", Namespace = "Graphics.Objects")]
internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler,
    Graphics.Objects.Properties.INumberOfDecimals
{
    /// <summary>
    ///  Set notification in non recived tags.
    /// </summary>
    public override bool SetNotificationChange()
    {
        // Runs the base registration before the list-box-specific subscriptions are added.
        base.SetNotificationChange();

        // The item table gets the changed handler, the screen-tag lookup, the item-update callback
        // and a collection-change callback, and then receives the current IsSubscribed state.
        _gtItems.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _gtItems.RegisterGetScreenTag(_gtItems_getScreenTag);
        _gtItems.RegisterUpdateItems(_gtItems_UpdateItemsEvent);
        _gtItems.Items.RegisterOnCollectionChanged(_gtItems_CollectionChanged);
        _gtItems.SetNotificationChanges(IsSubscribed);

        // Each existing item's header gets the changed handler and each item gets the screen-tag
        // lookup even during validation; the continue skips only that item's changing and
        // expression hooks.
        foreach (GItem item in _gtItems.Items)
        {
            item.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);
            item.RegisterGetScreenTag(_gtItems_getScreenTag);

            if (LogicalCompiler.ValidatingApplication)
                continue;

            item.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
            item.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        }

        foreach (var item in _items)
            item.RegisterOnPropertyChanged(ProcessPropertyChanged);

        // _selectionChanged and _esign can be null, so each is subscribed only when present, here
        // and again below.
        if (_selectionChanged != null)
            _selectionChanged.RegisterOnPropertyChanged(ProcessPropertyChanged);

        m_exprSelectedIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
        m_exprSelectedText.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _background.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _highlightItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
        _highlightItem.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
        if (_esign != null)
            _esign.RegisterOnPropertyChanged(ProcessPropertyChanged);

        // During validation only changed notifications are wired: no changing or
        // expression-acceptance handlers are attached to any property.
        if (LogicalCompiler.ValidatingApplication)
            return true;

        m_exprSelectedIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
        m_exprSelectedIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        m_exprSelectedText.RegisterOnPropertyChanging(ProcessPropertyChanging);
        m_exprSelectedText.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        _cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _foreground.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _foreground.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        _background.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _background.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _background.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        _highlightItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _highlightItem.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
        _highlightItem.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
        if (_esign != null)
            _esign.RegisterOnPropertyChanging(ProcessPropertyChanging);

        // At runtime the item table, the items and _selectionChanged get no changing handler, and
        // InitLogic is not called.
        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            return true;

        _gtItems.RegisterOnPropertyChanging(ProcessPropertyChanging);

        foreach (var item in _items)
            item.RegisterOnPropertyChanging(ProcessPropertyChanging);

        if (_selectionChanged != null)
            _selectionChanged.RegisterOnPropertyChanging(ProcessPropertyChanging);


        // Reached only outside validation and runtime; _selectionChanged is passed even when it is
        // null.
        InitLogic(_selectionChanged);

        return true;
    }
}
