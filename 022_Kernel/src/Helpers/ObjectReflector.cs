using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Kernel.Helpers;

/// <summary>
/// Caches the public instance properties of one object at construction, then reads, writes and
/// invokes members on it by name.
/// </summary>
public class ObjectReflector
{
    private object _object;
    private Type _objectType;
    private PropertyInfo[] _properties;
    private readonly List<string> _propertyNames;
    private readonly Dictionary<string, Type> _propertyTypes;

    /// <summary>
    /// sets object in constructor
    /// </summary>
    /// <param name="o">The object.</param>
    public ObjectReflector(object o)
    {
        _propertyNames = [];
        _propertyTypes = [];
        _object = o;
        _objectType = _object.GetType();
        // Only public instance properties are captured. The name list and type map are filled once
        // and never refreshed.
        _properties = _objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        for (int i = 0; i < _properties.Length; i++)
        {
            PropertyInfo propInfo = _properties[i];
            _propertyNames.Add(propInfo.Name);
            // Dictionary.Add throws ArgumentException on a duplicate name, so an object that
            // exposes two public properties with the same name cannot be wrapped.
            _propertyTypes.Add(propInfo.Name, propInfo.PropertyType);
        }
    }

    /// <summary>
    /// Gets the property name and type list.
    /// </summary>
    /// <returns>the property name and type list</returns>
    public string GetPropertyNameAndTypeList()
    {
        var sb = new StringBuilder();
        for (int i = 0; i < _properties.Length; i++)
        {
            PropertyInfo prop = _properties[i];
            sb.Append(string.Format(@"{0} ({1}){2}",
            prop.Name, prop.PropertyType, Environment.NewLine));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Gets the list of properties names.
    /// </summary>
    /// <returns>the properties names</returns>
    public List<string> GetPropertyNames()
    {
        // This returns the internal list itself, so any change a caller makes alters what
        // PropertyExists reports.
        return _propertyNames;
    }

    /// <summary>
    /// Get the object class short name
    /// </summary>
    /// <returns>the object class short name</returns>
    public string GetObjectShortName()
    {
        return _object.GetType().Name;
    }

    /// <summary>
    /// Get the object class long name
    /// </summary>
    /// <returns>the object class long name</returns>
    public string GetObjectLongName()
    {
        return _object.GetType().ToString();
    }

    /// <summary>
    /// Gets the property value.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>the property value</returns>
    public T GetPropertyValue<T>(string propertyName)
    {
        // GetProperty returns null for an unknown name, which ends in NullReferenceException. A
        // null value cast to a non-nullable value type throws NullReferenceException, and a type
        // mismatch throws InvalidCastException.
        var type = _objectType.GetProperty(propertyName);
        T val = (T)type!.GetValue(_object,null);
        return val;
    }

    /// <summary>
    /// Gets the object property value as a string.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>the property value as a string</returns>
    public string GetPropertyValueAsString(string propertyName)
    {
        var type = _objectType.GetProperty(propertyName);
        // The getter runs twice, so a property with side effects or a changing value is evaluated
        // two times.
        if (type!.GetValue(_object, null) != null)
        {
            return type.GetValue(_object, null).ToString();
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// gets the property value from the called method
    /// </summary>
    /// <param name="methodName">The method name</param>
    /// <param name="parameters">The method parameters</param>
    /// <returns>The Value to return from the method</returns>
    public T GetMethodValue<T>(string methodName, object[] parameters)
    {
        // GetMethod by name alone throws AmbiguousMatchException for overloaded methods and
        // returns null for unknown ones. A void method returns null, which becomes default only
        // when T is a reference type.
        MethodInfo objMethodInfo = _objectType.GetMethod(methodName);
        var val = objMethodInfo.Invoke(_object, parameters);
        return (T)val;
    }

    /// <summary>
    /// Gets the number of properties.
    /// </summary>
    /// <returns> the number of properties</returns>
    public int GetNumberOfProperties()
    {
        return _properties.Length;
    }

    /// <summary>
    /// PropertyExists method
    /// </summary>
    /// <returns>true if the property exists otherwise false</returns>
    public bool PropertyExists(string propertyName)
    {
        // Matching is case-sensitive and uses the names cached at construction.
        if (_propertyNames.Contains(propertyName))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Get the property type
    /// </summary>
    /// <returns>the property type</returns>
    public Type GetPropertyType(string propertyName)
    {
        if (PropertyExists(propertyName) == true)
            return _propertyTypes[propertyName];
        else
            return null;
    }

    /// <summary>
    /// Sets the property value.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <param name="value"> the value to set</param>
    public void SetPropertyValue<T>(string propertyName, T value)
    {
        // SetValue throws ArgumentException when the property has no setter or when value is not
        // assignable to the property type.
        var type = _objectType.GetProperty(propertyName);
        type!.SetValue(_object,value,null);
    }
}
