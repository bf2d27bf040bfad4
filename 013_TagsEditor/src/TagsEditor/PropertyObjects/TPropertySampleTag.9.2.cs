/*
 * Releases the cached state of a sample-tag property object when it is disposed. When disposing is
 * true, each cached collection is handled in turn: its IDisposable members are disposed, then it
 * is cleared and set to null. On the finalizer path (disposing false) none of these collections
 * are touched and only the base class runs. The null checks let the method skip any collection
 * that was never created or was already released.
 */
namespace TagsEditor.PropertyObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Kernel.DAL;
    using Kernel.Logging;   
    using Editors.Editors;
    using Editors.PropertyObjects;
    using ConfigSuite.AttributeHelper;
    using Kernel.Helpers;

    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region IDisposable Members

        /// <summary>
        /// Follows the standard dispose pattern: disposing is true when called from Dispose() and
        /// false when called from a finalizer, where managed objects must not be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Returns early once _disposed is true, so repeated calls do no work here and do not
            // reach the base class again.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Detaches the change handlers before the notifier dictionaries below are disposed
                // and emptied.
                ResetChangedHandlers();

                if (commonBoolValues != null)
                {
                    commonBoolValues.Clear();
                    commonBoolValues = null;
                }

                if (commonBoolStates != null)
                {
                    commonBoolStates.Clear();
                    commonBoolStates = null;
                }

                // Values are typed only as INotifyPropertyChanged, so each is checked for
                // IDisposable; values that do not implement it are simply dropped with the
                // dictionary.
                if (notifiers != null)
                {
                    if ((notifiers.Values != null))
                    {
                        foreach (INotifyPropertyChanged item in notifiers.Values)
                        {
                            IDisposable disposable = item as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }

                    notifiers.Clear();
                    notifiers = null;
                }

                if (changeNotifiers != null)
                {
                    if ((changeNotifiers.Values != null))
                    {
                        foreach (INotifyPropertyChanged item in changeNotifiers.Values)
                        {
                            IDisposable disposable = item as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }

                    changeNotifiers.Clear();
                    changeNotifiers = null;
                }

                if (commonProperties != null)
                {
                    if ((commonProperties.Values != null))
                    {
                        foreach (INotifyPropertyChanged item in commonProperties.Values)
                        {
                            IDisposable disposable = item as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }

                    commonProperties.Clear();
                    commonProperties = null;
                }

                if (nestedDescriptors != null)
                {
                    if ((nestedDescriptors.Values != null))
                    {
                        // Only the keys of each inner dictionary are disposed when they implement
                        // IDisposable; the PropertyDescriptor values are released only by clearing
                        // the outer dictionary.
                        foreach (Dictionary<object, System.ComponentModel.PropertyDescriptor> dict in nestedDescriptors.Values)
                        {
                            foreach (object item2 in dict.Keys)
                            {
                                IDisposable disposable = item2 as IDisposable;
                                if (disposable != null) disposable.Dispose();
                            }
                        }
                    }

                    nestedDescriptors.Clear();
                    nestedDescriptors = null;
                }

                if (commonTagProperties != null)
                {
                    if ((commonTagProperties.Values != null))
                    {
                        foreach (ICommonTagProperty item in commonTagProperties.Values)
                        {
                            IDisposable disposable = item as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }

                    commonTagProperties.Clear();
                    commonTagProperties = null;
                }

                if (Properties != null)
                {
                    // Every TProperty is disposable, so each child property is disposed directly
                    // without a cast check; a null entry is skipped by the null test.
                    foreach (TProperty item in Properties)
                    {
                        IDisposable disposable = item;
                        if (disposable != null) disposable.Dispose();
                    }

                    Properties.Clear();
                    Properties = null;
                }

                // Reference values may be of any type, and only those that implement IDisposable
                // are disposed before the dictionary is cleared.
                if (referenceValues != null)
                {
                    if ((referenceValues.Values != null))
                    {
                        foreach (object item2 in referenceValues.Values)
                        {
                            IDisposable disposable = item2 as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }

                    referenceValues.Clear();
                    referenceValues = null;
                }

                // The tag array is only dereferenced, not disposed, so its elements are left to
                // their other owners or to the garbage collector.
                m_oTagArray = null;
            }

            // Runs on both the disposing and the finalizer path, after this class has released its
            // own state, so base cleanup happens last.
            base.Dispose(disposing);
        }

        #endregion
    }
}
