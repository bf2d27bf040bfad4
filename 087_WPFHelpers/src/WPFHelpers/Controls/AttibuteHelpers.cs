/*
 * Reads custom attributes from types and from properties, optionally searching base classes and
 * interfaces too. The type-level lookup gathers every match in the hierarchy into one array, while
 * the property-level lookup returns the first match found. With inheritance, a property is matched
 * on each level by name and type, checking the type itself, then its base chain, then its
 * interfaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace WPFHelpers.Controls
{
    public static class AttibuteHelpers
    {
        /// <summary>
        /// Without inherit, only attributes declared on the type are read; each is cast to T, and
        /// no match gives an empty array.
        /// </summary>
        public static T[] GetCustomAttributes<T>(this Type type) where T : Attribute
        {
            return GetAttributes(type, typeof(T), false).Select(arg => (T)arg).ToArray();
        }
        public static T[] GetCustomAttributes<T>(this Type type, bool inherit) where T : Attribute
        {
            return GetAttributes(type, typeof(T), inherit).Select(arg => (T)arg).ToArray();
        }
        /// <summary>
        /// With inherit, collects matches from the type and each base up to the root, then
        /// recursively from every interface, in that order.
        /// </summary>
        private static object[] GetAttributes(Type type, Type attributeType, bool inherit)
        {
            if (!inherit)
            {
                return type.GetCustomAttributes(attributeType, false);
            }
            Collection<object> attributes = new Collection<object>();
            Type current = type;
            do
            {
                current.GetCustomAttributes(attributeType, true).ForEach(attributes.Add);
                current = current.BaseType;
            }
            while (current != null);
            foreach (Type interfaceType in type.GetInterfaces())
            {
                // An interface has no base type, so each recursive call reads one interface and
                // then the interfaces it inherits.
                GetAttributes(interfaceType, attributeType, true).ForEach(attributes.Add);
            }
            object[] result = new object[attributes.Count];
            attributes.CopyTo(result, 0);
            return result;
        }
        private static void ForEach<TItem>(this IEnumerable<TItem> items, Action<TItem> action)
        {
            foreach (TItem item in items)
            {
                action(item);
            }
        }
        /// <summary>
        /// The result is converted with as, so no match gives null.
        /// </summary>
        public static T GetCustomAttribute<T>(this Type type, PropertyInfo prop) where T : Attribute
        {
            return FindAttribute(type, typeof(T), prop, false) as T;
        }
        public static T GetCustomAttribute<T>(this Type type, PropertyInfo prop, bool inherit) where T : Attribute
        {
            return FindAttribute(type, typeof(T), prop, inherit) as T;
        }
        public static Attribute GetCustomAttribute(this Type type, Type attributeType, PropertyInfo prop)
        {
            return FindAttribute(type, attributeType, prop, false) as Attribute;
        }
        public static Attribute GetCustomAttribute(this Type type, Type attributeType, PropertyInfo prop, bool inherit)
        {
            return FindAttribute(type, attributeType, prop, inherit) as Attribute;
        }
        /// <summary>
        /// Without inherit, the attribute is read from prop itself and type is ignored.
        /// </summary>
        private static object FindAttribute(Type type, Type attributeType, PropertyInfo prop, bool inherit)
        {
            if (!inherit)
            {
                return Attribute.GetCustomAttribute(prop, attributeType);
            }
            object result = null;
            PropertyInfo property = type.GetProperty(prop.Name, prop.PropertyType);
            // A property on this level counts only if its name, property type and both read and
            // write access match prop.
            if (property != null && property.CanRead == prop.CanRead && property.CanWrite == prop.CanWrite)
            {
                result = Attribute.GetCustomAttribute(property, attributeType);
                if (result != null)
                {
                    return result;
                }
            }
            // Each recursive call already searches a base and all its ancestors, so the loop ends
            // once one returns a match.
            for (Type baseType = type.BaseType; baseType != null && result == null; baseType = baseType.BaseType)
            {
                result = GetCustomAttribute(baseType, attributeType, prop, true);
            }
            if (result != null)
            {
                return result;
            }
            // Interfaces are tried only when no class in the chain has the attribute; the first
            // interface with a match wins.
            foreach (Type interfaceType in type.GetInterfaces())
            {
                result = GetCustomAttribute(interfaceType, attributeType, prop, true);
                if (result != null)
                {
                    return result;
                }
            }
            return result;
        }
    }
}
