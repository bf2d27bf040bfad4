/*
 * Defines the small row and entry types nested in the broker dialog, each of which keeps its data
 * in private fields behind accessors. BrokerEntry pairs a name and an endpoint with a
 * BrokerConnectionInfo, all fixed once the object initializer finishes. ValidationRow turns a
 * DataExchangeValidationIssue, or loose strings, into four non-null strings. ConnectionStatusRow
 * holds fixed identity values in init-only properties, a few editable labels, and latency, byte,
 * tick and counter metrics behind Get/Set method pairs. ActivityEntry starts its text fields empty
 * and has helpers that fold multi-line text onto one line.
 */
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Immutable after initialization: every property has only get and init, so values can be
        /// set in an object initializer but not changed later.
        /// </summary>
        private sealed class BrokerEntry
        {
            private readonly string nameValue;
            private readonly string endpointValue;
            private readonly BrokerConnectionInfo connectionValue;

            /// <summary>
            /// Name and Endpoint start as empty strings so an entry built without an initializer
            /// never returns null for them; Connection stays at its default unless initialized.
            /// </summary>
            public BrokerEntry()
            {
                nameValue = "";
                endpointValue = "";
            }

            /// <summary>
            /// The init accessor may assign the readonly backing field because init runs during
            /// construction.
            /// </summary>
            public string Name
            {
                get
                {
                    return nameValue;
                }
                init
                {
                    nameValue = value;
                }
            }

            public string Endpoint
            {
                get
                {
                    return endpointValue;
                }
                init
                {
                    endpointValue = value;
                }
            }

            public BrokerConnectionInfo Connection
            {
                get
                {
                    return connectionValue;
                }
                init
                {
                    connectionValue = value;
                }
            }
        }

        /// <summary>
        /// Stores each issue field already converted to a string, so readers never have to handle a
        /// null or a severity enum.
        /// </summary>
        private sealed class ValidationRow
        {
            private readonly string severityValue;
            private readonly string codeValue;
            private readonly string connectionNameValue;
            private readonly string messageValue;

            /// <summary>
            /// A null issue is swapped for a fresh DataExchangeValidationIssue, so the row still
            /// gets a severity string and empty text instead of throwing.
            /// </summary>
            public ValidationRow(DataExchangeValidationIssue issue)
            {
                if (issue == null)
                {
                    issue = new DataExchangeValidationIssue();
                }
                // Severity is stored as the enum's name text, not its numeric value, while the
                // other three fields fall back to "" when null.
                severityValue = issue.Severity.ToString();
                codeValue = issue.Code ?? "";
                connectionNameValue = issue.ConnectionName ?? "";
                messageValue = issue.Message ?? "";
            }

            /// <summary>
            /// Private, so rows built from plain strings go through Create or CreateDefault; every
            /// null argument becomes "".
            /// </summary>
            private ValidationRow(string? severity, string? code, string? connectionName, string? message)
            {
                severityValue = severity ?? "";
                codeValue = code ?? "";
                connectionNameValue = connectionName ?? "";
                messageValue = message ?? "";
            }

            public string Severity
            {
                get
                {
                    return severityValue;
                }
            }

            public string Code
            {
                get
                {
                    return codeValue;
                }
            }

            public string ConnectionName
            {
                get
                {
                    return connectionNameValue;
                }
            }

            public string Message
            {
                get
                {
                    return messageValue;
                }
            }

            /// <summary>
            /// Takes severity as free text, so a value that isn't a member name of the severity
            /// enum is kept exactly as passed.
            /// </summary>
            public static ValidationRow Create(string? severity, string? code, string? connectionName, string? message)
            {
                return new ValidationRow(severity, code, connectionName, message);
            }

            public static ValidationRow CreateDefault(string? code, string? connectionName, string? message)
            {
                // default gives the enum member whose numeric value is zero; ToString returns that
                // member's name, or "0" if no member has that value.
                DataExchangeValidationSeverity dataExchangeValidationSeverity = default;
                return Create(dataExchangeValidationSeverity.ToString(), code, connectionName, message);
            }
        }

        private sealed partial class ConnectionStatusRow
        {
            /// <summary>
            /// The readonly fields are set only by init accessors, and the others through property
            /// setters or Set methods, so identity values stay fixed while labels and metrics can
            /// change.
            /// </summary>
            private readonly string target;
            private readonly string role;
            private readonly string connectionName;
            private string connectionNameValue;
            private string diagnosticSummary;
            private string directionValue;
            private double latencyMs;
            private long bytesSent;
            private double minLatencyMs;
            private long bytesReceived;
            private readonly int remoteTagCount;
            private double avgLatencyMs;
            private readonly int reconnectCount;
            private long connectedSinceTicks;
            private long lastEventTicks;
            private double throughputPerSec;
            private int errorCount;
            private int retryCount;
            private int timeoutCount;
            private double jitterMs;
            private double peakLatencyMs;
            private double p95LatencyMs;
            private double medianLatencyMs;
            private readonly string diagnosticSummary2;
            private readonly string defaultLabel;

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

            public string Role
            {
                get
                {
                    return role;
                }
                init
                {
                    role = value;
                }
            }

            /// <summary>
            /// Status reads and writes the connectionName field, which is separate from the
            /// ConnectionName property and its connectionNameValue field.
            /// </summary>
            public string Status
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

            /// <summary>
            /// Unlike Target, Role and Status, this property has a public setter and can change
            /// after construction.
            /// </summary>
            public string ConnectionName
            {
                get
                {
                    return connectionNameValue;
                }
                set
                {
                    connectionNameValue = value;
                }
            }

            /// <summary>
            /// Protocol is stored in the diagnosticSummary field.
            /// </summary>
            public string Protocol
            {
                get
                {
                    return diagnosticSummary;
                }
                set
                {
                    diagnosticSummary = value;
                }
            }

            public string Direction
            {
                get
                {
                    return directionValue;
                }
                set
                {
                    directionValue = value;
                }
            }

            /// <summary>
            /// Each metric gets a Get/Set method pair rather than a property; the setters store the
            /// value as given, with no range check or clamping.
            /// </summary>
            public double GetLatencyMs()
            {
                return latencyMs;
            }

            public void SetLatencyMs(double value)
            {
                latencyMs = value;
            }

            public long GetBytesSent()
            {
                return bytesSent;
            }

            public void SetBytesSent(long value)
            {
                bytesSent = value;
            }

            public double GetMinLatencyMs()
            {
                return minLatencyMs;
            }

            public void SetMinLatencyMs(double value)
            {
                minLatencyMs = value;
            }

            public long GetBytesReceived()
            {
                return bytesReceived;
            }

            public void SetBytesReceived(long value)
            {
                bytesReceived = value;
            }

            /// <summary>
            /// RemoteTagCount and ReconnectCount are init-only, so they keep the value given at
            /// creation while the other counters can be updated.
            /// </summary>
            public int RemoteTagCount
            {
                get
                {
                    return remoteTagCount;
                }
                init
                {
                    remoteTagCount = value;
                }
            }

            public double GetAvgLatencyMs()
            {
                return avgLatencyMs;
            }

            public void SetAvgLatencyMs(double value)
            {
                avgLatencyMs = value;
            }

            public int ReconnectCount
            {
                get
                {
                    return reconnectCount;
                }
                init
                {
                    reconnectCount = value;
                }
            }

            /// <summary>
            /// Connection and last-event times are kept as raw long tick counts; no conversion to a
            /// date or duration happens here.
            /// </summary>
            public long GetConnectedSinceTicks()
            {
                return connectedSinceTicks;
            }

            public void SetConnectedSinceTicks(long value)
            {
                connectedSinceTicks = value;
            }

            public long GetLastEventTicks()
            {
                return lastEventTicks;
            }

            public void SetLastEventTicks(long value)
            {
                lastEventTicks = value;
            }

            public double GetThroughputPerSec()
            {
                return throughputPerSec;
            }

            public void SetThroughputPerSec(double value)
            {
                throughputPerSec = value;
            }

            public int GetErrorCount()
            {
                return errorCount;
            }

            public void SetErrorCount(int value)
            {
                errorCount = value;
            }

            public int GetRetryCount()
            {
                return retryCount;
            }

            public void SetRetryCount(int value)
            {
                retryCount = value;
            }

            /// <summary>
            /// GetTimeoutCount2 and SetTimeoutCount read and write the same timeoutCount field
            /// despite their different names.
            /// </summary>
            public int GetTimeoutCount2()
            {
                return timeoutCount;
            }

            public void SetTimeoutCount(int value)
            {
                timeoutCount = value;
            }

            public double GetJitterMs()
            {
                return jitterMs;
            }

            public void SetJitterMs(double value)
            {
                jitterMs = value;
            }

            public double GetPeakLatencyMs()
            {
                return peakLatencyMs;
            }

            public void SetPeakLatencyMs(double value)
            {
                peakLatencyMs = value;
            }

            public double GetP95LatencyMs()
            {
                return p95LatencyMs;
            }

            public void SetP95LatencyMs(double value)
            {
                p95LatencyMs = value;
            }

            public double GetMedianLatencyMs()
            {
                return medianLatencyMs;
            }

            public void SetMedianLatencyMs(double value)
            {
                medianLatencyMs = value;
            }

            public double GetLoadFactor()
            {
                return loadFactor;
            }
        }

        private sealed partial class ActivityEntry
        {
            /// <summary>
            /// Returns "" for null, empty or whitespace-only input; otherwise line breaks become
            /// spaces and the ends are trimmed.
            /// </summary>
            private static string Flatten(string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return "";
                }
                // Environment.NewLine is replaced first so that, where it is "\r\n", each pair
                // becomes one space rather than two; lone "\r" or "\n" are caught afterwards.
                // Example: "a\r\nb\n" becomes "a b " and Trim gives "a b".
                return value.Replace(Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ").Trim();
            }

            /// <summary>
            /// Same flattening as Flatten, then the result is capped to 140 characters for a short
            /// one-line preview.
            /// </summary>
            private static string Preview(string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return "";
                }
                string text = value.Replace(Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ").Trim();
                // The length check runs after trimming. Example: a 200-character flattened string
                // keeps its first 140 characters plus "...", 143 in all; one of exactly 140 comes
                // back unchanged.
                if (text.Length > 140)
                {
                    return text.Substring(0, 140) + "...";
                }
                return text;
            }

            /// <summary>
            /// Every text field starts as "", so reading any of them before assignment gives an
            /// empty string, not null.
            /// </summary>
            public ActivityEntry()
            {
                level = "";
                textSlot2 = "";
                target = "";
                connectionName = "";
                protocol = "";
                direction = "";
                tagName = "";
                namespacePath = "";
                detail = "";
                message = "";
            }
        }
    }
}
