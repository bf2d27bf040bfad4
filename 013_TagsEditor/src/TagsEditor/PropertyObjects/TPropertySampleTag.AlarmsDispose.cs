/*
 * Picks a name for the wrapped tag object, used for alarm settings, and releases this object's
 * notifier, descriptor, property and extra-value collections on disposal. GetAlarmsSettingsName
 * branches on the runtime type of TagObject: a tag gives its AtomicName, a vector defers to its
 * sample, and a tag manager uses the name of its first flat tag. Dispose follows the disposing
 * pattern: each collection's disposable members are disposed, then the collection is cleared and
 * nulled, and the base class runs last.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Linq;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// TPropertySampleTag
    /// </summary>
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region Properties

        /// <summary>
        /// GetAlarmsSettingsName
        /// </summary>
        public string GetAlarmsSettingsName()
        {
            // Cases are tested in order, so an object matching ITag takes the first branch even if
            // it would also match a later case.
            switch (TagObject)
            {
                case ITag tag:
                    return tag.AtomicName;

                case AbstractVector v:
                    switch (v.getSample())
                    {
                        case ITag sampleTag:
                            return sampleTag.AtomicName;

                        // A manager sample uses the second slash-separated segment of its first
                        // flat tag's name, so "a/b/c" gives "b" and "pump" stays "pump". A manager
                        // with no flat tags falls through to null.
                        case TagManager sampleManager when sampleManager.FlatTags.Count > 0:
                            var s = sampleManager.FlatTags[0].Name.ValueString;
                            if (s.Contains('/'))
                                return s.Split('/')[1];
                            return s;
                    }
                    return null;

                // Same rule as the vector-sample branch: "plant/valve" yields "valve". An empty
                // manager, a null TagObject or any other type ends at the final null.
                case TagManager tm when tm != null && tm.FlatTags.Count > 0:
                    var name = tm.FlatTags[0].Name.ValueString;
                    // never use Atomic name...
                    if (name.Contains('/'))
                        return name.Split('/')[1];
                    return name;
            }
            return null;
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // Returns at once when _disposed is already true, so a repeated call does not touch
            // collections that were already nulled.
            if (_disposed)
                return;

            // Collections are released only when disposing is true; with false, control goes
            // straight to the base class.
            if (disposing)
            {
                // Change handlers are detached before any notifier or property is disposed.
                ClearChangedHandlers();

                if (FlagStates != null)
                {
                    FlagStates.Clear();
                    FlagStates = null;
                }

                if (ExtraFlagStates != null)
                {
                    ExtraFlagStates.Clear();
                    ExtraFlagStates = null;
                }

                if (ChangeNotifiers != null)
                {
                    if (ChangeNotifiers.Values != null)
                    {
                        // The foreach casts each value to INotifyPropertyChanged, so a value of
                        // another type throws InvalidCastException instead of being skipped.
                        foreach (INotifyPropertyChanged value2 in ChangeNotifiers.Values)
                        {
                            if (value2 is IDisposable)
                            {
                                ((IDisposable)value2).Dispose();
                            }
                        }
                    }
                    ChangeNotifiers.Clear();
                    ChangeNotifiers = null;
                }

                if (PropertyNotifiers != null)
                {
                    if (PropertyNotifiers.Values != null)
                    {
                        foreach (INotifyPropertyChanged value3 in PropertyNotifiers.Values)
                        {
                            if (value3 is IDisposable)
                            {
                                ((IDisposable)value3).Dispose();
                            }
                        }
                    }
                    PropertyNotifiers.Clear();
                    PropertyNotifiers = null;
                }

                if (propertyNotifiers != null)
                {
                    if (propertyNotifiers.Values != null)
                    {
                        foreach (INotifyPropertyChanged scalarValue in propertyNotifiers.Values)
                        {
                            if (scalarValue is IDisposable)
                            {
                                ((IDisposable)scalarValue).Dispose();
                            }
                        }
                    }
                    propertyNotifiers.Clear();
                    propertyNotifiers = null;
                }

                if (subPropertyDescriptors != null)
                {
                    if (subPropertyDescriptors.Values != null)
                    {
                        // Each value here is itself a keyed collection, and its keys, not its
                        // values, are the objects tested for IDisposable and disposed.
                        foreach (var tPropertyDescriptor in subPropertyDescriptors.Values)
                        {
                            foreach (var pd in tPropertyDescriptor.Keys)
                            {
                                if (pd is IDisposable)
                                {
                                    ((IDisposable)pd).Dispose();
                                }
                            }
                        }
                    }
                    subPropertyDescriptors.Clear();
                    subPropertyDescriptors = null;
                }

                if (commonTagProperties != null)
                {
                    var values = commonTagProperties.Values;
                    if (values != null)
                    {
                        foreach (ICommonTagProperty value4 in values)
                        {
                            if (value4 is IDisposable)
                            {
                                ((IDisposable)value4).Dispose();
                            }
                        }
                    }
                    commonTagProperties.Clear();
                    commonTagProperties = null;
                }

                if (Properties != null)
                {
                    // The foreach casts every entry to IDisposable, so each item in Properties
                    // must be disposable or null, and null entries are skipped.
                    foreach (IDisposable property in Properties)
                    {
                        if (property != null)
                        {
                            property.Dispose();
                        }
                    }
                    Properties.Clear();
                    Properties = null;
                }

                if (ExtraValues != null)
                {
                    if (ExtraValues.Values != null)
                    {
                        // Extra values are plain objects, so only those that implement IDisposable
                        // are disposed and the rest are just dropped by Clear.
                        foreach (object extraValue in ExtraValues.Values)
                        {
                            if (extraValue is IDisposable)
                            {
                                ((IDisposable)extraValue).Dispose();
                            }
                        }
                    }
                    ExtraValues.Clear();
                    ExtraValues = null;
                }
                // The tag array is only unreferenced here, not disposed.
                m_oTagArray = null;
            }
            // The base class is called whether or not disposing is true, and only after this class
            // has released its own collections.
            base.Dispose(disposing);

        }

        #endregion

    }

}
