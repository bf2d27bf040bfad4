using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using EventsEngine;
using Kernel.Engine;
using Kernel.Helpers;
using ScriptEditor;
using ScriptEngine;

// The services library imports the function library and the language editor, installed beside the
// program; on Linux the compiler references the test host's assemblies, so these stand in for them.
namespace ZentaDex.Libs
{
    internal static class ScriptEngineTestsLibrary
    {
    }
}

namespace LanguageEditor
{
    internal static class ScriptEngineTestsLanguage
    {
    }
}

namespace Engines.Tests
{
    /// <summary>
    /// Test helper (shared with the web API's and the gRPC server's tests, which run a service by its name):
    /// a service of the project's Service folder, written as its document saves itself (SDocument.Save also
    /// shows its errors in a WPF box, which does not load here).
    /// </summary>
    internal static class ServiceDocuments
    {
        public static SDocument Save(string name, string logic, Action<SDocument> set = null)
        {
            SEditor editor = new SEditor();
            SDocument document = (SDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(Paths.ServicePath, name + "." + editor.Extention);
            document.Logic = logic;
            set?.Invoke(document);
            using (FileStream file = File.Create(document.Path))
                new DataContractSerializer(typeof(SDocument)).WriteObject(file, document);
            return document;
        }

        public static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(20);
            return condition();
        }
    }

    /// <summary>
    /// Test helper: a project folder whose services are saved, then its service engine run Threaded and handed
    /// the services run by name, as the runtime's start hands them on (004 App.Application_Startup:
    /// AbstractEventEngine.RunService).
    /// </summary>
    internal sealed class RunningServices : IDisposable
    {
        private readonly string projectPath = Paths.ProjectPath;

        private readonly string folder = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));

        private readonly SEngine engine = new SEngine();

        public RunningServices(Action saveServices)
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            saveServices();
            engine.Run(EngType.Threaded);
            AbstractEventEngine.RunService += engine.RunService;
        }

        public void Dispose()
        {
            AbstractEventEngine.RunService -= engine.RunService;
            engine.Stop();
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
    }
}
