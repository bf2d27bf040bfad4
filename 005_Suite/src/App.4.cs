/*
 * Runs an automated scenario suite with no user interaction and ends the process with a result
 * code. One headless method builds a shared RunContext, then picks one suite from command-line
 * arguments and progressTimer settings, in a fixed priority order: strong-prompt, provider smoke,
 * scenario file, phase4, global coverage, then the default suite. Each branch builds its cases,
 * applies the resolved model, filters by name and runs the suite on a pool thread. The summary,
 * logging and exit code are handled once for every branch.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Suite.AI.Testing;

namespace Suite
{
    public partial class App : Application
    {
        private async Task HandleHeadlessSuiteAsync()
        {
            // Exit codes used below: 0 means no blocking failures, 2 means the suite finished with
            // blocking failures, and 1 means it did not finish.
            var exitCode = 0;

            try
            {
                var context = new RunContext();
                context.Owner = this;
                // The code is raised to 1 as soon as setup begins, so any exception before the
                // suite result is read leaves a failure code.
                exitCode = 1;

                AppendLaunchLog("start");

                // This sets a process-wide variable before any runner exists, so code running
                // later in this process sees it as "1".
                Environment.SetEnvironmentVariable("QUAMELIN_AI_BUILDER_HEADLESS", "1");

                context.Runner = new AIBuilderScenarioRunner();
                var strongPrompt = HasArgument(new[] { "local-strong", "local-strong-prompt", "strong-local" });
                var controlledSmoke = HasArgument(new[] { "provider-smoke", "smoke-provider", "controlled-smoke" });
                // Explicit arguments override the configured lane: strong-prompt forces Offline
                // and smoke forces Provider. If both arguments are given, strong-prompt wins
                // because it is tested first.
                context.Lane = strongPrompt
                    ? AIBuilderScenarioLane.Offline
                    : controlledSmoke
                        ? AIBuilderScenarioLane.Provider
                        : progressTimer.GetSuiteLaneSelection();
                // Provider options are resolved only for the Provider lane and stay null
                // otherwise, so offline runs need no provider configuration.
                context.Provider = context.Lane == AIBuilderScenarioLane.Provider
                    ? ResolveProviderOptions(progressTimer)
                    : null;

                AIBuilderScenarioSuiteResult suiteResult;
                if (strongPrompt)
                {
                    // Task.Run keeps the suite off the calling thread. ConfigureAwait(true)
                    // resumes on the captured context, so the reporting and exit steps run back on
                    // the caller's thread.
                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            context.RunStrongPromptSuite,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }
                else if (controlledSmoke)
                {
                    var smokeSuite = new SmokeSuiteClosure();
                    smokeSuite.Context = context;
                    smokeSuite.Cases = AIBuilderScenarioLibrary.CreateProviderSmokeSuite();
                    // Only the smoke branch passes true to ApplyResolvedModel; every other branch
                    // passes false.
                    ApplyResolvedModel(smokeSuite.Cases, progressTimer, true);
                    // The name filter is applied after model resolution, on the final case list
                    // each branch runs.
                    smokeSuite.Cases = FilterScenariosByName(smokeSuite.Cases, progressTimer.GetScenarioFilter());

                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            smokeSuite.RunProviderSmokeSuiteAsync,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }
                else if (!string.IsNullOrWhiteSpace(progressTimer.GetScenarioFile()))
                {
                    var configuredSuite = new ConfiguredSuiteClosure();
                    configuredSuite.Context = context;
                    configuredSuite.Cases = LoadScenarioCases(progressTimer.GetScenarioFile(), configuredSuite.Context.Lane);
                    ApplyResolvedModel(configuredSuite.Cases, progressTimer, false);
                    configuredSuite.Cases = FilterScenariosByName(configuredSuite.Cases, progressTimer.GetScenarioFilter());

                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            configuredSuite.RunConfiguredSuiteAsync,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }
                else if (string.Equals(progressTimer.GetSuiteLane(), "phase4", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(progressTimer.GetSuiteLane(), "phase4-compat", StringComparison.OrdinalIgnoreCase))
                {
                    var phase4Suite = new Phase4SuiteClosure();
                    phase4Suite.Context = context;
                    // For example, "phase4-compat" sets this to true and "phase4" sets it to
                    // false.
                    phase4Suite.UseCompatSuites = string.Equals(
                        progressTimer.GetSuiteLane(),
                        "phase4-compat",
                        StringComparison.OrdinalIgnoreCase);
                    phase4Suite.Cases = AIBuilderPhase4ScenarioLibrary.CreatePhase4Suite(
                        phase4Suite.Context.Lane,
                        phase4Suite.UseCompatSuites);
                    ApplyResolvedModel(phase4Suite.Cases, progressTimer, false);
                    phase4Suite.Cases = FilterScenariosByName(phase4Suite.Cases, progressTimer.GetScenarioFilter());

                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            phase4Suite.RunPhase4SuiteAsync,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }
                else if (string.Equals(progressTimer.GetSuiteLane(), "global", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(progressTimer.GetSuiteLane(), "coverage", StringComparison.OrdinalIgnoreCase))
                {
                    var globalSuite = new GlobalCoverageSuiteClosure();
                    globalSuite.Context = context;
                    // Global coverage uses the lane only to choose between the offline and
                    // provider case sets.
                    globalSuite.Cases = globalSuite.Context.Lane == AIBuilderScenarioLane.Offline
                        ? AIBuilderScenarioLibrary.CreateDefaultOfflineGlobalSuite()
                        : AIBuilderScenarioLibrary.CreateDefaultProviderGlobalSuite();
                    ApplyResolvedModel(globalSuite.Cases, progressTimer, false);
                    globalSuite.Cases = FilterScenariosByName(globalSuite.Cases, progressTimer.GetScenarioFilter());

                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            globalSuite.RunGlobalCoverageSuiteAsync,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }
                else
                {
                    var suite = new DefaultSuiteClosure();
                    suite.Context = context;
                    suite.Cases = suite.Context.Lane == AIBuilderScenarioLane.Offline
                        ? AIBuilderScenarioLibrary.CreateDefaultOfflineSuite()
                        : AIBuilderScenarioLibrary.CreateDefaultProviderSuite();
                    ApplyResolvedModel(suite.Cases, progressTimer, false);
                    suite.Cases = FilterScenariosByName(suite.Cases, progressTimer.GetScenarioFilter());

                    suiteResult = await Task.Run<AIBuilderScenarioSuiteResult>(
                            suite.RunDefaultSuiteAsync,
                            CancellationToken.None)
                        .ConfigureAwait(true);
                }

                WriteSummaryReport(suiteResult);
                // Only blocking failures make the run fail; non-blocking failures still give exit
                // code 0 and are only counted in the log.
                exitCode = suiteResult.BlockingFailureCount == 0 ? 0 : 2;
                AppendLaunchLog(
                    $"complete exitCode={exitCode} passed={suiteResult.PassedCount} failed={suiteResult.FailedCount} blockingFailures={suiteResult.BlockingFailureCount}");
            }
            catch (Exception ex)
            {
                // Failures during setup, loading or the run all reduce to code 1, separate from a
                // finished run with blocking failures (2).
                exitCode = 1;

                // Each logging call has its own empty catch. A logging error therefore cannot
                // replace the original exception or skip the crash log, and the finally block
                // still runs.
                try
                {
                    AppendLaunchLog("exception " + ex?.ToString());
                }
                catch
                {
                }

                try
                {
                    WriteCrashLog("AIBuilder.HeadlessSuite", ex);
                }
                catch
                {
                }
            }
            finally
            {
                AppendLaunchLog("shutdown exitCode=" + exitCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // The code is stored in Environment.ExitCode before the exit calls, so it is set
                // even if a later exit path ends the process first.
                System.Environment.ExitCode = exitCode;
                // Math.Max clamps the code to zero or more before the cast to uint, so a negative
                // value cannot wrap to a large unsigned number.
                SafeExit((uint)Math.Max(0, exitCode));
                System.Environment.Exit(exitCode);
            }
        }
    }
}
