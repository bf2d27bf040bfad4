/*
 * Holds the nested helper types of the data-exchange broker dialog: display rows for consume
 * mappings and broker grid rows, a rename record, a wrapper for publish-access choices, a
 * connection draft and connection entries. BrokerRow is the grid's row model and keeps its
 * selection flag in step with an attached DataExchangeBulkPlanItem, in both directions. It raises
 * PropertyChanged only for IsSelectedForApply. ConnectionDraft2 starts with empty connection and
 * document lists and reports whether any of its groups or nodes carries tags.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private sealed partial class ConsumeMappingRow
        {
            /// <summary>
            /// Every field is readonly, so a row's texts, brushes and unlink flag are fixed once
            /// the row is built, and a changed mapping needs a new row.
            /// </summary>
            private readonly DataExchangeConsumeMappingSnapshot snapshot;

            private readonly DataExchangeConsumeMappingStatus mappingStatus;

            private readonly string localPath;

            private readonly string remotePath;

            private readonly string modeText;

            private readonly string namespaceText;

            private readonly Brush statusBrush;

            private readonly Brush accentBrush;

            private readonly Brush borderBrush;

            private readonly string detailsLabel;

            private readonly string summaryText;

            private readonly bool canUnlinkOrCancel;
        }

        /// <summary>
        /// Name and label start as empty strings rather than null. The Tags getter hands out the
        /// stored list itself, so callers who add or remove tags change this record directly.
        /// </summary>
        private sealed class ConnectionRename
        {
            private string name;

            private string label;

            private readonly List<ITag> tags;

            public ConnectionRename()
            {
                this.name = "";
                this.label = "";
                this.tags = new List<ITag>();
            }

            public string GetName()
            {
                return this.name;
            }

            public void SetName(string a)
            {
                this.name = a;
            }

            public string GetLabel()
            {
                return this.label;
            }

            public void SetLabel(string a)
            {
                this.label = a;
            }

            public List<ITag> Tags
            {
                get
                {
                    return this.tags;
                }

                // The caller's list instance is stored as given and replaces the empty default, so
                // later changes to that list show up here.
                init
                {
                    this.tags = value;
                }
            }
        }

        /// <summary>
        /// Only IsSelectedForApply raises PropertyChanged. The text properties are plain storage,
        /// so a bound view sees new values only when it reads them again.
        /// </summary>
        private sealed class BrokerRow : INotifyPropertyChanged
        {
            private bool isSelectedForApply;

            private string tagName;

            private string documentName;

            private string dataType;

            private string currentMode;

            private string currentNamespace;

            private string suggestedNamespace;

            private string remoteAccess;

            private string publishOnChange;

            private string publishIntervalMs;

            private string statusMessage;

            private DataExchangeBulkPlanItem planItem;

            /// <summary>
            /// Every text starts empty, so bindings get "" instead of null until a value is set.
            /// </summary>
            public BrokerRow()
            {
                this.tagName = "";
                this.documentName = "";
                this.dataType = "";
                this.currentMode = "";
                this.currentNamespace = "";
                this.suggestedNamespace = "";
                this.remoteAccess = "";
                this.publishOnChange = "";
                this.publishIntervalMs = "";
                this.statusMessage = "";
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string TagName
            {
                get
                {
                    return this.tagName;
                }

                set
                {
                    this.tagName = value;
                }
            }

            public string DocumentName
            {
                get
                {
                    return this.documentName;
                }

                set
                {
                    this.documentName = value;
                }
            }

            public string DataType
            {
                get
                {
                    return this.dataType;
                }

                set
                {
                    this.dataType = value;
                }
            }

            public string CurrentMode
            {
                get
                {
                    return this.currentMode;
                }

                set
                {
                    this.currentMode = value;
                }
            }

            public string CurrentNamespace
            {
                get
                {
                    return this.currentNamespace;
                }

                set
                {
                    this.currentNamespace = value;
                }
            }

            public string SuggestedNamespace
            {
                get
                {
                    return this.suggestedNamespace;
                }

                set
                {
                    this.suggestedNamespace = value;
                }
            }

            public string RemoteAccess
            {
                get
                {
                    return this.remoteAccess;
                }

                set
                {
                    this.remoteAccess = value;
                }
            }

            public string PublishOnChange
            {
                get
                {
                    return this.publishOnChange;
                }

                set
                {
                    this.publishOnChange = value;
                }
            }

            public string PublishIntervalMs
            {
                get
                {
                    return this.publishIntervalMs;
                }

                set
                {
                    this.publishIntervalMs = value;
                }
            }

            public string StatusMessage
            {
                get
                {
                    return this.statusMessage;
                }

                set
                {
                    this.statusMessage = value;
                }
            }

            /// <summary>
            /// The label is looked up through GetLocalizedText on every read and is not cached in
            /// the row.
            /// </summary>
            public string OpenLabel => DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_GridOpen", "DataExchangeBroker_GridOpen");

            public DataExchangeBulkPlanItem GetPlanItem()
            {
                return this.planItem;
            }

            public void SetPlanItem(DataExchangeBulkPlanItem a)
            {
                this.planItem = a;
            }

            /// <summary>
            /// Reports whether the row's plan item is set to remove the local publication.
            /// </summary>
            public bool IsPendingDelete
            {
                get
                {
                    DataExchangeBulkPlanItem data = this.GetPlanItem();
                    // With no plan item the text is null, and string.Equals(null,
                    // "UnpublishLocal") is false, so the row is not pending delete.
                    string text = data != null ? data.Action : null;
                    // The comparison ignores case, so "unpublishlocal" gives true and
                    // "PublishLocal" gives false.
                    return string.Equals(text, "UnpublishLocal", StringComparison.OrdinalIgnoreCase);
                }
            }

            public bool IsSelectedForApply
            {
                get
                {
                    return this.isSelectedForApply;
                }

                set
                {
                    // Returning early on an unchanged value skips both the plan-item write and the
                    // event. This also stops a handler that sets the same value again from
                    // looping.
                    if (this.isSelectedForApply == value)
                    {
                        return;
                    }

                    this.isSelectedForApply = value;
                    // Copies the grid's choice onto the plan item, so the item being applied
                    // carries the same selection as the checkbox. The inequality check skips the
                    // write when the item already holds that value.
                    DataExchangeBulkPlanItem data = this.GetPlanItem();
                    if (data != null && data.IsSelectedForApply != value)
                    {
                        data.IsSelectedForApply = value;
                    }

                    // The handler is copied to a local first, so an unsubscribe between the null
                    // check and the call cannot leave a null delegate to invoke.
                    PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
                    if (propertyChangedEventHandler != null)
                    {
                        propertyChangedEventHandler(this, new PropertyChangedEventArgs("IsSelectedForApply"));
                    }
                }
            }

            /// <summary>
            /// Works in the opposite direction to the setter: it pulls the flag from the plan item
            /// after that item has been changed elsewhere. Writing the field directly avoids
            /// writing the value back and avoids the early return on equal values.
            /// </summary>
            public void RefreshSelection()
            {
                DataExchangeBulkPlanItem data = this.GetPlanItem();
                // With no plan item the flag falls back to false.
                this.isSelectedForApply = data?.IsSelectedForApply ?? false;
                // The event is raised even when the value did not change, so a bound checkbox is
                // always re-read.
                PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
                if (propertyChangedEventHandler != null)
                {
                    propertyChangedEventHandler(this, new PropertyChangedEventArgs("IsSelectedForApply"));
                }
            }
        }

        /// <summary>
        /// Pairs a PublishAccess value with its display text, so a list can show the text and hand
        /// back the enum.
        /// </summary>
        private sealed class AccessOption
        {
            private readonly PublishAccess access;

            private readonly string displayText;

            public AccessOption(PublishAccess a)
            {
                this.access = a;
                // The text is formatted once when the option is built, and DisplayName then
                // returns this cached string.
                this.displayText = DataExchangeAccessDisplayHelper.Format(a);
            }

            public PublishAccess Access => this.access;

            public string DisplayName => this.displayText;
        }

        private sealed partial class ConnectionDraft2
        {
            /// <summary>
            /// Both lists start empty, so code that enumerates connections or documents never meets
            /// null on a fresh draft.
            /// </summary>
            public ConnectionDraft2()
            {
                this.connections = new List<ConnectionEntry>();
                this.documents = new List<ConnectionRename>();
            }

            /// <summary>
            /// Gives true as soon as one group or node holds at least one tag. Because || stops
            /// early, nodes are checked only when no group has tags. If every group and node has
            /// zero tags, or there are none at all, the result is false.
            /// </summary>
            public bool AnyConnectionHasTags()
            {
                return this.GetGroups().Any(item => item.Tags.Count > 0)
                    || this.GetNodes().Any(item => item.Tags.Count > 0);
            }
        }

        /// <summary>
        /// Name and tag list can be set only during initialization, but the list stays mutable, so
        /// its tags can still be changed after construction.
        /// </summary>
        private sealed class ConnectionEntry
        {
            private readonly string connectionName;

            private readonly List<ITag> tags;

            public ConnectionEntry()
            {
                // Defaults keep ConnectionName non-null and Tags an empty list when the
                // initializer leaves them unset.
                this.connectionName = "";
                this.tags = new List<ITag>();
            }

            public string ConnectionName
            {
                get
                {
                    return this.connectionName;
                }

                init
                {
                    this.connectionName = value;
                }
            }

            public List<ITag> Tags
            {
                get
                {
                    return this.tags;
                }

                init
                {
                    this.tags = value;
                }
            }
        }
    }
}
