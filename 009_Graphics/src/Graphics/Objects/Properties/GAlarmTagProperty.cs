/*
 * Serializable value holding one alarm tag property's index, name, group flag and subscription
 * flag, written under the contract name GAlarmProperty rather than the struct's own name.
 */
using System;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GAlarmProperty", Namespace = "Graphics.Objects.Properties")]
public struct GAlarmTagProperty
{
    /// <summary>
    /// Subscribe defaults to true here, but default(GAlarmTagProperty) leaves it false and Name
    /// null.
    /// </summary>
    public GAlarmTagProperty(int index, string name, bool isGroupProperty, bool subscribe = true)
    {
        Index = index;
        Name = name;
        IsGroupProperty = isGroupProperty;
        Subscribe = subscribe;
    }

    [DataMember(Name = "Index")]
    public int Index;

    [DataMember(Name = "Name")]
    public string? Name;

    [DataMember(Name = "IsGroupProperty")]
    public bool IsGroupProperty;

    [DataMember(Name = "Subscribe")]
    public bool Subscribe;
}
