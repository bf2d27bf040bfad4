/*
 * A progress window for replacing tags across documents gathered from the supplied editors.
 * Description and progress are exposed as notifying properties for binding. Closing handlers are
 * tracked in a private delegate alongside the window's Closing event, so registration and removal
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace Suite.Dialogs
{
    public partial class ReplaceTagsProgressDialog : Window, INotifyPropertyChanged
    {
        private CancelEventHandler? mOnDialogClosing;
        protected List<Editors.IDocument> mDocuments = new List<Editors.IDocument>();
        protected string mCurrentDescription = "";
        /// <summary>
        /// -1 means no document has been processed yet, so DocumentIndex starts at 0.
        /// </summary>
        protected int mProgressBarIncrement = -1;
        protected Editors.IDocument? mActualDocument = null;
        public event PropertyChangedEventHandler? PropertyChanged;
        public int DocumentsCount
        {
            get
            {
                return mDocuments.Count;
            }
        }
        public string Description
        {
            get
            {
                return mCurrentDescription != null ? mCurrentDescription : "";
            }
            set
            {
                mCurrentDescription = value;
                NotifyChange("Description");
            }
        }
        public int ProgressBarIncr
        {
            get
            {
                return mProgressBarIncrement;
            }
            set
            {
                mProgressBarIncrement = value;
                // Raises ProgressBarValue rather than ProgressBarIncr because the bar binds to the
                // derived percentage.
                NotifyChange("ProgressBarValue");
            }
        }
        public Editors.IDocument? ActualDocument
        {
            get
            {
                return mActualDocument;
            }
            set
            {
                mActualDocument = value;
            }
        }
        public int DocumentIndex
        {
            get
            {
                return mProgressBarIncrement + 1;
            }
        }
        public double ProgressBarValue
        {
            get
            {
                // An empty list uses divisor 1 to avoid dividing by zero; with 4 documents and
                // increment 2 the value is 2 × 25 = 50.
                int i = DocumentsCount == 0 ? 1 : DocumentsCount;
                return (double)mProgressBarIncrement * ((double)100 / (double)i);
            }
            set
            {
            }
        }
        public ReplaceTagsProgressDialog()
        {
            InitializeComponent();
            PropertyChanged += new PropertyChangedEventHandler(ReplaceTagsProgressDialog_PropertyChanged);
        }
        public ReplaceTagsProgressDialog(AvalonDock.DockingManager dockManager, Dictionary<string, Editors.IEditor> editorsList, Dictionary<string, string> tagsList)
        {
            InitializeComponent();
            foreach (Editors.IEditor eDesinger in editorsList.Values)
            {
                // Documents owned by editors of these three types are left out of the list counted
                // for progress.
                if (!(eDesinger is TagsEditor.TEditor) && !(eDesinger is ZentaDex.PHIFunctionLibraryEditor) && !(eDesinger is FunctionLibrary.FunctionLibraryEditor))
                {
                    mDocuments.AddRange(eDesinger.LoadAllDocuments());
                }
            }
            PropertyChanged += new PropertyChangedEventHandler(ReplaceTagsProgressDialog_PropertyChanged);
        }
        private void ReplaceTagsProgressDialog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        public void RegisterOnDialogClosing(CancelEventHandler oHandler)
        {
            // When a handler is already tracked, matching ones are removed first, so registering
            // the same handler twice leaves a single subscription on Closing.
            if (mOnDialogClosing != null)
            {
                UnregisterOnDialogClosing(oHandler);
                base.Closing += oHandler;
            }
            else
            {
                base.Closing += oHandler;
            }
            mOnDialogClosing += oHandler;
        }
        public void UnregisterOnDialogClosing(CancelEventHandler oHandler)
        {
            if (mOnDialogClosing == null)
            {
                return;
            }
            Delegate[] invocationList = mOnDialogClosing.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                // Matching is by method only, but removal uses the passed handler; each match
                // removes it once from both Closing and the tracked delegate.
                if (invocationList[i].Method == oHandler.Method)
                {
                    base.Closing -= oHandler;
                    mOnDialogClosing -= oHandler;
                }
            }
        }
        private void NotifyChange(string info)
        {
            // The constructors subscribe an empty handler, so after construction this event always
            // has at least one listener.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
