/*
 * Writes a plain-text summary of a headless AI Builder scenario suite run into that run's artifact
 * folder. It also appends timestamped launch messages to a log and routes crashes to a crash
 * window and the logger. WriteSummaryReport adds up each scenario's provider counters into totals,
 * then lists a pass or fail line for each scenario. AppendLaunchLog writes to the project's
 * AI_TestResults folder when a project path is set, and otherwise to the application's base
 * directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Kernel.Helpers;
using Kernel.Messages;
using Suite.AI.Testing;
using WPFHelpers;

namespace Suite
{
    public partial class App : Application
    {
        private static void WriteSummaryReport(AIBuilderScenarioSuiteResult result)
        {
            // Without a result or an artifact folder there is nowhere to write, so the method
            // returns without writing anything.
            if (result == null || string.IsNullOrWhiteSpace(result.ArtifactRoot))
                return;

            // CreateDirectory does nothing if the folder already exists, and it makes sure the
            // file write at the end does not fail on a missing folder.
            Directory.CreateDirectory(result.ArtifactRoot);
            var summary = new StringBuilder();
            summary.AppendLine($"AI Builder headless suite: {result.SuiteName}");
            summary.AppendLine($"Lane: {result.Lane}");
            summary.AppendLine($"Passed: {result.PassedCount}");
            summary.AppendLine($"Failed: {result.FailedCount}");
            summary.AppendLine($"Blocking failures: {result.BlockingFailureCount}");
            summary.AppendLine($"Alert-only failures: {result.AlertOnlyFailureCount}");
            summary.AppendLine($"Artifacts: {result.ArtifactRoot}");

            // Each total adds up one counter across all scenarios; for example, scenarios with 3
            // and 2 provider calls give 5.
            int networkCalls = result.Results.Sum(item => item.ProviderCallCount);
            int cacheHits = result.Results.Sum(item => item.ProviderCacheHitCount);
            int unavailable = result.Results.Sum(item => item.ProviderUnavailableCount);
            int rateLimited = result.Results.Sum(item => item.ProviderRateLimitedCount);
            int timeouts = result.Results.Sum(item => item.ProviderTimeoutCount);
            int transientRetries = result.Results.Sum(item => item.ProviderTransientRetryCount);
            int inputTokens = result.Results.Sum(item => item.ActualProviderInputTokens);
            int cachedInputTokens = result.Results.Sum(item => item.ActualProviderCachedInputTokens);
            int outputTokens = result.Results.Sum(item => item.ActualProviderOutputTokens);
            int reasoningOutputTokens = result.Results.Sum(item => item.ActualProviderReasoningOutputTokens);
            double cost = result.Results.Sum(item => item.ProviderTotalCostUsd);

            // Only these five totals decide whether the provider block is printed, so a run with
            // only retries or tokens but zero calls, hits, unavailable, rate-limited and timeouts
            // leaves the block out.
            if (networkCalls > 0 || cacheHits > 0 || unavailable > 0 || rateLimited > 0 || timeouts > 0)
            {
                summary.AppendLine($"Provider network calls: {networkCalls}");
                summary.AppendLine($"Provider cache hits: {cacheHits}");
                summary.AppendLine($"Provider unavailable: {unavailable}");
                summary.AppendLine($"Provider rate-limited: {rateLimited}");
                summary.AppendLine($"Provider timeouts: {timeouts}");
                summary.AppendLine($"Provider transient retries: {transientRetries}");
                summary.AppendLine($"Provider tokens: input={inputTokens}, cachedInput={cachedInputTokens}, output={outputTokens}, reasoningOutput={reasoningOutputTokens}");
                // The format shows up to six decimals and drops trailing zeros, so 0.0125 prints
                // as $0.0125 and 2.0 prints as $2.
                summary.AppendLine($"Provider estimated/actual cost: ${cost:0.######}");
            }

            if (!string.IsNullOrWhiteSpace(result.BaselineMarkdownPath))
                summary.AppendLine($"Baseline summary: {result.BaselineMarkdownPath}");
            if (!string.IsNullOrWhiteSpace(result.PropertyCoverageMarkdownPath))
                summary.AppendLine($"Property coverage: {result.PropertyCoverageMarkdownPath}");

            foreach (var item in result.Results)
            {
                // Any failure reason follows on its own line, indented two spaces under its
                // scenario.
                summary.AppendLine($"{(item.Success ? "[PASS]" : "[FAIL]")} {item.ScenarioName}");
                if (!string.IsNullOrWhiteSpace(item.FailureReason))
                    summary.AppendLine("  " + item.FailureReason);
            }

            // WriteAllText replaces any earlier summary file of the same name in this folder.
            File.WriteAllText(Path.Combine(result.ArtifactRoot, "ai-builder-headless-summary.txt"), summary.ToString(), Encoding.UTF8);
        }

        private static void AppendLaunchLog(string message)
        {
            // Any failure while resolving the folder or writing the line is swallowed, so logging
            // never throws into the caller.
            try
            {
                string directory = string.IsNullOrWhiteSpace(Paths.ProjectPath)
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : Path.Combine(Paths.ProjectPath, "AI_TestResults");
                Directory.CreateDirectory(directory);
                // The timestamp uses local time to the millisecond so that closely spaced launch
                // steps can be told apart.
                string line = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] {message}{Environment.NewLine}";
                File.AppendAllText(Path.Combine(directory, "ai-builder-headless-launch.log"), line, Encoding.UTF8);
            }
            catch { }
        }

        void ShowCrashWindow(MessageData message)
        {
            // Passing false for hideButtonRestartApplication keeps the restart button available in
            // the crash window.
            WpfCrashWindowService.ShowCrash(
                message,
                AppCrashWindow.CrashAppName.SuiteGrowth,
                "Suite.exe",
                AppVersionText,
                MainWindow,
                hideButtonRestartApplication: false);
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Exception objects that are not an Exception are ignored and are not logged.
            if (e.ExceptionObject is Exception ex)
            {
                WriteCrashLog("AppDomain.CurrentDomain.UnhandledException", ex);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, ex);
            }
        }
    }
}
