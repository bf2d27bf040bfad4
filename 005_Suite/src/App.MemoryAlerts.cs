#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ConfigSuite.Internationalization;

using Kernel.Helpers;

using ConfigSuite.ProjectSettings;
#endregion

namespace Suite
{
    public partial class App : Application
    {
        private void HandleInstallFolderMemory()
        {
            // Nulling the field after Dispose makes a repeated call skip disposal and only log
            // again.
            if (this.cpuUsageTimer != null)
            {
                this.cpuUsageTimer.Dispose();
                this.cpuUsageTimer = null;
            }

            string text = "QUAMELIN SmartView";
            Logger.Log(LogLevel.MessageSeverity.Error, string.Format(StringTable.System_OutOfMemoryInstallFolder, text));
        }

        private void HandleSystemResourceMemory()
        {
            // Nulling after Dispose keeps repeated calls from disposing the timer twice.
            if (this.memoryAlertTimer != null)
            {
                this.memoryAlertTimer.Dispose();
                this.memoryAlertTimer = null;
            }

            Logger.Log(LogLevel.MessageSeverity.Error, StringTable.SystemResourceMsg);
        }

        private void HandleProjectFolderMemory()
        {
            // Nulling after Dispose keeps repeated calls from disposing the timer twice.
            if (this.driveAlertTimer != null)
            {
                this.driveAlertTimer.Dispose();
                this.driveAlertTimer = null;
            }

            Logger.Log(LogLevel.MessageSeverity.Error, StringTable.System_OutOfMemoryProjectFolder);
        }
        internal static bool IsInstanceNull() => instance == null;

