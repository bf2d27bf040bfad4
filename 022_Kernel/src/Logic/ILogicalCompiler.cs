/*
 * Declares the contract for turning a list of logical units into one compiled class: the units,
 * imports, headers and extra source feed Compile, its messages land in Errors and AllErrors, and
 * Load then hands the created object to the units and the ClassLoadEvent handlers.
 */
using System;
using System.Collections.Generic;

namespace Kernel.Logic
{
    /// <summary>
    /// Builds one <c>SmartView.CustomLogic.&lt;Name&gt;</c> class from its logical units, compiles
    /// it, optionally writes the library to <see cref="Path"/>, and loads it so the units run on
    /// the created object.
    /// </summary>
    public interface ILogicalCompiler : IDisposable
    {
        string Name { get; set; }

        string Path { get; set; }

        string EditorType { get; set; }

        bool GenerateDll { get; set; }

        bool CanLogErrors { get; set; }

        string CompilerFile { get; }

        string DllFilename { get; }

        List<string> ImportList { get; }

        List<ILogicalUnit> Units { get; }

        string[] AdditionalHeaders { get; set; }

        string[] Interfaces { get; set; }

        IList<string> AdditionalSourceCode { get; }

        Dictionary<string, string> ScreenTagsDic { get; set; }

        Dictionary<string, Type> Objects { get; set; }

        Dictionary<Type, List<string>> PropAndMethods { get; set; }

        object Pane { get; set; }

        object UIObject { get; set; }

        IList<ICompilationError> Errors { get; }

        IList<ICompilationError> AllErrors { get; }

        bool Compile(bool addServicesSignatures = true);

        /// <summary>
        /// In LogicalCompiler, reads the library at CompilerFile, so Compile must have written it
        /// first; it returns false when that file or the class is absent.
        /// </summary>
        bool Load();

        void Unload();

        void Clear();

        /// <summary>
        /// Load calls this once for each non-null unit, after reading that unit's ParsedCode.
        /// </summary>
        bool SetUnitCompiledObject(ILogicalUnit oUnit);

        string TryGetDll(string directory, string dll);

        /// <summary>
        /// LogicalCompiler raises this after every unit has received the created object.
        /// </summary>
        event ClassLoadDelegate ClassLoadEvent;

        void RegisterOnClassLoadEvent(ClassLoadDelegate handler);

        void UnregisterOnClassLoadEvent(ClassLoadDelegate handler);
    }
}
