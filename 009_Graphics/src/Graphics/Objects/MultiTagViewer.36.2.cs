using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Private Members

        /// <summary>
        /// Establece las subscripciones de los los datos del panel
        /// </summary>
        /// <param name="TagOfPanel">Tag del Panel</param>
        /// <param name="setFirstValue">Actualizar el valor</param>
        private void BindTagEvents(string TagOfPanel, bool setFirstValue, MultiTagViewerItem item, IEventHandler handler, string auxProp, int index, int id)
        {
            // Collects the events created in this call, so they can be stored under this row's key
            // and subscribed again later without being rebuilt.
            List<IEvent> eventSubscribers = new List<IEvent>();
            // When setFirstValue is true the events are created and subscribed. When it is false,
            // only the stored events for this item and index are subscribed again, and nothing new
            // is created.
            if (setFirstValue)
            {
                if (eventHandlersByName == null)
                {
                    eventHandlersByName = new Dictionary<string, List<IEvent>>();
                }

                // If the panel tag parses without error, only the text before the first '.' or '['
                // is kept and then reduced to its base tag name.
                ScreenTagEnumerator evEnum = new ScreenTagEnumerator(TagOfPanel);
                if (evEnum.MoveNext() && evEnum.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    var parameterTags = evEnum.Current.OriginalCall.Split('.', '[');
                    TagOfPanel = ResolveTagPath(parameterTags[0]);
                }

                // An "[index]" placeholder and everything after it are cut off, so the lookup uses
                // only the vector's base name.
                if (TagOfPanel.Contains("[index]"))
                {
                    TagOfPanel = TagOfPanel.Substring(0, TagOfPanel.IndexOf("[index]"));
                }
                string[] strElem = ViewerTagManager.GetTagValues(TagOfPanel, "");
                int currentIndex = 0;
                while (currentIndex < strElem.Length)
                {
                    // Every element tag gets an event with id 7, which ProcessEvent sends to
                    // SyncComboBoxSelection for combo boxes. A name that yields no tag property is
                    // skipped inside CreateTagEvent.
                    CreateTagEvent(TagOfPanel, setFirstValue, item, auxProp, 7, ref eventSubscribers, ViewerTagManager.GetTagProperty(TagKey.FormatTagName(strElem[currentIndex]), true));
                    currentIndex++;
                }

                // Vectors with a dynamic size also get an event with the caller's index, so size
                // changes are delivered as well.
                ITagProperty vectorSizeProperty = ViewerTagManager.GetDynamicVectorSize(TagKey.FormatTagName(TagOfPanel));
                if (vectorSizeProperty != null)
                {
                    CreateTagEvent(TagOfPanel, setFirstValue, item, auxProp, index, ref eventSubscribers, vectorSizeProperty);
                }

                if (eventSubscribers.Count > 0)
                {
                    // The key is ItemID and index joined with no separator, so item 1 with index
                    // 23 and item 12 with index 3 both give the key "123" and share one list.
                    if (!eventHandlersByName.ContainsKey(item.ItemID.ToString() + index.ToString()))
                    {
                        eventHandlersByName.Add(item.ItemID.ToString() + index.ToString(), eventSubscribers);
                    }
                    else
                    {
                        // A repeated binding for the same key adds its events to the stored list,
                        // so the list can hold duplicate events.
                        eventHandlersByName[item.ItemID.ToString() + index.ToString()].AddRange(eventSubscribers);
                    }
                }
                evEnum.Dispose();
            }
            else if (eventHandlersByName != null && eventHandlersByName.ContainsKey(item.ItemID.ToString() + index.ToString()))
            {
                eventSubscribers = eventHandlersByName[item.ItemID.ToString() + index.ToString()];
                int index2 = 0;
                while (index2 < eventSubscribers.Count)
                {
                    var currentEv = eventSubscribers[index2];
                    // Only events whose Info is the list built by CreateTagEvent are subscribed
                    // again. The first entry of that list is the tag property.
                    if (currentEv.Info is List<object> lo)
                    {
                        var prop = (lo[0] as ITagProperty);
                        prop.Subscribe(currentEv, setFirstValue, false);
                    }
                    index2++;
                }
                eventHandlersByName.Remove(item.ItemID.ToString() + index.ToString());
            }
        }

