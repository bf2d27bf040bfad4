/*
 * Exposes each cell of a multi-tag viewer row to data binding as a writable string property named
 * by an item's internal path. GetValue, SetValue and ResetValue each walk the row's entries, find
 * the first whose item's InternalPath equals this descriptor's Name, and read, write or clear that
 * entry's "Value".
 */
using System;
using System.ComponentModel;
using Graphics.Objects;

namespace MultiTagViewerBindings;

internal class MultiTagRowItemDescriptor : PropertyDescriptor
{
    public MultiTagRowItemDescriptor(string PropertyName)
        : base(PropertyName, null)
    {
    }

    public override Type ComponentType
    {
        get
        {
            return typeof(MultiTagViewerRow);
        }
    }

    public override bool CanResetValue(object component)
    {
        return true;
    }

    public override object GetValue(object? component)
    {
        object? value = null;
        // The cast throws InvalidCastException if the component is not a MultiTagViewerRow.
        using var enumerator = ((MultiTagViewerRow)component!).GetEnumerator();
        while (enumerator.MoveNext())
        {
            var kvp = enumerator.Current;
            // Only the first match is used; later entries with the same path are ignored.
            if (kvp.Value.MultiTagItem.InternalPath == Name)
            {
                value = kvp.Value["Value"];
                break;
            }
        }

        // If no entry matches, null is returned despite the non-nullable return type.
        return value!;
    }

    public override bool IsReadOnly => false;

    public override Type PropertyType => typeof(string);

    public override void ResetValue(object component)
    {
        using var enumerator = ((MultiTagViewerRow)component!).GetEnumerator();
        while (enumerator.MoveNext())
        {
            var kvp = enumerator.Current;
            if (kvp.Value.MultiTagItem.InternalPath == Name)
            {
                // When no entry matches, the row is left unchanged.
                kvp.Value["Value"] = null;
                break;
            }
        }
    }

    public override void SetValue(object component, object value)
    {
        using var enumerator = ((MultiTagViewerRow)component!).GetEnumerator();
        while (enumerator.MoveNext())
        {
            var kvp = enumerator.Current;
            if (kvp.Value.MultiTagItem.InternalPath == Name)
            {
                kvp.Value["Value"] = value;
                break;
            }
        }
    }

    /// <summary>
    /// Returning false means the value is never reported as changed from its default for
    /// serialization.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }
}
