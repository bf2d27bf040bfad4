/*
 * Private helper classes of DataExchangeBrokerDlg, each pairing a few public fields with one
 * predicate or action method, so the dialog can set the fields and then use the method as a lookup
 * or filter over bulk-plan items, tag names, grid rows, connections and tags. Nearly every text
 * comparison ignores case and uses ordinal rules. Some predicates trim or normalize only the item
 * side, so the expected values must already be in that form. GridItemSelector is the only one that
 * acts on the dialog: it selects a row in the existing-consume grid.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Holds a list of plan items so membership can be tested; Items must be set before
        /// ContainsItem is called.
        /// </summary>
        private sealed class ApplyTimeoutContext
        {
            public List<DataExchangeBulkPlanItem> Items;

            internal bool ContainsItem(DataExchangeBulkPlanItem item)
            {
                return Items.Contains(item);
            }
        }

        /// <summary>
        /// Keeps up to three names, each tested by its own method against a candidate string.
        /// </summary>
        private sealed class MultiNameMatcher
        {
            public string FirstValue;

            public string SecondValue;

            public string ThirdValue;

            internal bool MatchesFirst(string item)
            {
                return string.Equals(item, FirstValue, StringComparison.OrdinalIgnoreCase);
            }

            internal bool MatchesSecond(string item)
            {
                return string.Equals(item, SecondValue, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Compares against FirstValue, the same test as MatchesFirst.
            /// </summary>
            internal bool MatchesFirstAgain(string item)
            {
                return string.Equals(item, FirstValue, StringComparison.OrdinalIgnoreCase);
            }

            internal bool MatchesThird(string item)
            {
                return string.Equals(item, ThirdValue, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class NameMatcher
        {
            public string Name2;

            internal bool MatchesName(string item)
            {
                return string.Equals(item, Name2, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class RootSelection
        {
            public string Value;

            internal bool MatchesValue(string item)
            {
                return string.Equals(item, Value, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Null rows never match; a null LocalTagName matches only a null TagName3.
        /// </summary>
        private sealed class LocalTagMatcher
        {
            public string TagName3;

            internal bool MatchesLocalTag(ActivityRow item)
            {
                return item is not null && string.Equals(item.LocalTagName, TagName3, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Selects the existing-consume row for TargetName and brings it into view, doing nothing
        /// if the grid or the row is missing.
        /// </summary>
        private sealed class GridItemSelector
        {
            public DataExchangeBrokerDlg Owner;

            public string TargetName;

            internal void SelectTargetItem()
            {
                if (Owner.dgExistingConsumeTags is null)
                {
                    return;
                }

                var activityRow = Owner.FindExistingConsumeRow(TargetName);

                if (activityRow is null)
                {
                    return;
                }

                Owner.dgExistingConsumeTags.UnselectAll();
                Owner.dgExistingConsumeTags.SelectedItem = activityRow;

                // The current cell is set only when the grid has columns, because Columns[0] would
                // throw on an empty collection.
                if (Owner.dgExistingConsumeTags.Columns.Count > 0)
                {
                    Owner.dgExistingConsumeTags.CurrentCell = new DataGridCellInfo(activityRow, Owner.dgExistingConsumeTags.Columns[0]);
                }

                // Layout is updated first so the grid has measured the new selection before it
                // scrolls and takes focus.
                Owner.dgExistingConsumeTags.UpdateLayout();
                Owner.dgExistingConsumeTags.ScrollIntoView(activityRow);
                Owner.dgExistingConsumeTags.Focus();
            }
        }

        /// <summary>
        /// Reference must be non-null because its LocalTagName is read on every call; null items
        /// return false.
        /// </summary>
        private sealed class LocalTagComparer
        {
            public ActivityRow Reference;

            internal bool MatchesReference(ActivityRow item)
            {
                return item is not null && string.Equals(item.LocalTagName, Reference.LocalTagName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class PlanItemFilter2
        {
            public string ExpectedTag;

            /// <summary>
            /// Only the item's tag name is trimmed, so ExpectedTag must already be trimmed: an item
            /// with tag " Pump1 " matches ExpectedTag "pump1" but not " pump1".
            /// </summary>
            internal bool MatchesPublishLocalTag(DataExchangeBulkPlanItem item)
            {
                return item is not null
                       && string.Equals(item.Action, "PublishLocal", StringComparison.OrdinalIgnoreCase)
                       && string.Equals((item.LocalTagName ?? string.Empty).Trim(), ExpectedTag, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class ConsumeMappingContext
        {
            public string ExpectedKey;

            public string ExpectedValue;

            public DataExchangeConsumeMappingSnapshot MappingSnapshot;

            /// <summary>
            /// Accepts a consume row whose resolved mapping key equals ExpectedKey, or
            /// ExpectedValue when that value is not blank; otherwise the result is left to
            /// MatchesSnapshot with MappingSnapshot.
            /// </summary>
            internal bool IsRowIncluded(DataExchangeBulkPlanItem row)
            {
                if (row is null || !IsConsumeAction(row.Action))
                {
                    return false;
                }

                if (string.Equals(ResolveLocalMappingKey(row), ExpectedKey, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (!string.IsNullOrWhiteSpace(ExpectedValue)
                    && string.Equals(ResolveLocalMappingKey(row), ExpectedValue, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return MatchesSnapshot(row, MappingSnapshot);
            }
        }

        private sealed class ItemFilterContext
        {
            public string ExpectedRowKey;

            internal bool MatchesRow(DataExchangeBulkPlanItem row)
            {
                return row is not null
                       && IsConsumeAction(row.Action)
                       && string.Equals(ResolveLocalMappingKey(row), ExpectedRowKey, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class AddItemsContext
        {
            public DataExchangeBrokerDlg Owner;

            public DataExchangeBrokerDlg.ExchangeAction ExpectedKind;

            public string ExpectedLookupValue;

            /// <summary>
            /// The item needs an entry in the owner's BulkItemResults, and that entry must report
            /// both ExpectedKind and a name equal to ExpectedLookupValue.
            /// </summary>
            internal bool MatchesLookupItem(DataExchangeBulkPlanItem item)
            {
                return item is not null
                       && Owner.BulkItemResults.TryGetValue(item, out var actionContext)
                       && actionContext.GetOperation() == ExpectedKind
                       && string.Equals(actionContext.GetName(), ExpectedLookupValue, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class PlanItemPredicateHolder
        {
            public System.Func<DataExchangeBulkPlanItem, bool> Predicate;

            internal bool Evaluate(DataExchangeBulkPlanItem item)
            {
                // The delegate is read once into a local, so the null check and the call use the
                // same delegate; a null item or a null predicate yields false.
                var predicate = this.Predicate;
                return item is not null && predicate is not null && predicate(item);
            }
        }

        private sealed class ActionMatcher
        {
            public string ExpectedAction;

            /// <summary>
            /// string.Equals treats two null actions as equal, so a null ExpectedAction matches
            /// items whose Action is null.
            /// </summary>
            internal bool MatchesAction(DataExchangeBulkPlanItem item)
            {
                return string.Equals(item.Action, ExpectedAction, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class ConnectionTagMatcher
        {
            public Kernel.Tag.ITag Connection3;

            internal bool MatchesConnection(DataExchangeConnection item)
            {
                // A null item, a null Connection3 and null names all become empty text, so an item
                // with no name matches a tag with no remote connection name.
                return string.Equals((item?.Name ?? string.Empty).Trim(), (Connection3?.RemoteConnectionName ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class PlanItemMatchContext
        {
            public string ExpectedConnectionName;

            public string ExpectedNamespacePath;

            internal bool MatchesRemoteTag(
                Kernel.Tag.ITag tag)
            {
                // Only the tag's connection name is trimmed and only its path is normalized, so
                // the expected values must be given in trimmed and normalized form; tags that are
                // not remote never match.
                return tag is not null
                       && tag.IsRemoteTag
                       && string.Equals((tag.RemoteConnectionName ?? string.Empty).Trim(), ExpectedConnectionName, StringComparison.OrdinalIgnoreCase)
                       && string.Equals(ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(tag.RemoteNamespacePath), ExpectedNamespacePath, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed partial class PublishFilterContext
        {
            /// <summary>
            /// Search text for the publish filter.
            /// </summary>
            public string SearchText;
        }
    }
}
