/*
 * Wraps an EventsHeaderProperties instance for an EventsView, so that changes to its Enable value
 * raise PropertyChanging and PropertyChanged notifications around the update. The constructor
 * creates the properties object, and View must be assigned before Enable is changed, because the
 * setter reads the view's document to compute a compiled group name. Subscribers attach through
 * the Register methods, which drop any earlier delegate for the same method before adding the new
 * one. Dispose releases the properties object and the view reference once.
 */
using System;
using System.ComponentModel;

namespace EventsEditor.Controls
{
    public class EventsHeaderWrapper : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Set only through View; read by the Enable setter, so it must be non-null before a
        /// differing Enable value is assigned.
        /// </summary>
        private EventsView evvFileEditor;

        private EventsEditor.EventKernel.EventsHeaderProperties ehpHeaderProperties;
        public EventsEditor.EventKernel.EventsHeaderProperties HeaderProperties
        {
            // Returns null after Dispose has run.
            get { return this.ehpHeaderProperties; }
        }

        public string Enable
        {
            get
            {
                return this.ehpHeaderProperties.Enable;
            }
            set
            {
                // Equal values return early, so no notifications fire and the enable logic is not
                // rerun.
                if (this.ehpHeaderProperties.Enable != value)
                {
                    this.SetChanging("Enable");
                    this.ehpHeaderProperties.Enable = value;
                    // Runs between the changing and changed notifications, so changed handlers see
                    // the updated enable logic.
                    this.ehpHeaderProperties.UpdateEnableLogic(Kernel.Helpers.Paths.ReturnCompiledGroupName(this.evvFileEditor.Document.FullName, this.evvFileEditor.Document.Editor.DocDirectory));
                    this.SetChanged("Enable");
                }
            }
        }

        public EventsEditor.EventsView View
        {
            get { return this.evvFileEditor; }
            set
            {
                if (this.evvFileEditor != value)
                {
                    this.evvFileEditor = value;
                }
            }
        }

        private System.ComponentModel.PropertyChangingEventHandler PropertyChangingEventHandler;
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging
        {
            add { this.PropertyChangingEventHandler += value; }
            remove { this.PropertyChangingEventHandler -= value; }
        }

        /// <summary>
        /// Builds the event args before checking for subscribers, then invokes the whole handler
        /// chain with this wrapper as sender.
        /// </summary>
        protected void SetChanging(string name)
        {
            System.ComponentModel.PropertyChangingEventArgs e = new System.ComponentModel.PropertyChangingEventArgs(name);
            if (this.PropertyChangingEventHandler != null)
                this.PropertyChangingEventHandler(this, e);
        }

        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEventHandler;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this.PropertyChangedEventHandler += value; }
            remove { this.PropertyChangedEventHandler -= value; }
        }

        private void SetChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            if (this.PropertyChangedEventHandler != null)
                this.PropertyChangedEventHandler(this, e);
        }

        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, the handler is ignored rather
            // than queued, so it stays unsubscribed after validation ends.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChangingEventHandler != null)
            {
                // Removing first keeps one subscription per method: registering the same handler
                // twice leaves a single delegate, so each change calls it once.
                this.UnregisterOnPropertyChanging(handler);
                this.PropertyChanging += handler;
            }
            else
                this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (this.PropertyChangingEventHandler != null)
            {
                System.Delegate[] d = this.PropertyChangingEventHandler.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    System.Delegate f = d[i];
                    // Matches on Method alone, so a delegate for the same method on a different
                    // target object is removed too.
                    if (f.Method == handler.Method)
                        this.PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)f;
                }
            }
        }

        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChangedEventHandler != null)
            {
                // Same replace-then-add rule as for PropertyChanging, keeping one delegate per
                // method.
                this.UnregisterOnPropertyChanged(handler);
                this.PropertyChanged += handler;
            }
            else
                this.PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (this.PropertyChangedEventHandler != null)
            {
                System.Delegate[] d = this.PropertyChangedEventHandler.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    System.Delegate f = d[i];
                    if (f.Method == handler.Method)
                        this.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)f;
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // initOccur works as the disposed flag, so a second Dispose call returns without
            // touching the fields.
            if (this.initOccur)
                return;

            // Only the managed path disposes the header properties and drops the view; a call with
            // false just sets the flag.
            if (disposing)
            {
                if (this.ehpHeaderProperties != null)
                {
                    this.ehpHeaderProperties.Dispose();
                    this.ehpHeaderProperties = null;
                }

                if (this.evvFileEditor != null)
                    this.evvFileEditor = null;
            }

            this.initOccur = true;
        }

        public EventsHeaderWrapper()
        {
            // View is left null here and must be set by the caller.
            this.ehpHeaderProperties = new EventsEditor.EventKernel.EventsHeaderProperties();
        }

        private bool initOccur = false;
    }
}
