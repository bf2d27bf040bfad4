/*
 * Connects the combo box's properties, colour expressions, item list and item headers to this
 * object's change handlers. SetNotificationChange first enables the base notification and
 * initialises the logic of selectionChanged. It then registers property-changed handlers, except
 * while LogicalCompiler.ValidatingApplication is set. Finally it either detaches AcceptExpression
 * when subscribed or at runtime, or registers property-changing handlers and AcceptExpression for
 * editing. Items added to itemsList.Items later get similar wiring through
 * OnItemsCollectionChanged, and HandleItemsUpdate and GetScreenTags are handed to the item list
 * and items as callbacks.
 */
using ConfigSuite.AttributeHelper;
using DynamicExpresso;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// Oggetto combobox.
	/// </summary>
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region INotificationObject

        /// <summary>
        /// Abilita/disabilita la notifica sulla modifica delle variabili
        /// </summary>
        public override bool SetNotificationChange()
        {
            // abilita la notifica propria di questo oggetto
            base.SetNotificationChange();

            // selectionChanged is passed to InitLogic before any null check, while the later
            // registrations on it are guarded against null.
            InitLogic(selectionChanged);

            background.SetNotificationChanges(IsSubscribed);
            foreground.SetNotificationChanges(IsSubscribed);

            // While the application is being validated, this block adds no property-changed or
            // collection-changed handlers, and the editor branch below skips some of its
            // registrations; the notification flags and screen-tag callbacks are still set.
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (selectionChanged != null)
                {
                    selectionChanged.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }

                foreground.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foreground.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                background.RegisterOnPropertyChanged(ProcessPropertyChanged);
                background.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                highlightItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
                highlightItem.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                selectedText.RegisterOnPropertyChanged(ProcessPropertyChanged);
                selectedIndex.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // intercetta il cambio delle variabili di ricalcolo da parte dell'editor
                inputEnabled.RegisterOnPropertyChanged(ProcessPropertyChanged);

                cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);

                numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // esign is optional, so both this registration and the changing registration below
                // are guarded against null.
                if (esign != null)
                {
                    esign.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }

                // The collection-changed handler on Items is what wires headers of items added
                // after this call; items already present are wired by the loop further down.
                itemsList.SetNotificationChanges(IsSubscribed);
                itemsList.RegisterOnPropertyChanged(ProcessPropertyChanged);
                itemsList.Items.RegisterOnCollectionChanged(OnItemsCollectionChanged);
            }

            foreground.SetNotificationChanges(IsSubscribed);
            background.SetNotificationChanges(IsSubscribed);
            highlightItem.SetNotificationChanges(IsSubscribed);

            // These two callbacks are registered in every mode, including validation, so the item
            // list can always reach the screen tags and the update hook.
            itemsList.RegisterGetScreenTag(GetScreenTags);
            itemsList.RegisterUpdateItems(HandleItemsUpdate);

            // Wires each existing item: a header-changed handler outside validation, the
            // screen-tag source, and one of the two expression modes chosen by the same test used
            // for the whole object.
            foreach (GItem item in itemsList.Items)
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    item.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }

                item.RegisterGetScreenTag(GetScreenTags);

                // Subscribed or runtime objects stop accepting expression values on headers;
                // otherwise, in the editor, headers get a changing handler and accept expressions.
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
					item.Header.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                }
                else
                {
                    if (!LogicalCompiler.ValidatingApplication)
                    {
                        item.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    }
                    item.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                }
            }

            // Same mode split as for the items: when subscribed or at runtime, AcceptExpression is
            // removed from the expression-bearing properties and the rendered comboItems get
            // changed handlers; otherwise the editor branch registers changing handlers and
            // AcceptExpression.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                selectedIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                selectedText.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                foreground.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                background.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);

                foreach (GText items in comboItems)
                {
                    items.RegisterOnPropertyChanged(ProcessPropertyChanged);
                }
            }
            else
            {
                // Editor branch: every editable property gets ProcessPropertyChanging, and the
                // expression properties also accept expression values through AcceptExpression.
                if (selectionChanged != null)
                {
                    selectionChanged.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                foreground.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foreground.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                foreground.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

                background.RegisterOnPropertyChanging(ProcessPropertyChanging);
                background.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                background.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

                highlightItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
                highlightItem.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                highlightItem.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

			    // registra gli eventi per il calcolo del numero di decimali visualizzati
                numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);

                selectedText.RegisterOnPropertyChanging(ProcessPropertyChanging);
                selectedText.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

                selectedIndex.RegisterOnPropertyChanging(ProcessPropertyChanging);
                selectedIndex.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

                if (esign != null)
                {
                    esign.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                inputEnabled.RegisterOnPropertyChanging(ProcessPropertyChanging);
                itemsList.RegisterOnPropertyChanging(ProcessPropertyChanging);
                cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // Always returns true; no path in this method reports a failure.
            return true;
        }
        #endregion

        /// <summary>
        /// Callback for item-list updates; it sets isInitialized only outside the runtime program,
        /// so at runtime an update leaves the flag unchanged.
        /// </summary>
        private void HandleItemsUpdate()
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                isInitialized = true;
            }
        }

        /// <summary>
        /// Returns the parent document's own screen-tag dictionary when the whole chain is
        /// non-null, otherwise a new empty dictionary, so callers never receive null.
        /// </summary>
        private Dictionary<string, string> GetScreenTags()
        {
            if (ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
            {
                return ParentDocument.ScreenTags.Dic;
            }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Marks the "GItem" part as changed for every collection action, including removals and
        /// resets, but only Add events wire the new items.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("GItem");

            // For an Add action NewItems is populated, so the count check only skips an empty
            // batch.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                foreach (GItem item in e.NewItems)
                {
                    // Null entries in the batch are skipped rather than throwing.
                    if (item == null)
                    {
                        continue;
                    }

                    // The header-changed handler is registered here whatever the validation mode,
                    // then the expression mode is chosen as for the existing items.
                    item.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);

                    if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        item.Header.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    }
                    else
                    {
                        item.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
                        item.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    }

                    // Links the header back to this combo box as its container.
                    item.Header.Container = this;
                }
            }
        }
    }
}
