using System;
using System.ComponentModel;
using Memento;

namespace ScriptEditor
{
    /// <summary>
    /// The undo and redo history of a service document, kept by its script view (SView). Each change the
    /// document announces (SetChanging; its setters announce none while InUndoRedo is set) is recorded as
    /// the document's state before it, so a change of type that clears the condition or the trigger is
    /// undone together with what it cleared.
    /// </summary>
    public class SDocumentHistory : UndoRedoHistory<SDocument>, IDisposable
    {
        public SDocumentHistory(SDocument document) : base(document)
        {
            document.RegisterOnPropertyChanging(OnPropertyChanging);
        }

        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "STypeIndex":
                case "Expression":
                case "Tag":
                case "Description":
                case "Interval":
                case "Logic":
                    Do(new SDocumentMemento(subject));
                    break;
            }
        }

        public void Dispose()
        {
            subject.UnregisterOnPropertyChanging(OnPropertyChanging);
        }

        /// <summary>
        /// The edited values of a service document at one moment.
        /// </summary>
        private class SDocumentMemento : IMemento<SDocument>
        {
            private readonly int typeIndex;
            private readonly string expression;
            private readonly string tag;
            private readonly string description;
            private readonly int interval;
            private readonly string logic;

            public SDocumentMemento(SDocument document)
            {
                typeIndex = document.STypeIndex;
                expression = document.Expression;
                tag = document.Tag;
                description = document.Description;
                interval = document.Interval;
                logic = document.Logic;
            }

            public IMemento<SDocument> Restore(SDocument target)
            {
                SDocumentMemento inverse = new SDocumentMemento(target);
                bool wasInUndoRedo = target.InUndoRedo;
                target.InUndoRedo = true;
                try
                {
                    // The type first: the trigger's tag takes its '@' from it.
                    target.STypeIndex = typeIndex;
                    target.Expression = expression;
                    target.Tag = tag;
                    target.Description = description;
                    target.Interval = interval;
                    target.Logic = logic;
                }
                finally
                {
                    target.InUndoRedo = wasInUndoRedo;
                }
                return inverse;
            }
        }
    }
}
