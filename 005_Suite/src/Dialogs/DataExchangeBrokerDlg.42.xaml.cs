#region Using Directives

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Kernel;
using Kernel.DataExchange;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        #region Constructors

        static DataExchangeBrokerDlg()
        {
            BrushOnline = Brushes.DimGray;
            // Each brush is built once for the type and shared by every dialog instance.
            BrushOffline = new SolidColorBrush(Color.FromRgb(238, 238, 238));
            BrushPending = Brushes.DarkGoldenrod;
            BrushFaulted = new SolidColorBrush(Color.FromRgb(255, 244, 214));
            BrushStale = Brushes.SeaGreen;
            BrushSelected = new SolidColorBrush(Color.FromRgb(230, 244, 234));
            BrushUnselected = Brushes.Firebrick;
            BrushWrite = new SolidColorBrush(Color.FromRgb(255, 229, 229));
            ActiveSectionBrush = Brushes.SteelBlue;
            BrushLink = new SolidColorBrush(Color.FromRgb(231, 241, 251));
            BrushUnlink = new SolidColorBrush(Color.FromRgb(31, 93, 138));
            BrushAlert = new SolidColorBrush(Color.FromRgb(231, 241, 251));
            BrushNeutral = new SolidColorBrush(Color.FromRgb(118, 167, 216));
            // Lookups ignore case, so "qos" or "cleanstart" match the entries below. Comparison is
            // ordinal, so no culture rules apply.
            ReservedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "GroupId",
                "NodeId",
                "DeviceId",
                "ClientId",
                "QoS",
                "DataQoS",
                "CommandQoS",
                "AckQoS",
                "KeepAliveSeconds",
                "CleanStart"
            };
        }

        #endregion

        #region Private Methods

        /// <summary>Determines whether the plan item is a publish action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsPublishOperation(DataExchangeBulkPlanItem plan)
        {
            // Unlike IsApplicablePublish, this ignores CanApply, so items that cannot be applied
            // still count.
            return GetActionKind(plan) == ExchangeAction.Publish;
        }

        /// <summary>Determines whether the plan item is a consume action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsConsumeOperation(DataExchangeBulkPlanItem plan)
        {
            return GetActionKind(plan) == ExchangeAction.Consume;
        }

        /// <summary>Determines whether the plan item is an advanced action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsAdvancedOperation(DataExchangeBulkPlanItem plan)
        {
            return GetActionKind(plan) == ExchangeAction.Advanced;
        }

        /// <summary>Determines whether the plan item can be applied and is a publish action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsApplicablePublish(DataExchangeBulkPlanItem plan)
        {
            // CanApply is checked first, so an item that cannot be applied is never reported as a
            // publish, whatever its kind. The plan must not be null, because a null reference
            // throws here.
            if (!plan.CanApply)
                return false;

            return GetActionKind(plan) == ExchangeAction.Publish;
        }

        /// <summary>Determines whether the plan item can be applied and is a consume action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsApplicableConsume(DataExchangeBulkPlanItem plan)
        {
            // Non-applicable items are rejected before the kind is looked up, as in the publish
            // check.
            if (!plan.CanApply)
                return false;

            return GetActionKind(plan) == ExchangeAction.Consume;
        }

        /// <summary>Determines whether the plan item can be applied and is an advanced action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsApplicableAdvanced(DataExchangeBulkPlanItem plan)
        {
            // Non-applicable items are rejected before the kind is looked up, as in the publish
            // check.
            if (!plan.CanApply)
                return false;

            return GetActionKind(plan) == ExchangeAction.Advanced;
        }

        /// <summary>Determines whether the plan item is a publish action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsPublishItem(DataExchangeBulkPlanItem plan)
        {
            return GetActionKind(plan) == ExchangeAction.Publish;
        }

        /// <summary>Determines whether the plan item is a consume action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsConsumeItem(DataExchangeBulkPlanItem plan)
        {
            return GetActionKind(plan) == ExchangeAction.Consume;
        }

        /// <summary>Determines whether the plan item is an advanced action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsAdvancedItem(DataExchangeBulkPlanItem plan)
        {
            return GetActionKind(plan) == ExchangeAction.Advanced;
        }

        /// <summary>Determines whether the plan item is set and is a publish action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsPublishItemNonNull(DataExchangeBulkPlanItem plan)
        {
            // A null plan returns false instead of being passed to GetActionKind.
            if (plan == null)
                return false;

            return GetActionKind(plan) == ExchangeAction.Publish;
        }

        /// <summary>Determines whether the plan item is set and is a consume action.</summary>
        /// <param name="plan">The bulk plan item to check.</param>
        private bool IsConsumeItemNonNull(DataExchangeBulkPlanItem plan)
        {
            if (plan == null)
                return false;

            return GetActionKind(plan) == ExchangeAction.Consume;
        }
        #endregion

        #region Nested Types

        private sealed class ActionContext
        {
            private ExchangeAction operation;
            private string name;
            private string category;
            private readonly string actionValue;

            /// <summary>
            /// The strings start empty rather than null, so callers can read them without null
            /// checks. The operation starts at ExchangeAction's default (zero) value.
            /// </summary>
            public ActionContext()
            {
                name = "";
                category = "";
                actionValue = "";
            }

            public ExchangeAction GetOperation()
            {
                return operation;
            }

            public void SetOperation(ExchangeAction value)
            {
                operation = value;
            }

            public string GetName()
            {
                return name;
            }

            public void SetName(string value)
            {
                name = value;
            }

            public string GetCategory()
            {
                return category;
            }

            public void SetCategory(string value)
            {
                category = value;
            }

            public string Action
            {
                get { return actionValue; }
                // Action can only be set in an object initializer. Name, category and operation
                // stay mutable through their setters.
                init { actionValue = value; }
            }
        }

        private sealed class FilterOption2
        {
            private readonly string key;
            private readonly string label;

            /// <summary>
            /// Key and Label both fall back to "All" when an initializer leaves them unset.
            /// </summary>
            public FilterOption2()
            {
                key = "All";
                label = "All";
            }

            public string Key
            {
                get { return key; }
                init { key = value; }
            }

            public string Label
            {
                get { return label; }
                init { label = value; }
            }
        }

        /// <summary>
        /// Test result for one connection. The defaults describe a connection that was never
        /// tested.
        /// </summary>
        private sealed class TestStatus
        {
            private string status;
            private readonly string label;
            private readonly string code;
            private readonly string message;

            /// <summary>
            /// SetStatus can change the status, but Label, Code and Message are init-only. A later
            /// SetStatus therefore leaves the label reading "Not Tested" unless the initializer set
            /// it.
            /// </summary>
            public TestStatus()
            {
                status = "NotTested";
                label = "Not Tested";
                code = "";
                message = "";
            }

            public string GetStatus()
            {
                return status;
            }

            public void SetStatus(string value)
            {
                status = value;
            }

            public string Label
            {
                get { return label; }
                init { label = value; }
            }

            public string Code
            {
                get { return code; }
                init { code = value; }
            }

            public string Message
            {
                get { return message; }
                init { message = value; }
            }
        }

        /// <summary>
        /// Like TestStatus, but it has a pass flag and no code.
        /// </summary>
        private sealed class ConnectionStatus
        {
            private string status;
            private readonly string label;
            private readonly string message;
            private bool passed;

            /// <summary>
            /// passed starts false. SetStatus never touches the init-only Label or Message, so they
            /// can drift apart from the status.
            /// </summary>
            public ConnectionStatus()
            {
                status = "NotTested";
                label = "Not Tested";
                message = "";
            }

            public string GetStatus()
            {
                return status;
            }

            public void SetStatus(string value)
            {
                status = value;
            }

            public string Label
            {
                get { return label; }
                init { label = value; }
            }

            public string Message
            {
                get { return message; }
                init { message = value; }
            }

            public bool GetPassed()
            {
                return passed;
            }

            public void SetPassed(bool value)
            {
                passed = value;
            }
        }

        private sealed partial class ConnectionDraft2
        {
            private readonly List<ConnectionEntry> connections;
            private readonly List<ConnectionRename> documents;

            /// <summary>
            /// This returns the list itself, not a copy. readonly fixes only the reference, so
            /// callers that add or remove entries change this draft.
            /// </summary>
            public List<ConnectionEntry> GetGroups()
            {
                return connections;
            }

            /// <summary>
            /// The live list is returned here too, so changes made by callers show up in the draft.
            /// </summary>
            public List<ConnectionRename> GetNodes()
            {
                return documents;
            }
        }

        #endregion
    }
}
