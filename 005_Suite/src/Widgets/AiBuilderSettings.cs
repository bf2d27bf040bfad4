/*
 * Turns command-line arguments into an immutable set of options for a headless AI builder run.
 * Parse walks the argument array once and recognizes bare flags and name/value options, which can
 * be written as "--name=value" or "--name value" through TryReadValue. It returns the shared
 * Disabled value unless the headless flag was seen. A cache mode or retry count that was not given
 * is derived from the scenario lane and from whether a scenario path was supplied. The constructor
 * normalizes the suite name and clamps retries to 0..2, and ResolveSuiteName later picks a usable
 * suite name.
 */
using Suite.AI.Api;
using Suite.AI.Testing;

namespace Widgets
{
    /// <summary>
    /// A default(AiBuilderSettings) skips the constructor, so its SuiteName is null rather than
    /// "default". ResolveSuiteName still handles this because it tests for null or whitespace.
    /// </summary>
    internal readonly struct AiBuilderSettings
    {
        /// <summary>
        /// Returned when there are no arguments or the headless flag is missing. It has retries 0,
        /// cache mode Default and the offline lane.
        /// </summary>
        public static readonly AiBuilderSettings Disabled = new AiBuilderSettings(false, "default", AIBuilderScenarioLane.OfflineDeterministic, null, null, null, null, AIProviderCacheMode.Default, 0, false);

        private readonly bool _enabled;
        private readonly string _suiteName;
        private readonly AIBuilderScenarioLane _scenarioLane;
        private readonly string _projectPath;
        private readonly string _modelPath;
        private readonly string _packRootPath;
        private readonly string _scenarioPath;
        private readonly AIProviderCacheMode _providerCacheMode;
        private readonly int _providerTransientRetries;
        private readonly bool _isolatedMutex;

        public AiBuilderSettings(
            bool enabled,
            string suiteName,
            AIBuilderScenarioLane scenarioLane,
            string projectPath,
            string modelPath,
            string packRootPath,
            string scenarioPath,
            AIProviderCacheMode providerCacheMode,
            int providerTransientRetries,
            bool isolatedMutex)
        {
            _enabled = enabled;
            // A blank name becomes "default", which ResolveSuiteName treats the same as having no
            // explicit name.
            _suiteName = string.IsNullOrWhiteSpace(suiteName) ? "default" : suiteName.Trim();
            _scenarioLane = scenarioLane;
            _projectPath = projectPath;
            _modelPath = modelPath;
            _packRootPath = packRootPath;
            _scenarioPath = scenarioPath;
            _providerCacheMode = providerCacheMode;
            // This clamps the retry count to the range 0..2 whatever the caller passes, so 5
            // becomes 2 and -3 becomes 0.
            _providerTransientRetries = System.Math.Max(0, System.Math.Min(2, providerTransientRetries));
            _isolatedMutex = isolatedMutex;
        }

        public bool Enabled => _enabled;

        public string SuiteName => _suiteName;

        public AIBuilderScenarioLane ScenarioLane => _scenarioLane;

        public string Project => _projectPath;

        public string Model => _modelPath;

        public string Pack => _packRootPath;

        public string Scenario => _scenarioPath;

        public AIProviderCacheMode CacheMode => _providerCacheMode;

        public int Retries => _providerTransientRetries;

        public bool IsolatedMutex => _isolatedMutex;

        /// <summary>
        /// The explicit name wins, then the pack path, then a lane-based fallback. Because the
        /// "default" check ignores case, a name of "Default" also falls through.
        /// </summary>
        public string ResolveSuiteName()
        {
            if (!string.IsNullOrWhiteSpace(SuiteName)
                && !string.Equals(SuiteName, "default", System.StringComparison.OrdinalIgnoreCase))
                return SuiteName;

            // Trailing separators are trimmed first so that a folder path keeps its last segment:
            // "packs/smoke/" gives "smoke". Any extension is dropped, so "packs/smoke.v2" also
            // gives "smoke".
            if (!string.IsNullOrWhiteSpace(Pack))
                return System.IO.Path.GetFileNameWithoutExtension(Pack.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));

            if (ScenarioLane == AIBuilderScenarioLane.OfflineDeterministic)
                return "offline-default-suite";

            return "provider-default-suite";
        }

