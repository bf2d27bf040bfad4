using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Kernel.Collections;
using Kernel.Logic;
using RuleBasedSystemEditor.Dialogs;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// The configuration of a facts document (RBSDocument type 2, "Fact.rbs" of a rule set): its
    /// facts, saved under "Facts". Written from its callers (RBSDocument, RBSView's "NewFact",
    /// FactsView, the fact mementos, RbsHelper), as the rule set's and the rules' configurations are.
    /// </summary>
    [DataContract(Name = "FactsConfig", Namespace = "RuleBasedSystemEditor.Properties")]
    public class FactsConfig : INotifyPropertyChanging, INotifyPropertyChanged
    {
        [DataMember(Name = "Facts")]
        private PHIObservableCollection<Fact> _facts;

        public FactsConfig()
        {
            _facts = new PHIObservableCollection<Fact>();
        }

        /// <summary>Created on first use: a document read back without the member leaves it null.</summary>
        public PHIObservableCollection<Fact> Facts
        {
            get
            {
                if (_facts == null)
                    _facts = new PHIObservableCollection<Fact>();
                return _facts;
            }
            set { _facts = value; }
        }

        /// <summary>
        /// The studio's "New Fact" command: the fact dialog, whose name must not be taken (ignoring
        /// case, as FactsView checks); the fact is added when the dialog returns true with one.
        /// isRootFolder tells a facts document of the project's rule-based system folder from one of
        /// a rule set; the dialog asks the same for both.
        /// </summary>
        public Fact AddNewFact(bool isRootFolder)
        {
            NewFactDlg dialog = new NewFactDlg(null);
            dialog.RegisterValidateFactName(IsFactNameValid);
            dialog.ShowDialog();
            dialog.UnregisterValidateFactName(IsFactNameValid);

            if (dialog.DialogResult == true && dialog.NewFact != null)
            {
                Facts.Add(dialog.NewFact);
                return dialog.NewFact;
            }
            return null;
        }

        private bool IsFactNameValid(string name)
        {
            return name != null && Facts.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) == null;
        }

        public void Dispose(bool disposing)
        {
            if (disposing && _facts != null)
            {
                foreach (Fact fact in _facts)
                    fact.Dispose(disposing);
                _facts.Clear();
                _facts = null;
            }
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>As RulesConfig's: nothing is registered while the application is validated; a handler's method is registered once.</summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;
            foreach (Delegate registered in PropertyChanged.GetInvocationList())
                if (registered.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)registered;
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;
            foreach (Delegate registered in PropertyChanging.GetInvocationList())
                if (registered.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)registered;
        }

        #endregion
    }
}
