/*
 * Prepares AI Builder scenario runs. Scenario packs are loaded from a file or folder, their
 * variants are expanded, and only one lane is kept. The list can then be narrowed to one scenario
 * id, and the resolved provider and model are stamped onto each case. HasArgument compares the
 * settings' suite name with the given names, ignoring case. Loading and filtering throw when
 * nothing survives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Kernel.Helpers;
using Suite.AI;
using Suite.AI.Api;
using Suite.AI.Testing;
using Widgets;

namespace Suite
{
    public partial class App : Application
    {
        /// <summary>
        /// Read by HasArgument without a null check, so it must be assigned before that method
        /// runs.
        /// </summary>
        private AiBuilderSettings progressTimer;

        private bool HasArgument(params string[] names)
        {
            string suiteName = progressTimer.get_SuiteName();
            // A null suite name becomes empty, so it can only match an empty name.
            if (suiteName == null)
            {
                suiteName = "";
            }

            // A null names array acts as empty and yields false.
            foreach (var name in names ?? Array.Empty<string>())
            {
                if (string.Equals(suiteName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetProviderCacheFolder()
        {
            // Falls back to the application base directory when no project path is set.
            string testResultsFolder = string.IsNullOrWhiteSpace(Paths.ProjectPath)
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AI_TestResults")
                : Path.Combine(Paths.ProjectPath, "AI_TestResults");
            return Path.Combine(testResultsFolder, "_provider-response-cache");
        }

        private static void ApplyResolvedModel(IReadOnlyList<AIBuilderScenarioCase> scenarioCases, AiBuilderSettings options, bool isRegressionRun = false)
        {
            // Because && binds tighter than ||, a regression run stamps the model whatever the
            // lane, while other runs stamp it only for the Generation lane.
            if (scenarioCases == null || !isRegressionRun && options.get_ScenarioLane() != AIBuilderScenarioLane.Generation)
            {
                return;
            }

            // The model is resolved once and the same provider and id go onto every non-null case.
            LLMModelInfo selectedModel = ResolveModelInfo(options.get_Model());
            foreach (AIBuilderScenarioCase scenarioCase in scenarioCases)
            {
                if (scenarioCase == null)
                {
                    continue;
                }

                scenarioCase.TestProviderName = selectedModel.Provider;
                scenarioCase.TestModelId = selectedModel.ModelId;
            }
        }

        private static LLMModelInfo ResolveModelInfo(string provider)
        {
            return AIHeadlessProviderFactory.ResolveModel(provider, AISettings.GetSelectedModelId);
        }

        private static IReadOnlyList<AIBuilderScenarioCase> LoadScenarioCases(string path, AIBuilderScenarioLane lane)
        {
            // An existing directory loads all packs in it, anything else is read as a file. A case
            // with no lane counts as Generation, so it is kept for Generation and dropped for any
            // other lane.
            List<AIBuilderScenarioCase> scenarioCases = AIBuilderScenarioPackCaseConverter
                .ToScenarioCases(AIBuilderScenarioVariantExpander.Expand(Directory.Exists(path)
                    ? AIBuilderScenarioPackLoader.LoadFromFolder(path)
                    : AIBuilderScenarioPackLoader.LoadFromFile(path)))
                .Where(scenarioCase => scenarioCase != null && (scenarioCase.TestLane ?? AIBuilderScenarioLane.Generation) == lane)
                .ToList();

            if (scenarioCases.Count == 0)
            {
                throw new InvalidOperationException($"No AI Builder scenarios were found for lane '{lane}' in '{path}'.");
            }

            return scenarioCases;
        }

        private static IReadOnlyList<AIBuilderScenarioCase> FilterScenariosByName(IReadOnlyList<AIBuilderScenarioCase> scenarioCases, string scenarioId)
        {
            // A blank id means no filtering and returns the list unchanged.
            if (string.IsNullOrWhiteSpace(scenarioId))
            {
                return scenarioCases;
            }

            // The id is trimmed and compared ignoring case, so " Foo " matches "foo".
            string requestedId = scenarioId.Trim();
            List<AIBuilderScenarioCase> filtered = (scenarioCases ?? Array.Empty<AIBuilderScenarioCase>())
                .Where(scenarioCase => scenarioCase != null
                    && string.Equals(scenarioCase.Id, requestedId, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (filtered.Count == 0)
            {
                throw new InvalidOperationException("No AI Builder scenario matched '--ai-builder-scenario " + requestedId + "'.");
            }

            return filtered;
        }
    }
}
