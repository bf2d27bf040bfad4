using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading;
using ConfigSuite;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, Editors.IView
    {

        /// <summary>
        /// Reloads the document in case of external file changes
        /// </summary>
        private sealed class ExternalChangeReloader
        {
            public TView Owner;
            public string ExternalPath;

            /// <summary>
            /// Reloads only when the view is alive, the changed path equals the document's path
            /// exactly and the file still exists, so deletions and renames are ignored.
            /// </summary>
            internal void ReloadIfChangedExternally()
            {
                if (Owner.isDisposed)
                    return;
                if (Owner.Document != null)
                    if (Owner.Document.Path != null)
                    {
                        if (Owner.Document.Path.Equals(ExternalPath) == true)
                        {
                            if (File.Exists(ExternalPath))
                            {
                                // A high-severity log entry tells the user the document was
                                // reloaded from disk.
                                MessageData ExternalMessage = new MessageData(String.Format(Internationalization.StringTable.TView_Reload_External, Owner.Document.Name), Owner.Document.Name);
                                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.HIGH, ExternalMessage);
                                // The manager is reloaded first so FillView rebuilds the view from
                                // the fresh data.
                                Owner.document.ReloadManager();
                                Owner.FillView(Owner.document.Manager, true);
                            }
                        }
                    }
            }
        }

        private sealed class TagMatchContext
        {
            public string FullTypeName;

            /// <summary>
            /// Compares only the base type name: text before '[' and then before '.', spaces
            /// removed, case ignored. For example "My Type[4].X" becomes "mytype".
            /// </summary>
            internal bool MatchesTypeName(DataWrapper<TagWrapper> wrapper)
            {
                return wrapper.Data.Name.Replace(" ", "").ToLower() == FullTypeName.Split('[', StringSplitOptions.None).First().Split('.', StringSplitOptions.None).First().Replace(" ", "").ToLower();
            }
        }

        private sealed class TagMatchFilter
        {
            public TView Owner;
            public Dictionary<string, string> AliasMap;
            public Dictionary<string, string> ReplacementMap;

            /// <summary>
            /// MatchesTag and MatchesTagByAlias apply the alias map only;
            /// MatchesTagWithReplacements also passes the replacement map.
            /// </summary>
            internal bool MatchesTag(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, null);
            }

            internal bool MatchesTagWithReplacements(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, ReplacementMap);
            }

            internal bool MatchesTagByAlias(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, null);
            }
        }

        private sealed class TagIndexFilter
        {
            public TagWrapper TargetWrapper;

            internal bool HasSameIndex(IndexTagWrapper oIndexTagWrapper)
            {
                return oIndexTagWrapper.Index == TargetWrapper.Index;
            }
        }

        private sealed class NameMatcher
        {
            public TagWrapper ReferenceWrapper;

            /// <summary>
            /// Names are compared in upper case so matching ignores case.
            /// </summary>
            internal bool MatchesNameIgnoreCase(DataWrapper<TagWrapper> wrapper)
            {
                return wrapper.Data.Name.ToUpper() == ReferenceWrapper.Name.ToUpper();
            }
        }

        private sealed class DriverItemFilter
        {
            public HashSet<string> ExcludedMembers;

            /// <summary>
            /// Keeps driver items whose member is not in the excluded set.
            /// </summary>
            internal bool IsNotExcluded(DriverStructureItem item)
            {
                return !ExcludedMembers.Contains(item.Member);
            }
        }

        private sealed class AlarmRow
        {
            public Controls.TagAlarmItem TargetAlarm;

            internal bool MatchesAlarmTag(AlarmsEditor.AlarmItem alarm)
            {
                // Alarms without a tag never match, which also keeps ToUpper from being called on
                // null.
                if (alarm.Tag == null)
                    return false;
                return alarm.Tag.ToUpper() == TargetAlarm.TagName.ToUpper();
            }
        }
    }
}
