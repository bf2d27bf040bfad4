/*
 * Collects tags from a source into the viewer's rows, recursing through vectors and tag managers.
 * Whether the configured data source is a dotted path decides the mode: a dotted path adds items
 * directly, while a plain name keeps only items that MatchTag accepts. Every candidate passes the
 * same window: currentIndex counts candidates, and one is added only once currentIndex reaches
 * Config.StartIndex and, when UseCount is set, while rows holds fewer than Config.Count.
 * currentIndex is never reset here, so it keeps counting across recursive calls.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects;

public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
{
    #region Methods 

    /// <summary>
    /// matched is passed by ref so recursive calls can report a match upward; once true, it stops
    /// the tag manager from being matched and added itself.
    /// </summary>
    private void CollectTags(ITypeString source, ref bool matched)
    {
        // The lock on rows is reentrant, so recursive calls on the same thread do not block.
        lock (rows)
        {
            // StringSplitOptions.None keeps empty segments, so "Plant.Level" and even "Plant."
            // both give two parts and take the dotted branch.
            string[] path = config.DataSource.Trim().Split('.', StringSplitOptions.None);

            if (path.Length > 1)
            {
                if (source is AbstractVector items)
                {
                    items.Reset();
                    while (items.MoveNext())
                    {
                        ITypeString item = items.Current;
                        // Example: StartIndex 2, UseCount true, Count 3: items at currentIndex 0
                        // and 1 are skipped, those at 2, 3 and 4 are added, and later ones are
                        // still counted but rejected.
                        if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                        {
                            rows.Add(item, Config.StartIndex);
                        }
                        currentIndex++;
                    }
                }
                else
                {
                    if (source is TagManager)
                    {
                        // A tag manager is replaced by the member the path resolves to before it
                        // is added.
                        source = ResolveMember(source, path);
                    }
                    if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                    {
                        rows.Add(source, Config.StartIndex);
                    }
                    currentIndex++;
                }
            }
            else if (source is AbstractVector vector)
            {
                // An empty, unsubscribed dynamic vector has nothing to iterate, so one sample from
                // getSample stands in for it.
                if (source is DynamicVector && !base.IsSubscribed && vector.Count == 0)
                {
                    int[] sampleIndices = new int[3];
                    matched |= MatchTag(source, sampleIndices);
                    if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                    {
                        rows.Add(vector.getSample(), Config.StartIndex);
                    }
                    currentIndex++;
                }
                else
                {
                    vector.Reset();
                    while (vector.MoveNext())
                    {
                        ITypeString item = vector.Current;
                        if (item == null)
                        {
                            continue;
                        }
                        // Nested tag managers are recursed into and do not use up an index
                        // themselves.
                        if (item is TagManager)
                        {
                            CollectTags(item, ref matched);
                            continue;
                        }
                        int[] itemIndices = new int[3];
                        // Only items that MatchTag accepts advance currentIndex, and the indices
                        // it fills travel with the row.
                        if (!MatchTag(item, itemIndices))
                        {
                            continue;
                        }
                        if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                        {
                            rows.Add(item, itemIndices, Config.StartIndex);
                        }
                        currentIndex++;
                    }
                }
            }
            else if (source is TagManager tagManager)
            {
                // One indices array is reused across the loop and by the final check on the
                // manager itself.
                int[] indices = new int[3];
                IList<object> tags = tagManager.Tags;
                for (int i = 0; i < tags.Count; i++)
                {
                    ITypeString temp = tags[i] as ITypeString;
                    if (temp is AbstractVector)
                    {
                        CollectTags(temp, ref matched);
                        // Recursion runs before the match test, so a vector's items are collected
                        // even when the vector itself matches.
                        matched = matched || MatchTag(temp, indices);
                    }
                    else if (temp is TagManager)
                    {
                        CollectTags(temp, ref matched);
                    }
                }

                // If the manager's name resolves, the values of that named vector become rows;
                // otherwise the manager itself becomes one row.
                if (!matched && MatchTag(source, indices))
                {
                    string name = "";
                    if (TryResolveTagName(source, ref name))
                    {
                        isDynamicVector = true;
                        AbstractVector values = tagManager.Get(name) as DynamicVector;
                        values.Reset();
                        while (values.MoveNext())
                        {
                            ITypeString value = values.Current;
                            if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                            {
                                rows.Add(value, Config.StartIndex);
                            }
                            currentIndex++;
                        }
                    }
                    else
                    {
                        if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                        {
                            rows.Add(source, Config.StartIndex);
                        }
                        currentIndex++;
                    }
                }
            }
            else
            {
                int[] indices = new int[3];
                if (MatchTag(source, indices))
                {
                    if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                    {
                        rows.Add(source, indices, Config.StartIndex);
                    }
                    currentIndex++;
                }
            }

            // rows counts every row collected so far, not just those from this call, so this
            // fallback fires only while the whole collection is still empty.
            if (rows.Count == 0 && source is ITag)
            {
                if (currentIndex >= Config.StartIndex && (!Config.UseCount || rows.Count < Config.Count))
                {
                    rows.Add(source, Config.StartIndex);
                }
                currentIndex++;
            }
        }
    }

    #endregion Methods 
}
