/*
 * Covers two parts of the kernel: pausing engines by name, and compiling logical expressions that
 * read tags. Each test gets its own temporary folder as the project path and a reset TagManager.
 * NewTags fills the TagManager with a "Plant" document holding Level = 2.5 and Offset = 4.
 * NewCompiler wraps one unit in a compiler that writes to the temporary folder. The tests keep a
 * fixed order: Compile, then Load, then Subscribe to an engine, and only then Execute.
 */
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
    /// The engines' pause by name, and the custom logic: a SmartView.CustomLogic class built from
    /// a logical expression, compiled with Roslyn at run time, loaded, and its Func____&lt;id&gt;
    /// called on tags of the TagManager; a source that does not compile reports the compiler's
    /// message through ICompilationError.
    /// </summary>
    [Collection("TagManager")]
    public class LogicTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own folder, so no test sees another's files;
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "logic-" + Guid.NewGuid().ToString("N"));

        public LogicTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            // TagManager is static, so tags left by earlier tests in the "TagManager" collection
            // are cleared before NewTags adds its own.
            TagManager.Reset();
        }

        public void Dispose()
        {
            // Resets again so the Plant document and tags made here do not reach the next test.
            TagManager.Reset();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The smallest engine that can be built: it only supplies a name, and AbstractEngine.Pause
        /// selects engines by that name.
        /// </summary>
        private class NamedEngine : AbstractEngine
        {
            private readonly string name;

            public NamedEngine(string name) { this.name = name; }

            public override string EngineName => name;
        }

        /// <summary>
        /// Counts ProcessEvent calls, so a test can tell whether a queued event was delivered or
        /// held back.
        /// </summary>
        private class CountingHandler : IEventHandler
        {
            public int Count;

            public void ProcessEvent(IEvent ev) { Count++; }
        }

        /// <summary>
        /// Creates a Simple event on the engine, attaches a new counter to it and queues it with
        /// SetEvent; the caller reads Count after ProcessEvents.
        /// </summary>
        private static CountingHandler QueueEvent(AbstractEngine engine)
        {
            CountingHandler handler = new CountingHandler();
            IEvent ev = engine.CreateEvent(EngEventType.Simple);
            ev.Handler = handler;
            engine.SetEvent(ev);
            return handler;
        }

        [Fact]
        public void PausedEngineHoldsItsEventsUntilUnpausedWhileOtherEnginesRun()
        {
            NamedEngine database = new NamedEngine("Database");
            NamedEngine history = new NamedEngine("History");
            CountingHandler held = QueueEvent(database);
            CountingHandler free = QueueEvent(history);

            // Pause is static and takes an engine name, so only "Database" stops; the test expects
            // History to deliver its event (1) while Database's stays at 0.
            AbstractEngine.Pause("Database");
            database.ProcessEvents();
            history.ProcessEvents();
            Assert.Equal(0, held.Count);
            Assert.Equal(1, free.Count);

            // After Unpause the test calls ProcessTasks before ProcessEvents, then expects the
            // held event delivered and the state back to Running.
            AbstractEngine.Unpause();
            database.ProcessTasks();
            database.ProcessEvents();
            Assert.Equal(1, held.Count);
            Assert.Equal(EnginePauseState.Running, database.EnginePauseState);
        }

        /// <summary>
        /// The compiler's Name becomes the generated class name, as the Sum test shows: "Sum" loads
        /// as SmartView.CustomLogic.Sum.
        /// </summary>
        private ILogicalCompiler NewCompiler(string name, ILogicalUnit unit)
        {
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = name;
            compiler.Path = folder;
            compiler.Units.Add(unit);
            // The generated source imports the function library and the language editor, which
            // are installed beside the program and are not built from this repository.
            compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { }");
            return compiler;
        }

        /// <summary>
        /// The document's FilePath lies in the temporary folder, so any file it writes is removed
        /// in Dispose.
        /// </summary>
        private void NewTags()
        {
            TagManager plant = TagManager.CreateManager("Plant", false);
            plant.FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "Offset", "Integer");
            TagManager.GetITag("Level").Value.Value = 2.5;
            TagManager.GetITag("Offset").Value.Value = 4;
        }

        [Fact]
        public void CompiledExpressionIsLoadedAndRunsOnTheTagsItNames()
        {
            NewTags();
            LogicalExpr expr = new LogicalExpr { SourceCode = "@Level + @Offset" };
            ILogicalCompiler compiler = NewCompiler("Sum", expr);

            Assert.True(compiler.Compile(false));
            Assert.True(compiler.Load());
            Assert.Equal("SmartView.CustomLogic.Sum", expr.CompiledObject.GetType().FullName);

            // Subscribe comes after Load, because Execute runs the object that Load created.
            expr.Subscribe(new NamedEngine("Logic"), null, 1, true);
            // 2.5 + 4 gives 6.5; after Offset becomes 10 the same object gives 12.5, so tag values
            // are read on each Execute and not fixed at compile time.
            Assert.Equal(6.5, expr.Execute<double>(null));

            TagManager.GetITag("Offset").Value.Value = 10;
            Assert.Equal(12.5, expr.Execute<double>(null));
        }

        [Fact]
        public void SourceThatDoesNotCompileReportsTheCompilersMessageOnItsUnit()
        {
            NewTags();
            LogicalExpr expr = new LogicalExpr { SourceCode = "@Level +" };
            ILogicalCompiler compiler = NewCompiler("Broken", expr);

            // "@Level +" has no right operand, so Compile fails.
            Assert.False(compiler.Compile(false));

            // The test expects exactly one error, tied back to the failing unit, with the
            // compiler's message mentioning "expression"; Load then fails because nothing was
            // built.
            ICompilationError error = Assert.Single(compiler.Errors);
            Assert.Same(expr, error.Unit);
            Assert.Contains("expression", error.Error);
            Assert.False(compiler.Load());
        }

        [Fact]
        public void QuotedTextHoldingAHashIsReturnedAsWrittenAndNotReadAsAScreenBinding()
        {
            NewTags();
            // Offset is 4 and 4 > 2, so "Pump #A" is expected; the '#' inside the quotes must stay
            // as text.
            LogicalExpr expr = new LogicalExpr { SourceCode = "@Offset > 2 ? \"Pump #A\" : \"Pump #B\"" };
            ILogicalCompiler compiler = NewCompiler("Label", expr);

            Assert.True(compiler.Compile(false));
            Assert.True(compiler.Load());

            expr.Subscribe(new NamedEngine("Logic"), null, 1, true);
            Assert.Equal("Pump #A", expr.Execute<string>(null));
        }
    }
}
