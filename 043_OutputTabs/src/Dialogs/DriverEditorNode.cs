/*
 * Models a two-level checkable list for a dialog, where a driver node owns a collection of
 * document nodes that each have their own checked flag. The driver's tri-state IsChecked is worked
 * out from its documents on each read. Writing it pushes one value down to all of them. Document
 * nodes raise PropertyChanged whenever their flag is set. The driver forwards those events under
 * the same property name for documents added through FillDocs, so bindings on the driver refresh
 * when a child changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace OutputTabs.Dialogs
{
    public class DriverEditorNode : INotifyPropertyChanged
    {
        #region Constructor 

        public DriverEditorNode(string name)
        {
            Name = name;
            // Docs starts empty, so IsChecked reads false until FillDocs adds documents.
            Docs = new ObservableCollection<DriverDocNode>();
        }

        #endregion Constructor



        #region Private Fields

        string pName;
        ObservableCollection<DriverDocNode> pDocs;


        #endregion Private Fields



        #region Public Properties

        /// <summary> 
        /// Property: Name 
        /// </summary>
        public string Name
        {
            get { return pName; }
            set
            {
                pName = value;
            }
        }
        /// <summary> 
        /// Property: IsChecked
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                // chg takes the first document's value, and any later document that differs makes
                // the result null, meaning mixed. With no documents chg stays null, and the final
                // comparison turns it into false, so an empty driver reads unchecked rather than
                // mixed.
                bool? chg = null;
                foreach (DriverDocNode d in Docs)
                {
                    if (chg == null) chg = d.IsChecked;
                    else if (chg != d.IsChecked) return null;
                }
                return chg == true;
            }

            set
            {
                // A null value toggles: all checked becomes all unchecked and the reverse, while a
                // mixed state goes to false. For example, two documents set to true and false read
                // as null, so b becomes false.
                bool b = value ?? (IsChecked == null ? false : !IsChecked.Value);
                foreach (DriverDocNode d in Docs)
                {
                    // Each assignment raises the child's IsChecked event, which dd_PropertyChanged
                    // forwards, so the driver raises IsChecked once per forwarded document plus
                    // once more below.
                    d.IsChecked = b;
                }

                SetChanged("IsChecked");
            }
        }


        /// <summary> 
        /// Lisää dokumentit puuhun 
        /// </summary>
        public void FillDocs(List<String> docs, List<String> selectedDocs)
        {

            foreach (string s in docs)
            {
                DriverDocNode dd = new DriverDocNode(s);
                // A null selection list checks every document; otherwise only names found in
                // selectedDocs are checked.
                dd.IsChecked = (selectedDocs == null || selectedDocs.Contains(s));
                // Only documents added here get their events forwarded to the driver.
                dd.PropertyChanged += dd_PropertyChanged;
                Docs.Add(dd);
            }

        }

        void dd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged(e.PropertyName);
        }

        /// <summary> 
        /// Property: Docs 
        /// </summary>
        public ObservableCollection<DriverDocNode> Docs
        {
            get { return pDocs; }
            set { pDocs = value; }
        }

        #endregion Public Properties


        #region Non-public members

        #region Public Events
        /// <summary>
        /// Event raised when a Property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Public Events
        /// <summary>
        /// Raises PropertyChanged for the given property
        /// </summary> 
        protected void SetChanged(string PropertyName)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        #endregion Non-public members


    }

    public class DriverDocNode : INotifyPropertyChanged
    {
        /// <summary>
        /// New documents start checked until told otherwise.
        /// </summary>
        bool pChecked = true;
        string pName;

        #region Constructor 

        public DriverDocNode(string name)
        {
            Name = name;
        }

        #endregion Constructor



        #region Public Properties

        /// <summary> 
        /// Property: Name 
        /// </summary>
        public string Name
        {
            get { return pName; }
            set
            {
                pName = value;
            }
        }

        /// <summary> 
        /// Property:IsChecked 
        /// </summary>
        public bool IsChecked
        {
            get { return pChecked; }
            set
            {
                pChecked = value;
                // The event fires on every set, even when the value is unchanged, which the
                // driver's forwarding relies on after a bulk set.
                SetChanged("IsChecked");
            }
        }
        #endregion Public Properties


        #region Non-public members

        #region Public Events
        /// <summary>
        /// Event raised when a Property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Public Events
        /// <summary>
        /// Raises PropertyChanged for the given property
        /// </summary> 
        protected void SetChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        #endregion Non-public members

    }
}
