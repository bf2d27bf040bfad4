using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Logic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>The project's script references reach every script compile: this runs with no other test.</summary>
    [CollectionDefinition("ScriptReferences", DisableParallelization = true)]
    public class ScriptReferencesCollection
    {
    }

    /// <summary>
    /// A script reference as the studio's dialog (005 AddRefScriptDlg, "alias = path") stores it, the DLL's path → the
    /// alias, is imported by the script compiler (LogicalFactory) and its alias names the DLL's namespace in a script
    /// (LogicalCompiler's "using alias = namespace").
    /// </summary>
    [Collection("ScriptReferences")]
    public class ScriptReferenceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "scriptref-" + Guid.NewGuid().ToString("N"));

        public ScriptReferenceTests()
        {
            Directory.CreateDirectory(dir);
            Paths.ProjectPath = dir + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ReferenceStoredAsPathAndAliasIsImportedAndItsAliasCompiles()
        {
            string dll = Path.Combine(dir, "Pumps.dll");
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            CSharpCompilation library = CSharpCompilation.Create("Pumps",
                new[] { CSharpSyntaxTree.ParseText("namespace Pumps { public static class Flow { public static int Twice(int x) { return 2 * x; } } }") },
                new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location), MetadataReference.CreateFromFile(Path.Combine(runtime, "System.Runtime.dll")) },
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            Assert.True(library.Emit(dll).Success);
            ProjectSettingsHandler.newProjectSettings(Path.Combine(dir, "project.xml"));
            ProjectSettingsHandler.ScriptReferences = new Dictionary<string, string> { [dll] = "P" };

            using (LogicalFactory factory = new LogicalFactory())
            using (ILogicalCompiler compiler = factory.CreateCompilerScript(false))
            {
                Assert.Contains(dll, compiler.ImportList);
                ILogicalUnit unit = factory.CreateUnit();
                unit.SourceCode = "int twice = P.Flow.Twice(2);";
                compiler.Units.Add(unit);
                Assert.True(compiler.Compile(), string.Join("\n", compiler.Errors.Select(e => e.Error)));
            }
        }

        /// <summary>
        /// A screen's script or text may hold a '#' that starts no screen tag ("Pump #2"): the screen tags written after
        /// it are still found.
        /// </summary>
        [Fact]
        public void ScreenTagsAfterAHashWithoutANameAreStillFound()
        {
            var found = new List<string>();
            using (var tags = new Kernel.Tag.ScreenTagEnumerator("Pump #2: #Speed, # #Level"))
            {
                while (tags.MoveNext())
                    found.Add(tags.Current.ScreenTag);
            }

            Assert.Equal(new[] { "#Speed", "#Level" }, found);
        }
    }
}
