/*
 * Holds the assertion list serialized under "Assertions" and lets the user add entries to it
 * through a dialog.
 */
using System.Runtime.Serialization;
using Kernel.Collections;
using RuleBasedSystemEditor.Dialogs;

namespace RuleBasedSystemEditor.Properties
{
    [DataContract(Name = "AssertionsConfig", Namespace = "RuleBasedSystemEditor.Properties")]
    public class AssertionsConfig
    {

        #region [  Variables  ]


        /// <summary>
        /// The Assertions setter replaces the whole collection, so code holding the old collection
        /// no longer sees later additions.
        /// </summary>
        [DataMember(Name = "Assertions")]
        private PHIObservableCollection<Assertion> _Assertions;

        #endregion

        #region [  Properties  ]

        public PHIObservableCollection<Assertion> Assertions {
            get { return _Assertions; }
            set { _Assertions = value; }
        }


        #endregion

        #region [  Methods  ]

        /// <summary>
        /// Blocks on the modal dialog. The new assertion is added only when the result is true and
        /// an assertion was produced; a cancelled or closed dialog leaves the list unchanged.
        /// </summary>
        public void AddNewAssertion()
        {
            NewAssertionDlg dlg = new NewAssertionDlg(null);

            dlg.ShowDialog();
            if (dlg.DialogResult != null)
            {
                if ((bool)dlg.DialogResult)
                {
                    if (dlg.NewAssertion != null)
                    {
                        Assertions.Add(dlg.NewAssertion);
                    }
                }
            }
        }
        #endregion


        #region [  Construction  ]

        /// <summary>
        /// Deserialization fills the list from the stored data instead of calling this constructor.
        /// </summary>
        public AssertionsConfig()
        {
            _Assertions = new PHIObservableCollection<Assertion>();
        }

        #endregion
    }
}
