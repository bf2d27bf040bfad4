using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ScriptEditor;
using ScriptEngine.Helper;
using ScriptEngine.Runtime;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace ScriptEngine
{
    /// <summary>
    /// The runtime's service engine ("Service", the name AbstractEngine.Pause gives it): loads the
    /// project's script documents (067 SEditor), each one's enable through SDocument.BuildDll(true)
    /// and its logic and condition from the same services library, and runs each service on its
    /// trigger (ServiceRuntime). Run it Threaded: the triggers queue events that its timer
    /// processes.
    /// </summary>
    public class SEngine : AbstractEngine
    {
        private readonly List<ServiceRuntime> services = new List<ServiceRuntime>();
        private string library;
        private bool reloading;

        public override string EngineName => "Service";

        protected override string WatchedDirectory => new SEditor().DocDirectory;

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Service, string.Format(StringTable.StartingEngine, EngineName));

            IList<SDocument> documents = new SEditor().LoadAllDocuments().OfType<SDocument>().ToList();
            ILogicalCompiler compiler = ServiceLibrary.CreateCompiler();
            library = compiler.CompilerFile;

            // The studio builds the library when a service is saved; a project without one gets
            // it here, from all its services, before each loads its enable against it.
            if (!File.Exists(library) && documents.Count > 0)
                documents[0].BuildDll(false);

            foreach (SDocument document in documents)
            {
                document.BuildDll(true);
                services.Add(new ServiceRuntime(document, compiler));
            }

            compiler.Load();

            foreach (ServiceRuntime service in services)
            {
                service.Start(this);
                if (service.Document.isStartupService && !reloading)
                    service.Run();
            }

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.Service, string.Format(StringTable.StartedEngine, EngineName));
        }

        protected override void Reloading()
        {
            reloading = true;
            base.Reloading();
            reloading = false;
        }

        protected override void Stopping()
        {
            foreach (ServiceRuntime service in services)
                service.Stop(this);
            services.Clear();

            // A library rebuilt by the studio is read again on the next start.
            if (library != null)
                LogicalCompiler.RemoveAssemblyFromCache(library);

            base.Stopping();
        }

        /// <summary>
        /// Runs the service of that document name as its trigger runs it: one event queued on the
        /// engine, which runs the service on its own thread (OnEvent). A name no service has runs
        /// nothing. The runtime hands on to it the events' service action, the web API and the gRPC
        /// Services service (AbstractEventEngine.RunService).
        /// </summary>
        public void RunService(string serviceName)
        {
            ServiceRuntime service = services.FirstOrDefault(s => s.Document.Name == serviceName);
            if (service == null)
                return;

            IEvent ev = CreateEvent(EngEventType.Simple);
            ev.Info = service;
            ev.Set();
        }

        public override void OnEvent(IEvent ev)
        {
            if (ev.Info is ServiceRuntime service)
                service.Run();
            else if (ev.Info is object[] info && info.Length > 1 && info[1] is SDocument document)
                document.EnableChanged();
        }
    }
}