        internal static App GetInstance() => instance;

#if false // the AI builder's headless run: its Suite.AI.* library is declared nowhere (App.cs, App.4.cs, App.xaml.cs stay out)
        /// <summary>
        /// Shared state read by every suite closure below. Lane decides both the suite name and the
        /// lane passed to the runner.
        /// </summary>
        private sealed class RunContext
        {
            public App Owner;
            public AIBuilderScenarioRunner Runner;
            public ILLMProvider Provider;
            public AIBuilderScenarioLane Lane;
            /// <summary>
            /// CancellationToken.None means this run cannot be cancelled from here.
            /// </summary>
            internal AIBuilderScenarioSuiteResult RunStrongPromptSuite() => Runner.RunLocalStrongPromptSuite(CancellationToken.None);
        }
        private sealed class Phase4SuiteClosure
        {
            public bool UseCompatSuites;
            public IReadOnlyList<AIBuilderScenarioCase> Cases;
            public RunContext Context;
            /// <summary>
            /// The suite name is chosen by compat flag first, then by lane, giving four names. The
            /// boolean passed is true only when progressTimer.GcobGZYygIu() returns null, empty or
            /// whitespace.
            /// </summary>
            internal Task<AIBuilderScenarioSuiteResult> RunPhase4SuiteAsync() => Context.Runner.RunSuiteAsync(UseCompatSuites ? Context.Lane == AIBuilderScenarioLane.Provider ? "provider-phase4-compat-suite" : "offline-phase4-compat-suite" : Context.Lane == AIBuilderScenarioLane.Provider ? "provider-phase4-suite" : "offline-phase4-suite", Context.Lane, Cases, Context.Provider, string.IsNullOrWhiteSpace(Context.Owner.progressTimer.GcobGZYygIu()), CancellationToken.None);
        }
        private sealed class GlobalCoverageSuiteClosure
        {
            public IReadOnlyList<AIBuilderScenarioCase> Cases;
            public RunContext Context;
            /// <summary>
            /// Any lane other than Offline, Provider included, gets the provider suite name.
            /// </summary>
            internal Task<AIBuilderScenarioSuiteResult> RunGlobalCoverageSuiteAsync() => Context.Runner.RunSuiteAsync(Context.Lane == AIBuilderScenarioLane.Offline ? "offline-global-coverage-suite" : "provider-global-coverage-suite", Context.Lane, Cases, Context.Provider, string.IsNullOrWhiteSpace(Context.Owner.progressTimer.GcobGZYygIu()), CancellationToken.None);
        }
        private sealed class DefaultSuiteClosure
        {
            public IReadOnlyList<AIBuilderScenarioCase> Cases;
            public RunContext Context;
            /// <summary>
            /// Any lane other than Offline gets the provider suite name.
            /// </summary>
            internal Task<AIBuilderScenarioSuiteResult> RunDefaultSuiteAsync() => Context.Runner.RunSuiteAsync(Context.Lane == AIBuilderScenarioLane.Offline ? "offline-default-suite" : "provider-default-suite", Context.Lane, Cases, Context.Provider, string.IsNullOrWhiteSpace(Context.Owner.progressTimer.GcobGZYygIu()), CancellationToken.None);
        }
        private sealed class SmokeSuiteClosure
        {
            public IReadOnlyList<AIBuilderScenarioCase> Cases;
            public RunContext Context;
            /// <summary>
            /// Always runs on the Provider lane with the flag set to false, whatever Context.Lane
            /// holds. The closures' Cases are passed unchanged.
            /// </summary>
            internal Task<AIBuilderScenarioSuiteResult> RunProviderSmokeSuiteAsync() => Context.Runner.RunSuiteAsync("provider-controlled-smoke-suite", AIBuilderScenarioLane.Provider, Cases, Context.Provider, false, CancellationToken.None);
        }
        private sealed class ConfiguredSuiteClosure
        {
            public IReadOnlyList<AIBuilderScenarioCase> Cases;
            public RunContext Context;
            /// <summary>
            /// The suite name comes from progressTimer.ResolveSuiteName() instead of a fixed string, so
            /// it may differ from run to run. The lane and flag follow the same rules as the other
            /// suites.
            /// </summary>
            internal Task<AIBuilderScenarioSuiteResult> RunConfiguredSuiteAsync() => Context.Runner.RunSuiteAsync(Context.Owner.progressTimer.ResolveSuiteName(), Context.Lane, Cases, Context.Provider, string.IsNullOrWhiteSpace(Context.Owner.progressTimer.GcobGZYygIu()), CancellationToken.None);
        }
        private sealed class LaneFilter
        {
            public AIBuilderScenarioLane Lane;
            /// <summary>
            /// A null item yields a null lane, which never equals Lane, so it is excluded.
            /// </summary>
            internal bool Matches(AIBuilderScenarioCase item) => item?.Lane == Lane;
        }
        private sealed class ScenarioNameFilter
        {
            public string ScenarioName;
            /// <summary>
            /// Name is tried before ScenarioId, and both use ordinal case-insensitive comparison. A
            /// null item never matches.
            /// </summary>
            internal bool Matches(AIBuilderScenarioCase item) => item == null ? false : string.Equals(item.Name, ScenarioName, StringComparison.OrdinalIgnoreCase) ? true : string.Equals(item.ScenarioId, ScenarioName, StringComparison.OrdinalIgnoreCase);
        }
        [Serializable]
        private sealed class MetricSelectors
        {
            /// <summary>
            /// The getters below are instance methods, so delegates built from them need an
            /// instance. This shared one serves that purpose.
            /// </summary>
            public static readonly MetricSelectors Default = new MetricSelectors();
            public static Func<AIBuilderScenarioResult, int> ProviderCallCountSelector;
            public static Func<AIBuilderScenarioResult, int> ProviderCacheHitCountSelector;
            public static Func<AIBuilderScenarioResult, int> ProviderUnavailableCountSelector;
            public static Func<AIBuilderScenarioResult, int> ProviderRateLimitedCountSelector;
            public static Func<AIBuilderScenarioResult, int> ProviderTimeoutCountSelector;
            public static Func<AIBuilderScenarioResult, int> ProviderTransientRetryCountSelector;
            public static Func<AIBuilderScenarioResult, int> ActualProviderInputTokensSelector;
            public static Func<AIBuilderScenarioResult, int> ActualProviderCachedInputTokensSelector;
            public static Func<AIBuilderScenarioResult, int> ActualProviderOutputTokensSelector;
            public static Func<AIBuilderScenarioResult, int> ActualProviderReasoningOutputTokensSelector;
            public static Func<AIBuilderScenarioResult, double> ProviderTotalCostUsdSelector;
            internal int GetProviderCallCount(AIBuilderScenarioResult item) => item.ProviderCallCount;
            internal int GetProviderCacheHitCount(AIBuilderScenarioResult item) => item.ProviderCacheHitCount;
            internal int GetProviderUnavailableCount(AIBuilderScenarioResult item) => item.ProviderUnavailableCount;
            internal int GetProviderRateLimitedCount(AIBuilderScenarioResult item) => item.ProviderRateLimitedCount;
            internal int GetProviderTimeoutCount(AIBuilderScenarioResult item) => item.ProviderTimeoutCount;
            internal int GetProviderTransientRetryCount(AIBuilderScenarioResult item) => item.ProviderTransientRetryCount;
            internal int GetActualProviderInputTokens(AIBuilderScenarioResult item) => item.ActualProviderInputTokens;
            internal int GetActualProviderCachedInputTokens(AIBuilderScenarioResult item) => item.ActualProviderCachedInputTokens;
            internal int GetActualProviderOutputTokens(AIBuilderScenarioResult item) => item.ActualProviderOutputTokens;
            internal int GetActualProviderReasoningOutputTokens(AIBuilderScenarioResult item) => item.ActualProviderReasoningOutputTokens;
            internal double GetProviderTotalCostUsd(AIBuilderScenarioResult item) => item.ProviderTotalCostUsd;
        }
#endif
    }
}
