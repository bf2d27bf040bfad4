/*
 * Builds a WPF diagnostics window that finds Window types in a set of assemblies by reflection and
 * turns each into a case with a factory, so each dialog can be opened and checked. Each case's
 * factory comes from the manual WindowFactories table if the type is listed there, or else from
 * the cheapest constructor whose arguments can be generated. Otherwise the case is marked skipped.
 * The window is its own DataContext and exposes the cases, the selection and summary texts as
 * bindable properties. It listens to each case's PropertyChanged event to keep the summary and the
 * selected metrics current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        private static readonly string[] AssemblyNames;
        private static readonly HashSet<string> ExcludedTypeNames;
        /// <summary>
        /// Keyed by full type name (or plain name when that is null), and checked before any
        /// reflection in CreateCase.
        /// </summary>
        private static readonly Dictionary<string, Func<Window>> WindowFactories;
        private static DialogStyleSmokeWindow? currentInstance;

        private Window? hostWindow;
        /// <summary>
        /// Kept for the Loaded handler, which decides whether to start a run at once.
        /// </summary>
        private readonly bool runOnLoad;
        private DialogStyleSmokeCase? selectedCase;
        private string summaryText;
        private string metricsText;
        private string detailsText;
        private readonly ObservableCollection<DialogStyleSmokeCase> caseList = [];

        public DialogStyleSmokeWindow(bool runOnLoad = false)
        {
            InitializeComponent();

            DataContext = this;
            this.runOnLoad = runOnLoad;

            // Cases must be filled before selecting, so the first discovered type becomes the
            // initial selection; with no cases SelectedCase stays null.
            LoadCases();
            SelectedCase = Cases.FirstOrDefault();

            Loaded += OnWindowLoaded;
            Closed += OnWindowClosed;
        }

        public ObservableCollection<DialogStyleSmokeCase> Cases => caseList;

        public DialogStyleSmokeCase? SelectedCase
        {
            get => selectedCase;
            set
            {
                // Reassigning the same case, including null to null, raises no notifications and
                // skips the metrics refresh.
                if (ReferenceEquals(selectedCase, value))
                    return;

                selectedCase = value;
                // Title and subtitle are derived from SelectedCase, so they need their own
                // notifications to refresh bindings.
                UpdateSelectedMetrics();
                OnPropertyChanged(nameof(SelectedCase));
                OnPropertyChanged(nameof(SelectedCaseTitle));
                OnPropertyChanged(nameof(SelectedCaseSubtitle));
            }
        }

        public string Summary
        {
            get => summaryText;
            private set
            {
                // Unchanged text raises no PropertyChanged, which avoids redundant binding
                // updates.
                if (summaryText == value) return;
                summaryText = value;
                OnPropertyChanged(nameof(Summary));
            }
        }

        public string SelectedCaseTitle => SelectedCase?.DisplayName ?? "No dialog selected";

        /// <summary>
        /// For example, a type Ns.Foo built from a two-argument constructor shows "Ns.Foo |
        /// factory: auto:2".
        /// </summary>
        public string SelectedCaseSubtitle =>
            SelectedCase == null
                ? string.Empty
                : $"{SelectedCase.TypeFullName} | factory: {SelectedCase.FactoryMode}";

        public string SelectedMetrics
        {
            get => metricsText;
            private set
            {
                if (metricsText == value) return;
                metricsText = value;
                OnPropertyChanged(nameof(SelectedMetrics));
            }
        }

        public string SelectedDetails
        {
            get => detailsText;
            private set
            {
                if (detailsText == value) return;
                detailsText = value;
                OnPropertyChanged(nameof(SelectedDetails));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnWindowClosed(object? sender, EventArgs e)
        {
            // Closing the diagnostics window also tears down any dialog it opened.
            CloseDialogWindow();
        }

        private void LoadCases()
        {
            foreach (var assembly in GetSmokeAssemblies())
            {
                // Sorting by full name happens per assembly, so the list is grouped in assembly
                // order and then sorted alphabetically within each group.
                var candidates = GetLoadableTypes(assembly)
                    .Where(IsDialogCandidate)
                    .OrderBy(type => type.FullName);

                foreach (var type in candidates)
                {
                    var factoryCase = CreateCase(type);
                    // Any later status or notes change on a case refreshes the summary through
                    // this handler.
                    factoryCase.PropertyChanged += OnCasePropertyChanged;
                    Cases.Add(factoryCase);
                }
            }

            // Called once after all cases are added, so the initial summary covers the full list.
            UpdateSummary();
        }

        private void OnCasePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            UpdateSummary();

            // Metrics are recomputed only when the changed case is the one shown.
            if (ReferenceEquals(sender, SelectedCase))
            {
                UpdateSelectedMetrics();
            }
        }

        private DialogStyleSmokeCase CreateCase(Type type)
        {
            var key = type.FullName ?? type.Name;
            // A manual factory takes priority, so listed types skip constructor discovery
            // entirely.
            if (WindowFactories.TryGetValue(key, out var manualFactory))
                return new DialogStyleSmokeCase(type, "manual", manualFactory)
                {
                    Notes = "Factory preparada para smoke host."
                };

            if (!TryFindConstructor(type, out var factory, out var factoryMode, out var notes))
                return new DialogStyleSmokeCase(type, "skip", null)
                {
                    Status = "Skipped",
                    Notes = notes
                };

            return new DialogStyleSmokeCase(type, factoryMode, factory)
            {
                Notes = string.IsNullOrWhiteSpace(notes) ? "Pending" : notes
            };
        }

        private static bool TryFindConstructor(
            Type type,
            out Func<Window>? factory,
            out string factoryMode,
            out string notes)
        {
            factory = null;
            factoryMode = "skip";
            // These defaults are returned as-is when the type exposes no instance constructors.
            notes = "No usable constructor found.";

            // Non-public constructors count too, and static constructors are excluded by the
            // Instance flag.
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // Fewest parameters first, so a parameterless constructor is tried before any needing
            // generated arguments.
            var constructors = type.GetConstructors(flags)
                .OrderBy(c => c.GetParameters().Length);

            foreach (var ctor in constructors)
            {
                var parameters = ctor.GetParameters();
                if (!TryBuildArguments(parameters, out var args, out var argumentNotes))
                {
                    // Each failing constructor overwrites the notes, so a skipped case reports the
                    // reason from the last constructor tried.
                    notes = argumentNotes;
                    continue;
                }

                // The arguments are built once and captured, so every factory call reuses the same
                // argument objects; constructor exceptions arrive wrapped in
                // TargetInvocationException.
                factory = () => (Window)ctor.Invoke(args);
                factoryMode = parameters.Length == 0 ? "parameterless" : $"auto:{parameters.Length}";
                notes = parameters.Length == 0 ? "Parameterless constructor." : "Auto-generated constructor arguments.";
                return true;
            }

            return false;
        }

        private static bool TryBuildArguments(
            ParameterInfo[] parameters,
            out object?[] args,
            out string notes)
        {
            var values = new List<object?>();

            foreach (var parameter in parameters)
            {
                // Stops at the first parameter without a generatable value, returning an empty
                // array and that parameter's reason.
                if (!TryCreateParameterValue(parameter, out var value, out notes))
                {
                    args = [];
                    return false;
                }

                values.Add(value);
            }

            // An empty parameter list succeeds with an empty array and empty notes.
            args = values.ToArray();
            notes = string.Empty;
            return true;
        }
    }
}
