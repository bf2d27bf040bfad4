using Kernel.Logic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System;

namespace Graphics.Objects.Properties
{
     /// <summary>
     /// Name and Namespace are fixed so serialized data stays readable if the type moves or is
     /// renamed.
     /// </summary>
     [DataContract(Name = "GTemplateSecurityItem", Namespace = "Graphics.Objects.Properties")]
    public class GTemplateSecurityItem : INotifyPropertyChanged, IDisposable
    {
        [DataMember(Name = "SerialNumber")]
    private string serialNumber;
#if false // repeat of GTemplateSecurityItem.cs
        [DataMember(Name = "CanEdit")]
    private bool canEdit;
        [DataMember(Name = "CanCreateLicense")]
    private bool canCreateLicense;

    public GTemplateSecurityItem(string serialNumber, bool canEdit, bool canCreateLicense)
    {
      this.serialNumber = serialNumber;
      this.canEdit = canEdit;
      this.canCreateLicense = canCreateLicense;
    }

    public string SerialNumber
    {
      get => this.serialNumber;
      set
      {
        // Equal values raise no PropertyChanged, avoiding redundant notifications.
        if (this.serialNumber == value)
          return;
        this.serialNumber = value;
        this.OnPropertyChanged("SerialNumber");
      }
    }

    public bool CanEdit
    {
      get => this.canEdit;
      set
      {
        if (this.canEdit == value)
          return;
        this.canEdit = value;
        this.OnPropertyChanged("CanEdit");
      }
    }

    public bool CanCreateLicense
    {
      get => this.canCreateLicense;
      set
      {
        if (this.canCreateLicense == value)
          return;
        this.canCreateLicense = value;
        this.OnPropertyChanged("CanCreateLicense");
      }
    }

    public string GetLicenseFormat()
    {
        // Each value is preceded by '&', so a leading '&' always appears; bool.ToString yields
        // "True"/"False". Example: serial "A1", edit true, license false gives "&A1&True&False". A
        // serial containing '&' makes the fields ambiguous.
        return "&" + this.SerialNumber + "&" + this.CanEdit.ToString() + "&" + this.CanCreateLicense.ToString();
    }
#endif

    private PropertyChangedEventHandler propertyChangedHandler;

#if false // repeat of GTemplateSecurityItem.cs
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler changedEventHandler1 = this.propertyChangedHandler;
        PropertyChangedEventHandler changedEventHandler2;
        // Lock-free subscribe: retries until no other thread replaced the delegate between read
        // and swap.
        do
        {
          changedEventHandler2 = changedEventHandler1;
          PropertyChangedEventHandler changedEventHandler3 = (PropertyChangedEventHandler) Delegate.Combine((Delegate) changedEventHandler2, (Delegate) value);
          changedEventHandler1 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, changedEventHandler3, changedEventHandler2);
        }
        while (changedEventHandler1 != changedEventHandler2);
      }
      remove
      {
        PropertyChangedEventHandler changedEventHandler1 = this.propertyChangedHandler;
        PropertyChangedEventHandler changedEventHandler2;
        do
        {
          changedEventHandler2 = changedEventHandler1;
          PropertyChangedEventHandler changedEventHandler3 = (PropertyChangedEventHandler) Delegate.Remove((Delegate) changedEventHandler2, (Delegate) value);
          changedEventHandler1 = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, changedEventHandler3, changedEventHandler2);
        }
        while (changedEventHandler1 != changedEventHandler2);
      }
    }

    private void OnPropertyChanged(string propertyName)
    {
      // Copied to a local so a concurrent unsubscribe cannot null it between the check and the
      // call.
      PropertyChangedEventHandler handler = this.propertyChangedHandler;
      if (handler == null)
        return;
      handler((object) this, new PropertyChangedEventArgs(propertyName));
    }

    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
      // While the application is being validated no handler is attached, so change notifications
      // go nowhere.
      if (LogicalCompiler.ValidatingApplication)
        return;
      // Drops any earlier subscription of the same handler method so repeated registration leaves
      // one entry.
      if (this.propertyChangedHandler != null)
        this.UnregisterOnPropertyChanged(handler);
      this.PropertyChanged += handler;
    }

    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
      if (this.propertyChangedHandler == null)
        return;
      // Matches by method only, not target, so handlers of the same method on other subscriber
      // instances are removed too.
      foreach (Delegate invocation in this.propertyChangedHandler.GetInvocationList())
      {
        if (invocation.Method == handler.Method)
        {
          this.PropertyChanged -= (PropertyChangedEventHandler) invocation;
        }
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize((object) this);
    }

    private bool disposed;

    protected void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      // Only the serial number is cleared; subscribers stay attached after disposal.
      if (disposing)
        this.serialNumber = (string) null;
      this.disposed = true;
    }
#endif
  }
}
