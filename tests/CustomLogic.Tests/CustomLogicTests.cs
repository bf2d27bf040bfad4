using System;
using System.IO;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;

namespace CustomLogic.Tests
{
    /// <summary>
    /// A class of a *CustomLogic part (082, the tunneling document TunSiemensSQLServer) built by
    /// the Kernel's compiler: its members go in as a unit without function header, as a screen
    /// hands its members, and Compile writes SmartView.CustomLogic.&lt;Name&gt;.dll. The runtime
    /// finds that file and only loads it for the document's expression, which then runs on the
    /// tags the class's GetTags method names; an error in the members is reported on their unit
    /// through ICompilationError.
    /// </summary>
    public class CustomLogicTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "customlogic-" + Guid.NewGuid().ToString("N"));

        public CustomLogicTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
        }

        public void Dispose()
        {
            TagManager.Reset();
            Directory.Delete(folder, true);
        }

        private class NamedEngine : AbstractEngine
        {
            public override string EngineName => "Tunneling";
        }

        /// <summary>The members of 082's class, between its braces.</summary>
        private static string Part082Members()
        {
            string source = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "parts", "TunSiemensSQLServer.cs"));
            int open = source.IndexOf('{', source.IndexOf("class TunSiemensSQLServer")) + 1;
            int close = source.LastIndexOf('}', source.LastIndexOf('}') - 1);
            return source.Substring(open, close - open);
        }

        private ILogicalCompiler NewCompiler(params ILogicalUnit[] units)
        {
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = "TunSiemensSQLServer";
            compiler.Path = folder;
            compiler.Units.AddRange(units);
            // The generated source imports the function library and the language editor, which
            // are installed beside the program and are not built from this repository.
            compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { }");
            return compiler;
        }

        /// <summary>The tag document "Tags" that 082 reads, with its byte vector.</summary>
        private static ITag TagByte(int index)
        {
            return (ITag)((Vector1Dim)TagManager.GetFolder("Tags").Get("TagByte"))[index];
        }

        [Fact]
        public void PartClassIsCompiledLoadedAndRunsOnTheTagsItNames()
        {
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            Assert.True(TagManager.CreateArray("Tags", "TagByte", "Integer", 8, 0, 0));
            TagByte(1).Value.Value = 42;

            ILogicalUnit members = new LogicalFactory().CreateUnitWithoutFunctionHeader();
            members.SourceCode = Part082Members();
            Assert.True(NewCompiler(members).Compile(false));

            // The tunneling item's expression, named as the document names it (TunItem). Parsing
            // its source lists the tag it reads, which the document keeps ("Tags") when saved.
            ILogicalExpr left = new LogicalFactory().CreateExpr("TunSiemensSQLServer_ItemLeft0", false);
            left.SourceCode = "@TagByte[1]";
            Assert.NotEmpty(left.ParsedCode);
            Assert.True(NewCompiler(left).Load());
            Assert.Equal("SmartView.CustomLogic.TunSiemensSQLServer", left.CompiledObject.GetType().FullName);

            left.Subscribe(new NamedEngine(), null, 1, true);
            Assert.Equal(42, left.Execute<int>(null));

            TagByte(1).Value.Value = 7;
            Assert.Equal(7, left.Execute<int>(null));
        }

        [Fact]
        public void PartSourceWithAnErrorReportsTheCompilersMessageOnItsUnit()
        {
            ILogicalUnit members = new LogicalFactory().CreateUnitWithoutFunctionHeader();
            members.SourceCode = Part082Members().Replace("Dynamic_Tag_Var_For_Script[0].ValueScript;", "Dynamic_Tag_Var_For_Script[0].ValueScrip;");
            ILogicalCompiler compiler = NewCompiler(members);

            Assert.False(compiler.Compile(false));

            Assert.Contains(compiler.Errors, e => e.Unit == members && e.Error.Contains("'ValueScrip'"));
            Assert.False(compiler.Load());
        }
    }
}
