/*
 * Private helper classes for the DataWatcher partial class, plus a control reset routine. Most
 * helpers hold a few values, such as an owner, an event, filter text or hidden tags, and expose
 * one or two methods that can be passed as delegates: tree-row predicates and selectors, UI state
 * updates and event dispatch. Row helpers read everything from the RowStruct stored in a
 * TreeNode's Tag. Helpers with an Owner field call back into DataWatcher, so Owner must be set
 * before their method runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Aga.Controls.Tree;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers.Controls;
namespace DataTreeViewer
{
    public partial class DataWatcher
    {
        /// <summary>
        /// Puts the controls into their idle state: the load-all button is disabled and the
        /// system-tags checkbox is unchecked and disabled.
        /// </summary>
        private void InitializeControls()
        {
            bLoadAllTags.IsEnabled = false;
            cbShowHideSystemTags.IsChecked = false;
            cbShowHideSystemTags.IsEnabled = false;
            isLoading = false;
        }

        [Serializable]
        private sealed class DelegateCache
        {
            public static readonly DelegateCache Default = new DelegateCache();
            public static Func<TreeNode, bool> HasTagNameFilter;
            public static Func<TreeNode, string> TagNameSelector;
            public static Func<TreeNode, string> TagNameKeySelector;
            public static Func<TreeNode, string> ValueSelector;
            public static Func<TreeNode, string> ValueTextSelector;
            public static Func<TreeNode, string> TimeStampSelector;
            public static Func<TreeNode, string> TimeStampTextSelector;
            public static Func<TreeNode, string> QualitySelector;
            public static Func<TreeNode, string> QualityTextSelector;
            public static Func<string, string> SystemTagSelector;
            public static Func<string, string> SystemTagTextSelector;

            /// <summary>
            /// Only top-level rows (Level 0) whose Tag is a RowStruct with a non-blank tagName
            /// pass; child rows and rows of other types return false.
            /// </summary>
            internal bool HasTagName(TreeNode row)
            {
                RowStruct rowStruct = row.Tag as RowStruct;
                if (rowStruct != null && row.Level == 0)
                {
                    return !string.IsNullOrWhiteSpace(rowStruct.tagName);
                }
                return false;
            }
            /// <summary>
            /// Expects Tag to be a RowStruct; the direct cast has no fallback for other types.
            /// </summary>
            internal string GetTagName(TreeNode item)
            {
                return ((RowStruct)item.Tag).tagName;
            }
            /// <summary>
            /// Returns the same raw field as GetTagName, so display and key values are identical.
            /// </summary>
            internal string GetTagDisplayName(TreeNode item)
            {
                return ((RowStruct)item.Tag).tagName;
            }
            internal string GetValue(TreeNode item)
            {
                return ((RowStruct)item.Tag).value;
            }
            /// <summary>
            /// Returns the same field as GetValue; the timestamp and quality pairs below behave the
            /// same way.
            /// </summary>
            internal string GetValueText(TreeNode item)
            {
                return ((RowStruct)item.Tag).value;
            }
            internal string GetTimeStamp(TreeNode item)
            {
                return ((RowStruct)item.Tag).timeStamp;
            }
            internal string GetTimeStampText(TreeNode item)
            {
                return ((RowStruct)item.Tag).timeStamp;
            }
            internal string GetQuality(TreeNode item)
            {
                return ((RowStruct)item.Tag).quality;
            }
            internal string GetQualityText(TreeNode item)
            {
                return ((RowStruct)item.Tag).quality;
            }
            /// <summary>
            /// Both system-tag selectors return their input unchanged.
            /// </summary>
            internal string GetSystemTagName(string systemTag)
            {
                return systemTag;
            }
            internal string GetSystemTagText(string systemTag)
            {
                return systemTag;
            }
        }

        private sealed class ConnectionContext
        {
            public DataWatcher Owner;
            public bool IsVisible;

            /// <summary>
            /// Passes the negation of IsVisible to InitializeWatcher.
            /// </summary>
            internal void ApplyVisibility()
            {
                Owner.InitializeWatcher(!IsVisible);
            }
        }

        private sealed class FilterContext
        {
            public List<string> HiddenTags;

            /// <summary>
            /// HiddenTags must be set; List.Contains compares names exactly, so "Tag1" and "TAG1"
            /// are different names.
            /// </summary>
            internal bool IsNotHidden(DataWatcherItem dataWatcherItem)
            {
                return !HiddenTags.Contains(dataWatcherItem.TagName);
            }
        }

        private sealed class DoWorkState
        {
            public DataWatcher Owner;
            public IEvent Event;

            internal void Dispatch()
            {
                Owner.ApplyEvent(Event);
            }
        }

        private sealed class RowScanState
        {
            public ITagEvent TagEvent;
            public RowStruct ReferenceRow;

            /// <summary>
            /// Checks in order: a row with no tagName or no tag object never matches. Next the tag
            /// identifiers are compared as upper-cased strings, so "tank1" matches "TANK1". Only
            /// then does it fall back to the row's own tagEvent.Contains test.
            /// </summary>
            internal bool MatchesTagEvent(TreeNode oNode)
            {
                RowStruct rowStruct = (RowStruct)oNode.Tag;
                if (string.IsNullOrEmpty(rowStruct.tagName))
                {
                    return false;
                }
                if (rowStruct.tag == null)
                {
                    return false;
                }
                if (rowStruct.tag.Tag.ToString().ToUpper().Equals(TagEvent.Tag.ToString().ToUpper()))
                {
                    return true;
                }
                if (rowStruct.tagEvent == null)
                {
                    return false;
                }
                return rowStruct.tagEvent.Contains(TagEvent);
            }

            /// <summary>
            /// Uses an exact, case-sensitive comparison with ReferenceRow.tagName; rows with an
            /// empty name never match.
            /// </summary>
            internal bool MatchesTagName(TreeNode oNode)
            {
                if (string.IsNullOrEmpty(((RowStruct)oNode.Tag).tagName))
                {
                    return false;
                }
                return ((RowStruct)oNode.Tag).tagName.Equals(ReferenceRow.tagName);
            }
        }

        private sealed class NodeNameFilter
        {
            public string tagName;

            internal bool MatchesNodeIgnoringAt(TreeNode oNode)
            {
                if (oNode.Tag != null && oNode.Tag is RowStruct)
                {
                    return ((RowStruct)oNode.Tag).tagName.ToUpper().Replace("@", "").Equals(tagName.ToUpper());
                }
                return false;
            }
        }

        private sealed class ConnectionStateUpdate
        {
            public DataWatcher Owner;
            public bool IsConnected;

            /// <summary>
            /// Disconnected shows a red status, allows editing of IP and port, and disables the
            /// filter. Connected shows green, locks IP and port, and enables the filter.
            /// </summary>
            internal void UpdateConnectionState()
            {
                Owner.ipTextBox.Text = Owner.IP;
                Owner.ipTextBox.IsEnabled = !IsConnected;
                Owner.ptbPort.IsEnabled = !IsConnected;
                Owner.gFilter.IsEnabled = IsConnected;
                Owner.elpStatus.Fill = !IsConnected ? Brushes.Red : Brushes.LawnGreen;
                Owner.tblStatus.Text = !IsConnected ? StringTable.DataWatcher_Status_Disconnected : StringTable.DataWatcher_Status_Connected;
                Owner.gridStatus.ToolTip = !IsConnected ? StringTable.DataWatcher_Status_TryConnectToolTip : null;
                Owner.btnConnect.Content = !IsConnected ? StringTable.DataWatcher_Connect : StringTable.DataWatcher_Disconnect;
                // The engineering login is cleared only when disconnected and no operation is
                // busy.
                if (!Owner.isBusy && !IsConnected)
                {
                    Owner.engineeringLogin = null;
                }
            }
        }

        private sealed class FilterState
        {
            public string Substring;

            internal bool ContainsSubstring(string text)
            {
                // Matches anywhere in the text, ignoring case.
                return text.Contains(Substring, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
