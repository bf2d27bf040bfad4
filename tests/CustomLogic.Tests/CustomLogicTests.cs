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
    /// A class of a *CustomLogic part (082, the tunneling document TunSiemensSQLServer) compiled by
    /// the Kernel's compiler into SmartView.CustomLogic.&lt;Name&gt;.dll, loaded as the runtime loads
    /// a document's library, and its function called by the document's expression on the tags its
    /// GetTags method names; a part source with an error reports the compiler's message through
    /// ICompilationError.
    /// </summary>
    public class CustomLogicTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "customlogic-" + Guid.NewGuid().ToString("N"));

        private static readonly string Part082 = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "parts", "TunSiemensSQLServer.cs"));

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

            LogicalFactory factory = new LogicalFactory();
            LogicalCompiler compiler = (LogicalCompiler)factory.CreateCompiler(true);
            compiler.Name = "TunSiemensSQLServer";
            compiler.Path = folder;
            // The tunneling item's expression, named as the document names it (TunItem). Parsing
            // its source lists the tag it reads, which the document keeps ("Tags") when saved.
            ILogicalExpr left = factory.CreateExpr("TunSiemensSQLServer_ItemLeft0", false);
            left.SourceCode = "@TagByte[1]";
            Assert.NotEmpty(left.ParsedCode);
            compiler.Units.Add(left);

            // The document's library SmartView.CustomLogic.TunSiemensSQLServer.dll, built from the
            // part source by the Kernel's compilation; the runtime loads it when it is there.
            using (FileStream dll = File.Create(compiler.CompilerFile))
                Assert.True(compiler.GenerateCode(Part082).Emit(dll).Success);
            Assert.True(compiler.Load());
            Assert.Equal("SmartView.CustomLogic.TunSiemensSQLServer", left.CompiledObject.GetType().FullName);

            left.Subscribe(new NamedEngine(), null, 1, true);
            Assert.Equal(42, left.Execute<int>(null));

            TagByte(1).Value.Value = 7;
            Assert.Equal(7, left.Execute<int>(null));
        }

        [Fact]
        public void PartSourceWithAnErrorReportsTheCompilersMessage()
        {
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = "Check";
            compiler.Path = folder;
            // The generated source imports the function library and the language editor, which
            // are installed beside the program and are not built from this repository.
            compiler.AdditionalSourceCode.Add("namespace PHIFunctionLibrary.Libs { } namespace LanguageEditor { }");
            compiler.AdditionalSourceCode.Add(Part082.Replace("Dynamic_Tag_Var_For_Script[0].ValueScript;", "Dynamic_Tag_Var_For_Script[0].ValueScrip;"));

            Assert.False(compiler.Compile(false));

            // The error lies in the part's own source, outside every unit of the compiler.
            Assert.Contains(compiler.Errors, e => e.Unit == null && e.Line == -1 && e.Error.Contains("'ValueScrip'"));
            Assert.False(compiler.Load());
        }
    }
}
