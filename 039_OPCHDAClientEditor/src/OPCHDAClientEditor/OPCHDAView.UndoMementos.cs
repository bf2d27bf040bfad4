/*
 * Part of the OPCHDAView class that clears a tag's communication link, records undo mementos
 * before wrapper properties change, and exposes undo/redo and a few settings.
 * HandlePropertyChanging maps a property name to one of the Push methods. Each Push method builds
 * a memento from the control's position in ItemSources and the wrapper's current value, then
 * passes it to PushOPCHDAMemento, which hands it to undoHistory. RemoveComm clears URIs and
 * records the affected manager and tag in the managersToSave and tagsToUpdateView collections it
 * shares with the rest of the class.
 */
using System;
using System.Windows;
using Editors;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;

using WPFHelpers;


using Kernel;
using Kernel.Tag;
using Kernel.Helpers;

using ConfigSuite;

using System.Windows.Threading;
using Memento;
using WPFHelpers.Dialogs;

using OPCHDAClientEditor.Controls;
using OPCHDAClientEditor.OPCHDAKernel;
using OPCHDAClientEditor.Mementos;


namespace OPCHDAClientEditor
{
    /// <summary>
    /// Lógica de interacción para OPCHDAView.xaml
    /// </summary>
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// OldTag takes precedence over Tag whenever it is non-empty, so that name is the one whose
        /// link is cleared.
        /// </summary>
        public void RemoveComm(OPCHDAItemProperties oItem)
        {
            string strTag;
            if (!string.IsNullOrEmpty(oItem.OldTag))
                strTag = oItem.OldTag;
            else
                strTag = oItem.Tag;

            // If the enumerator over the "@"-prefixed name yields nothing, the user is told the
            // tag needs a property and nothing is changed.
            GeneralTagEnumerator oGen = new GeneralTagEnumerator("@" + strTag, null);
            if (oGen.MoveNext() == false)
            {
                string strMessage = "The tag \"" + strTag + "\" requires a property to this operation";
                CustomMessageBox.Show(System.Windows.Application.Current.MainWindow, strMessage, "Tag is UDT");
                oGen.Dispose();
                return;
            }

            // The manager is resolved from the first enumerated entry's MainTag; a null manager
            // ends the method with no change.
            TagManager oManager = TagManager.GetManagerFromTagName(oGen.Current.MainTag);
            if (oManager == null)
                return;

            ITag oTag = oManager.GetTag(strTag, false);
            // For a dummy tag, the link lives on the DynamicVector the enumerator finds, not on
            // the tag object; if no vector is found, nothing is cleared.
            if (TagManager.IsDummyTag(oTag))
            {
                DynamicVector value = oGen.FindTag(oGen.Current) as DynamicVector;
                if (value == null)
                {
                    oGen.Dispose();
                    return;
                }

                // A CommURI built from an empty string supplies the cleared Uri, and is disposed
                // once its value has been copied.
                ICommURI uri = new CommURI("");
                value.Comm = uri.Uri;
                if (managersToSave.ContainsKey(oManager.Name) == false)
                    managersToSave.Add(oManager.Name, oManager);
                // As in the branch below, each vector is recorded once however many times its
                // link is cleared before the collections are emptied.
                if (tagsToUpdateView.ContainsKey(value) == false)
                    tagsToUpdateView.Add(value, null);
                uri.Dispose();
            }
            else
            {
                ICommURI uri = new CommURI("");

                // In the non-dummy case, both the Comm value and the CommUri are emptied.
                oTag.Comm.Value = "";
                oTag.CommUri.Uri = uri.Uri;
                uri.Dispose();
                if (managersToSave.ContainsKey(oManager.Name) == false)
                    managersToSave.Add(oManager.Name, oManager);
                if (tagsToUpdateView.ContainsKey(oTag) == false)
                    tagsToUpdateView.Add(oTag, null);
            }
            oGen.Dispose();
        }

