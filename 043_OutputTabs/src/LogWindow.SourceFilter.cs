/*
 * Decides which log entries pass the output window's source and severity filters, and closes the
 * filter menus. PassesSourceFilter takes any object and keeps only LogDataSet entries. It maps
 * each known Source string to its own per-source flag, and combines that flag with
 * IsSeverityEnabled. The SourceAll flag and every per-source flag are state shared with the rest
 * of the LogWindow class. CloseFilterMenus is an event handler that collapses the filter submenu
 * and the grid's context menu.
 */
using Kernel;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Editors;
using RuleBasedSystemEditor;
using WPFHelpers.Controls;
using WPFHelpers.Utils;
using DataGrid = WPFHelpers.Controls.DataGridFix;

namespace OutputTabs
{
    public partial class LogWindow : DataGrid
    {
        /// <summary>
        /// Returns true when the entry should be shown. The checks are done in a fixed order: the
        /// type check, then the SourceAll shortcut, then one branch per known source name, then a
        /// default for names that match no branch.
        /// </summary>
        private bool PassesSourceFilter(object e)
        {
            LogDataSet log = e as LogDataSet;
            // Anything that is null or is not a LogDataSet is rejected, so foreign items in the
            // list never pass.
            if (log == null)
            {
                return false;
            }

            // When SourceAll is set but the entry's severity is disabled, this branch does not
            // return. The code falls through to the per-source checks, which reject any known
            // source because they test severity as well.
            if (SourceAll == true && IsSeverityEnabled(log))
            {
                return true;
            }

            // Each branch compares Source with == on strings, which is exact and case-sensitive.
            // "opc client" therefore matches no branch and drops to the default at the end. Every
            // branch returns, so at most one per-source flag is consulted for an entry.
            if (log.Source == "OPC Client")
            {
                return SourceOPC == true && IsSeverityEnabled(log);
            }

            if (log.Source == "OPC UA Client")
            {
                return SourceOpcUaClient == true && IsSeverityEnabled(log);
            }

            if (log.Source == "OPC UA Server")
            {
                return SourceOpcUaServer == true && IsSeverityEnabled(log);
            }

            if (log.Source == "VXL")
            {
                return SourceVXL == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Database")
            {
                return SourceDatabase == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Graphics")
            {
                return SourceGraphics == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Security")
            {
                return SourceSecurity == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Tunneling")
            {
                return SourceTunneling == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Alarms")
            {
                return SourceAlarm == true && IsSeverityEnabled(log);
            }

            if (log.Source == "System")
            {
                return SourceSystem == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Service")
            {
                return SourceService == true && IsSeverityEnabled(log);
            }

            if (log.Source == "OPC HDA Client")
            {
                return SourceOPCHDA == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Report")
            {
                return SourceReport == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Rule Based System")
            {
                return SourceRuleBasedSystem == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Rule Based Advanced System")
            {
                return SourceRuleBasedSystemAdvanced == true && IsSeverityEnabled(log);
            }

            if (log.Source == "History")
            {
                return SourceHistory == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Recipe")
            {
                return SourceRecipe == true && IsSeverityEnabled(log);
            }

            if (log.Source == "PI")
            {
                return SourcePI == true && IsSeverityEnabled(log);
            }

            // The PI family has three separate flags, so PI, PIWrite and PIRead entries can be
            // toggled on their own. The Driver and OPC DA read and write branches below work the
            // same way.
            if (log.Source == "PIWrite")
            {
                return SourcePIWrite == true && IsSeverityEnabled(log);
            }

            if (log.Source == "PIRead")
            {
                return SourcePIRead == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Driver")
            {
                return SourceDriver == true && IsSeverityEnabled(log);
            }

            if (log.Source == "DriverRead")
            {
                return SourceDriverRead == true && IsSeverityEnabled(log);
            }

            if (log.Source == "DriverWrite")
            {
                return SourceDriverWrite == true && IsSeverityEnabled(log);
            }

            if (log.Source == "DriverProtocolAnalyzer")
            {
                return SourceDriverProtocolAnalyzer == true && IsSeverityEnabled(log);
            }

            if (log.Source == "OPC DA Read")
            {
                return SourceOPCRead == true && IsSeverityEnabled(log);
            }

            if (log.Source == "OPC DA Write")
            {
                return SourceOPCWrite == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Trigger")
            {
                return SourceTrigger == true && IsSeverityEnabled(log);
            }

            if (log.Source == "User Message")
            {
                return SourceUserMessage == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Audit")
            {
                return SourceAudit == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Tags")
            {
                return SourceTags == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Viewer")
            {
                return SourceViewer == true && IsSeverityEnabled(log);
            }

            if (log.Source == "Web")
            {
                return SourceWeb == true && IsSeverityEnabled(log);
            }

            // A source name that matches no branch passes here without any check of its source
            // flag or its severity.
            return true;
        }

        /// <summary>
        /// The signature matches an EventHandler, so it can be wired to any event that should
        /// dismiss the filter UI.
        /// </summary>
        private void CloseFilterMenus(object sender, EventArgs e)
        {
            CollectionViewSource.GetDefaultView(logEntries);
            menuItemFilter.IsSubmenuOpen = false;
            // After the submenu is closed, the whole context menu is closed too, so no part of the
            // filter menu stays open.
            ContextMenu.IsOpen = false;
        }

    }
}
