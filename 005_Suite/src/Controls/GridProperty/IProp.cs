/*
 * Contract for a settable string name, an untyped object value, and an event.
 */
using System;





namespace Suite.Controls.GridProperty
{

    public interface IProp
    {
        string Name { get; set; }
        object Value { get; set; }
        event EventHandler OnChangeProp;

    }
}
