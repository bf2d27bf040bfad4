/*
 * Subscribes or unsubscribes the tag events behind a multi-tag viewer item's dynamic properties.
 * SubscribeTag picks the bound expressions from the item's graphic object type and hands each one
 * to SubscribeExpression with a numeric dynamic-type code. Combo box dynamic item lists go to
 * BindTagEvents instead. SubscribeExpression records the events it creates in eventHandlersByName
 * under the item ID followed by that code, so that a later call with activate false can find them,
 * unsubscribe them and remove the entry.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Dynamics

        /// <summary>
        /// A true activate subscribes and a false one unsubscribes; aux is passed on as the tag
        /// name. The codes used are 1 for colour and image dynamics, 8 for foreground, 0 for text
        /// or check values, 6 for combo items, 3 for selected item and 2 for selected index.
        /// </summary>
        public void SubscribeTag(IEngine e, bool activate, MultiTagViewerItem item, IEventHandler handler, string aux, int line)
        {
            // This early return also skips the colVisOnOpenValues reset at the end.
            if (item.GraphicObject == null)
                return;

            // A single DynamicSource expression takes precedence; only without one are background
            // and foreground subscribed separately.
            if (!(item.GraphicObject is GItemImage))
            {
                if (item.DynamicSource != null && item.DynamicSource.LogicalExpr != null)
                {
                    SubscribeExpression(item.DynamicSource.LogicalExpr, activate, item, this, aux, 1, line);
                }
                else
                {
                    // Background shares code 1 with DynamicSource, so both land under the same key
                    // and are unsubscribed together.
                    if (item.BackgroundDynamicSource.LogicalExpr != null)
                        SubscribeExpression(item.BackgroundDynamicSource.LogicalExpr, activate, item, this, aux, 1, line);

                    if (item.ForegroundDynamicSource.LogicalExpr != null)
                        SubscribeExpression(item.ForegroundDynamicSource.LogicalExpr, activate, item, this, aux, 8, line);
                }
            }

            if (item.GraphicObject is GItemText)
            {
                if (((GItemText)item.GraphicObject).Text.LogicalExpr != null)
                {
                    // Expressions whose source is exactly "val" are skipped, and so are the text,
                    // value and selection bindings below that match it.
                    if (((GItemText)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
                    {
                        SubscribeExpression(((GItemText)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
                    }
                }
            }
            else if (item.GraphicObject is GItemButton)
            {
                if (((GItemButton)item.GraphicObject).Text.LogicalExpr != null)
                {
                    if (((GItemButton)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
                    {
                        SubscribeExpression(((GItemButton)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
                    }
                }
            }
            else if (item.GraphicObject is GItemImage)
            {
                if (((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr != null)
                {
                    if (((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr.SourceCode != "val")
                    {
                        SubscribeExpression(((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr, activate, item, this, aux, 1, line);
                    }
                }
            }
            else if (item.GraphicObject is GItemCheckBox)
            {
                if (((GItemCheckBox)item.GraphicObject).Text.LogicalExpr != null)
                {
                    if (((GItemCheckBox)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
                    {
                        SubscribeExpression(((GItemCheckBox)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
                    }
                }
                if (((GItemCheckBox)item.GraphicObject).Value.LogicalExpr != null)
                {
                    if (((GItemCheckBox)item.GraphicObject).Value.LogicalExpr.SourceCode != "val")
                    {
                        SubscribeExpression(((GItemCheckBox)item.GraphicObject).Value.LogicalExpr, activate, item, this, aux, 0, line);
                    }
                }
            }
            else if (item.GraphicObject is GItemComboBox)
            {
                if (((GItemComboBox)item.GraphicObject).IsDynamicItems.Value == true)
                {
                    // DynamicItem.Text is a plain string here, so it is passed to BindTagEvents
                    // rather than SubscribeExpression.
                    if (((GItemComboBox)item.GraphicObject).DynamicItem.Text != "val")
                    {
                        BindTagEvents(((GItemComboBox)item.GraphicObject).DynamicItem.Text, activate, item, this, aux, 6, line);
                    }
                }

                // Binding selected item and selected index to the same trimmed, non-blank source
                // counts as a conflict, and then neither is subscribed. For example, "T1.Level "
                // and "T1.Level" both trim to "T1.Level".
                if (((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr != null
                    && ((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr != null
                    && !string.IsNullOrEmpty(((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr.SourceCode.Trim())
                    && ((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr.SourceCode.Trim() == ((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr.SourceCode.Trim())
                {
                    // The error is logged only when activating, so deactivation passes this branch
                    // silently.
                    if (activate == true)
                        Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.AbstractGObject_ConcurrencyFields, this.ParentDocument.Name));
                }
                else
                {
                    // Codes 3 and 2 give the two selection bindings separate keys, so each can be
                    // removed on its own.
                    if (((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr != null)
                    {
                        if (((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr.SourceCode != "val")
                        {
                            SubscribeExpression(((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr, activate, item, this, aux, 3, line);
                        }
                    }
                    if (((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr != null)
                    {
                        if (((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr.SourceCode != "val")
                        {
                            SubscribeExpression(((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr, activate, item, this, aux, 2, line);
                        }
                    }
                }
            }

            // The cached visibility values are dropped only after every unsubscription above has
            // run.
            if (activate == false)
                colVisOnOpenValues = null;
        }

        /// <summary>
        /// When deactivating, the expression is not read; the events are found by key alone.
        /// </summary>
        private void SubscribeExpression(ILogicalExpr expression, bool activate, MultiTagViewerItem item, IEventHandler handler,
            String tagName, int dynamicType, int line)
        {
            List<IEvent> lEvents = new List<IEvent>();
            string key;
            int i = 0;

            // The events stored under the key are unsubscribed through the first element of their
            // Info list. Events whose Info is not a List<object> are not unsubscribed, but they
            // are still discarded with the key.
            if (activate == false)
            {
                if (eventHandlersByName == null)
                    return;

                // Item ID 12 with code 3 gives the key "123".
                key = item.ItemID.ToString() + dynamicType.ToString();
                if (eventHandlersByName.ContainsKey(key) == false)
                    return;

                lEvents = eventHandlersByName[key];
                while (i < lEvents.Count)
                {
                    IEvent evt = lEvents[i];
                    if (evt.Info is List<object>)
                    {
                        (((List<object>)evt.Info)[0] as ITagProperty).Subscribe(evt,
                            activate, false);
                    }
                    i++;
                }
                eventHandlersByName.Remove(key);
                return;
            }

            // The map is created lazily on the first activation.
            if (eventHandlersByName == null)
                eventHandlersByName = new Dictionary<string, List<IEvent>>();

            string sourceCode = expression.SourceCode;
            // The line argument is passed to GetTagProperties. When no tags are found, the whole
            // source text is looked up as a tag name instead.
            ITagProperty[] trackTags = expression.GetTagProperties(line);
            if (trackTags.Length == 0)
                trackTags = ViewerTagManager.GetTagsPropertiesFromTagName(sourceCode).Values.ToArray();

            i = 0;
            while (i < trackTags.Length)
            {
                ITagProperty tp = trackTags[i];
                // CreateTagEvent adds each tag's events to lEvents through the ref parameter.
                CreateTagEvent(expression.SourceCode, activate, item, tagName, dynamicType, ref lEvents, tp);
                i++;
            }

            // Nothing is stored when no events were created, so no key ever maps to an empty list.
            if (lEvents.Count <= 0)
                return;

            key = item.ItemID.ToString() + dynamicType.ToString();
            // A repeat activation for an existing key adds to its list, so one deactivation
            // removes every event gathered under that key.
            if (eventHandlersByName.ContainsKey(key))
                eventHandlersByName[key].AddRange(lEvents);
            else
                eventHandlersByName.Add(key, lEvents);
        }

        #endregion
    }
}