        private void HandlePropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // The handler runs on PropertyChanging, before the new value is set, so each memento
            // holds the old value. The comparison is case-sensitive, and unlisted names push
            // nothing.
            if (string.Compare(e.PropertyName, "Server") == 0)
                PushOPCHDAServerMemento();
            else if (string.Compare(e.PropertyName, "RemotePC") == 0)
                PushOPCHDARemotePCMemento();
            else if (string.Compare(e.PropertyName, "Trigger") == 0)
                PushOPCHDATriggerMemento();
            else if (string.Compare(e.PropertyName, "Enable") == 0)
                PushOPCHDAEnableMemento();
            else if (string.Compare(e.PropertyName, "Action") == 0)
                PushOPCHDAActionMemento();

        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A RemotePC change is also reported as a change of Servers.
            if (string.Compare(e.PropertyName, "RemotePC") == 0)
                SetChanged("Servers");
        }
        #region IDocumentSettings Members

        public string EnableControlName
        {
            get 
            {
                // A name that starts with a digit gets a leading underscore. For example, "1Group"
                // gives "_1Group_Enable", and an empty name gives "_Enable".
                string strName = Kernel.Helpers.Paths.ReturnCompiledGroupName(m_OPCHDADocument.FullName, m_OPCHDADocument.Editor.DocDirectory);
                if (String.IsNullOrEmpty(strName) == false)
                {
                    if (Char.IsDigit(strName[0]))
                        strName = "_" + strName;
                }
                return strName + "_Enable";
            }
        }

        public OPCHDADocument Settings
        {
            get { return m_OPCHDADocument;}
        }

        #endregion

        public int UndoCount
        {
            get { return undoHistory.UndoCount; }
        }

        public int RedoCount
        {
            get { return undoHistory.RedoCount; }
        }


        public void Undo()
        {

            // IsDirty is set before ClearIsDirty receives the document. Redo sets IsDirty but
            // makes no such call.
            if (undoHistory.CanUndo == true)
            {
                undoHistory.Undo();
                m_OPCHDADocument.IsDirty = true;
                undoHistory.ClearIsDirty(m_OPCHDADocument);
            }
        }
        public void Redo()
        {
            if (undoHistory.CanRedo == true)
            {
                undoHistory.Redo();
                m_OPCHDADocument.IsDirty = true;
            }
        }

        public void PushOPCHDAMemento(OPCHDAMemento memento)
        {
            // While undoHistory reports InUndoRedo, nothing is recorded, so property changes made
            // during a replay add no new entries.
            if (undoHistory.InUndoRedo == true)
                return;

            undoHistory.Do(memento);
        }
        public void PushOPCHDAActionMemento()
        {
            // The control is identified by its index in ItemSources, which is -1 if the control is
            // not in that list. The value is read from the "opcHDAWrapper" resource.
            ComboBoxTextUndo.ComboBoxTextMemento memento = new ComboBoxTextUndo.ComboBoxTextMemento(this.ItemSources.IndexOf(m_oComboBoxAction),
                ((OPCHDAWrapper)this.FindResource("opcHDAWrapper")).Action.ToString());
            PushOPCHDAMemento(memento);
        }
        public void PushOPCHDAEnableMemento()
        {
            BoolControlUndo.EnableMemento memento = new BoolControlUndo.EnableMemento(this.ItemSources.IndexOf(BControl),
                ((OPCHDAWrapper)this.FindResource("opcHDAWrapper")).Enable);
            PushOPCHDAMemento(memento);
        }
        public void PushOPCHDAServerMemento()
        {
            ComboTextUndo.ComboTextMemento memento = new ComboTextUndo.ComboTextMemento(this.ItemSources.IndexOf(m_oComboBoxServer),
                ((OPCHDAWrapper)this.FindResource("opcHDAWrapper")).Server);
            PushOPCHDAMemento(memento);
        }
        public void PushOPCHDARemotePCMemento()
        {
            TextBoxUndo.TextValueMemento memento = new TextBoxUndo.TextValueMemento(this.ItemSources.IndexOf(m_oTextBoxRemotePC),
                ((OPCHDAWrapper)this.FindResource("opcHDAWrapper")).RemotePC);
            PushOPCHDAMemento(memento);
        }
        public void PushOPCHDATriggerMemento()
        {
            TagPickerUndo.TagPickerMemento memento = new TagPickerUndo.TagPickerMemento(this.ItemSources.IndexOf(m_oTagPickerTrigger),
                ((OPCHDAWrapper)this.FindResource("opcHDAWrapper")).Trigger);
            PushOPCHDAMemento(memento);
        }


        /// <summary>
        /// STIndex and ETIndex read and write their backing fields directly, with no checks.
        /// </summary>
        public int STIndex
        {
            get { return stIndex; }
            set { stIndex = value; }
        }

        public int ETIndex
        {
            get { return etIndex; }
            set { etIndex = value; }
        }
    }
}
