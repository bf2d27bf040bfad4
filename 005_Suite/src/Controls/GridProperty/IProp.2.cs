using System;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// Contract for one property-grid entry; OnChangeProp signals edits to Name or Value.
    /// </summary>
    public interface IProp
    {
        event EventHandler OnChangeProp;
        string Name { get; set; }
        object Value { get; set; } // une valeur qui n'est pas propre à un module, un groupe ou un tag
                                   // c'est la valeur d'une variable "simple" comme un numérique, une chaîne, etc


    }
}
