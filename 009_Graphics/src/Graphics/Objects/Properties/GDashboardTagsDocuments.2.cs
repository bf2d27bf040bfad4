/*
 * Keeps a serializable list of strings, exposed as IgnoredTags, as a graphic property, and reports
 * changes to it through property-changing and property-changed events. Changes reach listeners by
 * two paths: assigning a new list through IgnoredTags, or editing the list once
 * SetNotificationChanges has wired its notifications to ProcessPropertyChanged and
 * ProcessPropertyChanging. The InUndoRedo flag suppresses the changing notice on both paths, while
 * the changed notice still goes out. SetValue copies another instance's strings into the existing
 * list rather than replacing it, then raises UpdateItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GDashboardTagsDocuments", Namespace = "Graphics.Objects.Properties")]
public class GDashboardTagsDocuments : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
{
    /// <summary>
    /// Only this field is a data member, so the flags and handler fields are not restored with it
    /// when an instance is deserialized.
    /// </summary>
    [DataMember(Name = "IgnoredTags")]
    private PHIObservableCollectionWpf<string> m_oIgnoredTags;

    /// <summary>
    /// While set, the setter and ProcessPropertyChanging skip the changing notice, so listeners get
    /// only the changed notice.
    /// </summary>
    private bool m_bInUndoRedo;

    private PropertyChangedEventHandler m_evPropertyChanged;

    private PropertyChangingEventHandler m_evPropertyChanging;

    private bool m_bCommonPropertyEqual;

    private bool m_bDisposed;

    public PHIObservableCollectionWpf<string> IgnoredTags
    {
        get => m_oIgnoredTags;
        set
        {
            // An assignment that compares equal to the current list raises nothing and keeps the
            // current list.
            if (!m_oIgnoredTags.Equals(value))
            {
                if (!m_bInUndoRedo)
                {
                    // Raised before the assignment so changing listeners can still read the old
                    // list.
                    SetChanging("IgnoredTags");
                }

                m_oIgnoredTags = value;
                SetChanged("IgnoredTags");
            }
        }
    }

    public bool InUndoRedo
    {
        get => m_bInUndoRedo;
        set => m_bInUndoRedo = value;
    }

    public event EventHandler UpdateItemsSource;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler;
            PropertyChangedEventHandler value2 = m_evPropertyChanged;
            // Lock-free add: if another thread swapped the field between the read and the
            // exchange, CompareExchange returns that newer value and the combine is retried on it.
            do
            {
                propertyChangedEventHandler = value2;
                PropertyChangedEventHandler value3 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler, value);
                value2 = Interlocked.CompareExchange(ref m_evPropertyChanged, value3, propertyChangedEventHandler);
            }
            while (value2 != propertyChangedEventHandler);
        }
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler;
            PropertyChangedEventHandler value2 = m_evPropertyChanged;
            do
            {
                propertyChangedEventHandler = value2;
                PropertyChangedEventHandler value3 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler, value);
                value2 = Interlocked.CompareExchange(ref m_evPropertyChanged, value3, propertyChangedEventHandler);
            }
            while (value2 != propertyChangedEventHandler);
        }
    }

    /// <summary>
    /// Collection changes are always forwarded; the changing hook is attached only when subscribed
    /// is false.
    /// </summary>
    public void SetNotificationChanges(bool subscribed)
    {
        m_oIgnoredTags.RegisterOnCollectionChanged(ProcessPropertyChanged);
        if (!subscribed)
        {
            m_oIgnoredTags.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }
    }

    public void ProcessPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Notices from any other collection are ignored, for example from a list that was later
        // replaced through IgnoredTags.
        if (sender == m_oIgnoredTags)
        {
            SetChanged("IgnoredTags");
        }
    }

    public void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        // Unlike ProcessPropertyChanged, the sender is not checked, so any changing notice is
        // reported as IgnoredTags.
        if (!InUndoRedo)
        {
            SetChanging("IgnoredTags");
        }
    }

    protected void SetChanged(string name)
    {
        m_evPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        // While the application is being validated no handler is attached, so later SetChanged
        // calls reach nobody through this path.
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }
        // Removes any handler with the same method and target first, so registering twice leaves one entry
        // instead of raising the event twice.
        if (m_evPropertyChanged != null)
        {
            UnregisterOnPropertyChanged(handler);
        }
        m_evPropertyChanged += handler;
    }

    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (m_evPropertyChanged == null)
        {
            return;
        }
        // The invocation list is a snapshot array, so removing entries from the field inside the
        // loop does not disturb the iteration.
        Delegate[] invocationList = m_evPropertyChanged.GetInvocationList();
        for (int i = 0; i < invocationList.Length; i++)
        {
            Delegate item = invocationList[i];
            // Matches on method and target, so handlers of other instances that share that
            // method stay registered.
            if (item.Method == handler.Method && item.Target == handler.Target)
            {
                m_evPropertyChanged -= (PropertyChangedEventHandler)item;
            }
        }
    }

    protected void SetChanging(string name)
    {
        m_evPropertyChanging?.Invoke(this, new PropertyChangingEventArgs(name));
    }

    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }
        if (m_evPropertyChanging != null)
        {
            UnregisterOnPropertyChanging(handler);
        }
        m_evPropertyChanging += handler;
    }

    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (m_evPropertyChanging == null)
        {
            return;
        }
        Delegate[] invocationList = m_evPropertyChanging.GetInvocationList();
        for (int i = 0; i < invocationList.Length; i++)
        {
            Delegate item = invocationList[i];
            // Matches on the method alone, so a handler with the same method on a different target
            // is removed too, unlike UnregisterOnPropertyChanged.
            if (item.Method == handler.Method)
            {
                m_evPropertyChanging -= (PropertyChangingEventHandler)item;
            }
        }
    }

    public event PropertyChangingEventHandler PropertyChanging
    {
        add
        {
            PropertyChangingEventHandler propertyChangingEventHandler;
            PropertyChangingEventHandler value2 = m_evPropertyChanging;
            do
            {
                propertyChangingEventHandler = value2;
                PropertyChangingEventHandler value3 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler, value);
                value2 = Interlocked.CompareExchange(ref m_evPropertyChanging, value3, propertyChangingEventHandler);
            }
            while (value2 != propertyChangingEventHandler);
        }
        remove
        {
            PropertyChangingEventHandler propertyChangingEventHandler;
            PropertyChangingEventHandler value2 = m_evPropertyChanging;
            do
            {
                propertyChangingEventHandler = value2;
                PropertyChangingEventHandler value3 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler, value);
                value2 = Interlocked.CompareExchange(ref m_evPropertyChanging, value3, propertyChangingEventHandler);
            }
            while (value2 != propertyChangingEventHandler);
        }
    }

    public object Clone()
    {
        // The new instance has no handlers yet, so the IgnoredTags assignment inside this
        // initializer raises no events.
        return new GDashboardTagsDocuments
        {
            IgnoredTags = IgnoredTags.Clone() as PHIObservableCollectionWpf<string>
        };
    }

    public int CompareTo(object obj)
    {
        // Returns 0 only when the other instance's list Equals this one; any other object,
        // including null, gives 1 and never -1, so the result means only equal or not equal.
        if (obj is not GDashboardTagsDocuments gDashboardTagsDocuments)
        {
            return 1;
        }
        if (gDashboardTagsDocuments.IgnoredTags.Equals(IgnoredTags))
        {
            return 0;
        }
        return 1;
    }

    public void SetValue(object newValue, string propertyName)
    {
        // propertyName is not used; only the runtime type of newValue decides whether anything is
        // copied.
        if (newValue is GDashboardTagsDocuments gDashboardTagsDocuments)
        {
            // The items are copied out before clearing, so newValue may be this same instance.
            List<string> texts = new List<string>(gDashboardTagsDocuments.IgnoredTags);
            // The list object is kept and refilled, so subscriptions made on it through
            // SetNotificationChanges stay attached.
            m_oIgnoredTags.Clear();
            foreach (string text in texts)
            {
                m_oIgnoredTags.Add(text);
            }
            // One changed notice is raised after the whole copy, in addition to whatever the
            // collection itself reports for each Clear and Add.
            SetChanged("IgnoredTags");
        }
        // Raised even when newValue is not this type and nothing was copied.
        this.UpdateItemsSource?.Invoke(this, new EventArgs());
    }

    [Browsable(false)]
    public bool IsCommonPropertyEqual
    {
        get => m_bCommonPropertyEqual;
        set
        {
            // Setting the same value again raises no changed notice.
            if (m_bCommonPropertyEqual != value)
            {
                m_bCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
    }

    public virtual void CloneValidationEvents(object oTargetObject)
    {
    }

    [Browsable(false)]
    public bool HasError
    {
        get { return false; }
    }

    public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
    {
        return true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// A second call returns at once; a call with disposing false only marks the instance disposed
    /// and leaves the list alone.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (m_bDisposed)
        {
            return;
        }
        if (disposing)
        {
            if (m_oIgnoredTags != null)
            {
                // Clearing before dropping the reference empties the list for any other holder of
                // the same collection object.
                m_oIgnoredTags.Clear();
                m_oIgnoredTags = null;
            }
        }
        m_bDisposed = true;
    }

    public GDashboardTagsDocuments()
    {
        m_oIgnoredTags = new PHIObservableCollectionWpf<string>();
        // Starts true; a deserialized instance keeps the default false, since only the list is a
        // data member.
        m_bCommonPropertyEqual = true;
    }
}