        public static AiBuilderSettings Parse(string[] commandLineArgs)
        {
            // This returns early without reading the environment variable.
            if (commandLineArgs == null || commandLineArgs.Length == 0)
                return Disabled;

            bool enabled = false;
            string suiteName = "default";
            AIBuilderScenarioLane scenarioLane = AIBuilderScenarioLane.OfflineDeterministic;
            string projectPath = null;
            string modelPath = null;
            string packRootPath = null;
            string scenarioPath = null;
            AIProviderCacheMode? providerCacheMode = null;
            int? providerTransientRetries = null;
            // The environment variable can only switch isolation on, and no command-line option
            // switches it off.
            bool isolatedMutex = string.Equals(System.Environment.GetEnvironmentVariable("QUAMELIN_AI_BUILDER_HEADLESS_ISOLATED_MUTEX"), "1", System.StringComparison.OrdinalIgnoreCase);

            // Options are applied in order, so when an option repeats, its last occurrence wins.
            for (int index = 0; index < commandLineArgs.Length; index++)
            {
                string arg = commandLineArgs[index];

                if (string.IsNullOrWhiteSpace(arg))
                    continue;

                if (string.Equals(arg, "--ai-builder-headless", System.StringComparison.OrdinalIgnoreCase))
                {
                    enabled = true;
                    continue;
                }

                // TryReadValue may advance index past a separate value token, so the loop does not
                // see that value again as a bare argument.
                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-suite", out string rawName))
                {
                    // A blank suite value keeps the earlier name. In contrast, a blank scenario,
                    // pack or model value resets that path to null.
                    suiteName = string.IsNullOrWhiteSpace(rawName) ? suiteName : rawName.Trim();
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-scenario", out string rawScenario))
                {
                    scenarioPath = string.IsNullOrWhiteSpace(rawScenario) ? null : rawScenario.Trim();
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-lane", out string rawLane))
                {
                    // Any lane text other than the provider spellings, including a blank one,
                    // selects the offline lane.
                    scenarioLane = ParseScenarioLane(rawLane);
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-pack", out string rawPack))
                {
                    packRootPath = string.IsNullOrWhiteSpace(rawPack) ? null : rawPack.Trim();
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-model", out string rawModel))
                {
                    modelPath = string.IsNullOrWhiteSpace(rawModel) ? null : rawModel.Trim();
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--project", out string rawProject))
                {
                    // A blank --project value keeps whatever project path was already set,
                    // including one taken from a bare argument.
                    projectPath = string.IsNullOrWhiteSpace(rawProject) ? projectPath : rawProject.Trim();
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-provider-cache", out string rawProviderCache))
                {
                    providerCacheMode = ParseProviderCacheMode(rawProviderCache);
                    continue;
                }

                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-provider-transient-retries", out string rawProviderRetries))
                {
                    providerTransientRetries = ParseProviderTransientRetries(rawProviderRetries);
                    continue;
                }

                // This is a second spelling of the retries option above. Both share one variable,
                // so whichever appears last wins.
                if (TryReadValue(commandLineArgs, ref index, arg, "--ai-builder-provider-retries", out string rawProviderRetriesAlias))
                {
                    providerTransientRetries = ParseProviderTransientRetries(rawProviderRetriesAlias);
                    continue;
                }

                if (string.Equals(arg, "--ai-builder-isolated-mutex", System.StringComparison.OrdinalIgnoreCase))
                {
                    isolatedMutex = true;
                    continue;
                }

                if (string.Equals(arg, "--ai-builder-headless-isolated-mutex", System.StringComparison.OrdinalIgnoreCase))
                {
                    isolatedMutex = true;
                    continue;
                }

                // Unknown "--" options are skipped. A value written after one of them as a
                // separate token is then handled as a bare argument.
                if (arg.StartsWith("--", System.StringComparison.Ordinal))
                    continue;

                // Only the first bare argument becomes the project path. A later --project option
                // still replaces it.
                if (string.IsNullOrWhiteSpace(projectPath))
                    projectPath = arg;
            }

            // Every option parsed so far is discarded unless the headless flag appeared.
            if (!enabled)
                return Disabled;

            // Explicit cache and retry options take priority over the lane-derived defaults.
            // Passing them through the constructor clamps the retries once more.
            return new AiBuilderSettings(
                true,
                suiteName,
                scenarioLane,
                projectPath,
                modelPath,
                packRootPath,
                scenarioPath,
                providerCacheMode ?? DefaultCacheModeFor(scenarioLane, scenarioPath),
                providerTransientRetries ?? DefaultProviderTransientRetriesFor(scenarioLane, scenarioPath),
                isolatedMutex);
        }

        private static AIBuilderScenarioLane ParseScenarioLane(string value)
        {
            if (string.Equals(value, "provider", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "provider-backed", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "providerbacked", System.StringComparison.OrdinalIgnoreCase))
                return AIBuilderScenarioLane.ProviderBacked;

            return AIBuilderScenarioLane.OfflineDeterministic;
        }

        /// <summary>
        /// The offline lane gives Default. The provider lane gives ReadWrite when a scenario path
        /// is set and WriteOnly when it is not.
        /// </summary>
        private static AIProviderCacheMode DefaultCacheModeFor(AIBuilderScenarioLane scenarioLane, string scenarioPath)
        {
            if (scenarioLane != AIBuilderScenarioLane.ProviderBacked)
                return AIProviderCacheMode.Default;

            return string.IsNullOrWhiteSpace(scenarioPath)
                ? AIProviderCacheMode.WriteOnly
                : AIProviderCacheMode.ReadWrite;
        }

        /// <summary>
        /// A retry is granted by default only for a provider-backed run with a scenario path; every
        /// other case gets 0.
        /// </summary>
        private static int DefaultProviderTransientRetriesFor(AIBuilderScenarioLane scenarioLane, string scenarioPath)
        {
            if (scenarioLane != AIBuilderScenarioLane.ProviderBacked)
                return 0;

            return string.IsNullOrWhiteSpace(scenarioPath) ? 0 : 1;
        }

        /// <summary>
        /// An unmatched value, such as "off" or an empty string, maps to Default.
        /// </summary>
        private static AIProviderCacheMode ParseProviderCacheMode(string value)
        {
            if (string.Equals(value, "readwrite", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "read-write", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "rw", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "on", System.StringComparison.OrdinalIgnoreCase))
                return AIProviderCacheMode.ReadWrite;

            if (string.Equals(value, "writeonly", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "write-only", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "wo", System.StringComparison.OrdinalIgnoreCase))
                return AIProviderCacheMode.WriteOnly;

            return AIProviderCacheMode.Default;
        }

        /// <summary>
        /// The number is parsed with the invariant culture and clamped to 0..2, so "7" gives 2.
        /// Text that does not parse gives 0, and this explicit 0 overrides the default of 1 that a
        /// provider scenario run would otherwise get.
        /// </summary>
        private static int ParseProviderTransientRetries(string value)
        {
            return int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var parsed)
                ? System.Math.Max(0, System.Math.Min(2, parsed))
                : 0;
        }

        /// <summary>
        /// Option names match case-insensitively in both forms. For example,
        /// "--AI-Builder-Suite=Smoke" yields "Smoke" and leaves index unchanged. When the option
        /// does not match, it returns false with a null value.
        /// </summary>
        private static bool TryReadValue(string[] args, ref int index, string currentArg, string optionName, out string value)
        {
            string prefix = optionName + "=";

            if (currentArg.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
            {
                value = currentArg.Substring(prefix.Length);
                return true;
            }

            if (string.Equals(currentArg, optionName, System.StringComparison.OrdinalIgnoreCase))
            {
                if (index + 1 < args.Length)
                {
                    // The next token is consumed even if it starts with "--". So
                    // "--ai-builder-suite --ai-builder-headless" takes the flag text as the suite
                    // name, and headless is not enabled.
                    value = args[++index];
                }
                else
                {
                    // A name at the very end of the array still counts as a match, with an empty
                    // value that callers then handle by their blank-value rules.
                    value = "";
                }

                return true;
            }

            value = null;
            return false;
        }
    }
}
