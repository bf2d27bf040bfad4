/*
 * Marker attribute that carries no data beyond its presence.
 */
using System;

namespace Editors
{
    public class HidePropertyAttribute : Attribute
    {
        public HidePropertyAttribute() 
        {
        }
    }
}
