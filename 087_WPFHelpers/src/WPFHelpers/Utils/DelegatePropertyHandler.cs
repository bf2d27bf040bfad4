using System;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// A delegate property handler
    /// </summary>
    public class DelegatePropertyHandler : IPropertyHandler
    {
        /// <summary>
        /// The target is fixed at construction; every get and set goes to this one object.
        /// </summary>
        private object targetObject;

        /// <summary>
        /// The type is taken from the runtime object, so properties declared on subclasses are
        /// found too.
        /// </summary>
        private Type targetType;

        /// <summary>
        /// Constructs the IPropertyHandler
        /// </summary>
        /// <param name="obj"></param>
        public DelegatePropertyHandler(object obj)
        {
            targetObject = obj;
            // A null obj throws here, at construction, rather than on first use.
            targetType = targetObject.GetType();
        }

        /// <summary>
        /// Gets the property value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public T GetPropertyValue<T>(string propertyName)
        {
            // An unknown name makes GetProperty return null and this line throws; a value that is
            // not a T fails the cast.
            return (T)targetType.GetProperty(propertyName).GetValue(targetObject, null);
        }

        /// <summary>
        /// Sets the property value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public void SetPropertyValue<T>(string propertyName, T value)
        {
            // The value must be assignable to the property's type, otherwise SetValue throws; a
            // missing property throws as above.
            targetType.GetProperty(propertyName).SetValue(targetObject, value, null);
        }
    }
}
