/*
 * Subscribes or unsubscribes change events for the dynamic expressions of one MultiTagViewer item.
 * SubscribeTag checks the kind of graphic object the item holds and passes each relevant
 * expression to SubscribeExpression, together with a small integer code. On activation,
 * SubscribeExpression calls CreateTagEvent for each tag property the expression references and
 * stores the resulting events in eventSubscriptions, keyed by item ID plus code. On deactivation
 * it finds that key, unsubscribes the stored events and removes the entry. A call with activate
 * false therefore only undoes work recorded under the same item and code.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection.Emit;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using ScottPlot.Plottables;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects
{
	/// <summary>
	/// This class represent a MultiTagViewer.
	/// </summary>
	public partial class MultiTagViewer : 
		AbstractObjectWithItems,
		ICloneable,
		IEventHandler,
		INumberOfDecimals
	{
		public void SubscribeTag(IEngine e, bool activate, MultiTagViewerItem item, IEventHandler handler, string aux, int line)
		{
			if (item.GraphicObject == null)
			{
				return;
			}
			// Images skip the general and background/foreground sources. Their image expression is
			// subscribed further down with code 1 instead.
			if (!(item.GraphicObject is GItemImage))
			{
				// A general DynamicSource with an expression takes precedence. When it is present,
				// the separate background (code 1) and foreground (code 8) sources are not
				// subscribed.
				if (item.DynamicSource != null && item.DynamicSource.LogicalExpr != null)
				{
					SubscribeExpression(item.DynamicSource.LogicalExpr, activate, item, this, aux, 1, line);
				}
				else
				{
					if (item.BackgroundDynamicSource.LogicalExpr != null)
					{
						SubscribeExpression(item.BackgroundDynamicSource.LogicalExpr, activate, item, this, aux, 1, line);
					}
					if (item.ForegroundDynamicSource.LogicalExpr != null)
					{
						SubscribeExpression(item.ForegroundDynamicSource.LogicalExpr, activate, item, this, aux, 8, line);
					}
				}
			}

			if(item.GraphicObject is GItemText)
			{
				if(((GItemText)item.GraphicObject).Text.LogicalExpr != null)
				{
					// An expression whose source text is exactly "val" is not subscribed. The same
					// rule applies to the button, image, checkbox and combobox expressions below.
					if(((GItemText)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
					{
						SubscribeExpression(((GItemText)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
					}
				}
			}
			else if(item.GraphicObject is GItemButton)
			{
				if (((GItemButton)item.GraphicObject).Text.LogicalExpr != null)
				{
					if (((GItemButton)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
					{
						SubscribeExpression(((GItemButton)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
					}
				}
			}
			else if(item.GraphicObject is GItemImage)
			{
				if (((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr != null)
				{
					if (((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr.SourceCode != "val")
					{
						SubscribeExpression(((GItemImage)item.GraphicObject).DynamicImages.DynamicExpression.LogicalExpr, activate, item, this, aux, 1, line);
					}
				}
			}
			else if(item.GraphicObject is GItemCheckBox)
			{
				if(((GItemCheckBox)item.GraphicObject).Text.LogicalExpr != null)
				{
					if (((GItemCheckBox)item.GraphicObject).Text.LogicalExpr.SourceCode != "val")
					{
						SubscribeExpression(((GItemCheckBox)item.GraphicObject).Text.LogicalExpr, activate, item, this, aux, 0, line);
					}
				}
				if(((GItemCheckBox)item.GraphicObject).Value.LogicalExpr != null )
				{
					if(((GItemCheckBox)item.GraphicObject).Value.LogicalExpr.SourceCode != "val")
					{
						SubscribeExpression(((GItemCheckBox)item.GraphicObject).Value.LogicalExpr, activate, item, this, aux, 0, line);
					}
				}
			}
			else if(item.GraphicObject is GItemComboBox)
			{
				// Dynamic combobox items go through SubscribeTagEvents with their raw text and
				// code 6, not through SubscribeExpression.
				if(((GItemComboBox)item.GraphicObject).IsDynamicItems.Value)
				{
					if (((GItemComboBox)item.GraphicObject).DynamicItem.Text != "val")
					{
						SubscribeTagEvents(((GItemComboBox)item.GraphicObject).DynamicItem.Text, activate, item, this, aux, 6, line);
					}
				}
				// If SelectedItem and SelectedIndex have the same non-empty trimmed source, for
				// example "a" and " a ", neither is subscribed. On activation a warning naming the
				// parent document is logged instead.
				if (((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr != null &&
					((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr != null &&
					!string.IsNullOrEmpty(((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr.SourceCode.Trim()) &&
                    ((GItemComboBox)item.GraphicObject).SelectedItem.LogicalExpr.SourceCode.Trim() == ((GItemComboBox)item.GraphicObject).SelectedIndex.LogicalExpr.SourceCode.Trim())
				{
					if (activate)
					{
						Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(StringTable.AbstractGObject_ConcurrencyFields, ParentDocument.Name));
					}
				}
				else
				{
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

			// Runs for every item type on deactivation, but only when GraphicObject was non-null.
			if (!activate)
			{
				columnVisibilityOnOpen = null;
			}
		}


		private void SubscribeExpression(ILogicalExpr formula, bool activate, MultiTagViewerItem item, IEventHandler handler, string aux, int c, int line)
		{
			List<IEvent> events = new List<IEvent>();

			if (activate)
			{
				if (eventSubscriptions == null)
				{
					eventSubscriptions = new Dictionary<string, List<IEvent>>();
				}

				string fs = formula.SourceCode;
				// The current line is passed to the expression. If it yields no tag properties,
				// the raw source text is resolved as a tag name through ViewerTagManager.
				ITagProperty[] tagProperties = formula.GetTagProperties(new object[] { line });
				if (tagProperties.Length == 0)
				{
					tagProperties = ViewerTagManager.GetTagsPropertiesFromTagName(fs).Values.ToArray();
				}
				for (int j = 0; j < tagProperties.Length; j++)
				{
					ITagProperty tagProperty = tagProperties[j];
					CreateTagEvent(formula.SourceCode, activate, item, aux, c, ref events, tagProperty);
				}

				// If no events were produced, the dictionary is left unchanged, so a later
				// deactivation for this key does nothing.
				if (events.Count > 0)
				{
					// The key is a string concatenation: ItemID 12 with code 3 gives "123".
					// Several expressions can share a code (1 covers the dynamic source,
					// background and image), so their events collect under one key.
					if (eventSubscriptions.ContainsKey(item.ItemID.ToString() + c.ToString()))
					{
						eventSubscriptions[item.ItemID.ToString() + c.ToString()].AddRange(events);
						return;
					}
					eventSubscriptions.Add(item.ItemID.ToString() + c.ToString(), events);
				}
			}
			else
			{
				// Deactivating before any activation has created the dictionary is a no-op.
				if(eventSubscriptions == null)
				{
					return;
				}
				if (eventSubscriptions.ContainsKey(item.ItemID.ToString() + c.ToString()))
				{
					events = eventSubscriptions[item.ItemID.ToString() + c.ToString()];
					for (int i = 0; i < events.Count; i++)
					{
						IEvent evt = events[i];

						// Only events whose Info is a List<object> are unsubscribed. The first
						// element is taken as the ITagProperty, and Subscribe is called with
						// activate false.
						if (evt.Info is List<object>)
						{
							(((List<object>)evt.Info)[0] as ITagProperty).Subscribe(evt, activate, false);
						}
					}
					// Removing the key makes a repeated deactivation for the same item and code do
					// nothing.
					eventSubscriptions.Remove(item.ItemID.ToString() + c.ToString());
				}
			}
		}
	}
}
