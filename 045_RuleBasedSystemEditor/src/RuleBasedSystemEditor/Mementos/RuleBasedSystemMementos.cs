/*
 * Three mementos, each of which reads one entry of the target list and swaps a single setting
 * there: the enable expression or frequency text of a rule set view, or a document's canvas size.
 * Before writing its stored value, each Restore saves the current value in a new memento of the
 * same type, so restoring that result swaps the value back.
 */
using Memento;
using Kernel.Collections;
using System.Collections;

namespace RuleBasedSystemEditor.Mementos
{
    public class RbsEnabledMemento : RuleBasedSystemMemento
    {
        /// <summary>
        /// The constructor always replaces this initializer, so each instance holds the value it
        /// was built with.
        /// </summary>
        private string _isLanguageEnabled = "TRUE";
        private int _rbsIndex;

        public RbsEnabledMemento(int index, string isLanguageEnabled)
        {
            _rbsIndex = index;
            _isLanguageEnabled = isLanguageEnabled;
        }
        /// <summary>
        /// Restores the enable expression of the rule set view.
        /// </summary>
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The entry at this index is cast to a RuleSetsView rather than a document, so the
            // target list must hold views there.
            var control = (Controls.RuleSetsView)target[_rbsIndex];
            var memento = new RbsEnabledMemento(_rbsIndex, control.BControl.BCExpression);
            control.BControl.BCExpression = _isLanguageEnabled;
            return memento;
        }
    }
    public class RbsSizeMemento : RuleBasedSystemMemento
    {
        private double _height;
        private double _width;
        private int _rbsIndex;

        public RbsSizeMemento(int index, double width, double height)
        {
            _rbsIndex = index;
            _width = width;
            _height = height;
        }
        /// <summary>
        /// Sets size of the RuleBaseSystem.
        /// </summary>
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var control = (RBSView)target[_rbsIndex];
            // Stays null, and nothing changes, when the view's document is not an RBSDocument or
            // has no size yet.
            IMemento<ArrayList> memento = null;
            if (control.Document is RBSDocument rbsDocument)
            {
                if (rbsDocument.Size.HasValue)
                {
                    memento = new RbsSizeMemento(_rbsIndex, rbsDocument.Size.Value.Width, rbsDocument.Size.Value.Height);
                    var size = new System.Windows.Size(_width, _height);
                    rbsDocument.Size = size;
                    control.UpdateCanvasSize(size);
                }
            }
            return memento;
        }
    }
    public class RbsFrequencyMemento : RuleBasedSystemMemento
    {
        private string _frequency;
        private int _rbsIndex;

        public RbsFrequencyMemento(int index, string frequency)
        {
            _rbsIndex = index;
            _frequency = frequency;
        }
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            var view = (Controls.RuleSetsView)target[_rbsIndex];
            var memento = new RbsFrequencyMemento(_rbsIndex, view.ptbFrequency.Valor);
            view.ptbFrequency.Valor = _frequency;
            return memento;
        }
    }
}
