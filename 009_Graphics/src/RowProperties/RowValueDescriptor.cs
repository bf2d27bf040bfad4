/*
 * Exposes one named value of a MultiTagViewerRow as a writable string-typed property for
 * property-based binding. Each get, set or reset walks the row's Guid-keyed wrappers and acts on
 * the \"Value\" entry of the first wrapper whose item's InternalPath equals the descriptor name.
 * If no wrapper matches, get returns null and set or reset change nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RowProperties;

internal class RowValueDescriptor : PropertyDescriptor
{
    public RowValueDescriptor(string name) : base(name, null)
    {
    }

    public override bool CanResetValue(object o)
    {
        return true;
    }

    public override Type ComponentType => typeof(Graphics.Objects.MultiTagViewerRow);

    /// <summary>
    /// The cast throws InvalidCastException if the component is not a MultiTagViewerRow.
    /// </summary>
    public override object GetValue(object o)
    {
        object? result = null;
        foreach (KeyValuePair<Guid, Graphics.Objects.MultiTagViewerRowItemWrapper> row in (Graphics.Objects.MultiTagViewerRow)o)
        {
            if (row.Value.MultiTagItem.InternalPath == Name)
            {
                result = row.Value["Value"];
                break;
            }
        }
        return result;
    }

    public override bool IsReadOnly => false;

    public override Type PropertyType => typeof(string);

    public override void ResetValue(object o)
    {
        foreach (KeyValuePair<Guid, Graphics.Objects.MultiTagViewerRowItemWrapper> row in (Graphics.Objects.MultiTagViewerRow)o)
        {
            if (row.Value.MultiTagItem.InternalPath == Name)
            {
                // Resetting stores null, the same as SetValue with a null value.
                row.Value["Value"] = null;
                break;
            }
        }
    }

    public override void SetValue(object o, object value)
    {
        foreach (KeyValuePair<Guid, Graphics.Objects.MultiTagViewerRowItemWrapper> row in (Graphics.Objects.MultiTagViewerRow)o)
        {
            if (row.Value.MultiTagItem.InternalPath == Name)
            {
                row.Value["Value"] = value;
                break;
            }
        }
    }

    /// <summary>
    /// Returning false means designers and serializers treat the value as unchanged and do not
    /// persist it.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }
}
