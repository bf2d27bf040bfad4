/*
 * Carries per-serial-number permissions (edit, create license) that serialize through data
 * contracts and report changes through PropertyChanged. Each setter compares the new value first,
 * so assigning an equal value raises nothing. The event's add and remove use a compare-exchange
 * loop instead of a lock. RegisterOnPropertyChanged first drops any handler running the same
 * method, so repeated registration leaves one subscription per method. Dispose clears only the
 * serial number and marks the item disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Threading;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GTemplateSecurityItem", Namespace = "Graphics.Objects.Properties")]
    public class GTemplateSecurityItem : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The field name differs from its contract name, so serialized data uses SerialNumber;
        /// only these three fields are contract members, so handlers and the disposed flag are not
        /// serialized.
        /// </summary>
        [DataMember(Name = "SerialNumber")]
        string name;
        [DataMember(Name = "CanEdit")]
        bool canEdit;
        [DataMember(Name = "CanCreateLicense")]
        bool canCreateLicense;
        PropertyChangedEventHandler propertyChanged;
        bool disposed = false;

        public GTemplateSecurityItem(string serialNumber, bool canEdit, bool canCreateLicense)
        {
            this.name = serialNumber;
            this.canEdit = canEdit;
            this.canCreateLicense = canCreateLicense;
        }
    
        public string SerialNumber
        {
            get
            {
                return name;
            }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("SerialNumeber");
                }
            }
        }

        public bool CanEdit
        {
            get
            {
                return canEdit;
            }
            set
            {
                if (canEdit != value)
                {
                    canEdit = value;
                    OnPropertyChanged("CanEdit");
                }
            }
        }

        public bool CanCreateLicense
        {
            get
            {
                return canCreateLicense;
            }
            set
            {
                if (canCreateLicense != value)
                {
                    canCreateLicense = value;
                    OnPropertyChanged("CanCreateLicense");
                }
            }
        }
        /// <summary>
        /// Puts an ampersand before each value; serial "A1" with edit allowed and license creation
        /// denied gives "&amp;A1&amp;True&amp;False", and a null serial leaves an empty segment,
        /// "&amp;&amp;True&amp;False".
        /// </summary>
        public string GetLicenseFormat()
        {
            return "&" + SerialNumber + "&" + CanEdit.ToString() + "&" + CanCreateLicense.ToString();
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler expected;

                // Combines against a snapshot and publishes only if the field still holds that
                // snapshot; if another thread changed it meanwhile, the returned value becomes the
                // new snapshot and the combine is retried.
                do
                {
                    expected = handler;
                    PropertyChangedEventHandler actual;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
                    actual = Interlocked.CompareExchange(ref propertyChanged, newHandler, expected);
                    if (actual == (object)expected)
                        break;

                    handler = actual;
                }
                while (true);
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler expected, newHandler;

                do
                {
                    expected = handler;
                    PropertyChangedEventHandler actual;
                    // Same retry scheme as add; removing a handler not in the list leaves the
                    // delegate unchanged, so the exchange simply writes the same value back.
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
                    actual = Interlocked.CompareExchange(ref propertyChanged, newHandler, expected);
                    if (actual == (object)expected)
                        break;

                    handler = actual;
                }
                while (true);
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (propertyChanged!=null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Returns without subscribing while the application validation flag is set, so no
            // handler is attached in that mode.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            // Removing before adding stops the same method from being subscribed twice when
            // registration is repeated.
            if (propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                Delegate[] invocationList = propertyChanged.GetInvocationList();

                for (Int32 pt = 0; pt < invocationList.Length; pt++)
                {
                    var eve = invocationList[pt] as PropertyChangedEventHandler;

                    // Matches on the method alone, not the target, so a handler of the same method
                    // bound to another object is removed as well.
                    if (eve.Method == handler.Method)
                    {
                        PropertyChanged -= eve;
                    }
                }
            }
        }

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Only the serial number is released; after disposal SerialNumber returns null
                    // and GetLicenseFormat yields an empty first segment.
                    name = null;
                }

                // Note disposing has been done.
                disposed = true;
            }
        }
    }
}
