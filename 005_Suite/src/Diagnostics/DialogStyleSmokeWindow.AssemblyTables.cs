/*
 * Fills the static tables that the rest of this partial smoke-test window reads: the assembly
 * names to look in, the full type names to leave out, and factories for windows that need
 * constructor arguments. The two button handlers either run every entry in Cases through
 * RunSmokeCasesAsync or close the dialog window that is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Kernel.Messages;
using WPFHelpers;
using Window = System.Windows.Window;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// A static constructor runs once, before the type is first used, so all three tables are
        /// filled before any instance exists.
        /// </summary>
        static DialogStyleSmokeWindow()
        {
            AssemblyNames = new[]
            {
                "Suite",
                "WPFHelpers",
                "Editors",
                "Graphics",
                "RuleBasedSystemEditor",
                "OutputTabs",
                "DriverEditor",
                "FunctionLibrary",
                "ImagesEditor",
                "LanguageEditor",
                "MigratorVersionHelper",
                "OPCUAClientEditor",
                "PIEditor",
                "TagsGroupEditor",
                "ConfigSmartView"
            };

            // The ordinal comparer makes lookups exact and case-sensitive, so only full names
            // spelled exactly like these match.
            ExcludedTypeNames = new HashSet<string>(StringComparer.Ordinal)
            {
                "WPFHelpers.AppCrashWindow",
                "Suite.Controls.MessageBoxApplyToAll"
            };

            // Keys are full type names, and each lambda builds its window only when it is invoked.
            // Fixed sample arguments are supplied, such as a solid, linear, fully opaque brush at
            // angle 0 for Colors.
            WindowFactories = new Dictionary<string, Func<Window>>(StringComparer.Ordinal)
            {
                ["Suite.Dialogs.Colors"] = () => new Suite.Dialogs.Colors(new Graphics.Resources.GBrush
                {
                    ColorType = Graphics.Resources.ColorType.Solid,
                    GradientType = Graphics.Resources.GradientType.Linear,
                    Angle = 0,
                    Opacity = 1
                }),
                ["Editors.Dialogs.DataGridQueryDlg"] = () => new global::Editors.Dialogs.DataGridQueryDlg("select * from history where Value > 0"),
                ["Editors.Dialogs.LogicDlg"] = () => new global::Editors.Dialogs.LogicDlg("SmokeScript"),
                ["RuleBasedSystemEditor.Dialogs.NewActionDlg"] = () => new RuleBasedSystemEditor.Dialogs.NewActionDlg(new RuleBasedSystemEditor.Properties.Action(), "SmokeRules", Environment.CurrentDirectory, new List<RuleBasedSystemEditor.Properties.ConditionExpression.AssertionConditionalExpression>(), false),
                ["RuleBasedSystemEditor.Dialogs.NewGoalDlg"] = () => new RuleBasedSystemEditor.Dialogs.NewGoalDlg(new RuleBasedSystemEditor.Properties.Goal(), "SMOKE"),
                ["TagsGroupEditor.Dialogs.MessageDlg"] = () => new TagsGroupEditor.Dialogs.MessageDlg(new TagsGroupEditor.AlarmNotificationItem()),
                ["WPFHelpers.AppCrashWindow"] = () => new AppCrashWindow(new MessageData("Smoke host synthetic crash", "DialogStyleSmoke", new Exception("Synthetic exception for dialog review")), AppCrashWindow.CrashAppName.ConfigSuite, "")
            };
        }

        /// <summary>
        /// Because this handler is async void, an exception from the awaited run is raised again on
        /// the UI synchronization context.
        /// </summary>
        private async void OnRunAllClick(object sender, RoutedEventArgs e)
        {
            await RunSmokeCasesAsync(Cases);
        }

        private void OnResetClick(object sender, RoutedEventArgs e)
        {
            // Reset only closes the dialog window that is open.
            CloseDialogWindow();
        }
    }
}
