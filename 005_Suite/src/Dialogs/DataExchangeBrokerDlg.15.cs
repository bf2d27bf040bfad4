/*
 * Nested helper types that the broker dialog binds to its views. BrowseNode turns the node's
 * metadata into display strings for a browse grid: source, endpoint key, online state, retained
 * flag, last activity time, writability, hint and indented name. FilterOption holds a value and
 * label pair, and ByteRange holds a start and end offset. ActivityEntry is one activity log row,
 * and FromWriteEvent builds it from a connection status row and a write event snapshot, filling in
 * defaults when either is missing.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private sealed partial class BrowseNode
        {
            /// <summary>
            /// Falls back to GetSourceDisplayName when the metadata has no node id, so the column
            /// is empty only when the node id, application name and machine name are all blank.
            /// </summary>
            public string SourceNode
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(GetMetadata().SourceNodeId))
                    {
                        return GetSourceDisplayName();
                    }
                    return GetMetadata().SourceNodeId;
                }
            }

            public string SourceDevice
            {
                get
                {
                    // A null device id is shown as an empty string, so bindings never receive null
                    // from this getter.
                    return GetMetadata().SourceDeviceId ?? "";
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetEndpointKey()
            {
                return GetMetadata().EndpointKey ?? "";
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetEndpointKeyLabel()
            {
                // Wraps the key in brackets, so key A1 gives [A1]; a null, empty or
                // whitespace-only key gives an empty label instead of bare brackets.
                if (string.IsNullOrWhiteSpace(GetEndpointKey()))
                {
                    return "";
                }
                return "[" + GetEndpointKey() + "]";
            }

            public string Online
            {
                get
                {
                    if (!GetMetadata().IsOnline)
                    {
                        return "Offline";
                    }
                    return "Online";
                }
            }

            public string Retained
            {
                get
                {
                    // Non-retained nodes show a blank cell rather than a "No", so only retained
                    // nodes stand out.
                    if (!GetMetadata().IsRetained)
                    {
                        return "";
                    }
                    return "Yes";
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetLastActivityText()
            {
                // The last data time is preferred. When it is null, the first non-null of the
                // timestamp, birth and death times is used. If all four are null, FormatTimeOfDay
                // returns an empty string.
                DateTime? nullable = GetMetadata().LastDataUtc;
                if (!nullable.HasValue)
                {
                    nullable = (GetMetadata().LastTimestampUtc ?? GetMetadata().LastBirthUtc ?? GetMetadata().LastDeathUtc);
                }
                return FormatTimeOfDay(nullable);
            }

            public bool IsWritable
            {
                get
                {
                    // A node counts as writable when either the metadata flag is set or its access
                    // mode is ReadWrite; either one alone is enough.
                    if (GetMetadata().IsWritable)
                    {
                        return true;
                    }
                    return GetMetadata().AccessMode == ServiceCommonTypes.DataExchange.PublishAccess.ReadWrite;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetHintText()
            {
                // Every node type other than Variable gets the folder hint, not just folders.
                if (GetNodeType() != ServiceCommonTypes.DataExchange.NamespaceNodeType.Variable)
                {
                    return "Select a tag under this folder";
                }
                return "Link existing, create remote tag, import selected or relink existing";
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetSourceDisplayName()
            {
                if (!string.IsNullOrWhiteSpace(GetMetadata().SourceApplicationName))
                {
                    return GetMetadata().SourceApplicationName;
                }
                return GetMetadata().SourceMachineName ?? "";
            }

            public string DisplayName
            {
                get
                {
                    // Depth is capped at 8 levels of two spaces each. Depth 3 gives 6 leading
                    // spaces, and depth 12 gives 16, the same as depth 8.
                    int num = System.Math.Min(GetDepth(), 8) * 2;
                    return new string(' ', num) + Name;
                }
            }

            /// <summary>
            /// The link status text and both brushes are plain stored values assigned from outside
            /// the node; nothing in this class derives them from the metadata.
            /// </summary>
            public string LinkStatus
            {
                get
                {
                    return linkStatus;
                }
                set
                {
                    linkStatus = value;
                }
            }

            public Brush LinkStatusForeground
            {
                get
                {
                    return linkStatusBackground;
                }
                set
                {
                    linkStatusBackground = value;
                }
            }

            public Brush LinkStatusBackground
            {
                get
                {
                    return linkStatusBackground2;
                }
                set
                {
                    linkStatusBackground2 = value;
                }
            }

            /// <summary>
            /// Only values whose Kind is Utc are converted to local time; Local and Unspecified
            /// values are printed unchanged.
            /// </summary>
            private static string FormatTimeOfDay(DateTime? value)
            {
                if (!value.HasValue)
                {
                    return "";
                }
                DateTime dateTime = value.Value;
                if (dateTime.Kind == DateTimeKind.Utc)
                {
                    dateTime = dateTime.ToLocalTime();
                }
                // The invariant culture with HH gives a 24-hour time such as 14:05:09 regardless
                // of the user's culture, with no date part.
                return dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A filter choice pairing a stored value with the label shown for it.
        /// </summary>
        private sealed class FilterOption
        {
            private readonly string value;
            private readonly string label;

            public FilterOption(string value, string label)
            {
                // A null value or label is stored as an empty string, and the readonly fields
                // cannot change afterwards, so neither property ever returns null.
                this.value = (value ?? "");
                this.label = (label ?? "");
            }

            public string Value
            {
                get
                {
                    return value;
                }
            }

            public string Label
            {
                get
                {
                    return label;
                }
            }
        }

        /// <summary>
        /// An immutable pair of long offsets, stored exactly as given with no check that start is
        /// not greater than end.
        /// </summary>
        private readonly struct ByteRange
        {
            private readonly long start;
            private readonly long end;

            public ByteRange(long start, long end)
            {
                this.start = start;
                this.end = end;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public long GetStart()
            {
                return start;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public long GetEnd()
            {
                return end;
            }
        }

        private sealed partial class ActivityEntry
        {
            /// <summary>
            /// Timestamp, latency and detail can be changed through setters. The other fields are
            /// init-only and are set in an object initializer, as FromWriteEvent does.
            /// </summary>
            private DateTime timestamp;
            private readonly string level;
            private readonly string textSlot2;
            private readonly string target;
            private readonly string connectionName;
            private readonly string protocol;
            private readonly string direction;
            private readonly string tagName;
            private readonly string namespacePath;
            private double latencyMs;
            private string detail;
            private readonly string message;

            [System.Runtime.CompilerServices.SpecialName]
            public DateTime GetTimestamp()
            {
                return timestamp;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetTimestamp(DateTime value)
            {
                timestamp = value;
            }

            public string Level
            {
                get
                {
                    return level;
                }
                init
                {
                    level = value;
                }
            }

            public string Type
            {
                get
                {
                    return textSlot2;
                }
                init
                {
                    textSlot2 = value;
                }
            }

            public string Target
            {
                get
                {
                    return target;
                }
                init
                {
                    target = value;
                }
            }

            public string ConnectionName
            {
                get
                {
                    return connectionName;
                }
                init
                {
                    connectionName = value;
                }
            }

            public string Protocol
            {
                get
                {
                    return protocol;
                }
                init
                {
                    protocol = value;
                }
            }

            public string Direction
            {
                get
                {
                    return direction;
                }
                init
                {
                    direction = value;
                }
            }

            public string TagName
            {
                get
                {
                    return tagName;
                }
                init
                {
                    tagName = value;
                }
            }

            public string NamespacePath
            {
                get
                {
                    return namespacePath;
                }
                init
                {
                    namespacePath = value;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double GetLatencyMs()
            {
                return latencyMs;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetLatencyMs(double value)
            {
                latencyMs = value;
            }

            public string Message
            {
                get
                {
                    return message;
                }
                init
                {
                    message = value;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string GetDetail()
            {
                // A blank detail falls back to Message, so callers always get some text when a
                // message was set.
                if (string.IsNullOrWhiteSpace(detail))
                {
                    return Message;
                }
                return detail;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetDetail(string value)
            {
                // Null is stored as an empty string, which GetDetail then treats as blank and
                // replaces with Message.
                detail = (value ?? "");
            }

            public string TimeLocal
            {
                get
                {
                    // DateTime.MinValue, the default for an entry whose timestamp was never set,
                    // is treated as unset and shown blank.
                    if (GetTimestamp() == DateTime.MinValue)
                    {
                        return "";
                    }
                    DateTime dateTime = GetTimestamp();
                    // ToLocalTime treats a value of Unspecified kind as UTC, so timestamps should
                    // be stored as UTC for this column to be correct.
                    dateTime = dateTime.ToLocalTime();
                    return dateTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public string FormatTimeUtc()
            {
                if (GetTimestamp() == DateTime.MinValue)
                {
                    return "";
                }
                DateTime dateTime = GetTimestamp();
                // ToUniversalTime treats Unspecified values as local time, which is the opposite
                // assumption from TimeLocal.
                dateTime = dateTime.ToUniversalTime();
                return dateTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }

            public string LatencyMs
            {
                get
                {
                    // A latency of zero or less is shown blank. Otherwise it is shown with one
                    // decimal place, so 12.34 is displayed as 12.3.
                    if (GetLatencyMs() <= 0.0)
                    {
                        return "";
                    }
                    double num = GetLatencyMs();
                    return num.ToString("F1", CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// A null snapshot is replaced by an empty one, so every field takes its fallback. The
            /// row may also be null, in which case the row-based fields become empty strings and
            /// the direction is the outbound label.
            /// </summary>
            public static ActivityEntry FromWriteEvent(ConnectionStatusRow row, ServiceCommonTypes.DataExchange.DataExchangeWriteEventSnapshot snapshot, string level)
            {
                if (snapshot == null)
                {
                    snapshot = new ServiceCommonTypes.DataExchange.DataExchangeWriteEventSnapshot();
                }
                // The time is taken from the first non-null of completed, sent and queued, and
                // falls back to the current UTC time when none is set.
                DateTime time = snapshot.CompletedUtc ?? snapshot.SentUtc ?? snapshot.QueuedUtc ?? DateTime.UtcNow;
                string text = Flatten(snapshot.Message);
                // When the flattened message is blank, the snapshot state is used as the text, or
                // an empty string if the state is null.
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = snapshot.State ?? "";
                }
                // The snapshot's own connection name wins; the row's name is used only when the
                // snapshot's name is null or whitespace.
                string name = !string.IsNullOrWhiteSpace(snapshot.ConnectionName)
                    ? snapshot.ConnectionName
                    : (row?.ConnectionName ?? "");
                // Message receives the Preview form of the text, while the full text goes into
                // detail below, so GetDetail returns the untrimmed version.
                ActivityEntry entry = new ActivityEntry
                {
                    Level = level ?? "Info",
                    Type = "Write",
                    Target = row?.Target ?? "",
                    ConnectionName = name,
                    Protocol = row?.Protocol ?? "",
                    Direction = GetDirectionLabel(row),
                    TagName = snapshot.TagName ?? "",
                    NamespacePath = snapshot.NamespacePath ?? "",
                    Message = Preview(text)
                };
                // These three values have no init accessor, so they are set after construction
                // through their setter methods.
                entry.SetTimestamp(time);
                entry.SetLatencyMs(snapshot.LatencyMs);
                entry.SetDetail(text);
                return entry;
            }

            private static string GetDirectionLabel(ConnectionStatusRow row)
            {
                string role = null;
                if (row != null)
                {
                    role = row.Role;
                }
                // A role of Publish, compared case-insensitively, is labelled as an inbound
                // command. Any other role, a null role or a null row gets the outbound label.
                if (string.Equals(role, "Publish", StringComparison.OrdinalIgnoreCase))
                {
                    // Passes a resource key together with English default text to
                    // GetLocalizedText.
                    return DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_StatusDirectionInboundCommand", "Inbound command");
                }
                return DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_StatusDirectionOutboundCommand", "Outbound command");
            }
        }
    }
}
