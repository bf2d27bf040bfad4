using System;
using Kernel.Logic;
using Kernel.Messages;

namespace EventsEditor.EventKernel
{
    /// <summary>
    /// One event of an events document (AbstractEvent and its kinds): its action (an expression, or
    /// a service), alias and dead band, and the texts the view shows for its trigger and action.
    /// The run-time engines (031) read it through EventsDocument.eventsList.
    /// </summary>
    public interface IEvent : IDisposable
    {
        int ActionTypeIndex { get; set; }

        string ActionType { get; set; }

        string Expression { get; set; }

        ILogicalUnit LogicalExpression { get; set; }

        string ErrorMessageExpression { get; set; }

        bool HasErrorExpression { get; set; }

        string Service { get; set; }

        string Alias { get; set; }

        double DeadBand { get; set; }

        string TriggerValue { get; set; }

        string TriggerAction { get; set; }

        EditorReference GetEditorReference();
    }
}
