using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using FunctionLibrary;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;

// The user library's generated source imports the function library (SVFunctionLibrary.dll, installed beside
// the program); on Linux it references the test host's assemblies, so this one stands in for it.
namespace ZentaDex.Libs
{
    internal static class FunctionLibraryTestsLibrary
    {
    }
}

namespace Editors.Tests
{
    /// <summary>
    /// 019 FunctionLibrary: a user function library of the project's FunctionLibrary folder is compiled as the
    /// view's Save compiles it (FunctionLibraryManager.CompileAll) into SmartView.CustomLogic.UserFunction.dll,
    /// which the Kernel's compiler references, so a script calls its functions.
    /// </summary>
    [Collection("TagManager")]
    public class FunctionLibraryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "userfunctions-" + Guid.NewGuid().ToString("N"));

        private readonly string projectPath = Paths.ProjectPath;

        public FunctionLibraryTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Integer");
        }

        public void Dispose()
        {
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        private class ScriptEngine : AbstractEngine
        {
            public override string EngineName => "Script";
        }

        /// <summary>
        /// The file of a library of the editor's folder, with the members the document saves: its own save
        /// first lists its functions through the studio's dispatcher (WPF's), which does not load here.
        /// </summary>
        [DataContract(Name = "FunctionLibraryDocument", Namespace = "FunctionLibrary")]
        private class LibraryFile
        {
            [DataMember]
            public bool HasError;

            [DataMember]
            public string SourceCode;
        }

        /// <summary>A library of the editor's folder with its code, opened as the editor opens it.</summary>
        private static FunctionLibraryDocument Library(string name, string code)
        {
            FunctionLibraryEditor editor = new FunctionLibraryEditor();
            string path = Path.Combine(Paths.FunctionLibraryPath, name + "." + editor.Extention);
            using (FileStream file = File.Create(path))
                new DataContractSerializer(typeof(LibraryFile)).WriteObject(file, new LibraryFile { SourceCode = code });
            FunctionLibraryDocument document = (FunctionLibraryDocument)editor.DocFactory.Create();
            document.Editor = editor;
            return (FunctionLibraryDocument)document.Open(path);
        }

        [Fact]
        public void AUserLibraryCompiledIntoTheUserFunctionAssemblyIsCalledFromAScript()
        {
            FunctionLibraryDocument library = Library("Scaling", "int Twice(int value)\r\n{\r\n    return value * 2;\r\n}\r\n");

            Assert.True(FunctionLibraryManager.CompileAll(ref library, (FunctionLibraryEditor)library.Editor));
            Assert.False(library.HasError);
            Assert.True(File.Exists(Path.Combine(Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll")));

            // The script's assembly finds the user functions through the program's resolver (from the project's
            // FunctionLibrary folder), which the studio's and the runtime's starts register (not built yet).
            AppDomain.CurrentDomain.AssemblyResolve += WPFHelpers.Utils.Events.currentDomain_AssemblyResolve;
            try
            {
                LogicalExpr script = new LogicalExpr { SourceCode = "Scaling.Twice(@Level)" };
                ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
                compiler.Name = "Script";
                compiler.Path = folder;
                compiler.Units.Add(script);
                // The script's header imports the function library and the language editor (see LogicTests).
                compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { }");
                Assert.True(compiler.Compile(false));
                Assert.True(compiler.Load());

                script.Subscribe(new ScriptEngine(), null, 1, true);
                TagManager.GetITag("Level").Value.Value = 21;
                Assert.Equal(42, script.Execute<int>(null));
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= WPFHelpers.Utils.Events.currentDomain_AssemblyResolve;
            }
        }

        /// <summary>The user function assembly CompileAll wrote, read from its file.</summary>
        private static Assembly UserFunctions()
        {
            return Assembly.Load(File.ReadAllBytes(Path.Combine(Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll")));
        }

        private static object Call(Assembly assembly, string library, string function, params object[] arguments)
        {
            return assembly.GetType("SmartView." + library).GetMethod(function).Invoke(null, arguments);
        }

        [Fact]
        public void AFunctionThatDoesNotCompileIsLeftOutAndMarksItsLibraryWhileTheOthersAreBuilt()
        {
            // Each function is compiled alone first: a call to a function of the same library is not an
            // unknown name, and a function with an error is left out of the assembly.
            FunctionLibraryDocument scaling = Library("Scaling",
                "int Twice(int value)\r\n{\r\n    return value * 2;\r\n}\r\n" +
                "int Quadruple(int value)\r\n{\r\n    return Twice(Twice(value));\r\n}\r\n" +
                "int Broken(int value)\r\n{\r\n    return value +;\r\n}\r\n");
            Library("Offsets", "double AddTen(double value)\r\n{\r\n    return value + 10;\r\n}\r\n");

            FunctionLibraryManager.CompileAll(ref scaling, (FunctionLibraryEditor)scaling.Editor);

            Assert.True(scaling.HasError);
            Assembly assembly = UserFunctions();
            Assert.Equal(84, Call(assembly, "Scaling", "Quadruple", 21));
            Assert.Null(assembly.GetType("SmartView.Scaling").GetMethod("Broken"));
            Assert.Equal(12.5, Call(assembly, "Offsets", "AddTen", 2.5));
        }

        [Fact]
        public void AVariableOutsideTheFunctionsIsAStaticFieldTheyShare()
        {
            FunctionLibraryDocument counter = Library("Counter",
                "int calls = 0;\r\nint Next()\r\n{\r\n    calls = calls + 1;\r\n    return calls;\r\n}\r\n" +
                "void Reset()\r\n{\r\n    calls = 0;\r\n}\r\n");

            Assert.True(FunctionLibraryManager.CompileAll(ref counter, (FunctionLibraryEditor)counter.Editor));

            Assembly assembly = UserFunctions();
            Assert.Equal(1, Call(assembly, "Counter", "Next"));
            Assert.Equal(2, Call(assembly, "Counter", "Next"));
            Call(assembly, "Counter", "Reset");
            Assert.Equal(1, Call(assembly, "Counter", "Next"));
        }

        [Theory]
        [InlineData("int Twice(int value)\r\n{\r\n    return value * 2;\r\n}\r\nTwice(2)\r\n")]
        [InlineData("#region Scaling\r\nint Twice(int value)\r\n{\r\n    return value * 2;\r\n}\r\n")]
        public void TextOutsideTheFunctionsOrAnOpenRegionMarksTheLibraryAndBuildsNoneOfIt(string code)
        {
            FunctionLibraryDocument scaling = Library("Scaling", code);
            Library("Offsets", "double AddTen(double value)\r\n{\r\n    return value + 10;\r\n}\r\n");

            FunctionLibraryManager.CompileAll(ref scaling, (FunctionLibraryEditor)scaling.Editor);

            Assert.True(scaling.HasError);
            Assembly assembly = UserFunctions();
            Assert.Null(assembly.GetType("SmartView.Scaling")?.GetMethod("Twice"));
            Assert.Equal(12.5, Call(assembly, "Offsets", "AddTen", 2.5));
        }

        [Fact]
        public void AModifierWordInsideAStringOfALibraryFunctionIsKept()
        {
            FunctionLibraryDocument labels = Library("Labels",
                "string Scope()\r\n{\r\n    return \"public data\";\r\n}\r\n");

            Assert.True(FunctionLibraryManager.CompileAll(ref labels, (FunctionLibraryEditor)labels.Editor));
            Assert.False(labels.HasError);
            Assert.Equal("public data", Call(UserFunctions(), "Labels", "Scope"));
        }
    }
}
