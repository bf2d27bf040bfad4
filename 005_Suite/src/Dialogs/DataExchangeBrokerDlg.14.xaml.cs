/*
 * Handles how edits to a draft list of Data Exchange connections reach the tags that point at
 * them. ConfirmConnectionRemoval asks before a connection leaves the draft, counting tags that
 * match its saved name. BuildSaveImpactMessage describes the pending save per removed group and
 * per rename. ApplyConnectionChanges then writes those changes to the tags. It drops matching bulk
 * plan items, marks the tag manager changed and stores a summary. Both messages share
 * BuildTagExamples, which lists at most five tag names.
 */
using Kernel.DataExchange;
using Kernel;
using Kernel.Tag;
using ConfigSuite.ProjectSettings.Classes;
using WPFHelpers.Dialogs;
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private void ApplyConnectionChanges(ConnectionDraft2 draft)
        {
            AffectedTagSet affected = new AffectedTagSet();
            // A null draft, or one where no connection has tags, leaves everything untouched and
            // stores no summary.
            if (draft == null || !draft.AnyConnectionHasTags())
            {
                return;
            }
            int unlinkedCount = 0;
            int renamedCount = 0;
            // The set ignores case, so names differing only in case count once. The two counters
            // count every tag visit. With three unlinked tags and two renamed tags sharing one
            // name, the summary shows 4 tags: 3 changed to None, 2 renamed.
            affected.LocalTagNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ConnectionEntry entry in draft.GetGroups())
            {
                foreach (ITag tag in entry.Tags)
                {
                    if (tag == null)
                    {
                        continue;
                    }
                    // Tags with a blank name are still changed, saved and counted, but never enter
                    // the name set.
                    if (!string.IsNullOrWhiteSpace(tag.AtomicName))
                    {
                        affected.LocalTagNames.Add(tag.AtomicName);
                    }
                    ClearRemoteSettings(tag);
                    SaveTagAndParents(tag);
                    unlinkedCount++;
                }
            }
            foreach (ConnectionRename rename in draft.GetNodes())
            {
                foreach (ITag tag in rename.Tags)
                {
                    if (tag == null)
                    {
                        continue;
                    }
                    if (!string.IsNullOrWhiteSpace(tag.AtomicName))
                    {
                        affected.LocalTagNames.Add(tag.AtomicName);
                    }
                    // A null label from the rename is stored as an empty connection name.
                    tag.RemoteConnectionName = rename.GetLabel() ?? "";
                    SaveTagAndParents(tag);
                    renamedCount++;
                }
            }
            // If every touched tag had a blank name, this returns before bulk plan cleanup, the
            // change flag and the summary, though those tags were already saved.
            if (affected.LocalTagNames.Count == 0)
            {
                return;
            }
            // Bulk plan items for which IsLocalTagListed returns true are removed.
            RemoveBulkPlanItems(new Func<DataExchangeBulkPlanItem, bool>(affected.IsLocalTagListed));
            TagManager.SetChanged();
            // The arguments fill the format in order: distinct names first, then the unlink count,
            // then the rename count.
            StoreSummaryForMode(MessageSeverity.Success, string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_ConnectionLinkUpdatesSummaryFormat", "Data Exchange connection changes updated {0} Consume tag link(s): {1} changed to None, {2} renamed."), affected.LocalTagNames.Count, unlinkedCount, renamedCount));
        }

        private string BuildSaveImpactMessage(ConnectionDraft2 draft)
        {
            List<string> lines = new List<string>() { GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactIntro", "Saving these connection changes will update Data Exchange tag links."), "" };
            // Only groups that pass HasTags get a line, and only renames that pass HasTagSources.
            // The counts printed are each list's full Tags.Count, whatever names those tags have.
            foreach (ConnectionEntry entry in draft.GetGroups().Where(entry => DelegateCache.Instance.HasTags(entry)))
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactRemoveFormat", "Consume tags that used '{0}' will be unlinked and changed to None. Affected tags: {1}."), entry.ConnectionName, entry.Tags.Count));
                AddExamplesLine(lines, entry.Tags);
            }
            foreach (ConnectionRename rename in draft.GetNodes().Where(rename => DelegateCache.Instance.HasTagSources(rename)))
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactRenameFormat", "Consume tags that used '{0}' will be updated to use '{1}'. Affected tags: {2}."), rename.GetName(), rename.GetLabel(), rename.Tags.Count));
                AddExamplesLine(lines, rename.Tags);
            }
            lines.Add("");
            lines.Add(GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactFooter", "Yes: save and apply these tag updates. No: discard the unsaved connection changes and restore the last saved list. Cancel: keep editing without saving."));
            // The empty strings added above become blank lines once the list is joined with
            // newlines.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Adds nothing when BuildTagExamples returns blank, so a group whose tags have no usable
        /// names gets no Examples line.
        /// </summary>
        private void AddExamplesLine(ICollection<string> lines, IReadOnlyList<ITag> tags)
        {
            string examples = BuildTagExamples(tags);
            if (string.IsNullOrWhiteSpace(examples))
            {
                return;
            }
            lines.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactExamplesFormat", "Examples: {0}"), examples));
        }

        private string BuildTagExamples(IReadOnlyList<ITag> tags)
        {
            if (tags == null || tags.Count == 0)
            {
                return "";
            }
            // Names are filtered before Take(5). Blank ones are skipped and never fill one of the
            // five places.
            List<string> names = tags.Select(tag => DelegateCache.Instance.GetAtomicName(tag)).Where(name => DelegateCache.Instance.IsFilled(name)).Take(5).ToList();
            if (names.Count == 0)
            {
                return "";
            }
            // The remainder counts every tag not shown, including those skipped for blank names.
            // For example, 8 tags with 6 filled names give five names, moreCount 8 - 5 = 3, and
            // "a, b, c, d, e and 3 more".
            int moreCount = tags.Count - names.Count;
            string text = string.Join(", ", names);
            if (moreCount > 0)
            {
                text = text + " " + string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_TagExamplesMoreFormat", "and {0} more"), moreCount);
            }
            return text;
        }

        private static List<ITag> FilterTagsByName(IEnumerable<ITag> tags, string connectionName)
        {
            RemoteTagMatcher matcher = new RemoteTagMatcher();
            matcher.ConnectionName2 = connectionName;
            // A blank connection name matches nothing and yields an empty list without scanning
            // the tags.
            if (string.IsNullOrWhiteSpace(matcher.ConnectionName2))
            {
                return new List<ITag>();
            }
            // A null tag sequence also yields an empty list. Matches are ordered by sort key
            // without regard to case, so examples come out in a stable order.
            return tags?.Where(tag => matcher.MatchesRemoteConnection(tag))
                .OrderBy(tag => DelegateCache.Instance.GetTagSortKey(tag), StringComparer.OrdinalIgnoreCase)
                .ToList() ?? new List<ITag>();
        }

        private List<ITag> FindTagsNamed(string connectionName)
        {
            return FilterTagsByName(GetAllTags(), connectionName);
        }

        private bool ConfirmConnectionRemoval(DataExchangeConnection connection)
        {
            string displayName = GetDisplayName(connection);
            string savedName = GetSavedName(connection);
            // Tags are searched only when IsNameTaken holds for the saved name. Otherwise the
            // count is zero and the message without tag impact is used.
            List<ITag> affectedTags = IsNameTaken(savedName) ? FindTagsNamed(savedName) : new List<ITag>();
            string message;
            if (affectedTags.Count <= 0)
            {
                message = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_RemoveConnectionConfirmNoTagImpactFormat", "Remove connection '{0}' from the draft? The project is not changed until you click Save."), displayName);
            }
            else
            {
                message = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_RemoveConnectionConfirmTagImpactFormat", "Remove connection '{0}' from the draft? {1} Consume tag(s) currently use this saved connection. This only removes the connection from the draft. When you click Save, those tags will be unlinked from Data Exchange and changed to None."), displayName, affectedTags.Count);
            }
            string examples = BuildTagExamples(affectedTags);
            if (!string.IsNullOrWhiteSpace(examples))
            {
                message = message + Environment.NewLine + Environment.NewLine + string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_SaveConnectionLinkImpactExamplesFormat", "Examples: {0}"), examples);
            }
            // The Warning icon is shown only when tags are affected, and the method returns true
            // only for Yes.
            return CustomMessageBox.Show(this, message, GetLocalizedText("DataExchangeBroker_RemoveConnectionConfirmTitle", "Remove connection from draft"), MessageBoxButton.YesNo, affectedTags.Count > 0 ? MessageBoxImage.Warning : MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
