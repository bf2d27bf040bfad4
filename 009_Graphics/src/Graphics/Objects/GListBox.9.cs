/*
 * Sets up change notification for a list box by wiring handlers onto its color, highlight,
 * selection, corner radius, decimals, sign and item objects after the base setup and InitLogic
 * run. ProcessPropertyChanged is attached only when the logical compiler is not validating the
 * application. In subscribed or runtime mode, AcceptExpression is detached from the expressions,
 * and the method returns early after hooking each GText in _items. Otherwise,
 * ProcessPropertyChanging and AcceptExpression are attached so that edits can be intercepted
 * before they apply.
 */
using System;
using System.Xml.Serialization;
using Kernel;
using Kernel.Tag;
using Graphics.Objects.Properties;
using Kernel.Logic;
using ConfigSuite.RuntimeConfiguration;
using System.Drawing;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Both exit paths return true, so callers cannot tell subscribed or runtime setup from
        /// design-time setup by the result.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // _selectionChanged goes to InitLogic before any null check, so InitLogic receives it
            // even when it is null; the checks below guard only the registrations.
            InitLogic(_selectionChanged);
            _background.SetNotificationChanges(IsSubscribed);
            _foreground.SetNotificationChanges(IsSubscribed);
            // While the application is being validated, no changed handlers are attached, so
            // validation does not call ProcessPropertyChanged.
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (_selectionChanged is not null)
                    _selectionChanged.RegisterOnPropertyChanged(ProcessPropertyChanged);

                _foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                _background.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                _highlightItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _highlightItem.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                m_exprSelectedText.RegisterOnPropertyChanged(ProcessPropertyChanged);
                m_exprSelectedIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
                _numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (_esign is not null)
                    _esign.RegisterOnPropertyChanged(ProcessPropertyChanged);

                _gtItems.SetNotificationChanges(IsSubscribed);
                _gtItems.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Adding or removing entries in the item list goes to _gtItems_CollectionChanged,
                // separate from property changes on _gtItems itself.
                _gtItems.Items.RegisterOnCollectionChanged(_gtItems_CollectionChanged);
            }
            // Foreground and background get SetNotificationChanges a second time with the same
            // IsSubscribed value; the highlight item gets it only here.
            _foreground.SetNotificationChanges(IsSubscribed);
            _background.SetNotificationChanges(IsSubscribed);
            _highlightItem.SetNotificationChanges(IsSubscribed);

            // The screen-tag and update-items callbacks are registered in every mode, including
            // validation and runtime.
            _gtItems.RegisterGetScreenTag(_gtItems_getScreenTag);
            _gtItems.RegisterUpdateItems(_gtItems_UpdateItemsEvent);
            // Only the GItem entries present at this call are visited, and each one gets the same
            // screen-tag callback as the collection.
            foreach (GItem b in _gtItems.Items)
            {
                if (!LogicalCompiler.ValidatingApplication)
                    b.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);
                b.RegisterGetScreenTag(_gtItems_getScreenTag);
                // In subscribed or runtime mode, header expressions have AcceptExpression removed;
                // in design mode, they get both the changing handler and AcceptExpression.
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    b.Header.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                else
                {
                    if (!LogicalCompiler.ValidatingApplication)
                        b.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    b.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                }
            }

            // This branch detaches AcceptExpression from the selection and color expressions,
            // hooks each GText in _items, and skips every changing registration below.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                m_exprSelectedIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                m_exprSelectedText.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                _foreground.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                _background.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                _highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                foreach (GText item in _items)
                    item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                return true;
            }

            // Reached only in design mode: the members that received changed handlers now also
            // receive ProcessPropertyChanging, and each expression accepts values through
            // AcceptExpression.
            if (_selectionChanged is not null)
                _selectionChanged.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _foreground.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _foreground.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            _background.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _background.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _background.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            _highlightItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _highlightItem.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _highlightItem.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            _numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);

            m_exprSelectedText.RegisterOnPropertyChanging(ProcessPropertyChanging);
            m_exprSelectedText.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            m_exprSelectedIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
            m_exprSelectedIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            if (_esign is not null)
                _esign.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _gtItems.RegisterOnPropertyChanging(ProcessPropertyChanging);
            _cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
            return true;
        }
    }
}
