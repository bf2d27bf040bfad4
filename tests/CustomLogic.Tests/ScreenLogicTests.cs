using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;

namespace CustomLogic.Tests
{
    /// <summary>
    /// A screen's logic (068, the pump faceplate MultiStateAlarmPump01) compiled as a screen compiles
    /// it: the compiler GDocument builds (Graphics.dll imported, the class declared IDocumentLogic),
    /// its members as the document's unit; then run through IDocumentLogic as the runtime runs it:
    /// a screen tag bound, the screen's objects reached by name, an object's event function.
    /// </summary>
    public class ScreenLogicTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "screenlogic-" + Guid.NewGuid().ToString("N"));

        public ScreenLogicTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>The screen's objects as the script sees them: a property bag of a script interface.</summary>
        public class ScriptObject : DispatchProxy
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("set_"))
                    Values[method.Name.Substring(4)] = args[0];
                else if (method.Name.StartsWith("get_") && Values.TryGetValue(method.Name.Substring(4), out object value))
                    return value;
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private class Screen : IGDocumentWrapper
        {
            public readonly Dictionary<string, IAbstractGObject> Objects = new Dictionary<string, IAbstractGObject>();

            public IAbstractGObject getScriptGraphicObjectByName(string sName) => Objects.TryGetValue(sName, out var o) ? o : null;

            public IGWindow getWindow() => null;
        }

        [Fact]
        public void ScreenLogicIsCompiledWithGraphicsAndRunsThroughIDocumentLogic()
        {
            string source = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "parts", "MultiStateAlarmPump01.cs"));
            int open = source.IndexOf('{', source.IndexOf("class MultiStateAlarmPump01")) + 1;
            int close = source.LastIndexOf('}', source.LastIndexOf('}') - 1);
            ILogicalUnit members = new LogicalFactory().CreateUnitWithoutFunctionHeader();
            members.SourceCode = source.Substring(open, close - open);

            var compiler = (ILogicalCompiler)typeof(GDocument).GetMethod("BuildCompilerScript", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // The usings the part's generator version put in its header; the function library and the
            // language editor the header imports are installed beside the program, not built here.
            compiler.AdditionalHeaders = compiler.AdditionalHeaders.Concat(source.Substring(0, source.IndexOf("namespace"))
                .Split('\n').Where(l => l.StartsWith("using ")).Select(l => l.Trim().Substring(6).TrimEnd(';'))).ToArray();
            compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { }");
            compiler.Name = "MultiStateAlarmPump01";
            compiler.Path = folder;
            compiler.Units.Add(members);

            Assert.True(compiler.Compile(false), string.Join("\n", compiler.Errors.Select(e => e.Error)));
            Assert.True(compiler.Load());
            IDocumentLogic logic = Assert.IsAssignableFrom<IDocumentLogic>(members.CompiledObject);

            var changed = new List<string>();
            logic.RegisterOnScreenTagChanged(changed.Add);
            logic.setScreenTag("on_off", new ScriptTagWrapper("\"True\""));
            logic.setScreenTag("ON_OFF", new ScriptTagWrapper("\"True\""));
            Assert.Equal(new[] { "On_Off" }, changed);

            var image = DispatchProxy.Create(typeof(IBitmap), typeof(ScriptObject));
            var screen = new Screen();
            screen.Objects["Image1"] = (IBitmap)image;
            logic.Document = screen;
            ((IBitmap)image).Angle = 10;
            logic.GetType().GetMethod("Func____d4bd3284_3d55_436b_8c07_3ddefc6a19bc").Invoke(logic, new object[] { members });
            Assert.Equal(35d, ((IBitmap)image).Angle);
        }
    }
}
