using System;
using System.IO;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// What the multi-tag viewer's button cells of 009 (composite slice) rest on in the Kernel: a
    /// cell's mouse script is a unit "(ref object val, int index)" compiled at run time, and the value it
    /// gives val is what the cell writes to the row's tag.
    /// </summary>
    [Collection("TagManager")]
    public class GraphicsCompositeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "composite-" + Guid.NewGuid().ToString("N"));

        public GraphicsCompositeTests()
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

        private class LogicEngine : AbstractEngine
        {
            public override string EngineName => "Logic";
        }

        [Fact]
        public void CellScriptHandsBackTheValueItGaveItsRefParameter()
        {
            ILogicalUnit unit = new LogicalFactory().CreateGUnitWithParameters("Viewer1", "(ref object val, int index)");
            unit.SourceCode = "val = (int)val * 10 + index;";
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = "Screen1";
            compiler.Path = folder;
            compiler.Units.Add(unit);
            compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { }");

            Assert.True(compiler.Compile(false), string.Join("\n", compiler.Errors));
            Assert.True(compiler.Load());
            unit.Subscribe(new LogicEngine(), null, 1, true);

            object[] args = { 4, 2, unit };
            unit.Execute(args);

            Assert.Equal(42, args[0]);
        }
    }
}