#if false // repeat of MultiTagViewer.37.cs
        private void CreateTagEvent(string TagOfPanel, bool setFirstValue, MultiTagViewerItem item, string auxProp, int id, ref List<IEvent> eventSubscribers, ITagProperty tagProperty)
        {
            IEvent ev;
            List<object> objs;

            if (tagProperty == null)
            {
                // No se encuentra el tagProperty a partir del nombre del tag
                return;
            }

            // The panel tag name is normalised before it goes into Info, and ProcessEvent reads it
            // back as graphicalProp.
            TagOfPanel = TagKey.FormatTagName(TagOfPanel);
            ev = _engine.CreateEvent(EngEventType.ET_TAG, TagEventType.TAG_VALUE);
            // Agregamos el tag a la lista de eventos y lo vinculamos a los tagProperties para que sepan a quien dar aviso
            ev.Handler = this;
            // The order of Info matters: index 0 is the tag property, 1 is the panel tag name, and
            // 2 is the row item. ProcessEvent reads the entries by these positions.
            objs = new List<object>() { tagProperty, TagOfPanel, item };
            ev.Info = objs;
            ev.Id = id;
            // Aux carries the auxiliary property as text, and ProcessEvent parses it into an int
            // id. Text that is not a number gives an id of 0.
            ev.Aux = auxProp;
            tagProperty.Subscribe(ev, setFirstValue, false);
            eventSubscribers.Add(ev);
        }

        /// <summary>
        /// Procesa el evento de actualizar los eventos
        /// </summary>
        /// <param name="ev">Evento a procesar</param>
        public void ProcessEvent(IEvent ev)
        {
            ITagProperty tagProperty = null;
            string graphicalProp = null;
            MultiTagViewerItem item;
            int id;

            // Events with id 5 are batch notifications. The isDisposed flag is set while one is
            // being handled, so a nested call returns at once instead of being handled twice.
            if (ev.Id == 5)
            {
                if (isDisposed)
                {
                    return;
                }
                isDisposed = true;
                _ = ev.Info;
                countApplied = true;
                isDisposed = false;
                return;
            }

            tagProperty = (ev.Info as List<object>)[0] as ITagProperty;
            graphicalProp = (ev.Info as List<object>)[1] as string;
            item = (ev.Info as List<object>)[2] as MultiTagViewerItem;
            int.TryParse(ev.Aux, out id);

            // Ids 1 and 8 update colours for every kind of graphic object, before the
            // type-specific handling below.
            if (ev.Id == 1 || ev.Id == 8)
            {
                ApplyColors(item, id);
            }

            switch (item.GraphicObject)
            {
                case ItemObjects.GItemText textItem:
                    if (ev.Id == 0)
                    {
                        MarkItemsChanged(textItem);
                    }
                    break;
                case ItemObjects.GItemButton buttonItem:
                    if (ev.Id == 0)
                    {
                        MarkItemsChanged(buttonItem);
                    }
                    break;
                case ItemObjects.GItemImage imageItem:
                    if (ev.Id == 1 && tagProperty != null)
                    {
                        ApplyImages(imageItem, id);
                    }
                    break;
                case ItemObjects.GItemCheckBox checkBoxItem:
                    if (tagProperty != null && ev.Id == 0)
                    {
                        MarkItemsChanged(checkBoxItem);
                    }
                    break;
                case ItemObjects.GItemComboBox comboBoxItem:
                    switch (ev.Id)
                    {
                        case 6:
                            if (tagProperty != null)
                            {
                                PopulateComboItems(graphicalProp, comboBoxItem, id);
                            }
                            break;
                        case 7:
                            if (tagProperty != null)
                            {
                                SyncComboBoxSelection(graphicalProp, comboBoxItem, id);
                            }
                            break;
                        // Id 2 is passed on even when the tag property is null, unlike ids 6 and
                        // 7.
                        case 2:
                            ApplyValuesToRows(tagProperty, comboBoxItem, id);
                            break;
                        case 3:
                            CollectRowExpressions(comboBoxItem, id);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
#endif

        #endregion Private Members
    }
}
