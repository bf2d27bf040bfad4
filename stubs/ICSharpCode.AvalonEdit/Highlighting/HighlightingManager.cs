// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): the registry of syntax
// definitions, by name and by file extension.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly object lockObj = new object();
        private readonly Dictionary<string, IHighlightingDefinition> byName = new Dictionary<string, IHighlightingDefinition>();
        private readonly Dictionary<string, IHighlightingDefinition> byExtension = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IHighlightingDefinition> all = new List<IHighlightingDefinition>();

        /// <summary>
        /// Starts empty here, while AvalonEdit's instance comes with its built-in definitions
        /// already registered.
        /// </summary>
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public ReadOnlyCollection<IHighlightingDefinition> HighlightingDefinitions
        {
            get
            {
                lock (lockObj)
                    return new List<IHighlightingDefinition>(all).AsReadOnly();
            }
        }

        /// <summary>
        /// Registers a definition under a name and extensions; one registered before under the
        /// same name is replaced.
        /// </summary>
        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            // A null name throws here; AvalonEdit accepts it and registers the definition without
            // a name.
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (highlighting == null)
                throw new ArgumentNullException(nameof(highlighting));
            lock (lockObj)
            {
                IHighlightingDefinition old;
                if (byName.TryGetValue(name, out old))
                    all.Remove(old);
                byName[name] = highlighting;
                all.Add(highlighting);
                if (extensions != null)
                {
                    foreach (string extension in extensions)
                        byExtension[extension] = highlighting;
                }
            }
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (lockObj)
            {
                IHighlightingDefinition definition;
                return name != null && byName.TryGetValue(name, out definition) ? definition : null;
            }
        }

        public IHighlightingDefinition GetDefinitionByExtension(string extension)
        {
            lock (lockObj)
            {
                IHighlightingDefinition definition;
                return extension != null && byExtension.TryGetValue(extension, out definition) ? definition : null;
            }
        }
    }
}
