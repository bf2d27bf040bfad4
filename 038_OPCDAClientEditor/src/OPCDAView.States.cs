/*
 * Holds one undo step class per setting of the OPC DA client document. They share OPCDAState's
 * Restore, which finds the document, records its present value as the opposite step and then
 * writes the stored value. Each subclass only names its property through Capture and Apply.
 * Because every step returns a step of its own type, undo and redo can swap the same setting back
 * and forth any number of times.
 */
using System.Collections;
using System.Windows;
using Kernel.Helpers;
using Memento;

namespace OPCDAClientEditor
{
    /// <summary>
    /// The undo steps of the OPC DA client view's settings (OPCDAView.Record*State), written from
    /// those callers. Each holds the position of the setting's control in the view's list of undo
    /// fields and the document's value before the change; restoring it sets that value back on the
    /// document the control shows (its DataContext, OPCDAView.xaml) and gives the step that puts
    /// back the value it replaces. The view records no new step while the history replays one.
    /// </summary>
    internal abstract class OPCDAState : IMemento<ArrayList>
    {
        /// <summary>
        /// Index into the target list. The entry there must be a FrameworkElement whose DataContext
        /// is an OPCDADocument, or the casts in Restore throw.
        /// </summary>
        private readonly int element;

        protected OPCDAState(int element)
        {
            this.element = element;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (OPCDADocument)((FrameworkElement)target[element]).DataContext;
            // Capture has to run before Apply. The other way round, the returned step would hold
            // the value just written and redoing would change nothing.
            IMemento<ArrayList> redo = Capture(element, document);
            Apply(document);
            return redo;
        }

        /// <summary>The step that restores the document's present value.</summary>
        protected abstract IMemento<ArrayList> Capture(int element, OPCDADocument document);

        protected abstract void Apply(OPCDADocument document);
    }

    internal class ServerState : OPCDAState
    {
        private readonly string value;
        public ServerState(int element, string value) : base(element) { this.value = value; }
        /// <summary>
        /// The string steps store the document's text exactly as given, null included.
        /// </summary>
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new ServerState(element, document.Server);
        protected override void Apply(OPCDADocument document) => document.Server = value;
    }

    internal class RemotePCState : OPCDAState
    {
        private readonly string value;
        public RemotePCState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new RemotePCState(element, document.RemotePC);
        protected override void Apply(OPCDADocument document) => document.RemotePC = value;
    }

    internal class SyncWriteState : OPCDAState
    {
        private readonly string value;
        public SyncWriteState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new SyncWriteState(element, document.SyncWrite);
        protected override void Apply(OPCDADocument document) => document.SyncWrite = value;
    }

    internal class UpdateRateState : OPCDAState
    {
        /// <summary>
        /// Kept as object and unboxed with (int) in Apply, so it must hold a boxed int. new
        /// UpdateRateState(3, 1000) sets UpdateRate to 1000, while a boxed long or a string would
        /// throw InvalidCastException.
        /// </summary>
        private readonly object value;
        public UpdateRateState(int element, object value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new UpdateRateState(element, document.UpdateRate);
        protected override void Apply(OPCDADocument document) => document.UpdateRate = (int)value;
    }

    /// <summary>The value is the action's number (the view records (int)Action).</summary>
    internal class ActionState : OPCDAState
    {
        private readonly object value;
        public ActionState(int element, object value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new ActionState(element, (int)document.Action);
        /// <summary>
        /// The value is unboxed to int and then cast to Actions. An enum cast does not check the
        /// number, so a number with no named action is still assigned.
        /// </summary>
        protected override void Apply(OPCDADocument document) => document.Action = (Actions)(int)value;
    }

    internal class EnableState : OPCDAState
    {
        private readonly string value;
        public EnableState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new EnableState(element, document.Enable);
        protected override void Apply(OPCDADocument document) => document.Enable = value;
    }

    internal class StatusState : OPCDAState
    {
        private readonly string value;
        public StatusState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new StatusState(element, document.Status);
        /// <summary>
        /// Status, StatusRead and StatusWrite each have their own step, so undoing one leaves the
        /// other two as they are.
        /// </summary>
        protected override void Apply(OPCDADocument document) => document.Status = value;
    }

    internal class StatusReadState : OPCDAState
    {
        private readonly string value;
        public StatusReadState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new StatusReadState(element, document.StatusRead);
        protected override void Apply(OPCDADocument document) => document.StatusRead = value;
    }

    internal class StatusWriteState : OPCDAState
    {
        private readonly string value;
        public StatusWriteState(int element, string value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new StatusWriteState(element, document.StatusWrite);
        protected override void Apply(OPCDADocument document) => document.StatusWrite = value;
    }

    internal class ForceV2State : OPCDAState
    {
        private readonly bool value;
        public ForceV2State(int element, bool value) : base(element) { this.value = value; }
        protected override IMemento<ArrayList> Capture(int element, OPCDADocument document) => new ForceV2State(element, document.ForceV2);
        protected override void Apply(OPCDADocument document) => document.ForceV2 = value;
    }
}
