using System.Threading;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using ScriptEditor;
using ScriptEngine.Helper;

namespace ScriptEngine.Runtime
{
    /// <summary>
    /// One service at run time: its script document, its logic (and condition) from the services
    /// library, and its trigger as SDocument defines it. "Startup" runs once when the engine
    /// starts; a Condition service is checked every Interval ms and runs while its condition
    /// holds ("true" by default); a Trigger service runs when the value of its Tag changes. Both
    /// run only while their Enable holds. The trigger queues one event on the engine, which runs
    /// the service on its own thread (SEngine.OnEvent).
    /// </summary>
    public class ServiceRuntime
    {
        private readonly ILogicalUnit logic;
        private readonly ILogicalExpr condition;
        private IEvent trigger;
        private ITagProperty triggerTag;
        private Timer timer;

        public ServiceRuntime(SDocument document, ILogicalCompiler library)
        {
            Document = document;
            logic = ServiceLibrary.CreateLogic(document);
            library.Units.Add(logic);

            if (!document.isStartupService && document.SType == SDocument.ExprType.Condition)
            {
                condition = ServiceLibrary.CreateCondition(document);
                library.Units.Add(condition);
            }
        }

        public SDocument Document { get; }

        public void Start(AbstractEngine engine)
        {
            // Startup has no enable, condition or trigger: the engine runs it once.
            if (Document.isStartupService)
                return;

            // The enable expression's tags send SDocument's event (Id 2) to the engine, which
            // stores the new result with EnableChanged; this stores the first.
            Document.Subscribe(engine, true);
            Document.EnableChanged();

            IEvent ev = engine.CreateEvent(EngEventType.Simple);
            ev.Info = this;
            trigger = ev;

            if (condition != null)
            {
                // Subscribed, the condition is handed the tags it reads; the timer checks it, so
                // its own events (no Info) call for nothing.
                condition.Subscribe(engine, null, 0, true);
                // A check still queued is not queued again.
                timer = new Timer(_ => { if (!ev.IsSet()) ev.Set(); }, null, Document.Interval, Document.Interval);
            }
            else
            {
                triggerTag = TagManager.GetITagFromVector(Document.Tag)?.Value;
                triggerTag?.Subscribe(trigger, true);
            }
        }

        public void Stop(AbstractEngine engine)
        {
            timer?.Dispose();
            timer = null;
            triggerTag?.Subscribe(trigger, false);
            triggerTag = null;
            trigger?.Dispose();
            trigger = null;
            condition?.Subscribe(engine, null, 0, false);

            if (!Document.isStartupService)
                Document.Subscribe(engine, false);
        }

        public void Run()
        {
            if (!Document.isStartupService && !(bool.TryParse(Document.Enable, out bool enabled) && enabled))
                return;

            if (condition != null && !condition.Execute<bool>(null))
                return;

            logic.Execute(new object[] { logic });
        }
    }
}
