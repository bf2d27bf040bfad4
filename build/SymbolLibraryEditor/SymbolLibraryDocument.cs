using System;
using System.Collections.Generic;
using System.IO;
using Editors;

namespace SymbolLibraryEditor
{
    /// <summary>
    /// The symbol library as a document: its categories (the library's sub-folders) with their symbols (the .xaml
    /// files in each). It keeps nothing of its own, so it is never dirty and saving writes nothing.
    /// </summary>
    public class SymbolLibraryDocument : AbstractDocument
    {
        private readonly SortedDictionary<string, List<string>> categories = new SortedDictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Category name to the full paths of its symbol files, in name order.</summary>
        public IDictionary<string, List<string>> Categories
        {
            get { return categories; }
        }

        /// <summary>Never dirty, though it has no file of its own (the studio marks such a document dirty, Main.Add).</summary>
        public override bool IsDirty
        {
            get { return false; }
            set { }
        }

        /// <summary>Reads the categories and symbols of the library folder; a missing folder gives none.</summary>
        public void Load(string folder)
        {
            categories.Clear();
            if (!Directory.Exists(folder))
                return;

            foreach (string directory in Directory.GetDirectories(folder))
            {
                List<string> symbols = new List<string>();
                foreach (string file in Directory.GetFiles(directory))
                {
                    if (file.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                        symbols.Add(file);
                }
                symbols.Sort(StringComparer.OrdinalIgnoreCase);
                categories[System.IO.Path.GetFileName(directory)] = symbols;
            }
            SetChanged("Categories");
        }
    }

    public class SymbolLibraryDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new SymbolLibraryDocument();
        }

        public Type DocumentType
        {
            get { return typeof(SymbolLibraryDocument); }
        }
    }
}
