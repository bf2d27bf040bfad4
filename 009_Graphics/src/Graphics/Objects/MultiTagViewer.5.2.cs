/*
 * Fills the viewer's row list from a tag source. The source may be a vector, a tag manager or a
 * single tag, and every row is added while holding a lock on the rows object. Each candidate item
 * bumps the shared currentIndex field. Items whose index is below Config.StartIndex are skipped,
 * and when Config.UseCount is set, adding stops once rows reaches Config.Count. A DataSource
 * containing a dot takes a path-based branch that treats items mostly as plain rows. Nested
 * vectors and managers are handled by recursion, which shares currentIndex and the resolved flag
 * passed by ref.
 */
using Graphics.Object;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Threading;
using TagViewerBinding;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void CollectTags(ITypeString item, ref bool resolved)
        {
            // Monitor locks are reentrant, so the recursive CollectTags calls on the same thread
            // acquire this lock again without blocking.
            TagViewerRowList lockObject = rows;
            bool lockTaken = false;
            try
            {
                // The lockTaken overload lets the finally block release the lock only if Enter
                // actually succeeded.
                Monitor.Enter(lockObject, ref lockTaken);

                // For example, "Group.Tag" splits into two parts and selects the path branch,
                // while "Tag" gives one part and falls through to the type checks below.
                var path = config.DataSource.Trim().Split('.');

                if (path.Length > 1)
                {
                    if (item is AbstractVector)
                    {
                        ((AbstractVector)item).Reset();

                        while (((AbstractVector)item).MoveNext())
                        {
                            ITypeString current = ((AbstractVector)item).Current;

                            // Worked example with StartIndex 2, UseCount true and Count 3:
                            // candidates 0 and 1 are skipped, and 2, 3 and 4 become rows. Later
                            // candidates are still counted but not added.
                            if (currentIndex >= Config.StartIndex)
                            {
                                if (!Config.UseCount || rows.Count < Config.Count)
                                {
                                    rows.Add(current, Config.StartIndex);
                                }
                            }
                            // The index advances whether or not a row was added, so it counts
                            // candidates rather than rows.
                            currentIndex++;
                        }
                    }
                    else if (item is TagManager)
                    {
                        // Under a dotted path, a manager is narrowed to the single item that
                        // ResolveTypeString finds with the path segments, and that item becomes
                        // the row.
                        item = ResolveTypeString(item, path);

                        if (currentIndex >= Config.StartIndex)
                        {
                            if (!Config.UseCount || rows.Count < Config.Count)
                            {
                                rows.Add(item, Config.StartIndex);
                            }
                        }
                        currentIndex++;
                    }
                    else
                    {
                        if (currentIndex >= Config.StartIndex)
                        {
                            if (!Config.UseCount || rows.Count < Config.Count)
                            {
                                rows.Add(item, Config.StartIndex);
                            }
                        }
                        currentIndex++;
                    }
                }
                else if (item is AbstractVector)
                {
                    // An empty DynamicVector that is not yet subscribed has no elements to list,
                    // so its sample value is added as a single placeholder row. The |= keeps any
                    // earlier true value of resolved.
                    if (item is DynamicVector && !IsSubscribed && ((AbstractVector)(DynamicVector)item).Count == 0)
                    {
                        int[] columns = new int[3];

                        resolved |= TryResolveColumnIndices(item, columns);

                        if (currentIndex >= Config.StartIndex)
                        {
                            if (!Config.UseCount || rows.Count < Config.Count)
                            {
                                rows.Add((ITypeString)((AbstractVector)(DynamicVector)item).getSample(), Config.StartIndex);
                            }
                        }
                        currentIndex++;
                    }
                    else
                    {
                        ((AbstractVector)item).Reset();

                        while (((AbstractVector)item).MoveNext())
                        {
                            ITypeString child = ((AbstractVector)item).Current;

                            // Null children are skipped before counting, so they take no index
                            // slot.
                            if (child == null)
                            {
                                continue;
                            }

                            if (child is TagManager)
                            {
                                // A nested manager does its own counting inside the recursive
                                // call, so nothing is counted for it here.
                                CollectTags(child, ref resolved);
                                continue;
                            }

                            int[] columns = new int[3];

                            // Only children whose column indices resolve are counted and added,
                            // and their columns travel with the row.
                            if (TryResolveColumnIndices(child, columns))
                            {
                                if (currentIndex >= Config.StartIndex)
                                {
                                    if (!Config.UseCount || rows.Count < Config.Count)
                                    {
                                        rows.Add(child, columns, Config.StartIndex);
                                    }
                                }
                                currentIndex++;
                            }
                        }
                    }
                }
                else if (item is TagManager)
                {
                    int[] columns = new int[3];
                    TagManager manager = (TagManager)item;

                    int j = 0;
                    while (j < manager.Tags.Count)
                    {
                        // The as cast yields null for tags that are not ITypeString, and such tags
                        // fail both type checks below and are skipped.
                        ITypeString o = manager.Tags[j] as ITypeString;

                        if (o is AbstractVector)
                        {
                            CollectTags(o, ref resolved);
                            // Thanks to short-circuit evaluation, once resolved is true no further
                            // vectors are probed. All probes write into the same columns array.
                            resolved = resolved || TryResolveColumnIndices(o, columns);
                        }
                        else if (o is TagManager)
                        {
                            CollectTags(o, ref resolved);
                        }
                        j++;
                    }

                    // The manager itself becomes a row only when no nested vector resolved its
                    // columns and the manager's own columns do.
                    if (!resolved && TryResolveColumnIndices(item, columns))
                    {
                        string vectorName = "";

                        // When a dynamic binding is found, vectorName is filled in and every
                        // element of that named vector becomes a row instead of the manager.
                        if (HasDynamicTagBinding(item, ref vectorName))
                        {
                            isDynamicVector = true;

                            DynamicVector vector = manager.Get(vectorName) as DynamicVector;
                            ((AbstractVector)vector).Reset();

                            while (((AbstractVector)vector).MoveNext())
                            {
                                ITypeString sample = ((AbstractVector)vector).Current;

                                if (currentIndex >= Config.StartIndex)
                                {
                                    if (!Config.UseCount || rows.Count < Config.Count)
                                    {
                                        rows.Add(sample, Config.StartIndex);
                                    }
                                }
                                currentIndex++;
                            }
                        }
                        else
                        {
                            // Without a dynamic binding, the manager is added as one row under the
                            // same window rules.
                            if (currentIndex >= Config.StartIndex)
                            {
                                if (!Config.UseCount || rows.Count < Config.Count)
                                {
                                    rows.Add(item, Config.StartIndex);
                                }
                            }
                            currentIndex++;
                        }
                    }
                }
                else
                {
                    // Any other item is counted and added, together with its columns, only when
                    // its column indices resolve.
                    int[] columns = new int[3];

                    if (TryResolveColumnIndices(item, columns))
                    {
                        if (currentIndex >= Config.StartIndex)
                        {
                            if (!Config.UseCount || rows.Count < Config.Count)
                            {
                                rows.Add(item, columns, Config.StartIndex);
                            }
                        }
                        currentIndex++;
                    }
                }

                // This fallback looks at the whole row list, including rows added earlier, so it
                // fires only when nothing at all has been collected. It then adds an ITag item as
                // a plain row.
                if (rows.Count == 0 && item is ITag)
                {
                    if (currentIndex >= Config.StartIndex)
                    {
                        if (!Config.UseCount || rows.Count < Config.Count)
                        {
                            rows.Add(item, Config.StartIndex);
                        }
                    }
                    currentIndex++;
                }
            }
            finally
            {
                // The lock is released here even when an exception is thrown.
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }
    }
}
