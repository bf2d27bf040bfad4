using System;
using System.Linq;
using System.Windows;

namespace DependencyPropertyHelpers
{
    /// <summary>
    /// Extension methods for working with <see cref="DependencyProperty"/>'s.
    /// </summary>
    internal static class DependencyPropertyExtensions
    {
        /// <summary>
        /// Gets the dependency property with the specified name in the specified type.
        /// </summary>
        /// <remarks>
        /// This works for attached properties and non attached properties.
        /// </remarks>
        /// <param name="type">The type to get the property from.</param>
        /// <param name="name">The property name.</param>
        /// <returns>The requested dependency property; or <c>null</c> if not found.</returns>
        internal static DependencyProperty LookupPropertyField(Type type, object name)
        {
            if (type == null)
                return null;

            // The field is looked up by the naming convention name plus "Property", public and
            // static only, so private registrations or fields named otherwise are not found and
            // yield null.
            var fieldInfo = type.GetField($"{(string)name}Property", System.Reflection.BindingFlags.Static |
                                                                     System.Reflection.BindingFlags.Public |
                                                                     System.Reflection.BindingFlags.FlattenHierarchy);
            if (fieldInfo != null)
                return fieldInfo.GetValue(null) as DependencyProperty;

            return null;
        }

        /// <summary>
        /// Get the dependency property with the specified name from the specified object.
        /// </summary>
        /// <remarks>
        /// This also works with attached properties and non attached properties.
        /// </remarks>
        /// <param name="common">Common object to query.</param>
        /// <param name="name">Property name.</param>
        /// <returns>The dependency property; or <c>null</c> if not found.</returns>
        internal static DependencyProperty GetProperty(object? common, object name)
        {
            if (common == null)
                return null;

            // The lookup uses the runtime type of the object, not the type that declares an
            // attached property, so an attached property owned by another class is found only when
            // its field is reachable from this type.
            return LookupPropertyField(common.GetType(), name);
        }

        /// <summary>
        /// Assigns a new value to the specified dependency property if the dependency property has no local value.
        /// </summary>
        /// <typeparam name="TValue">Type of the value to assign.</typeparam>
        /// <param name="o">The object to assign a value to.</param>
        /// <param name="property">The dependency property.</param>
        /// <param name="value">The new value.</param>
        /// <exception cref="ArgumentException">
        /// Thrown if the dependency property has no compatible value type.
        /// </exception>
        /// <returns>True: The new value has been assigned; False: The new value has not been assigned.</returns>
        internal static bool TrySetPropertyValue<TValue>(this object o, object property, TValue value)
        {
            // The compatibility check uses the static type argument, not the runtime type of
            // value, so a TValue of object fails for any narrower property type even when the
            // actual value would fit; a mismatch throws before anything is read or written.
            if (!((DependencyProperty)property).PropertyType.IsAssignableFrom(typeof(TValue)))
                throw new ArgumentException("Type of dependency property is incompatible with value.");

            // Only a local value blocks the write; values from styles, templates, inheritance or
            // defaults are overwritten, and the new value itself becomes local, so a second call
            // returns false.
            if (DependencyPropertyHelper.GetValueSource((DependencyObject)o, (DependencyProperty)property)
                    .BaseValueSource == BaseValueSource.Local)
                return false;

            ((DependencyObject)o).SetValue((DependencyProperty)property, value);
            return true;
        }
    }
}
