/*
 * Undo steps for the OPC UA client settings, all built on one template.
 * OPCUADocumentMemento.Restore does the lookup, the capture and the flagged write, and each
 * subclass supplies Capture and Apply for its own properties. Settings that belong together share
 * one step, so a single undo reverts all of them: the security mode and policy, the credentials,
 * and the three status expressions. Each step's Capture builds a step of the same type, so undo
 * and redo alternate on the same values.
 */
using System.Collections;
using System.Windows;
using Kernel.Helpers;
using Memento;
using Undo;

namespace OPCUAClientEditor
{
    /// <summary>
    /// The undo steps of the OPC UA client view's settings that no file declared
    /// (OPCUAView.Record*Change), written as the part's ReadSettingsMemento is: each finds the
    /// document by its position in the view's list of undo fields, keeps the values before the
    /// change, and restores them with the document's InUndoRedo set (so the document raises no new
    /// change to record), giving back the step that puts back the values it replaces. The
    /// SyncWrite, Action and Enable steps are recorded with the position of their control: they
    /// reach the document the control shows (its DataContext, OPCUAView.xaml).
    /// </summary>
    internal abstract class OPCUADocumentMemento : PropertyMemento
    {
        /// <summary>
        /// Index into the State list; the entry there is either the document itself or a
        /// FrameworkElement showing it.
        /// </summary>
        private readonly int element;

        protected OPCUADocumentMemento(int element)
        {
            this.element = element;
        }

        public override IMemento<ArrayList> Restore(ArrayList State)
        {
            object item = State[element];
            // For a control, `as` yields null and the code falls back to its DataContext. An entry
            // that is neither a document nor a FrameworkElement, or a DataContext that is not an
            // OPCUADocument, throws InvalidCastException.
            var document = item as OPCUADocument ?? (OPCUADocument)((FrameworkElement)item).DataContext;
            // The opposite step is built from the present values before anything is written;
            // captured afterwards, it would hold the new values and redo would change nothing.
            IMemento<ArrayList> redo = Capture(element, document);
            document.InUndoRedo = true;
            Apply(document);
            // The flag goes back to false right after the write, so it covers only the restored
            // values.
            document.InUndoRedo = false;
            return redo;
        }

        /// <summary>The step that restores the document's present values.</summary>
        protected abstract IMemento<ArrayList> Capture(int element, OPCUADocument document);

        protected abstract void Apply(OPCUADocument document);
    }

    internal class SyncWriteMemento : OPCUADocumentMemento
    {
        private readonly string syncWrite;
        public SyncWriteMemento(int element, string syncWrite) : base(element) { this.syncWrite = syncWrite; }
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new SyncWriteMemento(element, document.SyncWrite);
        protected override void Apply(OPCUADocument document) => document.SyncWrite = syncWrite;
    }

    /// <summary>The value is the action's number (the view records (int)Action).</summary>
    internal class ActionMemento : OPCUADocumentMemento
    {
        private readonly int action;
        public ActionMemento(int element, int action) : base(element) { this.action = action; }
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new ActionMemento(element, (int)document.Action);
        /// <summary>
        /// The stored number is cast to Actions without a check, so a number with no named action
        /// is still assigned.
        /// </summary>
        protected override void Apply(OPCUADocument document) => document.Action = (Actions)action;
    }

    internal class EnableMemento : OPCUADocumentMemento
    {
        private readonly string enable;
        public EnableMemento(int element, string enable) : base(element) { this.enable = enable; }
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new EnableMemento(element, document.Enable);
        protected override void Apply(OPCUADocument document) => document.Enable = enable;
    }

    internal class SecurityMemento : OPCUADocumentMemento
    {
        private readonly string securityMode;
        private readonly string securityPolicy;

        public SecurityMemento(int element, string securityMode, string securityPolicy) : base(element)
        {
            this.securityMode = securityMode;
            this.securityPolicy = securityPolicy;
        }

        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) =>
            new SecurityMemento(element, document.SecurityMode, document.SecurityPolicy);

        protected override void Apply(OPCUADocument document)
        {
            // Mode is written before policy, and each setter runs while InUndoRedo is true.
            document.SecurityMode = securityMode;
            document.SecurityPolicy = securityPolicy;
        }
    }

    internal class CredentialsMemento : OPCUADocumentMemento
    {
        private readonly bool isAnonymous;
        private readonly string username;
        private readonly string password;

        /// <summary>
        /// Anonymity, user name and password are restored together, so one undo brings back the
        /// whole login as it was. The password is kept in the step as the string given.
        /// </summary>
        public CredentialsMemento(int element, bool isAnonymous, string username, string password) : base(element)
        {
            this.isAnonymous = isAnonymous;
            this.username = username;
            this.password = password;
        }

        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) =>
            new CredentialsMemento(element, document.IsAnonymous, document.Username, document.Password);

        protected override void Apply(OPCUADocument document)
        {
            document.IsAnonymous = isAnonymous;
            document.Username = username;
            document.Password = password;
        }
    }

    internal class StatusMemento : OPCUADocumentMemento
    {
        private readonly string status;
        private readonly string statusRead;
        private readonly string statusWrite;

        /// <summary>
        /// Status and its read and write expressions are captured and restored as one, unlike the
        /// OPC DA view's three separate steps.
        /// </summary>
        public StatusMemento(int element, string status, string statusRead, string statusWrite) : base(element)
        {
            this.status = status;
            this.statusRead = statusRead;
            this.statusWrite = statusWrite;
        }

        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) =>
            new StatusMemento(element, document.Status, document.StatusRead, document.StatusWrite);

        protected override void Apply(OPCUADocument document)
        {
            document.Status = status;
            document.StatusRead = statusRead;
            document.StatusWrite = statusWrite;
        }
    }

    internal class TargetMemento : OPCUADocumentMemento
    {
        private readonly string target;
        public TargetMemento(int element, string target) : base(element) { this.target = target; }
        /// <summary>
        /// Target, Port and ServerName each have their own step, so undoing one leaves the others
        /// unchanged.
        /// </summary>
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new TargetMemento(element, document.Target);
        protected override void Apply(OPCUADocument document) => document.Target = target;
    }

    internal class PortMemento : OPCUADocumentMemento
    {
        private readonly int port;
        public PortMemento(int element, int port) : base(element) { this.port = port; }
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new PortMemento(element, document.Port);
        protected override void Apply(OPCUADocument document) => document.Port = port;
    }

    internal class ServerNameMemento : OPCUADocumentMemento
    {
        private readonly string serverName;
        public ServerNameMemento(int element, string serverName) : base(element) { this.serverName = serverName; }
        protected override IMemento<ArrayList> Capture(int element, OPCUADocument document) => new ServerNameMemento(element, document.ServerName);
        protected override void Apply(OPCUADocument document) => document.ServerName = serverName;
    }
}
