/*
 * Declares the contract of a tag, which is a named variable whose every part (value, timestamp,
 * quality, initial and retentive values) is an ITagProperty. Callers handle all of these parts
 * through one property type, and can also reach a property by numeric key with GetProperty or by
 * name with GetPropertyIndex and GetPropertyName.
 */
using System;
using System.Collections.Generic;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// A tag: a named variable whose value, description, timestamp, quality and settings are
    /// properties (ITagProperty) reached by name or by fixed index.
    /// </summary>
    public partial interface ITag : ITypeString, ICloneable, IDisposable, IReferencedObject, ITagComm
    {
        EnumTagType Type { get; }

        ITagProperty Name { get; }

        ITagProperty Description { get; }

        ITagProperty Value { get; }

        ITagProperty Timestamp { get; }

        ITagProperty Quality { get; }

        ITagProperty RetentiveValue { get; }

        ITagProperty ValueOnBadQuality { get; }

        ITagProperty InitialValue { get; }

        ITagProperty OPCAccess { get; }

        bool IsAlarmEnabled { get; set; }

        bool IsViewerTag { get; set; }

        bool IsPropertiesInitialized { get; set; }

        string CSVParams { get; set; }

        string CSVHeader { get; }

        /// <summary>
        /// The key is an int here, while ITagProperty.Index is a byte.
        /// </summary>
        ITagProperty GetProperty(int propertyKey);

        int GetPropertyIndex(string prop);

        string GetPropertyName(int index);

        void SetValueWithEngineInfo(object newValue, EngineInfo engineInfo);

        void CheckAlarm(ITagProperty prop);

        void UpdateTimestamp();

        /// <summary>
        /// The caller supplies both lists, and the method adds to them.
        /// </summary>
        void feedRetentiveLists(List<ITagProperty> listValue, List<ITagProperty> listParam);
    }
}
