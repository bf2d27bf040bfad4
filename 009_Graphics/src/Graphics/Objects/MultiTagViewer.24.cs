/*
 * Collects the tags of a tag tree that match this viewer's columns, and keeps the grid's row
 * subscriptions in sync with them. VisitTags walks vectors and tag managers recursively and
 * records matching tags in arrayTypes, keyed by their hash code. Only the outermost call
 * re-subscribes every row's items and attaches the wrapper callbacks; nested calls pass
 * subscribeRows as false. OnUpdateTextBox is one of those callbacks and pushes a wrapper's text
 * into the grid's current cell.
 */
using System;
using System.Collections.Generic;
using Kernel.Tag;
using Graphics.Objects.ItemObjects;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Методы

        /// <summary>
        /// Обход тегов источника: собирает подходящие теги
        /// и заново подписывает строки таблицы
        /// </summary>
        /// <param name="source">Источник тегов</param>
        /// <param name="target">Приёмник</param>
        /// <param name="matched">Найден подходящий тег</param>
        private void VisitTags(ITypeString source, ITypeString target, ref bool matched, bool subscribeRows = true)
        {
            // The grid is detached while arrayTypes and the rows change, and is re-attached at the
            // end of every call, nested ones included.
            dataGrid.ItemsSource=null;
            bool addSource=false;

            if (source is AbstractVector vector)
            {
                // An empty dynamic vector has no elements to visit yet, so its sample element is
                // registered instead, with null positions. It is registered whether or not
                // MatchTag succeeds.
                if (source is DynamicVector && !IsSubscribed && vector.Count == 0)
                {
                    var emptyPositions=new int[3];
                    matched=MatchTag(source, emptyPositions);
                    var sample=vector.getSample();
                    if (!arrayTypes.ContainsKey(sample.GetHashCode()))
                        arrayTypes.Add(sample.GetHashCode(), new KeyValuePair<ITypeString, int[]>(sample, null));
                }
                else
                {
                    // Only a vector that is walked to its end is itself considered for arrayTypes
                    // below.
                    addSource=true;
                    int visited=0;
                    vector.Reset();
                    while (vector.MoveNext())
                    {
                        var item=vector.Current;
                        //В режиме разработки обходим только первые элементы
                        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && visited > 5)
                        {
                            // The check runs before the increment, so six elements are processed;
                            // at the seventh the loop stops, and the truncated vector is not added
                            // as a source.
                            addSource=false;
                            break;
                        }
                        visited++;
                        if (item == null)
                            continue;
                        if (item is TagManager)
                        {
                            // Nested managers are walked recursively. An enclosing manager target
                            // is kept; otherwise the nested manager becomes the target.
                            VisitTags(item, target is TagManager ? target : item, ref matched, false);
                            continue;
                        }
                        var itemPositions=new int[3];
                        if (MatchTag(item, itemPositions) && !arrayTypes.ContainsKey(item.GetHashCode()))
                            arrayTypes.Add(item.GetHashCode(), new KeyValuePair<ITypeString, int[]>(item, null));
                    }
                }
            }
            else if (source is TagManager manager)
            {
                // One positions array is shared by every MatchTag call in this loop and by the
                // check after it.
                var positions=new int[3];
                for (int index = 0; index < manager.Tags.Count; index++)
                {
                    var tag=manager.Tags[index] as ITypeString;
                    if (tag is AbstractVector tagVector)
                    {
                        // A vector of managers becomes its own target; a vector of plain tags
                        // keeps the current target. The vector's own match is then added to
                        // matched.
                        VisitTags(tag, tagVector.getSample() is TagManager ? tag : target, ref matched, false);
                        matched=matched || MatchTag(tag, positions);
                    }
                    else if (tag is TagManager)
                    {
                        VisitTags(tag, target is TagManager ? target : tag, ref matched, false);
                    }
                    else if (tag is ITag)
                    {
                        VisitTags(tag, target, ref matched, false);
                    }
                }

                // This fallback runs only when nothing inside the manager matched. The manager
                // itself must still match, and its elements are then taken from the dynamic vector
                // found under the resolved name.
                if (!matched && MatchTag(source, positions))
                {
                    string tagName="";
                    if (TryResolveTagName(source, ref tagName))
                    {
                        var resolved=manager.Get(tagName) as DynamicVector;
                        if (resolved != null)
                        {
                            resolved.Reset();
                            while (resolved.MoveNext())
                            {
                                var item=resolved.Current;
                                if (item != null && !arrayTypes.ContainsKey(item.GetHashCode()))
                                    arrayTypes.Add(item.GetHashCode(), new KeyValuePair<ITypeString, int[]>(item, null));
                            }
                        }
                    }
                }
            }
            else
            {
                addSource=true;
            }

            if (addSource)
            {
                var sourcePositions=new int[3];
                if (MatchTag(source, sourcePositions))
                {
                    // The key depends on the first column's path. A path without a dot keys the
                    // source itself. A dotted path keys the source only when the target is a
                    // registered manager; otherwise it keys the target.
                    if (!Config.ColumnsFields[0].Path.Contains("."))
                    {
                        arrayTypes.Add(source.GetHashCode(), new KeyValuePair<ITypeString, int[]>(source, sourcePositions));
                    }
                    else if (target is TagManager targetManager && TagManager.Managers.ContainsValue(targetManager))
                    {
                        if (!arrayTypes.ContainsKey(source.GetHashCode()))
                            arrayTypes.Add(source.GetHashCode(), new KeyValuePair<ITypeString, int[]>(source, sourcePositions));
                    }
                    else if (!arrayTypes.ContainsKey(target.GetHashCode()))
                    {
                        arrayTypes.Add(target.GetHashCode(), new KeyValuePair<ITypeString, int[]>(target, sourcePositions));
                    }
                }
            }

            // Only the top-level call reaches this block, because recursive calls pass false.
            if (subscribeRows)
            lock (rows)
                foreach (var row in rows)
                {
                    row.Reset();
                    while (row.MoveNext())
                    {
                        // The item's column index is passed as a string, and the row number is
                        // offset by Config.StartIndex. For example, row index 1 with StartIndex 1
                        // is subscribed as 2.
                        SubscribeTag(_engine, true, row.Current.Value.MultiTagItem,
                            this,
                            config.ColumnsFields.IndexOf(row.Current.Value.MultiTagItem)
                                .ToString(), rows.IndexOf(row) + Config.StartIndex);
                        var wrapper=row.Current.Value;
                        wrapper.RegisterOnPropertyChanged(OnSourcePropertyChanged);
                        wrapper.RegisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                        wrapper.RegisterOnGetGridCellEvent(FindRowCell);
                    }
                }
            dataGrid.ItemsSource=rows;
        }

        private void OnUpdateTextBox(MultiTagViewerRowItemWrapper wrapper)
        {
            // The index is checked against the grid's item count, so a wrapper pointing past the
            // current rows is ignored.
            if (dataGrid.Items.Count > wrapper.Index && dataGrid.Items[wrapper.Index] is MultiTagViewerRow)
            {
                var currentCell=dataGrid.CurrentCell;
                // The text goes to the column of the grid's current cell, not to a column derived
                // from the wrapper.
                ApplyTextToRow(wrapper.MultiTagItem.GraphicObject as GItemText, currentCell.Column.DisplayIndex, wrapper.Index);
            }
        }
        #endregion
    }
}
